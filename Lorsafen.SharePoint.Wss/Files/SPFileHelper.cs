using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.SharePoint;
using Lorsafen.Utils;

namespace Lorsafen.SharePoint.Wss.Files
{
    /// <summary>
    /// Adds, copies, checks in and out, publishes and approves the files of document libraries.
    /// File URLs are absolute, server-relative or relative to the web.
    /// </summary>
    public class SPFileHelper : WssHelperBase
    {
        private const string STR_ClassName = "SPFileHelper";

        /// <summary>
        /// Uploads the disk file fileDirectory/fileName into the folder; an existing file of that
        /// name is replaced when removeFileIfExist is set, else nothing is added. The disk file is
        /// read first, so a failed read leaves the existing file in place. Returns the
        /// new file's URL relative to the web, or null when nothing was added.
        /// </summary>
        public static string AddFileToList(SPWeb web, string folderUrl, string fileName, string fileDirectory, bool removeFileIfExist)
        {
            ValidationHelper.VerifyObjectArgument(web, "web");
            SPFile existing = GetFile(web, folderUrl, fileName);
            if (existing != null && !removeFileIfExist)
            {
                TraceHelper.TraceWarning(TraceSwitch, STR_ClassName, "The file '{0}' exists already.", existing.Url);
                return null;
            }
            byte[] content = File.ReadAllBytes(Path.Combine(fileDirectory, fileName));
            if (existing != null)
                existing.Delete();
            return web.GetFolder(folderUrl).Files.Add(fileName, content, false).Url;
        }

        /// <summary>
        /// Deletes the file; false when there is none.
        /// </summary>
        public static bool RemoveFileFromList(SPWeb web, string folderUrl, string fileName)
        {
            SPFile file = GetFile(web, folderUrl, fileName);
            if (file == null)
                return false;
            file.Delete();
            return true;
        }

        /// <summary>
        /// The file of that name in the folder, or null.
        /// </summary>
        public static SPFile GetFile(SPWeb web, string folderUrl, string fileName)
        {
            SPFile file = web.GetFile(folderUrl.TrimEnd('/') + "/" + fileName);
            return file.Exists ? file : null;
        }

        public static void ApproveFiles(SPWeb web, List<string> fileUrls, string comments)
        {
            foreach (SPFile file in GetFiles(web, fileUrls))
                file.Approve(comments);
        }

        public static void CheckInFiles(SPWeb web, List<string> fileUrls, string comments, SPCheckinType? checkInType)
        {
            foreach (SPFile file in GetFiles(web, fileUrls))
                file.CheckIn(comments, checkInType.Value);
        }

        public static void CheckOutFiles(SPWeb web, List<string> fileUrls)
        {
            foreach (SPFile file in GetFiles(web, fileUrls))
                file.CheckOut();
        }

        /// <summary>
        /// Publishes each file as a major version (checking in a checked-out one), then approves
        /// it when approve is set and its library has content approval.
        /// </summary>
        public static void PublishFiles(SPWeb web, List<string> fileUrls, string comments, bool approve)
        {
            foreach (SPFile file in GetFiles(web, fileUrls))
            {
                if (file.Level == SPFileLevel.Checkout)
                    file.CheckIn(comments, SPCheckinType.MajorCheckIn);
                else if (file.Level == SPFileLevel.Draft)
                    file.Publish(comments);
                if (approve && file.Item.ModerationInformation != null)
                    file.Approve(comments);
            }
        }

        /// <summary>
        /// Copies a file between absolute URLs, in the same or another web; deleteInSource makes
        /// it a move.
        /// </summary>
        public static void CopyFile(string srcUrl, string destUrl, bool overwrite, bool deleteInSource)
        {
            using (SPSite srcSite = new SPSite(srcUrl))
            using (SPWeb srcWeb = srcSite.OpenWeb())
            using (SPSite destSite = new SPSite(destUrl))
            using (SPWeb destWeb = destSite.OpenWeb())
            {
                SPFile file = GetFiles(srcWeb, new List<string> { srcUrl })[0];
                int slash = destUrl.LastIndexOf('/');
                destWeb.GetFolder(destUrl.Substring(0, slash)).Files.Add(destUrl.Substring(slash + 1), file.OpenBinary(), overwrite);
                if (deleteInSource)
                    file.Delete();
            }
        }

        /// <summary>
        /// The names of the list's files whose name matches the regular expression (all when it is
        /// empty).
        /// </summary>
        public static List<string> GetFileNames(SPWeb web, string listUrl, string filterPattern)
        {
            return FindFiles(web, listUrl, filterPattern).ConvertAll(f => f.Name);
        }

        /// <summary>
        /// The absolute URLs of the files that GetFileNames names.
        /// </summary>
        public static List<string> GetFileUrls(SPWeb web, string listUrl, string filterPattern)
        {
            return FindFiles(web, listUrl, filterPattern).ConvertAll(f => web.Url + "/" + f.Url);
        }

        /// <summary>
        /// Replaces the checked-out copy of each file with the disk file; false when a file is not
        /// checked out (it is left as it is).
        /// </summary>
        public static bool UpdateFileContent(SPWeb web, List<string> fileUrls, string diskFilePath)
        {
            byte[] content = File.ReadAllBytes(diskFilePath);
            return ForCheckedOutFiles(web, fileUrls, file => file.SaveBinary(content));
        }

        /// <summary>
        /// Puts back the checked-in content of each checked-out file, which stays checked out;
        /// false when a file is not checked out.
        /// </summary>
        public static bool RevertToOldFileContent(SPWeb web, List<string> fileUrls, string diskFilePath)
        {
            return ForCheckedOutFiles(web, fileUrls, file =>
            {
                file.UndoCheckOut();
                file.CheckOut();
            });
        }

        private static bool ForCheckedOutFiles(SPWeb web, List<string> fileUrls, System.Action<SPFile> change)
        {
            bool all = true;
            foreach (SPFile file in GetFiles(web, fileUrls))
            {
                if (file.Level == SPFileLevel.Checkout)
                    change(file);
                else
                {
                    TraceHelper.TraceWarning(TraceSwitch, STR_ClassName, "The file '{0}' is not checked out.", file.Url);
                    all = false;
                }
            }
            return all;
        }

        private static List<SPFile> FindFiles(SPWeb web, string listUrl, string filterPattern)
        {
            List<SPFile> files = new List<SPFile>();
            foreach (SPListItem item in web.GetList(listUrl).Items)
            {
                if (item.File != null && (string.IsNullOrEmpty(filterPattern) || Regex.IsMatch(item.File.Name, filterPattern)))
                    files.Add(item.File);
            }
            return files;
        }

        /// <summary>
        /// The files at the URLs; throws when one is not there.
        /// </summary>
        private static List<SPFile> GetFiles(SPWeb web, List<string> fileUrls)
        {
            ValidationHelper.VerifyObjectArgument(web, "web");
            return fileUrls.ConvertAll(url =>
            {
                SPFile file = web.GetFile(url);
                if (!file.Exists)
                    throw new FileNotFoundException("There is no file at '" + url + "'.");
                return file;
            });
        }
    }
}
