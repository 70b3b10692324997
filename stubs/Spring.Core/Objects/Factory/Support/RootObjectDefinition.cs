// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Objects.Factory.Support
{
    using System;

    using Spring.Core.TypeResolution;
    using Spring.Objects.Factory.Config;

    /// <summary>
    /// The definitions the XML factory builds, top-level and inner alike.
    /// </summary>
    public class RootObjectDefinition : IObjectDefinition
    {
        private readonly string objectTypeName;
        private readonly string resourceDescription;
        private readonly MutablePropertyValues propertyValues = new MutablePropertyValues();
        private readonly ConstructorArgumentValues constructorArgumentValues = new ConstructorArgumentValues();

        public RootObjectDefinition(string objectTypeName, string resourceDescription)
        {
            this.objectTypeName = objectTypeName;
            this.resourceDescription = resourceDescription;
        }

        /// <summary>Resolved on each read, so an alias registered after loading is honoured.</summary>
        public Type ObjectType
        {
            get { return TypeResolver.Resolve(objectTypeName); }
        }

        public string ResourceDescription
        {
            get { return resourceDescription; }
        }

        public MutablePropertyValues PropertyValues
        {
            get { return propertyValues; }
        }

        public ConstructorArgumentValues ConstructorArgumentValues
        {
            get { return constructorArgumentValues; }
        }
    }
}
