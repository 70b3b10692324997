// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Objects
{
    using System;
    using System.Reflection;

    /// <summary>
    /// Reads and writes the public properties of an object by name; a dotted path such as
    /// "A.B" walks through the values of the properties on the way.
    /// </summary>
    public class ObjectWrapper
    {
        private readonly object instance;

        public ObjectWrapper(object instance)
        {
            if (instance == null)
                throw new ArgumentNullException("instance");
            this.instance = instance;
        }

        public object GetPropertyValue(string propertyName)
        {
            object owner = GetOwner(propertyName, true);
            PropertyInfo property = RequireProperty(owner, LastSegment(propertyName));
            if (!property.CanRead)
                throw new ObjectsException("Property '" + propertyName + "' of type '" + owner.GetType().FullName + "' is not readable.");
            return property.GetValue(owner, null);
        }

        /// <summary>The declared type of the property, or null when there is no such property.</summary>
        public Type GetPropertyType(string propertyName)
        {
            object owner = GetOwner(propertyName, false);
            if (owner == null)
                return null;
            PropertyInfo property = FindProperty(owner.GetType(), LastSegment(propertyName));
            return property != null ? property.PropertyType : null;
        }

        /// <summary>Sets the property, converting the value to the property's type where needed.</summary>
        public void SetPropertyValue(string propertyName, object value)
        {
            object owner = GetOwner(propertyName, true);
            PropertyInfo property = RequireProperty(owner, LastSegment(propertyName));
            if (!property.CanWrite)
                throw new ObjectsException("Property '" + propertyName + "' of type '" + owner.GetType().FullName + "' is not writable.");
            object converted;
            try
            {
                converted = TypeConversion.Convert(value, property.PropertyType);
            }
            catch (Exception ex)
            {
                throw new ObjectsException("Cannot set property '" + propertyName + "' of type '" + owner.GetType().FullName
                    + "': " + ex.Message, ex);
            }
            property.SetValue(owner, converted, null);
        }

        internal static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (PropertyInfo property in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (property.Name == name && property.GetIndexParameters().Length == 0)
                        return property;
                }
            }
            return null;
        }

        private static string LastSegment(string path)
        {
            if (path == null)
                throw new ArgumentNullException("propertyName");
            return path.Substring(path.LastIndexOf('.') + 1);
        }

        /// <summary>The object that holds the last segment of the path.</summary>
        private object GetOwner(string path, bool throwOnNull)
        {
            if (path == null)
                throw new ArgumentNullException("propertyName");
            string[] segments = path.Split('.');
            object current = instance;
            for (int i = 0; i < segments.Length - 1; i++)
            {
                PropertyInfo property = RequireProperty(current, segments[i]);
                current = property.GetValue(current, null);
                if (current == null)
                {
                    if (throwOnNull)
                        throw new ObjectsException("Cannot follow property path '" + path + "': '"
                            + string.Join(".", segments, 0, i + 1) + "' is null.");
                    return null;
                }
            }
            return current;
        }

        private static PropertyInfo RequireProperty(object owner, string name)
        {
            PropertyInfo property = FindProperty(owner.GetType(), name);
            if (property == null)
                throw new ObjectsException("Type '" + owner.GetType().FullName + "' has no public property named '" + name + "'.");
            return property;
        }
    }
}
