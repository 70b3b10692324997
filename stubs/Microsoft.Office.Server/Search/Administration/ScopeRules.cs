// Stand-in for the scope rules of Microsoft.Office.Server.Search.Administration (stubs/):
// ScopeRuleCollection, ScopeRule and their enums; a rule says which content a scope holds.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Server.Search.Administration
{
    public enum ScopeRuleFilterBehavior
    {
        Include = 0,
        Require = 1,
        Exclude = 2
    }

    public enum UrlScopeRuleType
    {
        Folder = 0,
        HostName = 1,
        Domain = 2
    }

    public enum ScopeRuleType
    {
        AllContent,
        PropertyQuery,
        Url
    }

    public enum ScopeCompilationType
    {
        AlwaysCompile
    }

    public class ScopeRuleCollection : IEnumerable
    {
        private readonly List<ScopeRule> rules = new List<ScopeRule>();

        internal ScopeRuleCollection()
        {
        }

        public ScopeRule CreateAllContentRule()
        {
            return Add(new ScopeRule { RuleType = ScopeRuleType.AllContent });
        }

        public ScopeRule CreatePropertyQueryRule(ScopeRuleFilterBehavior filterBehavior, ManagedProperty property, string value)
        {
            // The value argument is dropped in this stub, so the rule keeps no value to match,
            // unlike SharePoint's PropertyQueryScopeRule, which holds the value it tests the
            // property against.
            return Add(new ScopeRule { RuleType = ScopeRuleType.PropertyQuery, FilterBehavior = filterBehavior, Property = property });
        }

        public ScopeRule CreateUrlRule(ScopeRuleFilterBehavior filterBehavior, UrlScopeRuleType urlRuleType, string matchingString)
        {
            return Add(new ScopeRule { RuleType = ScopeRuleType.Url, FilterBehavior = filterBehavior, UrlRuleType = urlRuleType, MatchingString = matchingString });
        }

        public IEnumerator GetEnumerator()
        {
            return rules.GetEnumerator();
        }

        private ScopeRule Add(ScopeRule rule)
        {
            rules.Add(rule);
            return rule;
        }
    }

    /// <summary>One rule; the members that do not belong to its RuleType keep their defaults.</summary>
    public class ScopeRule
    {
        internal ScopeRule()
        {
        }

        public ScopeRuleType RuleType { get; internal set; }

        public ScopeRuleFilterBehavior FilterBehavior { get; internal set; }

        public ManagedProperty Property { get; internal set; }

        public UrlScopeRuleType UrlRuleType { get; internal set; }

        public string MatchingString { get; internal set; }
    }
}
