// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Objects
{
    using System;
    using System.Reflection;

    /// <summary>
    /// Reads and writes the public properties of an object by name.
    /// </summary>
    public class ObjectWrapper
    {
        private readonly object instance;

        public ObjectWrapper(object instance)
        {
            this.instance = instance;
        }

        public object GetPropertyValue(string propertyName)
        {
            return RequireProperty(propertyName).GetValue(instance, null);
        }

        /// <summary>The declared type of the property, or null when there is no such property.</summary>
        public Type GetPropertyType(string propertyName)
        {
            PropertyInfo property = FindProperty(propertyName);
            return property != null ? property.PropertyType : null;
        }

        /// <summary>Sets the property, converting the value to the property's type where needed.</summary>
        public void SetPropertyValue(string propertyName, object value)
        {
            PropertyInfo property = RequireProperty(propertyName);
            property.SetValue(instance, TypeConversion.Convert(value, property.PropertyType), null);
        }

        /// <summary>The most derived property of that name, so that one hiding another is no ambiguity.</summary>
        private PropertyInfo FindProperty(string name)
        {
            for (Type t = instance.GetType(); t != null; t = t.BaseType)
            {
                PropertyInfo property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null)
                    return property;
            }
            return null;
        }

        private PropertyInfo RequireProperty(string name)
        {
            PropertyInfo property = FindProperty(name);
            if (property == null)
                throw new ObjectsException("Type '" + instance.GetType().FullName + "' has no public property named '" + name + "'.");
            return property;
        }
    }
}
