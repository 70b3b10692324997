/*
 * Holds one scope rule as XML attributes. RuleType selects which other properties AddRulesToScope
 * reads: Behaviour, PropertyName and Value for a property query, Behaviour, UrlType and Url for a
 * URL rule, and none for an all-content rule. The unused properties keep their defaults.
 */
using System;
using Microsoft.Office.Server.Search.Administration;
using System.Xml.Serialization;

namespace Lorsafen.SharePoint.Moss.Search
{
    [Serializable]
    public class SearchRule
    {
        ScopeRuleFilterBehavior _behaviour;
        string _propertyName;
        string _propertyValue;
        UrlScopeRuleType _urlType;
        string _url;
        RuleType _ruleType;

        /// <summary>
        /// Sets only the type; the caller fills in the fields that this type needs.
        /// </summary>
        public SearchRule(RuleType ruleType)
        {
            _ruleType = ruleType;
        }

        /// <summary>
        /// Needed by XmlSerializer, which sets RuleType from the attribute afterwards.
        /// </summary>
        public SearchRule()
        {


        }

        [XmlAttribute]
        public ScopeRuleFilterBehavior Behaviour
        {
            get { return _behaviour; }
            set { _behaviour = value; }
        }
        [XmlAttribute]
        public string PropertyName
        {
            get { return _propertyName; }
            set { _propertyName = value; }
        }
        [XmlAttribute]
        public string Value
        {
            get { return _propertyValue; }
            set { _propertyValue = value; }
        }
        [XmlAttribute]
        public UrlScopeRuleType UrlType
        {
            get { return _urlType; }
            set { _urlType = value; }
        }
        [XmlAttribute]
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }
        [XmlAttribute]
        public RuleType RuleType
        {
            get { return _ruleType; }
            set { _ruleType = value; }
        }
    }
}
