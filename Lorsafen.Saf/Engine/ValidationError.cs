using System;

namespace Lorsafen.Saf.Engine
{
    /// <summary>
    /// One failed check of an entity: the property and what is wrong with it.
    /// </summary>
    [Serializable]
    public class ValidationError
    {
        private readonly string text;

        public ValidationError(string propertyName, string message)
        {
            text = propertyName + ": " + message;
        }

        public override string ToString()
        {
            return text;
        }
    }
}
