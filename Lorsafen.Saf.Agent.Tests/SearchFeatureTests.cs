/*
 * Tests the search feature receiver by creating it from its type name and calling FeatureActivated
 * with a feature built on a temporary folder holding a search configuration. The configuration
 * defines a site scope marked Replace, a shared scope, and a display group listing both. The test
 * reads these back through Scopes and checks the rules, the order and the default scope. A second
 * activation on the same site shows which parts are rebuilt and which are kept. An empty or
 * unknown shared-services name is expected to throw.
 */
namespace Lorsafen.Saf.Agent.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using Microsoft.Office.Server;
    using Microsoft.Office.Server.Search.Administration;
    using Microsoft.SharePoint;
    using Microsoft.VisualStudio.TestTools.UnitTesting;

    /// <summary>
    /// Activates the search feature on a site collection of the stand-in as SharePoint does: the
    /// receiver is made from its class name and given the feature and its properties.
    /// </summary>
    [TestClass]
    public class SearchFeatureTests
    {
        /// <summary>
        /// The test expects {Site.Url} in the URL rule to be replaced with the site's URL, as the
        /// first rule check shows.
        /// </summary>
        private const string Config = "<SearchConfiguration>" +
            "<SearchScope Name='Site documents' Type='Site' Replace='true'>" +
            "<Rule RuleType='UrlSearch' Behaviour='Include' UrlType='Folder' Url='{Site.Url}/Shared Documents'/>" +
            "<Rule RuleType='PropertyQuerySearch' Behaviour='Require' PropertyName='FileExtension' Value='docx'/></SearchScope>" +
            "<SearchScope Name='Everything' Type='Shared'><Rule RuleType='AllContentSearch'/></SearchScope>" +
            "<DisplayGroup Name='Search Dropdown' Display='true'><DisplayScope Name='Site documents' Type='Site' Default='true'/>" +
            "<DisplayScope Name='Everything' Type='Shared'/></DisplayGroup></SearchConfiguration>";

        private static void Activate(SPSite site, string sspName)
        {
            // The feature definition is given the folder, and its Filename property names
            // search.xml inside that folder, so the two must agree.
            string folder = Path.Combine(Path.GetTempPath(), "SearchFeature");
            File.WriteAllText(folder + @"\" + "search.xml", Config);
            SPFeature feature = new SPFeature(site, new SPFeatureDefinition(folder));
            feature.Properties.Add(new SPFeatureProperty("Filename", "search.xml"));
            feature.Properties.Add(new SPFeatureProperty("Shared services", sspName));
            // Passing true makes Type.GetType throw if the assembly or type cannot be found,
            // instead of returning null.
            Type type = Type.GetType("Lorsafen.SharePoint.Moss.Search.SearchFeature, Lorsafen.SharePoint.Moss", true);
            ((SPFeatureReceiver)Activator.CreateInstance(type)).FeatureActivated(new SPFeatureReceiverProperties(feature));
        }

        [TestMethod]
        public void ActivatingCreatesTheScopesAndTheGroupAndAgainReplacesOnlyTheScopeMarkedReplace()
        {
            SPSite site = new SPSite("http://localhost/sites/search");
            Activate(site, "SharedServices1");

            Scopes scopes = new Scopes(SearchContext.GetContext(ServerContext.GetContext(site)));
            Uri siteUri = new Uri(site.Url);
            Scope siteScope = scopes.GetScope(siteUri, "Site documents");
            ScopeRule[] rules = siteScope.Rules.Cast<ScopeRule>().ToArray();
            Assert.AreEqual(site.Url + "/Shared Documents", rules[0].MatchingString);
            Assert.AreEqual(UrlScopeRuleType.Folder, rules[0].UrlRuleType);
            Assert.AreEqual("FileExtension", rules[1].Property.Name);
            Assert.AreEqual(ScopeRuleFilterBehavior.Require, rules[1].FilterBehavior);
            Scope shared = scopes.GetSharedScope("Everything");
            Assert.AreEqual(ScopeRuleType.AllContent, shared.Rules.Cast<ScopeRule>().Single().RuleType);
            ScopeDisplayGroup group = scopes.GetDisplayGroup(siteUri, "Search Dropdown");
            CollectionAssert.AreEqual(new[] { siteScope, shared }, group.Cast<Scope>().ToArray());
            Assert.AreSame(siteScope, group.Default);

            // On the second activation, the Replace scope is expected to be a new object with its
            // two rules. The shared scope stays the same object but gets its one rule added again,
            // for a count of 2. The group now holds the new scope as its default.
            Activate(site, "SharedServices1");
            Scope newSiteScope = scopes.GetScope(siteUri, "Site documents");
            Assert.AreNotSame(siteScope, newSiteScope);
            Assert.AreEqual(2, newSiteScope.Rules.Cast<ScopeRule>().Count());
            Assert.AreEqual(2, shared.Rules.Cast<ScopeRule>().Count(), "kept, and the rules added again");
            CollectionAssert.AreEquivalent(new[] { newSiteScope, shared }, group.Cast<Scope>().ToArray());
            Assert.AreSame(newSiteScope, group.Default);
        }

        [TestMethod]
        public void ASharedScopeNeedsTheNameOfExistingSharedServices()
        {
            SPSite site = new SPSite("http://localhost:8080/sites/search");
            // An empty name is expected to throw ArgumentNullException with ParamName sspName. A
            // name of services that do not exist is expected to throw ApplicationException.
            Assert.AreEqual("sspName", Assert.ThrowsException<ArgumentNullException>(() => Activate(site, "")).ParamName);
            Assert.ThrowsException<ApplicationException>(() => Activate(site, "NoSuchServices"));
        }
    }
}
