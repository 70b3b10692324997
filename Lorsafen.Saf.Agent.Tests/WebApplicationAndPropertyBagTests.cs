/*
 * Tests the web application steps and the property bag step by building action XML, running it
 * through the shared Run helper and looking up what the farm holds afterwards. Create builds a
 * whole CreateWebApplication action from a port. Every name it derives (app pool, database, root
 * folder and title) carries that port, so each test's web application is distinct. A Run call can
 * take several actions, and the extend test passes the create and extend actions together.
 */
namespace Lorsafen.Saf.Agent.Tests
{
    using System;
    using System.IO;
    using Lorsafen.Saf.Engine;
    using Lorsafen.Saf.Engine.Report;
    using Lorsafen.Utils;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Administration;
    using Microsoft.VisualStudio.TestTools.UnitTesting;
    using static Lorsafen.Saf.Agent.Tests.ListsAndColumnsTests;

    /// <summary>
    /// Runs CreateWebApplication, ExtendWebApplication and EnsurePropertyBagItems through the agent's
    /// service class and reads the in-memory farm afterwards. Each test uses ports of its own.
    /// </summary>
    [TestClass]
    public class WebApplicationAndPropertyBagTests
    {
        /// <summary>
        /// Unlike the imported Action, this takes several entities, each a ready string of property
        /// elements, and wraps each one in its own object of the entity type. For example, two
        /// entities give two object elements in the list, and no entities give an empty list.
        /// </summary>
        private static string Action(string action, string entity, params string[] entities)
        {
            string list = "";
            foreach (string properties in entities)
                list += "<object type=\"Entity." + entity + "\">" + properties + "</object>";
            return "<object type=\"Action." + action + "\"><property name=\"EntityList\"><list>" + list + "</list></property></object>";
        }

        /// <summary>
        /// For port 3411 this gives app pool Pool3411, database WSS_Content_3411, root folder
        /// wa3411 under the temp path and the name "Test 3411", all on host wa.test.
        /// </summary>
        private static string Create(int port, string overwrite)
        {
            return Action("CreateWebApplication", "WebApplicationInfo", Properties("Port", port.ToString(), "HostHeader", "wa.test",
                "AppPoolId", "Pool" + port, "AppPoolUserName", "svc", "AppPoolPassword", "pw", "DatabaseName", "WSS_Content_" + port,
                "RootDirectory", Path.Combine(Path.GetTempPath(), "wa" + port), "WebAppName", "Test " + port, "Overwrite", overwrite));
        }

        /// <summary>
        /// Returns null when no web application answers at the URL, which the undo checks rely on.
        /// </summary>
        private static SPWebApplication Lookup(string url)
        {
            return SPWebApplication.Lookup(new Uri(url));
        }

        [TestMethod]
        public void CreateWebApplicationMakesItAtItsUrlAndUndoDeletesIt()
        {
            // The macro runs against localhost, while the web application it creates lives at its
            // own host and port.
            Assert.AreEqual(ProcessStatus.Success, Run("http://localhost", ProcessMode.Do, Create(3411, "true")).Status);

            // The lookup URL carries a path below the root and still finds the web application by
            // its host and port.
            SPWebApplication webApp = Lookup("http://wa.test:3411/sites/any");
            Assert.AreEqual("Test 3411", webApp.Name);
            SPIisSettings site = webApp.IisSettings[SPUrlZone.Default];
            Assert.AreEqual(Path.Combine(Path.GetTempPath(), "wa3411"), site.Path.FullName);
            Assert.AreEqual(3411, site.ServerBinding.Port);
            Assert.AreEqual("wa.test", site.ServerBinding.HostHeader);
            Assert.IsTrue(site.UseNtlm);
            Assert.IsFalse(site.AllowAnonymous);
            // Each content database must have the derived name and sit on the content service's
            // default database instance.
            foreach (SPContentDatabase database in webApp.ContentDatabases)
            {
                Assert.AreEqual("WSS_Content_3411", database.Name);
                Assert.AreEqual(SPWebService.ContentService.DefaultDatabaseInstance.NormalizedDataSource, database.NormalizedDataSource);
            }

            Assert.AreEqual(ProcessStatus.Success, Run("http://localhost", ProcessMode.Undo, Create(3411, "true")).Status);
            Assert.IsNull(Lookup("http://wa.test:3411"));
        }

        [TestMethod]
        public void AnExistingWebApplicationIsSkippedWithoutOverwriteAndReplacedWithIt()
        {
            Run("http://localhost", ProcessMode.Do, Create(3412, "false"));
            SPWebApplication first = Lookup("http://wa.test:3412");

            // Without Overwrite, the second create is skipped and the farm keeps the very same
            // object.
            Assert.AreEqual(ProcessStatus.Skip, Run("http://localhost", ProcessMode.Do, Create(3412, "false")).Status);
            Assert.AreSame(first, Lookup("http://wa.test:3412"));

            // With Overwrite, the web application is replaced, so the lookup returns a new object.
            Assert.AreEqual(ProcessStatus.Success, Run("http://localhost", ProcessMode.Do, Create(3412, "true")).Status);
            Assert.AreNotSame(first, Lookup("http://wa.test:3412"));
        }

        [TestMethod]
        public void ExtendWebApplicationAddsAZoneAndUndoRemovesIt()
        {
            string root = Path.Combine(Path.GetTempPath(), "internet3414");
            // The extension names its parent web application by URL. It adds an Internet zone on
            // port 3414 with its own host header, root folder and load-balanced URL.
            string extend = Action("ExtendWebApplication", "ExtendedWebApplicationInfo", Properties("WebAppUrl", "http://wa.test:3413",
                "WebAppName", "Internet 3414", "HostHeader", "internet.test", "Port", "3414", "LoadBalancedUrl", "http://www.wa.test",
                "RootDirectory", root, "UrlZone", "Internet"));

            // Both actions go in one run, so the extension finds the web application that the
            // first action has just created.
            Assert.AreEqual(ProcessStatus.Success, Run("http://localhost", ProcessMode.Do, Create(3413, "false"), extend).Status);

            SPWebApplication webApp = Lookup("http://wa.test:3413");
            SPIisSettings site = webApp.IisSettings[SPUrlZone.Internet];
            Assert.AreEqual(root, site.Path.FullName);
            Assert.AreEqual(3414, site.ServerBinding.Port);
            Assert.AreEqual("internet.test", site.ServerBinding.HostHeader);
            // The load-balanced URL resolves to the same web application object.
            Assert.AreSame(webApp, Lookup("http://www.wa.test/"));

            // Only the extension is undone, so the Default zone and the web application itself
            // stay.
            Assert.AreEqual(ProcessStatus.Success, Run("http://localhost", ProcessMode.Undo, extend).Status);
            Assert.IsFalse(webApp.IisSettings.ContainsKey(SPUrlZone.Internet));
            Assert.IsTrue(webApp.IisSettings.ContainsKey(SPUrlZone.Default));
            Assert.IsNull(Lookup("http://www.wa.test"));
        }

        [TestMethod]
        public void EnsurePropertyBagItemsWritesEachScopeToItsOwnBag()
        {
            // Each entity writes one key whose value is the scope name followed by " value"; for
            // example, Farm gives farm.key with the value "Farm value".
            Func<string, string, string> entity = (scope, key) => "<property name=\"Scope\" value=\"" + scope + "\"/>" +
                "<property name=\"KeyValuePairs\"><dictionary><entry key=\"" + key + "\" value=\"" + scope + " value\"/></dictionary></property>";

            MacroReport report = Run("http://bag.test:3415/sites/none", ProcessMode.Do, Action("EnsurePropertyBagItems", "PropertyBagInfo",
                entity("Web", "web.key"), entity("Site", "site.key"), entity("WebApplication", "app.key"), entity("Farm", "farm.key")));

            Assert.AreEqual(ProcessStatus.Success, report.Status);
            SPWeb web = new SPSite("http://bag.test:3415").RootWeb;
            SPWebApplication webApp = Lookup("http://bag.test:3415");
            // Values are stored serialized, so each one is deserialized back to a string before
            // comparing.
            Assert.AreEqual("Web value", SerialisationHelper.Deserialize<string>((string)web.AllProperties["web.key"]));
            // The Site-scope key is also read from the root web's AllProperties.
            Assert.AreEqual("Site value", SerialisationHelper.Deserialize<string>((string)web.AllProperties["site.key"]));
            Assert.AreEqual("WebApplication value", SerialisationHelper.Deserialize<string>((string)webApp.Properties["app.key"]));
            Assert.AreEqual("Farm value", SerialisationHelper.Deserialize<string>((string)SPFarm.Local.Properties["farm.key"]));
            // These negative checks show that each key went to its own bag only.
            Assert.IsFalse(web.AllProperties.ContainsKey("app.key") || web.AllProperties.ContainsKey("farm.key"));
            Assert.IsFalse(webApp.Properties.ContainsKey("web.key") || webApp.Properties.ContainsKey("farm.key"));
            Assert.IsFalse(SPFarm.Local.Properties.ContainsKey("app.key") || SPFarm.Local.Properties.ContainsKey("site.key"));
        }
    }
}
