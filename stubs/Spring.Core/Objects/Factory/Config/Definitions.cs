// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Objects.Factory.Config
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The parsed description of one object: its type, constructor arguments and properties.
    /// Values are kept as written (strings and the value holders in this namespace) until the
    /// object is created.
    /// </summary>
    public interface IObjectDefinition
    {
        /// <summary>The type named in the definition, resolved now.</summary>
        Type ObjectType { get; }

        string ResourceDescription { get; }

        MutablePropertyValues PropertyValues { get; }

        ConstructorArgumentValues ConstructorArgumentValues { get; }
    }

    /// <summary>
    /// One property assignment of a definition.
    /// </summary>
    public class PropertyValue
    {
        private readonly string name;

        public PropertyValue(string name, object value)
        {
            this.name = name;
            Value = value;
        }

        public string Name
        {
            get { return name; }
        }

        public object Value { get; set; }
    }

    /// <summary>
    /// The property assignments of a definition, in document order.
    /// </summary>
    public class MutablePropertyValues
    {
        private readonly List<PropertyValue> values = new List<PropertyValue>();

        public PropertyValue[] PropertyValues
        {
            get { return values.ToArray(); }
        }

        public void Add(string name, object value)
        {
            values.Add(new PropertyValue(name, value));
        }

        /// <summary>Removes the assignment of the named property, if there is one.</summary>
        public void RemovePropertyValue(string name)
        {
            values.RemoveAll(value => value.Name == name);
        }
    }

    /// <summary>
    /// The constructor arguments of a definition: by parameter name, and unnamed ones matched
    /// by position.
    /// </summary>
    public class ConstructorArgumentValues
    {
        private readonly Dictionary<string, ValueHolder> named = new Dictionary<string, ValueHolder>();
        private readonly List<ValueHolder> generic = new List<ValueHolder>();

        /// <summary>Holds one argument value; visitors may replace it.</summary>
        public class ValueHolder
        {
            public ValueHolder(object value)
            {
                Value = value;
            }

            public object Value { get; set; }
        }

        public IDictionary<string, ValueHolder> NamedArgumentValues
        {
            get { return named; }
        }

        public IList<ValueHolder> GenericArgumentValues
        {
            get { return generic; }
        }

        public int ArgumentCount
        {
            get { return named.Count + generic.Count; }
        }

        public void AddNamedArgumentValue(string name, object value)
        {
            named[name] = new ValueHolder(value);
        }

        public void AddGenericArgumentValue(object value)
        {
            generic.Add(new ValueHolder(value));
        }
    }
}
