/*
 * Runs the file actions in Do or Undo mode through the helpers of ListsAndColumnsTests, imported
 * with using static so that Action and ActionOfMarkup are called without the class name. Files are
 * then read back through new SPSite objects. Disk files for AddFile and UpdateFileContent go to
 * one temp folder shared by all tests, and lists of file URLs are passed as string list markup
 * built by List. Several tests chain actions so that later ones read values that earlier ones
 * wrote back.
 */
namespace Lorsafen.Saf.Agent.Tests
{
    using System.IO;
    using System.Text;
    using Lorsafen.Saf.Engine;
    using Microsoft.SharePoint;
    using Microsoft.VisualStudio.TestTools.UnitTesting;
    using static Lorsafen.Saf.Agent.Tests.ListsAndColumnsTests;

    /// <summary>
    /// The file actions through the agent's service class, on the "Shared Documents" library of a
    /// team site of the SharePoint stand-in (one site collection per test), with disk files of their own.
    /// </summary>
    [TestClass]
    public class FileTests
    {
        /// <summary>
        /// One folder for every test, never deleted; DiskFile overwrites any file of the same name.
        /// </summary>
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "Lorsafen.Saf.Agent.Tests.Files");

        private static string List(params string[] values)
        {
            // Puts closing and opening value tags between the values, so List("a", "b") gives a
            // string list holding two value elements, a then b, and one value gives one value
            // element.
            return "<list element-type=\"string\"><value>" + string.Join("</value><value>", values) + "</value></list>";
        }

        private static ProcessStatus Run(string url, ProcessMode mode, params string[] actions)
        {
            // Keeps only the status of the run.
            return ListsAndColumnsTests.Run(url, mode, actions).Status;
        }

        /// <summary>
        /// The team site's library, with minor versions and content approval as asked.
        /// </summary>
        private static SPDocumentLibrary Library(string url, bool minorVersions, bool moderation)
        {
            // The cast is needed because Lists returns SPList; the two flags then set minor
            // versions and content approval.
            SPDocumentLibrary library = (SPDocumentLibrary)new SPSite(url).OpenWeb().Lists["Shared Documents"];
            library.EnableMinorVersions = minorVersions;
            library.EnableModeration = moderation;
            return library;
        }

        private static string DiskFile(string name, string text)
        {
            // Does nothing when the folder already exists.
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, name), text);
            return Path.Combine(Folder, name);
        }

        private static string Text(SPFile file)
        {
            // File.WriteAllText writes UTF-8 without a byte order mark, so text written by
            // DiskFile reads back unchanged.
            return Encoding.UTF8.GetString(file.OpenBinary());
        }

        private static SPFile GetFile(string url, string webRelativeUrl)
        {
            // Opens the web at url and looks up the file by a URL relative to that web.
            return new SPSite(url).OpenWeb().GetFile(webRelativeUrl);
        }

        [TestMethod]
        public void AddFileReplacesAFileOnlyWithRemoveFileIfExistAndUndoDeletesIt()
        {
            const string url = "http://files-add";
            DiskFile("a.txt", "one");
            string add = Action("AddFile", "AddFileInfo", "FolderUrl", "Shared Documents", "FileName", "a.txt", "FileDirectory", Folder);

            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Do, add));
            SPFile file = GetFile(url, "Shared Documents/a.txt");
            Assert.AreEqual("one", Text(file));
            Assert.AreEqual("Shared Documents", file.Item.ParentList.Title);

            DiskFile("a.txt", "two");
            // The file is already there and RemoveFileIfExist is unset, so the step fails and the
            // content stays one.
            Assert.AreEqual(ProcessStatus.Error, Run(url, ProcessMode.Do, add));
            Assert.AreEqual("one", Text(GetFile(url, "Shared Documents/a.txt")));
            // Inserts RemoveFileIfExist just before the closing tags, which depends on the entity
            // markup ending with a closing object tag followed by a closing list tag.
            string replace = add.Replace("</object></list>", "<property name=\"RemoveFileIfExist\" value=\"true\"/></object></list>");
            // A disk folder that does not exist fails the step, and the file already in the
            // library is kept.
            Assert.AreEqual(ProcessStatus.Error, Run(url, ProcessMode.Do, replace.Replace(Folder, Folder + "-missing")));
            Assert.AreEqual("one", Text(GetFile(url, "Shared Documents/a.txt")));
            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Do, replace));
            Assert.AreEqual("two", Text(GetFile(url, "Shared Documents/a.txt")));

            // Undo of the add markup deletes the file, even after the replacing run.
            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Undo, add));
            Assert.IsFalse(GetFile(url, "Shared Documents/a.txt").Exists);
        }

        [TestMethod]
        public void LaterActionsReadWhatAddFileAndGetFilesWriteBack()
        {
            const string url = "http://files-variables";
            SPDocumentLibrary library = Library(url, true, true);
            // Gives CopyFile an existing Archive folder to copy into.
            library.RootFolder.SubFolders.Add("Archive");
            DiskFile("report.txt", "report");

            // A #{name} value on an output property stores what the action writes back in a
            // variable, and @{name} reads it in a later action. Here those are the added file's
            // URL, the library title and item ID 1, which names the copy Archive/1.txt.
            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Do,
                Action("AddFile", "AddFileInfo", "FolderUrl", "Shared Documents", "FileName", "report.txt", "FileDirectory", Folder,
                    "FileUrl", "#{added}", "ListName", "#{library}", "ListItemID", "#{itemId}"),
                Action("CopyFile", "CopyFileInfo", "SourceFileUrl", url + "/@{added}", "DestinationFileUrl", url + "/Shared Documents/Archive/@{itemId}.txt",
                    "OverwriteInDestination", "false", "OverwriteInSource", "true", "DeleteInSource", "false"),
                Action("GetFiles", "ListFileInfo", "ListUrl", url + "/@{library}", "FilterPattern", "^rep", "FileUrls", "#{urls}"),
                Action("PublishFiles", "PublishFileInfo", "FileUrls", "@{urls}", "Approve", "true")));

            SPFile report = GetFile(url, "Shared Documents/report.txt");
            // PublishFiles with Approve published the file that GetFiles found as version 1.0 and
            // approved it.
            Assert.AreEqual("1.0", report.UIVersionLabel);
            Assert.AreEqual(SPModerationStatusType.Approved, report.Item.ModerationInformation.Status);
            SPFile copy = GetFile(url, "Shared Documents/Archive/1.txt");
            Assert.AreEqual("report", Text(copy));
            // The copy is still a draft, so the file URLs handed to PublishFiles did not include
            // it.
            Assert.AreEqual(SPFileLevel.Draft, copy.Level);
        }

        [TestMethod]
        public void CheckInFilesChecksInWithTheTypeAndUndoChecksThemOutAgain()
        {
            const string url = "http://files-checkin";
            // A zero-byte file in a library with minor versions, checked out before the action
            // runs.
            SPFile file = Library(url, true, false).RootFolder.Files.Add("a.txt", new byte[0], false);
            file.CheckOut();
            string checkIn = Action("CheckInFiles", "CheckInFileInfo", "FileUrls", List(url + "/Shared Documents/a.txt"),
                "CheckInComments", "checked", "CheckInType", "MajorCheckIn");

            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Do, checkIn));
            // MajorCheckIn gives version 1.0 and the published level.
            Assert.AreEqual("1.0", file.UIVersionLabel);
            Assert.AreEqual("checked", file.CheckInComment);
            Assert.AreEqual(SPFileLevel.Published, file.Level);

            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Undo, checkIn));
            // Undo leaves the file checked out again.
            Assert.AreEqual(SPFileLevel.Checkout, file.Level);
        }

        [TestMethod]
        public void UpdateFileContentChangesOnlyCheckedOutFilesAndUndoPutsBackTheContent()
        {
            const string url = "http://files-update";
            SPFileCollection files = Library(url, false, false).RootFolder.Files;
            SPFile draft = files.Add("draft.txt", Encoding.UTF8.GetBytes("old"), false);
            SPFile other = files.Add("other.txt", Encoding.UTF8.GetBytes("old"), false);
            // Only draft is checked out; other stays checked in.
            draft.CheckOut();
            string disk = DiskFile("new.txt", "new");

            string update = Action("UpdateFileContent", "ListFileInfo", "FileUrls", List(url + "/Shared Documents/draft.txt"), "DiskFilePath", disk);
            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Do, update));
            Assert.AreEqual("new", Text(draft));
            // Undo puts back the old content and keeps the file checked out.
            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Undo, update));
            Assert.AreEqual("old", Text(draft));
            Assert.AreEqual(SPFileLevel.Checkout, draft.Level);

            // A file that is not checked out fails the step and keeps its content.
            Assert.AreEqual(ProcessStatus.Error, Run(url, ProcessMode.Do, update.Replace("draft.txt", "other.txt")));
            Assert.AreEqual("old", Text(other));
        }

        [TestMethod]
        public void ApproveFilesApprovesWithTheComment()
        {
            const string url = "http://files-approve";
            SPFile file = Library(url, false, true).RootFolder.Files.Add("a.txt", new byte[0], false);
            // With content approval on, a new file starts as pending.
            Assert.AreEqual(SPModerationStatusType.Pending, file.Item.ModerationInformation.Status);

            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Do, Action("ApproveFiles", "ApproveFileInfo",
                "FileUrls", List(url + "/Shared Documents/a.txt"), "ApproveComments", "fine")));
            Assert.AreEqual(SPModerationStatusType.Approved, file.Item.ModerationInformation.Status);
            Assert.AreEqual("fine", file.Item.ModerationInformation.Comment);
        }

        [TestMethod]
        public void CopyFileMovesAFileToAnotherWebAndUndoMovesItBack()
        {
            const string url = "http://files-copy";
            Library(url, false, false).RootFolder.Files.Add("a.txt", Encoding.UTF8.GetBytes("moved"), false);
            // A sub-web named team, with its own Shared Documents library, to move the file into.
            new SPSite(url).RootWeb.Webs.Add("team", "Team", string.Empty, 1033, "STS#0", false, false);
            // DeleteInSource set to true makes the copy a move.
            string move = Action("CopyFile", "CopyFileInfo", "SourceFileUrl", url + "/Shared Documents/a.txt",
                "DestinationFileUrl", url + "/team/Shared Documents/b.txt",
                "OverwriteInDestination", "false", "OverwriteInSource", "false", "DeleteInSource", "true");

            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Do, move));
            Assert.IsFalse(GetFile(url, "Shared Documents/a.txt").Exists);
            Assert.AreEqual("moved", Text(GetFile(url + "/team", "Shared Documents/b.txt")));
            // Running the same move again fails.
            Assert.AreEqual(ProcessStatus.Error, Run(url, ProcessMode.Do, move));
            // Dropping the OverwriteInDestination property gives Invalid rather than Error.
            Assert.AreEqual(ProcessStatus.Invalid, Run(url, ProcessMode.Do, move.Replace("<property name=\"OverwriteInDestination\" value=\"false\"/>", "")));

            // Undo moves the file back and removes it from the sub-web.
            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Undo, move));
            Assert.AreEqual("moved", Text(GetFile(url, "Shared Documents/a.txt")));
            Assert.IsFalse(GetFile(url + "/team", "Shared Documents/b.txt").Exists);

            // The same entity in element form, with the strings as attributes and the three flags
            // as child elements; this copy stays in one library and keeps the source.
            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Do, ActionOfMarkup("CopyFile", "CopyFileInfo",
                "<CopyFileInfo SourceFileUrl=\"" + url + "/Shared Documents/a.txt\" DestinationFileUrl=\"" + url + "/Shared Documents/c.txt\">" +
                "<OverwriteInDestination>false</OverwriteInDestination><OverwriteInSource>false</OverwriteInSource>" +
                "<DeleteInSource>false</DeleteInSource></CopyFileInfo>")));
            Assert.AreEqual("moved", Text(GetFile(url, "Shared Documents/c.txt")));
        }
    }
}
