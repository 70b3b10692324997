using System;

namespace Lorsafen.SharePoint.Wss.Exceptions
{
    /// <summary>
    /// Raised when an object a helper looks up (a list, for example) is not there.
    /// </summary>
    public class ObjectNotFoundException : ApplicationException
    {
        private readonly string objectName;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="objectName">The kind or name of the object not found.</param>
        public ObjectNotFoundException(string message, string objectName) : base(message)
        {
            this.objectName = objectName;
        }

        /// <summary>
        /// Gets the kind or name of the object not found.
        /// </summary>
        public string Object
        {
            get { return objectName; }
        }
    }
}
