using System;
using System.Xml.Serialization;

using Microsoft.SharePoint;

using Lorsafen.Saf.Engine;
using Lorsafen.SharePoint.Moss.Search;

namespace Lorsafen.Saf.Actions.Moss.Entities
{
    /// <summary>
    /// A single search scope 
    /// </summary>
    [Serializable]
    public class SearchScopeInfo : WSSEntityBase
    {
        /// <summary>
        /// These strings stay null when their attributes are omitted from the XML.
        /// </summary>
        private string name;
        private string alternateResultsPage;
        private string description;
        /// <summary>
        /// Left false when the DisplayInAdminUI attribute is missing from the XML, so scopes are
        /// hidden from the admin UI unless the file says otherwise.
        /// </summary>
        private bool displayInAdminUI;
        /// <summary>
        /// Never initialized here, so this stays null when the XML has no Rules element; code
        /// reading Rules must allow for null.
        /// </summary>
        private SearchRulesCollection rules;


        /// <summary>
        /// The identity of the Search scope
        /// </summary>
        [XmlAttribute()]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// The alternate results page of the Search scope
        /// </summary>
        [XmlAttribute()]
        public string AlternateResultsPage
        {
            get
            {
                return alternateResultsPage;
            }
            set
            {
                alternateResultsPage = value;
            }
        }

        /// <summary>
        /// The description of the Search scope
        /// </summary>
        [XmlAttribute()]
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        /// <summary>
        /// Whether the Search scope is displayed in the admin UI
        /// </summary>
        [XmlAttribute()]
        public bool DisplayInAdminUI
        {
            get
            {
                return displayInAdminUI;
            }
            set
            {
                displayInAdminUI = value;
            }
        }

        /// <summary>
        /// The collection of rules
        /// </summary>
        [XmlElement()]
        public SearchRulesCollection Rules
        {
            get
            {
                return rules;
            }
            set
            {
                rules = value;
            }
        }

    }
}
