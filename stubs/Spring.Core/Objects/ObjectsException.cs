// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Objects
{
    using System;

    /// <summary>
    /// Base of the errors raised by the object factory and the object wrapper.
    /// </summary>
    public class ObjectsException : ApplicationException
    {
        public ObjectsException(string message)
            : base(message)
        {
        }

        public ObjectsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
