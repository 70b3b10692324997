using System;
using System.Xml.Serialization;

namespace Lorsafen.SharePoint.Moss.Search
{
    /// <summary>
    /// The search configuration file: SearchScope and DisplayGroup elements directly under the
    /// SearchConfiguration root, with no wrapping list elements.
    /// </summary>
    [Serializable]
    public class SearchConfiguration
    {
        private SearchScopeCollection searchScopes = new SearchScopeCollection();
        private DisplayGroupCollection displayGroups = new DisplayGroupCollection();

        [XmlElement("SearchScope")]
        public SearchScopeCollection SearchScopes
        {
            get { return searchScopes; }
            set { searchScopes = value; }
        }

        [XmlElement("DisplayGroup")]
        public DisplayGroupCollection DisplayGroups
        {
            get { return displayGroups; }
            set { displayGroups = value; }
        }
    }
}
