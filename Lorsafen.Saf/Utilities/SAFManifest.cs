using System.Collections.Generic;

namespace Lorsafen.Saf.Utilities
{
    /// <summary>
    /// ActionsAssemblies stays null until assigned, and the setter replaces the whole dictionary.
    /// </summary>
    public class SAFManifest
    {
        /// <summary>
        /// Gets or sets the actions assemblies.
        /// </summary>
        /// <value>The actions assemblies.</value>
        private IDictionary<string, string> actionsAssemblies;
        public IDictionary<string, string> ActionsAssemblies
        {
            get { return this.actionsAssemblies; }
            set { this.actionsAssemblies = value; }
        }
    }
}
