using System;

namespace Lorsafen.Saf.Engine
{
    /// <summary>
    /// One failed check of an entity: the property and what is wrong with it.
    /// </summary>
    [Serializable]
    public class ValidationError
    {
        private readonly string propertyName;
        private readonly string message;

        public ValidationError(string propertyName, string message)
        {
            this.propertyName = propertyName;
            this.message = message;
        }

        public string PropertyName
        {
            get { return propertyName; }
        }

        public string Message
        {
            get { return message; }
        }

        public override string ToString()
        {
            return propertyName + ": " + message;
        }
    }
}
