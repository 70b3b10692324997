// Stand-in for Microsoft.Office.Server.Search.Query.ScopeNotFoundException (stubs/): thrown where a
// search scope is looked up by a name that does not exist.
using System;

namespace Microsoft.Office.Server.Search.Query
{
    public class ScopeNotFoundException : Exception
    {
        public ScopeNotFoundException(string message)
            : base(message)
        {
        }
    }
}
