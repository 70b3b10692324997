using System;
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;
using Lorsafen.Saf.Engine;
using Lorsafen.SharePoint.SharedWebParts.Entities;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    /// <summary>
    /// Entity for AddWebParts: the web parts to add to one zone of the page, and whether to empty
    /// the zone first.
    /// </summary>
    [Serializable]
    public class WebPartZoneInfo : WSSEntityBase
    {
        public List<WebPartInfo> WebParts { get; set; }

        public string ZoneId { get; set; }

        /// <summary>AddWebParts reads it with .Value: it must be given.</summary>
        public bool? ClearZone { get; set; }

        public PersonalizationScope PersonalizationScope { get; set; }
    }
}
