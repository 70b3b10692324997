// Stand-in for Microsoft.Office.Server.ServerContext (stubs/): MOSS's shared services cannot run
// here, so the farm has one shared services provider, in memory, that serves every site collection.
using System;
using Microsoft.Office.Server.Search.Administration;
using Microsoft.SharePoint;

namespace Microsoft.Office.Server
{
    public class ServerContext
    {
        private static readonly ServerContext sharedServices = new ServerContext("SharedServices1");

        private readonly string name;

        /// <summary>The search settings (scopes, display groups, schema) of this provider.</summary>
        internal readonly SearchContext Search = new SearchContext();

        private ServerContext(string name)
        {
            this.name = name;
        }

        /// <summary>The shared services provider that serves the site collection.</summary>
        public static ServerContext GetContext(SPSite site)
        {
            return sharedServices;
        }

        /// <summary>The shared services provider of that name, or null where there is none.</summary>
        public static ServerContext GetContext(string sharedResourceProviderName)
        {
            return string.Equals(sharedResourceProviderName, sharedServices.name, StringComparison.OrdinalIgnoreCase) ? sharedServices : null;
        }
    }
}
