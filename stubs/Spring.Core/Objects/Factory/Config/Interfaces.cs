// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Objects.Factory.Config
{
    /// <summary>
    /// Works on the definitions of a factory before objects are created.
    /// </summary>
    public interface IObjectFactoryPostProcessor
    {
        void PostProcessObjectFactory(IConfigurableListableObjectFactory factory);
    }

    /// <summary>
    /// Called for every object the factory creates, after its properties are set. The returned
    /// object is used in place of the instance passed in.
    /// </summary>
    public interface IObjectPostProcessor
    {
        object PostProcessAfterInitialization(object instance, string objectName);
    }

    /// <summary>
    /// A factory whose definitions can be listed.
    /// </summary>
    public interface IConfigurableListableObjectFactory
    {
        /// <summary>Names of the top-level definitions, in document order.</summary>
        string[] GetObjectDefinitionNames();

        IObjectDefinition GetObjectDefinition(string name);
    }
}
