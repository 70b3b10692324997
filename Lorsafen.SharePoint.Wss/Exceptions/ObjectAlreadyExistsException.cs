using System;
namespace Lorsafen.SharePoint.Wss.Exceptions {
	/// <summary>
	/// Summary description for ObjectAlreadyExistsException.
	/// </summary>
	public class ObjectAlreadyExistsException: ApplicationException {
        /// <summary>
        /// No constructor sets this field, so it stays null until a caller assigns the Object
        /// property after construction.
        /// </summary>
        private string _object;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="innerException">Inner exception.</param>
        public ObjectAlreadyExistsException(string message, Exception innerException): base(message, innerException) {
        }

       /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Serialization context.</param>
        protected ObjectAlreadyExistsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context): base(info, context) {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public ObjectAlreadyExistsException(string message): base(message) {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ObjectAlreadyExistsException() {
        }

        /// <summary>
        /// Gets or sets the object causing the exception.
        /// </summary>
        public string Object {
            // Returns null when Object was never assigned.
            get { return this._object; }
            // Stores the value as given, with no check for null, empty or duplicate names.
            set { this._object = value; }
        }
	}
}
