// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Objects.Factory.Config
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    using Spring.Core;
    using Spring.Objects.Factory;

    /// <summary>
    /// Replaces ${name} in every string value of every definition (properties, constructor
    /// arguments, list and dictionary entries, inner objects, expressions) with Properties[name].
    /// A property value may itself hold placeholders. A placeholder that no property fills stays
    /// as written when IgnoreUnresolvablePlaceholders is set; otherwise it is an error.
    /// </summary>
    public class PropertyPlaceholderConfigurer : IObjectFactoryPostProcessor, IOrdered
    {
        private const string Prefix = "${";
        private const string Suffix = "}";

        public PropertyPlaceholderConfigurer()
        {
            Order = int.MaxValue;
        }

        public NameValueCollection Properties { get; set; }

        public bool IgnoreUnresolvablePlaceholders { get; set; }

        public int Order { get; set; }

        public void PostProcessObjectFactory(IConfigurableListableObjectFactory factory)
        {
            if (factory == null)
                throw new ArgumentNullException("factory");
            foreach (string name in factory.GetObjectDefinitionNames())
            {
                IObjectDefinition definition = factory.GetObjectDefinition(name);
                new PlaceholderVisitor(this, definition.ResourceDescription, name).VisitObjectDefinition(definition);
            }
        }

        private string Replace(string text, string resourceDescription, string objectName, List<string> expanding)
        {
            if (text == null)
                return null;
            int start = text.IndexOf(Prefix, StringComparison.Ordinal);
            while (start >= 0)
            {
                int end = text.IndexOf(Suffix, start + Prefix.Length, StringComparison.Ordinal);
                if (end < 0)
                    break;
                string key = text.Substring(start + Prefix.Length, end - start - Prefix.Length);
                string value = Properties != null ? Properties[key] : null;
                if (value != null)
                {
                    if (expanding.Contains(key))
                        throw new ObjectDefinitionStoreException(resourceDescription, objectName,
                            "circular placeholder reference '" + key + "'");
                    expanding.Add(key);
                    value = Replace(value, resourceDescription, objectName, expanding);
                    expanding.Remove(key);
                    text = text.Substring(0, start) + value + text.Substring(end + Suffix.Length);
                    start = text.IndexOf(Prefix, start + value.Length, StringComparison.Ordinal);
                }
                else if (IgnoreUnresolvablePlaceholders)
                {
                    start = text.IndexOf(Prefix, end + Suffix.Length, StringComparison.Ordinal);
                }
                else
                {
                    throw new ObjectDefinitionStoreException(resourceDescription, objectName,
                        "could not resolve placeholder '" + key + "'");
                }
            }
            return text;
        }

        private sealed class PlaceholderVisitor : ObjectDefinitionVisitor
        {
            private readonly PropertyPlaceholderConfigurer owner;
            private readonly string resourceDescription;
            private readonly string objectName;

            public PlaceholderVisitor(PropertyPlaceholderConfigurer owner, string resourceDescription, string objectName)
            {
                this.owner = owner;
                this.resourceDescription = resourceDescription;
                this.objectName = objectName;
            }

            protected override string ResolveStringValue(string value)
            {
                return owner.Replace(value, resourceDescription, objectName, new List<string>());
            }
        }
    }
}
