using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    /// <summary>
    /// Entity for CheckInFiles: the files to check in, with one comment and check-in type.
    /// </summary>
    [Serializable]
    public class CheckInFileInfo : WSSEntityBase
    {
        /// <summary>Absolute file URLs; another action (GetFiles) may supply them.</summary>
        public List<string> FileUrls { get; set; }

        public string CheckInComments { get; set; }

        /// <summary>MinorCheckIn, MajorCheckIn or OverwriteCheckIn.</summary>
        public SPCheckinType? CheckInType { get; set; }
    }
}
