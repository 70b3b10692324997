/*
 * A serializable list of DisplayGroup entries, each applied by AddDisplayGroups in turn.
 */
using System;
using System.Collections.Generic;

namespace Lorsafen.SharePoint.Moss.Search
{
    [Serializable]
    public class DisplayGroupCollection : List<DisplayGroup>
    {
    }
}
