/*
 * Tests adding, connecting and configuring web parts on one page. Each step is driven through the
 * shared Run helper, and the page is read back through a fresh SPLimitedWebPartManager.
 * TextWebPart and TextToRowTransformer are the types the steps create and connect. The part offers
 * a text provider point plus text and row consumer points, which lets the tests pair matching and
 * mismatched interfaces. Every test first adds an empty page.aspx with NewPage, then adds parts
 * with AddWebParts; their IDs double as titles and as the keys later steps use.
 */
namespace Lorsafen.Saf.Agent.Tests
{
    using System.Linq;
    using System.Web.UI.WebControls.WebParts;
    using Lorsafen.Saf.Engine;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.WebPartPages;
    using Microsoft.VisualStudio.TestTools.UnitTesting;

    /// <summary>
    /// The contract shared by the provider point and the text consumer point. The row consumer
    /// takes IWebPartRow instead, so the two do not match directly.
    /// </summary>
    public interface IText
    {
        string Text { get; }
    }

    /// <summary>
    /// The tests' web part: it gives its text as IText, and takes an IText or a row.
    /// </summary>
    public class TextWebPart : WebPart, IText
    {
        /// <summary>
        /// Text and Size are personalizable, so values set on them are saved with the part and read
        /// back by the property test.
        /// </summary>
        [Personalizable]
        public string Text { get; set; }

        [Personalizable]
        public int Size { get; set; }

        /// <summary>
        /// Offers the part itself as IText under the connection point ID "text".
        /// </summary>
        [ConnectionProvider("Text", "text")]
        public IText GetText()
        {
            return this;
        }

        /// <summary>
        /// The consumer methods have empty bodies; they give the part text and row points to
        /// connect to.
        /// </summary>
        [ConnectionConsumer("Text", "text")]
        public void SetText(IText text)
        {
        }

        [ConnectionConsumer("Row", "row")]
        public void SetRow(IWebPartRow row)
        {
        }
    }

    /// <summary>
    /// The connect test passes this type's assembly-qualified name as the transformer and checks
    /// that the saved connection holds an instance of it.
    /// </summary>
    public class TextToRowTransformer : WebPartTransformer
    {
    }

    /// <summary>
    /// The web part actions through the agent's service class, on a page of the "Shared Documents"
    /// library of a team site of the SharePoint stand-in (one site collection per test).
    /// </summary>
    [TestClass]
    public class WebPartTests
    {
        /// <summary>
        /// Builds one property element with a name attribute and a value attribute.
        /// </summary>
        private static string P(string name, string value)
        {
            return "<property name=\"" + name + "\" value=\"" + value + "\"/>";
        }

        /// <summary>
        /// Every entity gets PersonalizationScope set to Shared. actionProperties go on the action
        /// object ahead of its EntityList. The method runs in Do mode only and returns just the
        /// status.
        /// </summary>
        private static ProcessStatus Run(string url, string action, string entity, string properties, string actionProperties = "")
        {
            return ListsAndColumnsTests.Run(url, ProcessMode.Do, "<object type=\"Action." + action + "\">" + actionProperties +
                "<property name=\"EntityList\"><list><object type=\"Entity." + entity + "\">" + P("PersonalizationScope", "Shared") +
                properties + "</object></list></property></object>").Status;
        }

        /// <summary>
        /// Adds text web parts of those IDs (their titles too) to the zone of the page.
        /// </summary>
        private static ProcessStatus AddWebParts(string url, string page, string zone, bool clearZone, params string[] ids)
        {
            // The entity type of each list element, given by assembly-qualified name and also used
            // as the list's element-type.
            const string type = "Lorsafen.SharePoint.SharedWebParts.Entities.WebPartInfo, Lorsafen.SharePoint.Wss";
            // Each part's TypeName is TextWebPart's assembly-qualified name, so the step creates
            // that class. For example, the IDs first and second give two objects whose ID and
            // Title are first and second.
            string parts = string.Concat(ids.Select(id => "<object type=\"" + type + "\">" + P("TypeName", typeof(TextWebPart).AssemblyQualifiedName) +
                                                          P("ID", id) + P("Title", id) + "</object>"));
            // The page is located through FolderUrl and PageName on the action. ClearZone is sent
            // as "True" or "False" by bool.ToString.
            return Run(url, "AddWebParts", "WebPartZoneInfo", P("ZoneId", zone) + P("ClearZone", clearZone.ToString()) +
                       "<property name=\"WebParts\"><list element-type=\"" + type + "\">" + parts + "</list></property>",
                       P("FolderUrl", "Shared Documents") + P("PageName", page));
        }

        private static void NewPage(string url)
        {
            // Adds an empty page without overwriting one that already exists.
            new SPSite(url).OpenWeb().GetFolder("Shared Documents").Files.Add("page.aspx", new byte[0], false);
        }

        private static SPLimitedWebPartManager Manager(string url)
        {
            // Creates a new manager on each call, so the tests see what the steps saved rather
            // than objects kept from earlier.
            return new SPSite(url).OpenWeb().GetLimitedWebPartManager("Shared Documents/page.aspx", PersonalizationScope.Shared);
        }

        [TestMethod]
        public void AddWebPartsAddsAfterThoseInTheZoneOrInTheirPlaceWithClearZone()
        {
            const string url = "http://webparts-add";
            NewPage(url);
            Assert.AreEqual(ProcessStatus.Success, AddWebParts(url, "page.aspx", "Left", false, "first"));
            Assert.AreEqual(ProcessStatus.Success, AddWebParts(url, "page.aspx", "Left", false, "second"));
            Assert.AreEqual(ProcessStatus.Success, AddWebParts(url, "page.aspx", "Right", false, "third"));
            SPLimitedWebPartManager manager = Manager(url);
            // Parts added to a zone that already holds parts go after them: first at index 0,
            // second at index 1, and third in the Right zone.
            Assert.AreEqual("Left Left Right", string.Join(" ", manager.WebParts.Select(manager.GetZoneID)));
            Assert.AreEqual(1, manager.WebParts["second"].ZoneIndex);
            Assert.AreEqual("second", manager.WebParts["second"].Title);

            // ClearZone on Left removes first and second. Third, in Right, stays, and fourth
            // starts at index 0.
            Assert.AreEqual(ProcessStatus.Success, AddWebParts(url, "page.aspx", "Left", true, "fourth"));
            manager = Manager(url);
            Assert.AreEqual("third fourth", string.Join(" ", manager.WebParts.Select(p => p.ID)));
            Assert.AreEqual(0, manager.WebParts["fourth"].ZoneIndex);

            // A page that does not exist makes the step fail with Error.
            Assert.AreEqual(ProcessStatus.Error, AddWebParts(url, "missing.aspx", "Left", false, "part"));
        }

        [TestMethod]
        public void ConnectWebPartsConnectsPointsOfOneInterfaceOrThroughATransformer()
        {
            const string url = "http://webparts-connect";
            NewPage(url);
            AddWebParts(url, "page.aspx", "Left", false, "provider", "consumer");
            string connect = P("WebPartPageRelativeUrl", "/Shared Documents/page.aspx") + P("ProviderWebPartId", "provider") +
                             P("ConsumerWebPartId", "consumer") + P("ProviderConnectionId", "text");

            // The text provider point and the row consumer point differ in interface, and no
            // transformer is given, so the connection fails.
            Assert.AreEqual(ProcessStatus.Error, Run(url, "ConnectWebParts", "WebPartConnectionInfo", connect + P("ConsumerConnectionId", "row")));
            Assert.AreEqual(ProcessStatus.Success, Run(url, "ConnectWebParts", "WebPartConnectionInfo", connect + P("ConsumerConnectionId", "text")));
            // The same pair of points succeeds once the transformer is given.
            Assert.AreEqual(ProcessStatus.Success, Run(url, "ConnectWebParts", "WebPartConnectionInfo", connect + P("ConsumerConnectionId", "row") +
                "<property name=\"WebPartTransformer\"><object type=\"" + typeof(TextToRowTransformer).AssemblyQualifiedName + "\"/></property>"));

            SPWebPartConnectionCollection connections = Manager(url).SPWebPartConnections;
            // Only the two successful connections are saved, in the order they were made.
            Assert.AreEqual("provider text consumer text, provider text consumer row", string.Join(", ", connections.Select(c =>
                c.ProviderID + " " + c.ProviderConnectionPointID + " " + c.ConsumerID + " " + c.ConsumerConnectionPointID)));
            // The direct text-to-text connection has no transformer.
            Assert.IsNull(connections[0].Transformer);
            Assert.IsInstanceOfType(connections[1].Transformer, typeof(TextToRowTransformer));
        }

        [TestMethod]
        public void SetWebPartPropertiesSetsAndSavesValuesOfThePropertiesTypes()
        {
            const string url = "http://webparts-set";
            NewPage(url);
            AddWebParts(url, "page.aspx", "Left", false, "part");
            // Here PageName carries the folder path too, unlike in AddWebParts.
            string set = P("FolderUrl", "Shared Documents") + P("PageName", "Shared Documents/page.aspx") + P("WebPartID", "part");

            // Values arrive as strings, yet Size ends up as the integer 3, so each value is
            // converted to its property's type.
            Assert.AreEqual(ProcessStatus.Success, Run(url, "SetWebPartProperties", "WebPartPropertiesInfo", set +
                "<property name=\"Properties\"><dictionary><entry key=\"Text\" value=\"hello\"/><entry key=\"Size\" value=\"3\"/></dictionary></property>"));
            TextWebPart part = (TextWebPart)Manager(url).WebParts["part"];
            Assert.AreEqual("hello", part.Text);
            Assert.AreEqual(3, part.Size);

            // A key that names no property of the part makes the step fail with Error.
            Assert.AreEqual(ProcessStatus.Error, Run(url, "SetWebPartProperties", "WebPartPropertiesInfo", set +
                "<property name=\"Properties\"><dictionary><entry key=\"Colour\" value=\"red\"/></dictionary></property>"));
        }
    }
}
