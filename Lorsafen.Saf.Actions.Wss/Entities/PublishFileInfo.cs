using System;
using System.Collections.Generic;
using Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    /// <summary>
    /// Entity for PublishFiles: the files to publish as major versions, and whether to approve them.
    /// </summary>
    [Serializable]
    public class PublishFileInfo : WSSEntityBase
    {
        /// <summary>Absolute file URLs; another action (GetFiles) may supply them.</summary>
        public List<string> FileUrls { get; set; }

        /// <summary>PublishFiles.IsValid fills in a default comment when none is given.</summary>
        public string PublishComments { get; set; }

        public bool? Approve { get; set; }
    }
}
