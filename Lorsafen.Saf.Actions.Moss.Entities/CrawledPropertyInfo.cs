/*
 * Describes one crawled property as a serializable entity. Each of its four values is written by
 * XmlSerializer as an XML attribute rather than as a child element.
 */
using System;
using System.Xml.Serialization;
using Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Actions.Moss.Entities
{
    [Serializable]
    public class CrawledPropertyInfo : WSSEntityBase
    {
        private string name;
        private Guid propSet;
        private int variantType;
        /// <summary>
        /// These fields are value types, so they keep their defaults (zero, false, Guid.Empty) when
        /// the matching attribute is missing from the XML being deserialized.
        /// </summary>
        private bool isNameEnum;

        [XmlAttribute]
        public int VariantType
        {
            get { return variantType; }
            set { variantType = value; }
        }

        [XmlAttribute]
        public Guid PropSet
        {
            get { return propSet; }
            set { propSet = value; }
        }

        [XmlAttribute]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [XmlAttribute]
        public bool IsNameEnum
        {
            get { return isNameEnum; }
            set { isNameEnum = value; }
        }
    }
}
