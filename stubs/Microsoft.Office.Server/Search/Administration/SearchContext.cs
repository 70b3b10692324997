// Stand-in for Microsoft.Office.Server.Search.Administration.SearchContext (stubs/): the search
// settings of one shared services provider, in memory.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Server.Search.Administration
{
    public class SearchContext
    {
        internal readonly List<Scope> ScopeList = new List<Scope>();
        internal readonly List<ScopeDisplayGroup> DisplayGroupList = new List<ScopeDisplayGroup>();
        internal readonly Dictionary<string, ManagedProperty> ManagedProperties = new Dictionary<string, ManagedProperty>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A new provider's schema holds a few managed properties of crawled documents.</summary>
        internal SearchContext()
        {
            foreach (string name in new[] { "Title", "Author", "ContentType", "FileExtension", "Path" })
                ManagedProperties[name] = new ManagedProperty(name);
        }

        public static SearchContext GetContext(ServerContext serverContext)
        {
            return serverContext.Search;
        }
    }
}
