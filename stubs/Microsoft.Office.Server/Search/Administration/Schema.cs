// Stand-in for Microsoft.Office.Server.Search.Administration.Schema, ManagedPropertyCollection and
// ManagedProperty (stubs/): the managed properties a property-query scope rule can test.
using System.Collections.Generic;

namespace Microsoft.Office.Server.Search.Administration
{
    public class Schema
    {
        private readonly SearchContext context;

        public Schema(SearchContext context)
        {
            this.context = context;
        }

        public ManagedPropertyCollection AllManagedProperties
        {
            get { return new ManagedPropertyCollection(context.ManagedProperties); }
        }
    }

    public class ManagedPropertyCollection
    {
        private readonly Dictionary<string, ManagedProperty> properties;

        internal ManagedPropertyCollection(Dictionary<string, ManagedProperty> properties)
        {
            this.properties = properties;
        }

        /// <summary>The managed property of that name; throws KeyNotFoundException where there is none.</summary>
        public ManagedProperty this[string name]
        {
            get { return properties[name]; }
        }
    }

    public class ManagedProperty
    {
        internal ManagedProperty(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
