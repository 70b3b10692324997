/*
 * Holds a named category and its crawled properties as a serializable entity. XmlSerializer writes
 * Name as an attribute and the list as a nested element of CrawledPropertyInfo items.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Actions.Moss.Entities
{
    [Serializable]
    public class CategoryInfo : WSSEntityBase
    {
        private string name;
        [XmlAttribute]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Starts as an empty list so items can be added without a null check. The setter can still
        /// replace it with null.
        /// </summary>
        private List<CrawledPropertyInfo> crawledProperties = new List<CrawledPropertyInfo>();
        public List<CrawledPropertyInfo> CrawledProperties
        {
            get { return crawledProperties; }
            set { crawledProperties = value; }
        }
    }
}
