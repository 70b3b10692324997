using System;
using Lorsafen.SharePoint.Wss.Webs;
using System.Xml.Serialization;
using Lorsafen.Saf.Attributes;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    /// <summary>
    /// This is an entity that will be passed in the SAF.
    /// </summary>
    [Serializable]
    public class ListItemInfo : Lorsafen.Saf.Engine.WSSEntityBase
    {
        #region Declarations

        private string listItemUrl;
        #endregion

        /// <summary>
        /// Serialized as an XML attribute on the entity element.
        /// </summary>
        [XmlAttribute]
        public string ListItemUrl
        {
            get { return listItemUrl; }
            set { listItemUrl = value; }
        }
    }
}
