using System;
using Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    /// <summary>
    /// Entity for CreateWeb: the sub-web to make under the target web. CreateWeb.IsValid fills in
    /// the nullable values it leaves unset.
    /// </summary>
    [Serializable]
    public class WebInfo : WSSEntityBase
    {
        public string WebName { get; set; }

        /// <summary>The web template, for example "STS#0".</summary>
        public string Template { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        /// <summary>URL of the new web, relative to the target web.</summary>
        public string Url { get; set; }

        public uint? Lcid { get; set; }

        /// <summary>Replace a web that is already at Url.</summary>
        public bool? Overwrite { get; set; }

        public bool? UseUniquePerms { get; set; }
    }
}
