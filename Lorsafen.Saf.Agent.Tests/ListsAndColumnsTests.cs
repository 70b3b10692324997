/*
 * Builds Spring.NET-style macro XML for the list and column actions, runs it through the agent's
 * Saf.RunMacro, then inspects the SharePoint object model directly. Action, Properties and
 * ActionOfMarkup produce action elements, and Run wraps them in a Macro with a fixed id. Run and
 * Action are internal so other test classes reuse them. Each test works on its own site URL.
 * Objects a test sets up through Web(url) before running, and the ones it checks afterwards,
 * therefore belong to the same site the macro changed.
 */
namespace Lorsafen.Saf.Agent.Tests
{
    using System;
    using System.Linq;
    using Lorsafen.Saf.Engine;
    using Lorsafen.Saf.Engine.Report;
    using Microsoft.SharePoint;
    using Microsoft.VisualStudio.TestTools.UnitTesting;

    /// <summary>
    /// The list and column actions through the agent's service class, on a team site of the
    /// SharePoint stand-in (one site collection per test).
    /// </summary>
    [TestClass]
    public class ListsAndColumnsTests
    {
        /// <summary>
        /// The properties are flat name/value pairs handed to Properties, and they all go on one
        /// entity in the EntityList.
        /// </summary>
        internal static string Action(string action, string entity, params string[] properties)
        {
            return "<object type=\"Action." + action + "\"><property name=\"EntityList\"><list><object type=\"Entity." +
                   entity + "\">" + Properties(properties) + "</object></list></property></object>";
        }

        /// <summary>
        /// Property elements of the names and values; a value that is markup becomes the element's content.
        /// </summary>
        internal static string Properties(params string[] namesAndValues)
        {
            // Pairs are read two at a time, so the array must have an even length, or the last
            // value index runs past the end. For example, ("ListName", "Tasks") gives <property
            // name="ListName" value="Tasks"/>, while a value starting with "<" is nested as the
            // element's content.
            string values = string.Empty;
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                values += namesAndValues[i + 1].StartsWith("<") ? "<property name=\"" + namesAndValues[i] + "\">" + namesAndValues[i + 1] + "</property>"
                    : "<property name=\"" + namesAndValues[i] + "\" value=\"" + namesAndValues[i + 1] + "\"/>";
            }
            return values;
        }

        /// <summary>
        /// An action whose entities are given as XmlSerializer markup through Func.Eval.
        /// </summary>
        internal static string ActionOfMarkup(string action, string entity, string markup)
        {
            // The element is named ArrayOf plus the entity, and its type attribute names the
            // entity array type. SecurityElement.Escape makes the markup fit inside the expression
            // attribute, turning < into &lt; and " into &quot;.
            string list = "<ArrayOf" + entity + " type=\"Lorsafen.Saf.Actions.Wss.Entities." + entity + "[]\">" + markup + "</ArrayOf" + entity + ">";
            return "<object type=\"Action." + action + "\"><property name=\"EntityList\" expression=\"Func.Eval('" +
                   System.Security.SecurityElement.Escape(list) + "')\"/></object>";
        }

        internal static MacroReport Run(string url, ProcessMode mode, params string[] actions)
        {
            // The id is fixed, and the actions appear in the list in the order given, which is the
            // order Do runs them.
            string xml = "<objects xmlns=\"http://www.springframework.net\"><object id=\"MacroToProcess\" type=\"Macro\">" +
                         "<constructor-arg name=\"id\" value=\"{41C84942-B11C-4acf-B773-00FA3FF53756}\"/>" +
                         "<constructor-arg name=\"actions\"><list element-type=\"IAction\">" + string.Concat(actions) +
                         "</list></constructor-arg></object></objects>";
            return new Saf().RunMacro(url, mode, xml);
        }

        internal static SPWeb Web(string url)
        {
            return new SPSite(url).OpenWeb();
        }

        private static bool HasList(string url, string title)
        {
            // Titles are compared with ==, so the match is exact and case-sensitive, and a missing
            // list yields false rather than going through the Lists indexer.
            foreach (SPList list in Web(url).Lists)
            {
                if (list.Title == title)
                    return true;
            }
            return false;
        }

        private static SPList TasksWithTwoItems(string url)
        {
            // Adds two items titled first and second to the site's Tasks list and returns the
            // list. Tests then compare its item count and titles after the macro runs.
            SPList tasks = Web(url).Lists["Tasks"];
            foreach (string title in new[] { "first", "second" })
            {
                SPListItem item = tasks.Items.Add();
                item["Title"] = title;
                item.Update();
            }
            return tasks;
        }

        [TestMethod]
        public void DeleteListRecyclesTheItemsThenTheListAndUndoRestoresBoth()
        {
            const string url = "http://lists-recycle";
            SPList tasks = TasksWithTwoItems(url);
            // Both actions target one list. The first, with ListItemsOnly true, empties it, and
            // the second deletes the list itself. After Do, the recycle bin is expected to hold 3
            // entries: the two items plus the list.
            string[] actions =
            {
                Action("DeleteList", "ListToDelete", "ListName", "Tasks", "ListItemsOnly", "true"),
                Action("DeleteList", "ListToDelete", "ListName", "Tasks", "ListItemsOnly", "false")
            };

            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Do, actions).Status);
            Assert.IsFalse(HasList(url, "Tasks"));
            Assert.AreEqual(0, tasks.ItemCount);
            Assert.AreEqual(3, Web(url).RecycleBin.Count);

            // Undo is expected to give back the very same list object, with its two items in their
            // original order, and an empty recycle bin.
            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Undo, actions).Status);
            Assert.AreSame(tasks, Web(url).Lists["Tasks"]);
            Assert.AreEqual("first", tasks.Items[0].Title);
            Assert.AreEqual("second", tasks.Items[1].Title);
            Assert.AreEqual(0, Web(url).RecycleBin.Count);
        }

        [TestMethod]
        public void DestroyLeavesNothingToRestoreAndAListThatIsGoneIsNoLongerAvailable()
        {
            const string url = "http://lists-destroy";
            TasksWithTwoItems(url);
            // Destroy true deletes without recycling, so nothing is left to restore. Both Undo and
            // a second Do then report NoLongerAvailable rather than Success.
            string action = Action("DeleteList", "ListToDelete", "ListName", "Tasks", "ListItemsOnly", "false", "Destroy", "true");

            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Do, action).Status);
            Assert.IsFalse(HasList(url, "Tasks"));
            Assert.AreEqual(0, Web(url).RecycleBin.Count);
            Assert.AreEqual(ProcessStatus.NoLongerAvailable, Run(url, ProcessMode.Undo, action).Status);
            Assert.AreEqual(ProcessStatus.NoLongerAvailable, Run(url, ProcessMode.Do, action).Status);
        }

        [TestMethod]
        public void AddSiteColumnToListAddsASiteColumnOfTheParentWeb()
        {
            SPWeb root = Web("http://columns-site");
            // Fields.Add returns the new field's internal name, which is then used to index the
            // collection for the field object itself.
            SPField region = root.Fields[root.Fields.Add("Region", SPFieldType.Text, false)];
            // The list lives on a child web, while FieldCollectionWebUrl points the action at the
            // root's columns. The final assertion checks that the list received the root field's
            // Id, not a copy.
            SPWeb team = root.Webs.Add("team", "Team", string.Empty, 1033, "STS#0", false, false);

            MacroReport report = Run(team.Url, ProcessMode.Do, Action("AddSiteColumnToList", "AddSiteColumnToListInfo",
                "ListName", "Shared Documents", "FieldName", "Region", "FieldCollectionWebUrl", root.Url));

            Assert.AreEqual(ProcessStatus.Success, report.Status);
            Assert.AreEqual(region.Id, team.Lists["Shared Documents"].Fields["Region"].Id);
        }

        [TestMethod]
        public void AddLookupColumnToListAddsALookupOnTheSourceListsField()
        {
            const string url = "http://columns-lookup";
            SPWeb web = Web(url);

            // TargetListUrl is a list root, while SourceListUrl is a view page URL; the test
            // expects the action to resolve a list from both forms. LookupList holds the list Id
            // as a string, so it is parsed into a Guid for the comparison.
            MacroReport report = Run(url, ProcessMode.Do, Action("AddLookupColumnToList", "AddLookupColumnToListInfo",
                "TargetListUrl", url + "/Shared Documents", "TargetListFieldName", "Task",
                "SourceListUrl", url + "/Lists/Tasks/AllItems.aspx", "SourceListFieldName", "Title"));

            Assert.AreEqual(ProcessStatus.Success, report.Status);
            SPList documents = web.Lists["Shared Documents"];
            SPFieldLookup lookup = (SPFieldLookup)documents.Fields["Task"];
            Assert.AreEqual(web.Lists["Tasks"].ID, new Guid(lookup.LookupList));
            Assert.AreEqual("Title", lookup.LookupField);
            Assert.IsTrue(documents.DefaultView.ViewFields.Exists("Task"));
        }

        private static string CreateLookupColumn(string url, params string[] more)
        {
            // These base properties leave out Required; extras such as Required false are appended
            // after them.
            string[] properties = { "FieldName", "TaskLink", "Group", "Project Columns", "AllowMultipleValues", "true",
                                    "LookupListUrl", url + "/Lists/Tasks", "LookupFieldName", "Title" };
            return Action("CreateLookupColumn", "CreateLookupColumnInfo", properties.Concat(more).ToArray());
        }

        [TestMethod]
        public void CreateLookupColumnCreatesASiteColumnAndNeedsRequiredSet()
        {
            const string url = "http://columns-create";

            // Without Required, the action reports Invalid and creates no field. The same call
            // with Required false then succeeds.
            Assert.AreEqual(ProcessStatus.Invalid, Run(url, ProcessMode.Do, CreateLookupColumn(url)).Status);
            Assert.IsFalse(Web(url).Fields.ContainsField("TaskLink"));

            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Do, CreateLookupColumn(url, "Required", "false")).Status);
            SPWeb web = Web(url);
            SPFieldLookup lookup = (SPFieldLookup)web.Fields["TaskLink"];
            Assert.AreEqual(web.Lists["Tasks"].ID, new Guid(lookup.LookupList));
            Assert.AreEqual("Project Columns", lookup.Group);
            Assert.IsTrue(lookup.AllowMultipleValues);
            Assert.IsFalse(lookup.Required);
        }

        [TestMethod]
        public void AddSiteColumnToContentTypeLinksTheColumnAndUndoUnlinksIt()
        {
            const string url = "http://columns-contenttype";
            SPWeb web = Web(url);
            SPField region = web.Fields[web.Fields.Add("Region", SPFieldType.Text, false)];
            // Do links the site column to the content type, and Undo removes the link. A second
            // Undo finds no link and is expected to report Error.
            string action = Action("AddSiteColumnToContentType", "AddSiteColumnToContentTypeInfo", "FieldName", "Region", "ContentTypeName", "Item");

            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Do, action).Status);
            SPContentType item = web.ContentTypes[new SPContentTypeId("0x01")];
            Assert.IsNotNull(item.FieldLinks[region.Id]);

            Assert.AreEqual(ProcessStatus.Success, Run(url, ProcessMode.Undo, action).Status);
            Assert.IsNull(item.FieldLinks[region.Id]);
            Assert.AreEqual(ProcessStatus.Error, Run(url, ProcessMode.Undo, action).Status);
        }
    }
}
