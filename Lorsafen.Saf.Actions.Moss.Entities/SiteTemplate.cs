/*
 * Names a site template as a serializable entity. Name is written as an attribute and the optional
 * LCID as a child element.
 */
using System;
using System.Xml.Serialization;
using Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Actions.Moss.Entities
{
    [Serializable]
    public class SiteTemplate : WSSEntityBase
    {
        private string name;
        [XmlAttribute]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private uint? lcid;
        /// <summary>
        /// IsNullable makes a null LCID serialize as an element marked xsi:nil instead of being
        /// omitted.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public uint? LCID
        {
            get { return lcid; }
            set { lcid = value; }
        }
    }
}
