using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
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

        /// <summary>
        /// Copies the entries of a non-generic dictionary, such as the one Spring.NET builds for a
        /// &lt;dictionary&gt; constructor argument. Keys and values are converted to strings.
        /// </summary>
        public SerializableStringDictionary(IDictionary dictionary)
        {
            ValidationHelper.VerifyObjectArgument(dictionary, "dictionary");

            foreach (DictionaryEntry entry in dictionary)
            {
                string value = entry.Value == null ? null : Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
                Add(Convert.ToString(entry.Key, CultureInfo.InvariantCulture), value);
            }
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
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
                return;

            reader.MoveToContent();
            while (reader.NodeType != XmlNodeType.EndElement && reader.NodeType != XmlNodeType.None)
            {
                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "item")
                    ReadItem(reader);
                else
                    reader.Skip();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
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

            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement("item");
            if (!isEmpty)
            {
                reader.MoveToContent();
                while (reader.NodeType != XmlNodeType.EndElement && reader.NodeType != XmlNodeType.None)
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "key")
                        key = reader.ReadElementContentAsString();
                    else if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "value")
                        value = reader.ReadElementContentAsString();
                    else
                        reader.Skip();
                    reader.MoveToContent();
                }
                reader.ReadEndElement();
            }

            if (key == null)
                throw new XmlException("An item has no key element.");

            this[key] = value;
        }
        #endregion
    }
}
