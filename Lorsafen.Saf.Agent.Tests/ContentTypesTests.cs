/*
 * Builds a fresh web for each test through ListsAndColumnsTests.Web and writes an elements file
 * for EnsureContentType to the temp folder. Each test runs the content type actions in Do mode and
 * then in Undo mode with the same markup, checking the web's and the lists' content types after
 * each run. The two fixed IDs let the tests find the types by ID, or create them beforehand.
 * SynchroniseContentTypes is checked in both of its markup forms, with its report written to a
 * temp text file.
 */
namespace Lorsafen.Saf.Agent.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using Lorsafen.Saf.Engine;
    using Microsoft.SharePoint;
    using Microsoft.VisualStudio.TestTools.UnitTesting;

    /// <summary>
    /// The content type actions through the agent's service class, with an elements file that
    /// defines "Contract" (from Document, with the site column Region) and "Offer" (from Item).
    /// </summary>
    [TestClass]
    public class ContentTypesTests
    {
        private const string ContractId = "0x010100A1B2C3D4E5F60718293A4B5C6D7E8F90";
        private const string OfferId = "0x0100B1B2C3D4E5F60718293A4B5C6D7E8F90";

        private static string TempFile(string extension)
        {
            // The N-formatted Guid makes each name unique, so tests never share a file; the files
            // are not deleted.
            return Path.Combine(Path.GetTempPath(), "Lorsafen.Saf.Agent.Tests." + Guid.NewGuid().ToString("N") + extension);
        }

        /// <summary>
        /// A web with the site column Region, and the actions EnsureContentType (of a new elements
        /// file) and AddContentTypeToList of Contract to "Shared Documents".
        /// </summary>
        private static string[] EnsureAndAdd(SPWeb web)
        {
            // Region has to exist before the file is written, because the file refers to it by its
            // Id in braces (format B).
            web.Fields.Add("Region", SPFieldType.Text, false);
            string file = TempFile(".xml");
            File.WriteAllText(file, "<Elements xmlns=\"http://schemas.microsoft.com/sharepoint/\">" +
                "<ContentType ID=\"" + ContractId + "\" Name=\"Contract\" Group=\"Legal\"><FieldRefs>" +
                "<FieldRef ID=\"" + web.Fields["Region"].Id.ToString("B") + "\" Name=\"Region\"/></FieldRefs></ContentType>" +
                "<ContentType ID=\"" + OfferId + "\" Name=\"Offer\" Group=\"Legal\"/></Elements>");
            // Index 0 is EnsureContentType on its own; callers that need both actions pass the
            // whole array.
            return new[]
            {
                ListsAndColumnsTests.Action("EnsureContentType", "ElementsInfo", "FilePath", file, "PushChangesToList", "true", "RemoveInChild", "true"),
                AddToList("Shared Documents", "Contract", "EnableContentTypesOnList", "true")
            };
        }

        private static string AddToList(string list, string contentType, params string[] more)
        {
            // Any extra name/value pairs follow ListName and ContentTypeName.
            return ListsAndColumnsTests.Action("AddContentTypeToList", "ContentTypeToListMapping",
                new[] { "ListName", list, "ContentTypeName", contentType }.Concat(more).ToArray());
        }

        [TestMethod]
        public void EnsureContentTypeUndoRestoresAChangedTypeAndRemovesANewOne()
        {
            const string url = "http://contenttypes-ensure";
            SPWeb web = ListsAndColumnsTests.Web(url);
            string ensure = EnsureAndAdd(web)[0];
            // Contract already exists with only a name, so Do has to change it rather than create
            // it.
            SPContentType contract = web.ContentTypes.Add(new SPContentType(new SPContentTypeId(ContractId), web.ContentTypes, "Contract"));
            Guid region = web.Fields["Region"].Id;

            Assert.AreEqual(ProcessStatus.Success, ListsAndColumnsTests.Run(url, ProcessMode.Do, ensure).Status);
            // Do set the group from the file, linked Region and created Offer.
            Assert.AreEqual("Legal", contract.Group);
            Assert.IsNotNull(contract.FieldLinks[region]);
            Assert.AreEqual("Offer", web.ContentTypes[new SPContentTypeId(OfferId)].Name);

            // Undo puts back the group the type had before Do, drops the Region link, and deletes
            // Offer, which Do created.
            Assert.AreEqual(ProcessStatus.Success, ListsAndColumnsTests.Run(url, ProcessMode.Undo, ensure).Status);
            Assert.AreEqual("Custom Content Types", contract.Group);
            Assert.IsNull(contract.FieldLinks[region]);
            Assert.IsNull(web.ContentTypes[new SPContentTypeId(OfferId)]);

            // The stand-in cannot give the schema of a type without a name: Do keeps no schema of it,
            // and Undo leaves it and reports the error.
            web = ListsAndColumnsTests.Web(url + "-unnamed");
            ensure = EnsureAndAdd(web)[0];
            contract = web.ContentTypes.Add(new SPContentType(new SPContentTypeId(ContractId), web.ContentTypes, null));
            Assert.AreEqual(ProcessStatus.Success, ListsAndColumnsTests.Run(web.Url, ProcessMode.Do, ensure).Status);
            Assert.AreEqual(ProcessStatus.Error, ListsAndColumnsTests.Run(web.Url, ProcessMode.Undo, ensure).Status);
            // The same object is still in the collection, so Undo neither replaced nor removed it.
            Assert.AreSame(contract, web.ContentTypes[new SPContentTypeId(ContractId)]);
        }

        [TestMethod]
        public void AddContentTypeToListTurnsContentTypesOnWhenAskedAndUndoRemovesTheType()
        {
            const string url = "http://contenttypes-list";
            SPWeb web = ListsAndColumnsTests.Web(url);
            string[] actions = EnsureAndAdd(web);

            // Runs EnsureContentType and then AddContentTypeToList with EnableContentTypesOnList.
            Assert.AreEqual(ProcessStatus.Success, ListsAndColumnsTests.Run(url, ProcessMode.Do, actions).Status);
            SPList documents = web.Lists["Shared Documents"];
            Assert.IsTrue(documents.ContentTypesEnabled);
            // The list's Contract is checked as a child of the site type's ID, and Region came
            // with it into the list's fields.
            Assert.IsTrue(documents.ContentTypes["Contract"].Id.IsChildOf(new SPContentTypeId(ContractId)));
            Assert.IsTrue(documents.Fields.ContainsField("Region"));

            // Tasks is skipped without EnableContentTypesOnList, and a type name the web lacks is
            // skipped even with it set; neither run adds Contract to Tasks.
            Assert.AreEqual(ProcessStatus.Skip, ListsAndColumnsTests.Run(url, ProcessMode.Do, AddToList("Tasks", "Contract")).Status);
            Assert.AreEqual(ProcessStatus.Skip, ListsAndColumnsTests.Run(url, ProcessMode.Do, AddToList("Tasks", "Nothing", "EnableContentTypesOnList", "true")).Status);
            Assert.IsNull(web.Lists["Tasks"].ContentTypes["Contract"]);

            // Undo of both actions takes Contract off the list and out of the web.
            Assert.AreEqual(ProcessStatus.Success, ListsAndColumnsTests.Run(url, ProcessMode.Undo, actions).Status);
            Assert.IsNull(documents.ContentTypes["Contract"]);
            Assert.IsNull(web.ContentTypes[new SPContentTypeId(ContractId)]);
        }

        [TestMethod]
        public void SynchroniseContentTypesPushesNewColumnsDownAndReportOnlyChangesNothing()
        {
            const string url = "http://contenttypes-sync";
            SPWeb web = ListsAndColumnsTests.Web(url);
            // Contract now exists in the web and in Shared Documents, both from the elements file.
            Assert.AreEqual(ProcessStatus.Success, ListsAndColumnsTests.Run(url, ProcessMode.Do, EnsureAndAdd(web)).Status);
            SPField customer = web.Fields[web.Fields.Add("Customer", SPFieldType.Text, false)];
            // Customer is linked only to the site type, so the list's copy lacks it until a
            // synchronise run that is not report-only.
            web.ContentTypes[new SPContentTypeId(ContractId)].FieldLinks.Add(new SPFieldLink(customer));
            SPList documents = web.Lists["Shared Documents"];
            string report = TempFile(".txt");

            // Here the properties are attributes and ReportOnlyMode is an element; the lower-case
            // contract still finds Contract, as the report line shows.
            Assert.AreEqual(ProcessStatus.Success, ListsAndColumnsTests.Run(url, ProcessMode.Do, ListsAndColumnsTests.ActionOfMarkup("SynchroniseContentTypes", "ContentTypeInfo",
                "<ContentTypeInfo ReportFileName=\"" + report + "\" ContentTypeGroupName=\"Legal\" ContentTypeName=\"contract\"><ReportOnlyMode>true</ReportOnlyMode></ContentTypeInfo>")).Status);
            StringAssert.Contains(File.ReadAllText(report), url + "/Shared Documents: adds column Customer");
            // Report-only mode wrote the report but left the list's type unchanged.
            Assert.IsNull(documents.ContentTypes["Contract"].FieldLinks[customer.Id]);

            // The same action in name/value form: true again changes nothing, then false pushes
            // the Customer link and field to the list, and each run's report names the change.
            foreach (string reportOnly in new[] { "true", "false" })
            {
                Assert.AreEqual(ProcessStatus.Success, ListsAndColumnsTests.Run(url, ProcessMode.Do, ListsAndColumnsTests.Action("SynchroniseContentTypes",
                    "ContentTypeInfo", "ReportFileName", report, "ContentTypeGroupName", "Legal", "ContentTypeName", "contract", "ReportOnlyMode", reportOnly)).Status);
                StringAssert.Contains(File.ReadAllText(report), url + "/Shared Documents: adds column Customer");
                Assert.AreEqual(reportOnly == "false", documents.ContentTypes["Contract"].FieldLinks[customer.Id] != null);
                Assert.AreEqual(reportOnly == "false", documents.Fields.ContainsField("Customer"));
            }
        }
    }
}
