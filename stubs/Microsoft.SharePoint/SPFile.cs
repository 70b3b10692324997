// Stand-in for Microsoft.SharePoint.SPFile, SPFileCollection, SPCheckinType, SPFileLevel,
// SPModerationInformation and SPModerationStatusType (stubs/): a file of a library is an item of it
// that holds the file's content, its version number, check-out and content approval, in memory.
using System;
using System.Linq;

namespace Microsoft.SharePoint
{
    public enum SPCheckinType
    {
        MinorCheckIn = 0,
        MajorCheckIn = 1,
        OverwriteCheckIn = 2
    }

    public enum SPFileLevel
    {
        Published = 1,
        Draft = 2,
        Checkout = 255
    }

    public enum SPModerationStatusType
    {
        Approved = 0,
        Pending = 2,
        Draft = 3
    }

    /// <summary>
    /// The content approval state of an item of a library with EnableModeration set.
    /// </summary>
    public class SPModerationInformation
    {
        public SPModerationStatusType Status { get; set; }

        public string Comment { get; set; }
    }

    public partial class SPFile
    {
        private readonly string missingUrl;
        private readonly SPFolder folder;
        private readonly SPListItem item;
        private byte[] content;
        private byte[] checkedInContent;
        private int majorVersion;
        private int minorVersion;
        private bool checkedOut;

        /// <summary>
        /// A file that is not there: only Exists and Url may be asked.
        /// </summary>
        internal SPFile(string webRelativeUrl)
        {
            missingUrl = webRelativeUrl;
        }

        internal SPFile(SPFolder folder, SPListItem item)
        {
            this.folder = folder;
            this.item = item;
        }

        /// <summary>
        /// Whether the file is in its library (false once deleted).
        /// </summary>
        public bool Exists
        {
            get { return item != null && item.ParentList.ItemStore.Contains(item); }
        }

        public string Name
        {
            get { return (string)item["FileLeafRef"]; }
        }

        /// <summary>
        /// The file's URL relative to its web.
        /// </summary>
        public string Url
        {
            get { return item == null ? missingUrl : folder.Url + "/" + Name; }
        }

        public SPListItem Item
        {
            get { return item; }
        }

        public SPFolder ParentFolder
        {
            get { return folder; }
        }

        public SPFileLevel Level
        {
            get { return checkedOut ? SPFileLevel.Checkout : minorVersion > 0 ? SPFileLevel.Draft : SPFileLevel.Published; }
        }

        /// <summary>
        /// The current version, "major.minor".
        /// </summary>
        public string UIVersionLabel
        {
            get { return majorVersion + "." + minorVersion; }
        }

        public string CheckInComment { get; private set; }

        /// <summary>
        /// The content: the checked-out copy while the file is checked out.
        /// </summary>
        public byte[] OpenBinary()
        {
            return content;
        }

        /// <summary>
        /// Replaces the checked-out copy; a file that is not checked out gets a new version.
        /// </summary>
        public void SaveBinary(byte[] file)
        {
            if (checkedOut)
                content = file;
            else
                AddVersion(!item.ParentList.EnableMinorVersions, file, null);
        }

        public void CheckOut()
        {
            Require(!checkedOut, "is checked out already");
            checkedOut = true;
        }

        /// <summary>
        /// Checks the copy in as a new minor or major version, or over the current one; a minor
        /// check-in makes a major version where the library keeps no minor versions.
        /// </summary>
        public void CheckIn(string comment, SPCheckinType checkinType)
        {
            Require(checkedOut, "is not checked out");
            checkedOut = false;
            if (checkinType == SPCheckinType.OverwriteCheckIn)
            {
                checkedInContent = content;
                CheckInComment = comment;
            }
            else
            {
                AddVersion(checkinType == SPCheckinType.MajorCheckIn || !item.ParentList.EnableMinorVersions, content, comment);
            }
        }

        /// <summary>
        /// Drops the checked-out copy and the check-out.
        /// </summary>
        public void UndoCheckOut()
        {
            Require(checkedOut, "is not checked out");
            checkedOut = false;
            content = checkedInContent;
        }

        /// <summary>
        /// Makes the current minor version the next major version.
        /// </summary>
        public void Publish(string comment)
        {
            Require(!checkedOut && minorVersion > 0, "has no checked-in minor version to publish");
            AddVersion(true, content, comment);
        }

        public void Approve(string comment)
        {
            SPModerationInformation moderation = item.ModerationInformation;
            Require(moderation != null, "is in a library without content approval");
            moderation.Status = SPModerationStatusType.Approved;
            moderation.Comment = comment;
        }

        public void Delete()
        {
            item.Delete();
        }

        /// <summary>
        /// A new major version waits for approval, a new minor version is a draft.
        /// </summary>
        internal void AddVersion(bool major, byte[] file, string comment)
        {
            if (major)
            {
                majorVersion++;
                minorVersion = 0;
            }
            else
            {
                minorVersion++;
            }
            content = checkedInContent = file;
            CheckInComment = comment;
            item.Moderation.Status = major ? SPModerationStatusType.Pending : SPModerationStatusType.Draft;
        }

        private void Require(bool condition, string fault)
        {
            if (!condition)
                throw new InvalidOperationException("The file '" + Url + "' " + fault + ".");
        }
    }

    /// <summary>
    /// The files of a folder (not those of its sub-folders).
    /// </summary>
    public class SPFileCollection
    {
        private readonly SPFolder folder;

        internal SPFileCollection(SPFolder folder)
        {
            this.folder = folder;
        }

        internal SPFile Find(string name)
        {
            return folder.ParentList.ItemStore.Select(i => i.File)
                .FirstOrDefault(f => f != null && f.ParentFolder == folder && f.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Adds a file by its name in the folder; a file of that name gets a new version when
        /// overWrite is set, else it is an error.
        /// </summary>
        public SPFile Add(string urlOfFile, byte[] file, bool overWrite)
        {
            SPList list = folder.ParentList;
            SPFile existing = Find(urlOfFile);
            if (existing != null)
            {
                if (!overWrite)
                    throw new InvalidOperationException("A file named '" + urlOfFile + "' exists already in '" + folder.Url + "'.");
                existing.SaveBinary(file);
                return existing;
            }
            SPListItem item = list.Items.Add();
            item["FileLeafRef"] = urlOfFile;
            item.File = new SPFile(folder, item);
            item.File.AddVersion(!list.EnableMinorVersions, file, null);
            item.Update();
            return item.File;
        }
    }
}
