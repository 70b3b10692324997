/*
 * A serializable list of DisplayScope entries, adding no members beyond List.
 */
using System;
using System.Collections.Generic;

namespace Lorsafen.SharePoint.Moss.Search
{
    [Serializable]
    public class DisplayScopesCollection : List<DisplayScope>
    {
    }
}
