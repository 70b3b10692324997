using System;
using System.Collections.Generic;

namespace Lorsafen.SharePoint.Moss.Search
{
    /// <summary>
    /// Scopes of a configuration, created in list order.
    /// </summary>
    [Serializable]
    public class SearchScopeCollection : List<SearchScope>
    {
    }
}
