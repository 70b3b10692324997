/*
 * Runs each content migration action in Do mode through the shared helpers of
 * ListsAndColumnsTests, then checks both the package XML it wrote and the SharePoint objects it
 * changed. Every action markup carries an ImportSettings or ExportSettings object whose
 * FileLocation is the instance's folder. Export and import steps in one run therefore meet at the
 * same package file, and Cleanup deletes that folder after each test.
 */
namespace Lorsafen.Saf.Agent.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Lorsafen.Saf.Engine;
    using Microsoft.SharePoint;
    using Microsoft.VisualStudio.TestTools.UnitTesting;

    /// <summary>
    /// The content migration actions through the agent's service class: packages are written to a
    /// folder of the test's own under the temp folder, on a site collection of each test's own.
    /// </summary>
    [TestClass]
    public class ContentMigrationTests
    {
        /// <summary>
        /// MSTest makes a new instance for each test method, so this initializer gives each test
        /// its own folder name; the N format yields 32 hex digits with no hyphens.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "saf-cmp-" + Guid.NewGuid().ToString("N"));

        [TestCleanup]
        public void Cleanup()
        {
            // A test whose actions wrote nothing can leave no folder, and Directory.Delete throws
            // on a missing one; true also deletes the package files inside.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>An action of one entity, whose ExportSettings or ImportSettings name the package file.</summary>
        private string Action(string action, string entity, string file, params string[] properties)
        {
            // BaseFileName is the only settings property here, and Package later reads the file at
            // folder plus that name.
            return Action(action, entity, new[] { "BaseFileName", file }, properties);
        }

        /// <summary>An action of one entity, whose ExportSettings or ImportSettings hold the folder and these properties.</summary>
        private string Action(string action, string entity, string[] settingsProperties, params string[] properties)
        {
            // Chosen by the entity's name: ListItemImportSettings gives ImportSettings, while
            // ListExportSettings and the other export entities give ExportSettings.
            string settings = entity.Contains("Import") ? "ImportSettings" : "ExportSettings";
            // FileLocation comes first, then the caller's pairs; ListsAndColumnsTests.Properties
            // turns all of them into property markup inside an object of the settings type.
            string settingsObject = "<object type=\"Lorsafen.SharePoint.Wss.ContentMigration." + settings + ", Lorsafen.SharePoint.Wss\">" +
                ListsAndColumnsTests.Properties(new[] { "FileLocation", folder }.Concat(settingsProperties).ToArray()) + "</object>";
            // The settings object becomes the value of the property named after settings, ahead of
            // the entity's own pairs.
            return ListsAndColumnsTests.Action(action, entity, new[] { settings, settingsObject }.Concat(properties).ToArray());
        }

        private static ProcessStatus Run(string url, params string[] actions)
        {
            return ListsAndColumnsTests.Run(url, ProcessMode.Do, actions).Status;
        }

        private static SPWeb TeamSiteWithTasks(string url)
        {
            SPWeb web = new SPSite(url).OpenWeb();
            // Hours is set to the title's length, so first gets 5 and second gets 6.
            foreach (string title in new[] { "first", "second" })
            {
                SPListItem item = web.Lists["Tasks"].Items.Add();
                item["Title"] = title;
                item["Hours"] = title.Length;
                item.Update();
            }
            return web;
        }

        private XElement Package(string file)
        {
            return XElement.Load(Path.Combine(folder, file));
        }

        [TestMethod]
        public void ExportListThenImportListItemCopiesTheItemsIntoAnotherWebsList()
        {
            SPWeb source = TeamSiteWithTasks("http://migration-list");
            // The sub-web uses the same template as the source, and the import relies on it having
            // its own Tasks list.
            SPWeb target = source.Webs.Add("copy", "Copy", string.Empty, 1033, "STS#0", false, false);

            Assert.AreEqual(ProcessStatus.Success, Run(source.Url,
                Action("ExportList", "ListExportSettings", "tasks.xml", "SiteUrl", source.Url, "ListName", "Tasks"),
                Action("ImportListItem", "ListItemImportSettings", "tasks.xml", "SiteUrl", target.Url, "ListName", "Tasks")));

            // The package holds both items as ListItem elements under its root.
            Assert.AreEqual(2, Package("tasks.xml").Elements("ListItem").Count());
            SPListItemCollection items = target.Lists["Tasks"].Items;
            Assert.AreEqual(2, items.Count);
            Assert.AreEqual("first", items[0].Title);
            // The second item's title, second, is six letters long.
            Assert.AreEqual(6, items[1]["Hours"]);
            // Export leaves the source list's two items in place.
            Assert.AreEqual(2, source.Lists["Tasks"].ItemCount);
        }

        [TestMethod]
        public void ImportListItemWithMakeInternalLinksRelativeMakesTheItemsLinksServerRelative()
        {
            SPWeb source = TeamSiteWithTasks("http://migration-links");
            SPWeb target = source.Webs.Add("copy", "Copy", string.Empty, 1033, "STS#0", false, false);
            // Gives the first item a link written with the source site's absolute URL.
            source.Lists["Tasks"].Items[0]["Body"] = "See http://migration-links/Lists/Tasks/AllItems.aspx";

            Assert.AreEqual(ProcessStatus.Success, Run(source.Url,
                Action("ExportList", "ListExportSettings", "tasks.xml", "SiteUrl", source.Url, "ListName", "Tasks"),
                Action("ImportListItem", "ListItemImportSettings", new[] { "BaseFileName", "tasks.xml", "MakeInternalLinksRelative", "true" },
                    "SiteUrl", target.Url, "ListName", "Tasks")));

            // With MakeInternalLinksRelative the host part is gone, and only the server-relative
            // path remains.
            Assert.AreEqual("See /Lists/Tasks/AllItems.aspx", target.Lists["Tasks"].Items[0]["Body"]);
        }

        [TestMethod]
        public void ExportListItemWritesOnlyThatItem()
        {
            SPWeb web = TeamSiteWithTasks("http://migration-item");

            Assert.AreEqual(ProcessStatus.Success, Run(web.Url,
                Action("ExportListItem", "ListItemExportSettings", "item.xml", "ListName", "Tasks", "ListItemId", "2")));

            XElement item = Package("item.xml").Elements("ListItem").Single();
            Assert.AreEqual("/Lists/Tasks/2_.000", (string)item.Attribute("SourceUrl"));
            Assert.AreEqual("second", item.Elements("Field").Single(f => (string)f.Attribute("Name") == "Title").Value);
        }

        [TestMethod]
        public void ExportWebTakesTheSubWebsUnlessIgnoreSubWebs()
        {
            SPWeb web = TeamSiteWithTasks("http://migration-web");
            web.Webs.Add("sub", "Sub", string.Empty, 1033, "STS#0", false, false);

            // Both exports run in one process on the same web and differ only in IgnoreSubWebs.
            Assert.AreEqual(ProcessStatus.Success, Run(web.Url,
                Action("ExportWeb", "WebExportSettings", "all.xml"),
                Action("ExportWeb", "WebExportSettings", "own.xml", "IgnoreSubWebs", "true")));

            XElement all = Package("all.xml").Element("Web");
            // The sub-web appears as a Web element nested in the package's top Web element, next
            // to the Tasks list with both its items.
            Assert.AreEqual("Sub", (string)all.Element("Web").Attribute("Title"));
            Assert.AreEqual(2, all.Elements("List").Single(l => (string)l.Attribute("Title") == "Tasks").Elements("ListItem").Count());
            Assert.IsNull(Package("own.xml").Element("Web").Element("Web"));
        }

        [TestMethod]
        public void AListThatIsNotThereIsAnErrorAndWritesNoPackage()
        {
            // A list name the web lacks makes the run an error, and no package file is left in the
            // folder.
            Assert.AreEqual(ProcessStatus.Error, Run("http://migration-missing",
                Action("ExportList", "ListExportSettings", "none.xml", "ListName", "Missing")));
            Assert.IsFalse(File.Exists(Path.Combine(folder, "none.xml")));
        }
    }
}
