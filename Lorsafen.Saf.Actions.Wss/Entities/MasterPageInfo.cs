/*
 * Serializable entity holding master page settings: a site master page URL, a system master page
 * URL and an optional flag for resetting sub-sites. XmlSerializer writes the two URLs as
 * attributes and the flag as an element.
 */
using System;
using System.Xml.Serialization;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    [Serializable]
    public class MasterPageInfo : Lorsafen.Saf.Engine.WSSEntityBase
    {
        #region Private Members

        private string siteMasterPageUrl;
        private string systemMasterPageUrl;
        private bool? resetSubSites;

        #endregion

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild the entity.
        /// </summary>
        public MasterPageInfo() { }

        [XmlAttribute]
        public string SystemMasterPageUrl
        {
            get
            {
                return systemMasterPageUrl;
            }
            set
            {
                systemMasterPageUrl = value;
            }
        }

        [XmlAttribute]
        public string SiteMasterPageUrl
        {
            get
            {
                return siteMasterPageUrl;
            }
            set
            {
                siteMasterPageUrl = value;
            }
        }

        /// <summary>
        /// IsNullable = true makes a null value serialize as an element marked nil, so an unset
        /// flag stays distinct from false on a round trip.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public bool? ResetSubSites
        {
            get
            {
                return resetSubSites;
            }
            set
            {
                resetSubSites = value;
            }
        }

    }

}
