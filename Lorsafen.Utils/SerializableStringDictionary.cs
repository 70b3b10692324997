using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Lorsafen.Utils
{
    /// <summary>
    /// A dictionary from string to string, serializable both in binary and as XML:
    /// <code>
    /// &lt;SerializableStringDictionary&gt;
    ///   &lt;item&gt;&lt;key&gt;url&lt;/key&gt;&lt;value&gt;http://server&lt;/value&gt;&lt;/item&gt;
    /// &lt;/SerializableStringDictionary&gt;
    /// </code>
    /// A null value is written as an item without a value element.
    /// </summary>
    [Serializable]
    public class SerializableStringDictionary : Dictionary<string, string>, IXmlSerializable
    {
        #region Constructors
        public SerializableStringDictionary()
        {
        }

        protected SerializableStringDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion

        #region IXmlSerializable
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the items from the current element, ignoring its attributes and any whitespace
        /// between elements.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            SerialisationHelper.ReadChildren(reader, name =>
            {
                if (name == "item")
                    ReadItem(reader);
                else
                    reader.Skip();
            });
        }

        /// <summary>
        /// Writes one item per entry inside the current element.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            foreach (KeyValuePair<string, string> pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteElementString("key", pair.Key);
                if (pair.Value != null)
                    writer.WriteElementString("value", pair.Value);
                writer.WriteEndElement();
            }
        }
        #endregion

        #region Private Methods
        private void ReadItem(XmlReader reader)
        {
            string key = null;
            string value = null;

            SerialisationHelper.ReadChildren(reader, name =>
            {
                if (name == "key")
                    key = reader.ReadElementContentAsString();
                else if (name == "value")
                    value = reader.ReadElementContentAsString();
                else
                    reader.Skip();
            });

            if (key == null)
                throw new XmlException("An item has no key element.");

            this[key] = value;
        }
        #endregion
    }
}
