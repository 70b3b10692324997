/*
 * A serializable list of SearchRule with helper methods that create a rule of each type and set
 * exactly the fields AddRulesToScope reads for that type. Each helper appends a new rule, so
 * calling one twice adds two rules.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Server.Search.Administration;
using System.Xml.Serialization;

namespace Lorsafen.SharePoint.Moss.Search
{
    [Serializable]
    public class SearchRulesCollection : List<SearchRule>
    {
        /// <summary>
        /// Creates a rule with no behaviour, property or URL set.
        /// </summary>
        public void AddAllContentSearchRule()
        { 
            SearchRule newRule = new SearchRule(RuleType.AllContentSearch);

            this.Add(newRule);
        }

        /// <summary>
        /// The name must be a managed property name, because AddRulesToScope looks it up in the
        /// search schema.
        /// </summary>
        public void AddPropertyQuerysearchRule(ScopeRuleFilterBehavior behaviour, string name, string value)
        {
            SearchRule newRule = new SearchRule(RuleType.PropertyQuerySearch);

            newRule.Behaviour = behaviour;
            newRule.PropertyName = name;
            newRule.Value = value;

            this.Add(newRule);
        }

        /// <summary>
        /// Behaviour, URL type and URL are passed unchanged to CreateUrlRule.
        /// </summary>
        public void AddUrlSearchRule(ScopeRuleFilterBehavior behaviour, UrlScopeRuleType urlType, string url)
        {
            SearchRule newRule = new SearchRule(RuleType.UrlSearch);

            newRule.Behaviour = behaviour;
            newRule.UrlType = urlType;
            newRule.Url = url;

            this.Add(newRule);
        }
    }
}
