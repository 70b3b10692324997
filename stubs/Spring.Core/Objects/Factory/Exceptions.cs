// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Objects.Factory
{
    using Spring.Objects;

    /// <summary>
    /// An object definition is invalid or could not be processed.
    /// </summary>
    public class ObjectDefinitionStoreException : ObjectsException
    {
        public ObjectDefinitionStoreException(string resourceDescription, string name, string message)
            : base("Error in object definition '" + name + "' from " + resourceDescription + ": " + message)
        {
        }
    }

    /// <summary>
    /// The factory holds no definition with the requested name.
    /// </summary>
    public class NoSuchObjectDefinitionException : ObjectsException
    {
        public NoSuchObjectDefinitionException(string name, string message)
            : base(string.Format("No object named '{0}' is defined : {1}", name, message))
        {
        }
    }
}
