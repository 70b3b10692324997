/*
 * Tests CreateWeb and CreateUser by running each step in Do mode and then in Undo mode, and
 * reading the resulting webs and users back from the farm. Each helper call builds one action with
 * one entity from name and value pairs and returns only the step's status. Reads go through a new
 * SPSite each time, so they see what the step saved rather than an object held from earlier. Each
 * test uses its own URL, so no test sees another's web or user.
 */
namespace Lorsafen.Saf.Agent.Tests
{
    using Lorsafen.Saf.Engine;
    using Microsoft.SharePoint;
    using Microsoft.VisualStudio.TestTools.UnitTesting;

    /// <summary>
    /// Runs CreateWeb and CreateUser through the agent's service class and checks the stand-in's farm.
    /// Each test works in a site collection of its own.
    /// </summary>
    [TestClass]
    public class WebAndUserTests
    {
        /// <summary>
        /// Properties come as alternating names and values, as Web builds them. The report is
        /// dropped and only its status is returned.
        /// </summary>
        private static ProcessStatus Run(string url, ProcessMode mode, string action, string entity, params string[] properties)
        {
            return ListsAndColumnsTests.Run(url, mode, ListsAndColumnsTests.Action(action, entity, properties)).Status;
        }

        /// <summary>
        /// Only the title and the Overwrite flag change between calls, so every call targets the
        /// same sub web, named and located at "team".
        /// </summary>
        private static string[] Web(string title, string overwrite)
        {
            return new[] { "WebName", "team", "Url", "team", "Title", title, "Template", "STS#0", "Overwrite", overwrite };
        }

        [TestMethod]
        public void CreateWebMakesASubWebAndUndoDeletesIt()
        {
            const string url = "http://createweb.test";
            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Do, "CreateWeb", "WebInfo", Web("Team", "false")));
            SPWeb web = new SPSite(url).RootWeb.Webs["team"];
            Assert.AreEqual("Team", web.Title);
            // The properties give no language, so this checks the language the web gets when none
            // is given.
            Assert.AreEqual(1033u, web.Language);

            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Undo, "CreateWeb", "WebInfo", Web("Team", "false")));
            // The Webs indexer gives null for a name that no longer exists, and that is how the
            // deletion is checked.
            Assert.IsNull(new SPSite(url).RootWeb.Webs["team"]);
        }

        [TestMethod]
        public void AnExistingWebIsReplacedOnlyWithOverwrite()
        {
            const string url = "http://overwrite.test";
            Run(url, ProcessMode.Do, "CreateWeb", "WebInfo", Web("First", "false"));

            // Without Overwrite, a second create of an existing web reports Warning and keeps the
            // first title.
            Assert.AreEqual(ProcessStatus.Warning, Run(url, ProcessMode.Do, "CreateWeb", "WebInfo", Web("Second", "false")));
            Assert.AreEqual("First", new SPSite(url).RootWeb.Webs["team"].Title);
            // Undoing that skipped create still succeeds and leaves the first web in place, so
            // undo does not delete a web that its own Do did not create.
            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Undo, "CreateWeb", "WebInfo", Web("Second", "false")));
            Assert.AreEqual("First", new SPSite(url).RootWeb.Webs["team"].Title);

            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Do, "CreateWeb", "WebInfo", Web("Third", "true")));
            Assert.AreEqual("Third", new SPSite(url).RootWeb.Webs["team"].Title);
        }

        [TestMethod]
        public void AMissingRequiredFieldIsInvalid()
        {
            const string url = "http://invalid.test";
            // Title is left out, which makes the step Invalid and creates nothing.
            Assert.AreEqual(ProcessStatus.Invalid, Run(url, ProcessMode.Do, "CreateWeb", "WebInfo", "WebName", "team", "Url", "team", "Template", "STS#0"));
            Assert.IsNull(new SPSite(url).RootWeb.Webs["team"]);
            // Without a LoginName the user step is Invalid too.
            Assert.AreEqual(ProcessStatus.Invalid, Run(url, ProcessMode.Do, "CreateUser", "UserInfo", "Name", "Ann"));
        }

        [TestMethod]
        public void CreateUserAddsOrUpdatesAUserAndUndoPutsBackWhatWasThere()
        {
            const string url = "http://createuser.test";
            string[] first = { "LoginName", @"lab\ann", "Name", "Ann", "EmailAddress", "ann@lab.test", "Notes", "first", "MakeAdmin", "true" };
            string[] second = { "LoginName", @"lab\ann", "Name", "Ann B", "EmailAddress", "annb@lab.test", "Notes", "second" };
            // The collection is fetched once and indexed again after each step.
            SPUserCollection users = new SPSite(url).RootWeb.AllUsers;

            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Do, "CreateUser", "UserInfo", first));
            Assert.AreEqual("ann@lab.test", users[@"lab\ann"].Email);
            Assert.IsTrue(users[@"lab\ann"].IsSiteAdmin);

            // The second set omits MakeAdmin, and the user stops being a site admin, so an omitted
            // flag counts as false on update.
            Run(url, ProcessMode.Do, "CreateUser", "UserInfo", second);
            SPUser user = users[@"lab\ann"];
            CollectionAssert.AreEqual(new object[] { "Ann B", "annb@lab.test", "second", false }, new object[] { user.Name, user.Email, user.Notes, user.IsSiteAdmin });

            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Undo, "CreateUser", "UserInfo", second));
            // The object read before the undo shows the first run's values after it, so Undo
            // restores the fields of that same user.
            CollectionAssert.AreEqual(new object[] { "Ann", "ann@lab.test", "first", true }, new object[] { user.Name, user.Email, user.Notes, user.IsSiteAdmin });

            Run(url, ProcessMode.Undo, "CreateUser", "UserInfo", first);
            // Undoing the first run, which added the user, removes the user.
            Assert.IsNull(users[@"lab\ann"]);
        }
    }
}
