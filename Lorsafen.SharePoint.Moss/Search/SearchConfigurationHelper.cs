/*
 * Reads an XML search configuration file, substitutes the site URL placeholder, deserializes it,
 * and then creates search scopes with their rules and site display groups through the SharePoint
 * search administration API. Configure handles scopes first and display groups second, so a
 * display group can find scopes created from the same configuration. Each scope is resolved
 * against either the site's server context or the named shared services provider, chosen by its
 * type. The site and SSP name are fixed at construction and used by every method.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.Office.Server;
using Microsoft.Office.Server.Search.Administration;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace Lorsafen.SharePoint.Moss.Search
{
    public class SearchConfigurationHelper
    {
        /// <summary>
        /// Needed only for shared scopes.
        /// </summary>
        readonly string sspName;
        /// <summary>
        /// Used for site scopes, owning-site matching and placeholder replacement.
        /// </summary>
        readonly SPSite site;

        /// <summary>
        /// Neither argument is checked here; GetSearchContext checks the one that each scope type
        /// needs.
        /// </summary>
        public SearchConfigurationHelper(SPSite site, string sspName)
        {
            this.site = site;
            this.sspName = sspName;
        }

        /// <summary>
        /// Replaces every occurrence of the single {Site.Url} token; with site URL S,
        /// "{Site.Url}/Pages" becomes "S/Pages".
        /// </summary>
        static string ReplaceVariables(string xml, SPSite site)
        {
            return xml.Replace("{Site.Url}", site.Url);
        }

        /// <summary>
        /// The two checks are independent, so any scope type other than Site or Shared leaves
        /// serverContext null and ends in the exception below.
        /// </summary>
        SearchContext GetSearchContext(ScopeType scopeType)
        {
            ServerContext serverContext = null;
            string siteUrl = null;

            if (scopeType == ScopeType.Site)
            {
                if (site == null) throw new ArgumentNullException("site");
                serverContext = ServerContext.GetContext(site);
                siteUrl = site.Url;
            }

            if (scopeType == ScopeType.Shared)
            {
                if (string.IsNullOrEmpty(sspName)) 
                    throw new ArgumentNullException("sspName", "Cannot create share scope. SearchConfigurationHelper was initialised wihtout a valid SSP name");
                serverContext = ServerContext.GetContext(sspName);
                // Used only in the error message below.
                siteUrl = sspName;
            }

            if (serverContext == null)
                throw new ApplicationException("Error creating server context for site: " + siteUrl);

            return SearchContext.GetContext(serverContext);
        }



        /// <summary>
        /// Appends each rule to the scope's rule collection; a rule type not handled by the switch
        /// is skipped without error.
        /// </summary>
        static void AddRulesToScope(Scope scope, SearchRulesCollection rules, SearchContext context)
        {
            foreach (SearchRule rule in rules)
            {
                switch (rule.RuleType)
                {
                    case RuleType.AllContentSearch:
                        scope.Rules.CreateAllContentRule();
                        break;
                    case RuleType.PropertyQuerySearch:
                        // The managed property is looked up by name in the schema of the same
                        // search context that owns the scope.
                        Schema schema = new Schema(context);
                        var properties = schema.AllManagedProperties;
                        var managedProperty =  properties[rule.PropertyName];
                        scope.Rules.CreatePropertyQueryRule(rule.Behaviour, managedProperty, rule.Value); 
                        break;
                    case RuleType.UrlSearch:
                        scope.Rules.CreateUrlRule(rule.Behaviour, rule.UrlType, rule.Url);  
                        break;
                }
            }
        }

        /// <summary>
        /// Any exception from the lookup becomes null, which AddSearchScope treats as "no such
        /// scope, create one".
        /// </summary>
        static Scope GetSearchScope(Scopes scopes, string scopeName, string siteUrl, ScopeType scopeType)
        {
            if (scopeType == ScopeType.Site)
            {
                try
                {
                    return scopes.GetScope(new Uri(siteUrl), scopeName);
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                try
                {
                    return scopes.GetSharedScope(scopeName);
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Finds or creates the scope, adds its rules, then starts compilation and saves.
        /// </summary>
        void AddSearchScope(SearchScope newScope)
        {
            if (newScope == null) throw new ArgumentNullException("newScope");

            var searchContext = GetSearchContext(newScope.Type);
            if (searchContext == null) throw new ApplicationException("Error creating search context");

            var scopes = new Scopes(searchContext);
            var existingScope = GetSearchScope(scopes, newScope.Name, site.Url, newScope.Type);

            // With Replace set, the old scope is deleted so a fresh one is created; otherwise the
            // existing scope is kept and the rules are added to it.
            if (existingScope != null && newScope.Replace)
            {
                existingScope.Delete();
                existingScope = null;
            }

            // Shared scopes have no owning site, so a null Uri is passed to Create.
            string owningSiteUrl = (newScope.Type == ScopeType.Site ? site.Url : null);
            Uri url = null;
            if (owningSiteUrl != null) url = new Uri(owningSiteUrl);

            if (existingScope == null)
                existingScope = scopes.AllScopes.Create(newScope.Name, newScope.Description, url, true, newScope.ResultsPage, ScopeCompilationType.AlwaysCompile); 

            // Rules are added before compilation starts so that they are part of the compiled
            // scope.
            AddRulesToScope(existingScope, newScope.Rules, searchContext);

            scopes.StartCompilation();
            scopes.Update();
        }

        /// <summary>
        /// Scopes are processed in list order; an exception stops the remaining ones.
        /// </summary>
        void AddSearchScopes(SearchScopeCollection collection)
        {
            foreach (SearchScope scope in collection)
            {
                AddSearchScope(scope);
            }
        }

        /// <summary>
        /// Matches both the name and the owning site URL with ordinal string equality, so a
        /// same-named group owned by another site is ignored; returns null if none matches.
        /// </summary>
        ScopeDisplayGroup GetDisplayGroup(string name, ScopeDisplayGroupCollection scopeDisplayGroups)
        {
            foreach (ScopeDisplayGroup group in scopeDisplayGroups)
            {
                if (group.Name == name && group.OwningSite.Url == site.Url)
                    return group;
            }
            return null;
        }

        /// <summary>
        /// Always uses the site context, so a site is required even if every listed scope is
        /// shared.
        /// </summary>
        void AddDisplayGroup(DisplayGroup group)
        {
            SearchContext context = GetSearchContext(ScopeType.Site);

            // Create and retrieve the site display group
            Scopes scopes = new Scopes(context);
            ScopeDisplayGroupCollection scopeDisplayGroups = scopes.AllDisplayGroups;

            // An existing group is reused and only extended; otherwise a new one is created for
            // this site.
            ScopeDisplayGroup displayGroup = GetDisplayGroup(group.Name, scopeDisplayGroups);

            if (displayGroup == null)
                displayGroup = scopeDisplayGroups.Create(group.Name, group.Description, new Uri(site.Url), group.Display);

            // Add the available scopes to this display group and set the default scope


            foreach (DisplayScope displayScope in group.DisplayScopes)
            {
                
                // Site scopes are looked up under the root web URL.
                Scope currentScope = null;

                //if the scope is shared, find it in the shared scopes
                if (displayScope.Type == ScopeType.Shared)
                    currentScope = scopes.GetSharedScope(displayScope.Name);
                else // get it from the site
                currentScope = scopes.GetScope(new Uri(site.RootWeb.Url), displayScope.Name);

                // Add the scope to the display group. 
                if (!displayGroup.Contains(currentScope))
                    displayGroup.Add(currentScope);

                // If several scopes are marked default, the last one in the list wins.
                if (displayScope.Default)
                    displayGroup.Default = currentScope;



            }
            // A single Update saves all added scopes and the default together.
            displayGroup.Update();

        }


        void AddDisplayGroups(DisplayGroupCollection groups)
        {
            foreach (DisplayGroup group in groups)
            {
                AddDisplayGroup(group);
            }
        }


        /// <summary>
        /// Scopes must exist before display groups reference them, hence this order.
        /// </summary>
        public void Configure(SearchConfiguration searchConfiguration)
        {
            AddSearchScopes(searchConfiguration.SearchScopes);
            AddDisplayGroups(searchConfiguration.DisplayGroups);
        }


        /// <summary>
        /// Placeholders are replaced in the raw text before parsing, so the token works inside any
        /// attribute or element.
        /// </summary>
        public SearchConfiguration Deserialize(string filename)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SearchConfiguration));

            string xml = System.IO.File.ReadAllText(filename);
            xml = ReplaceVariables(xml, site);

            StringReader strReader = new StringReader(xml);

            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // Prohibiting DTDs and clearing the resolver stops the reader from loading external
            // entities or documents.
            readerSettings.DtdProcessing = DtdProcessing.Prohibit;
            readerSettings.XmlResolver = null;

            SearchConfiguration searchconfig;
            using (XmlReader xmlReader = XmlReader.Create(strReader, readerSettings))
            {
                searchconfig = (SearchConfiguration)serializer.Deserialize(xmlReader);
            }
            strReader.Close();

            return searchconfig;
        }

    }
}
