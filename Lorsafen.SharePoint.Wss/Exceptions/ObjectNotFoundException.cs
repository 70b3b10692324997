using System;

namespace Lorsafen.SharePoint.Wss.Exceptions
{
    /// <summary>
    /// Raised when an object a helper looks up (a list, for example) is not there.
    /// </summary>
    public class ObjectNotFoundException : ApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="objectName">The kind or name of the object not found; the message names it.</param>
        public ObjectNotFoundException(string message, string objectName) : base(message)
        {
        }
    }
}
