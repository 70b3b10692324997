// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Objects.Factory.Config
{
    using System;
    using System.Collections.Specialized;

    using Spring.Core;

    /// <summary>
    /// Replaces ${name} in every string value of every definition (properties, constructor
    /// arguments, list and dictionary entries, inner objects, expressions) with Properties[name].
    /// A placeholder that no property fills stays as written.
    /// </summary>
    public class PropertyPlaceholderConfigurer : IObjectFactoryPostProcessor, IOrdered
    {
        private const string Prefix = "${";
        private const string Suffix = "}";

        public NameValueCollection Properties { get; set; }

        public int Order
        {
            get { return int.MaxValue; }
        }

        public void PostProcessObjectFactory(IConfigurableListableObjectFactory factory)
        {
            foreach (string name in factory.GetObjectDefinitionNames())
                new PlaceholderVisitor(this).VisitObjectDefinition(factory.GetObjectDefinition(name));
        }

        private string Replace(string text)
        {
            int start = text.IndexOf(Prefix, StringComparison.Ordinal);
            while (start >= 0)
            {
                int end = text.IndexOf(Suffix, start + Prefix.Length, StringComparison.Ordinal);
                if (end < 0)
                    break;
                string value = Properties[text.Substring(start + Prefix.Length, end - start - Prefix.Length)];
                if (value != null)
                    text = text.Substring(0, start) + value + text.Substring(end + Suffix.Length);
                start = text.IndexOf(Prefix, value != null ? start + value.Length : end + Suffix.Length, StringComparison.Ordinal);
            }
            return text;
        }

        private sealed class PlaceholderVisitor : ObjectDefinitionVisitor
        {
            private readonly PropertyPlaceholderConfigurer owner;

            public PlaceholderVisitor(PropertyPlaceholderConfigurer owner)
            {
                this.owner = owner;
            }

            protected override string ResolveStringValue(string value)
            {
                return owner.Replace(value);
            }
        }
    }
}
