using System;

namespace Lorsafen.Utils
{
    /// <summary>
    /// Facts about the machine the process runs on.
    /// </summary>
    public static class EnvironmentHelper
    {
        /// <summary>
        /// Returns the name of this machine, for use as the host part of a URL.
        /// </summary>
        public static string GetCurrentMachineName()
        {
            return Environment.MachineName;
        }
    }
}
