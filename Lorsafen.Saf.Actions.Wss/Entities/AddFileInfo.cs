using System;
using Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    /// <summary>
    /// Entity for AddFile: the disk file to upload and the library folder it goes to. AddFile
    /// writes FileUrl, ListName and ListItemID back for later actions.
    /// </summary>
    [Serializable]
    public class AddFileInfo : WSSEntityBase
    {
        /// <summary>The folder, for example "Shared Documents" (relative to the target web).</summary>
        public string FolderUrl { get; set; }

        public string FileName { get; set; }

        /// <summary>The disk folder that holds FileName.</summary>
        public string FileDirectory { get; set; }

        /// <summary>Replace a file of that name in the folder; else an existing file fails the step.</summary>
        public bool RemoveFileIfExist { get; set; }

        /// <summary>Output: the added file's URL relative to the target web.</summary>
        public string FileUrl { get; set; }

        /// <summary>Output: the title of the library that holds the file.</summary>
        public string ListName { get; set; }

        /// <summary>Output: the ID of the file's item in that library.</summary>
        public int ListItemID { get; set; }
    }
}
