// Stand-in for the files part of Microsoft.SharePoint.SPWeb, SPFolder, SPFolderCollection,
// SPListItem and SPList (stubs/): a library's folders, the files in them (items of the library),
// their content approval, and finding a file or folder by URL, in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPWeb
    {
        /// <summary>
        /// The file at an absolute, server-relative or web-relative URL; one whose Exists is false
        /// when there is none.
        /// </summary>
        public SPFile GetFile(string strUrl)
        {
            string path = WebPath(strUrl);
            int slash = path.LastIndexOf('/');
            SPFolder folder = slash < 0 ? null : FindFolder(path.Substring(0, slash));
            return (folder == null ? null : folder.Files.Find(path.Substring(slash + 1))) ?? new SPFile(path);
        }

        /// <summary>
        /// The folder of a list at an absolute, server-relative or web-relative URL; throws when
        /// there is none.
        /// </summary>
        public SPFolder GetFolder(string strUrl)
        {
            SPFolder folder = FindFolder(WebPath(strUrl));
            if (folder == null)
                throw new FileNotFoundException("There is no folder at '" + strUrl + "'.");
            return folder;
        }

        private SPFolder FindFolder(string webPath)
        {
            return Lists.Cast<SPList>().Select(l => l.RootFolder.Find(webPath)).FirstOrDefault(f => f != null);
        }

        private string WebPath(string url)
        {
            string path = ServerPath(url);
            return (path.StartsWith("/") ? path.Substring(ServerRelativeUrl.TrimEnd('/').Length) : path).Trim('/');
        }
    }

    public partial class SPFolder
    {
        private readonly List<SPFolder> subFolders = new List<SPFolder>();

        public SPList ParentList
        {
            get { return web.GetList(ServerRelativeUrl); }
        }

        public SPFileCollection Files
        {
            get { return new SPFileCollection(this); }
        }

        public SPFolderCollection SubFolders
        {
            get { return new SPFolderCollection(this); }
        }

        internal SPFolder AddSubFolder(string name)
        {
            SPFolder folder = new SPFolder(web, Url + "/" + name);
            subFolders.Add(folder);
            return folder;
        }

        /// <summary>
        /// This folder or one below it at a web-relative URL, or null.
        /// </summary>
        internal SPFolder Find(string webPath)
        {
            if (webPath.Equals(Url, StringComparison.OrdinalIgnoreCase))
                return this;
            if (!webPath.StartsWith(Url + "/", StringComparison.OrdinalIgnoreCase))
                return null;
            return subFolders.Select(f => f.Find(webPath)).FirstOrDefault(f => f != null);
        }
    }

    public class SPFolderCollection
    {
        private readonly SPFolder parent;

        internal SPFolderCollection(SPFolder parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Makes a folder of that name in the parent folder.
        /// </summary>
        public SPFolder Add(string strUrl)
        {
            return parent.AddSubFolder(strUrl);
        }
    }

    public partial class SPListItem
    {
        internal readonly SPModerationInformation Moderation = new SPModerationInformation();

        /// <summary>
        /// The file of a library's item; null for other items.
        /// </summary>
        public SPFile File { get; internal set; }

        /// <summary>
        /// The approval state; null where the library has no content approval.
        /// </summary>
        public SPModerationInformation ModerationInformation
        {
            get
            {
                SPDocumentLibrary library = list as SPDocumentLibrary;
                return library != null && library.EnableModeration ? Moderation : null;
            }
        }
    }

    public partial class SPList
    {
        /// <summary>
        /// Whether files get minor (draft) versions before a major one is published.
        /// </summary>
        public bool EnableMinorVersions { get; set; }
    }
}
