using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Lorsafen.Utils
{
    /// <summary>
    /// A dictionary from TKey to values of any type, serializable both in binary and as XML:
    /// <code>
    /// &lt;Dictionary&gt;
    ///   &lt;item type="System.String"&gt;
    ///     &lt;key&gt;&lt;string&gt;FieldName&lt;/string&gt;&lt;/key&gt;
    ///     &lt;value&gt;&lt;string&gt;PublishingPageContent&lt;/string&gt;&lt;/value&gt;
    ///   &lt;/item&gt;
    /// &lt;/Dictionary&gt;
    /// </code>
    /// Each item's "type" attribute names the value's runtime type; key and value are in their
    /// XmlSerializer form. A null value has no "type" attribute and an empty value element.
    /// </summary>
    [Serializable]
    [XmlRoot("Dictionary")]
    public class SerializableObjectDictionary<TKey> : Dictionary<TKey, object>, IXmlSerializable
    {
        #region Constructors
        public SerializableObjectDictionary()
        {
        }

        protected SerializableObjectDictionary(SerializationInfo info, StreamingContext context)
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
        /// Reads the items from the current element. Its own attributes (such as "type") are
        /// ignored, and so is whitespace between elements.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            SerialisationHelper.ReadChildren(reader, name =>
            {
                if (name == "item")
                    ReadItem(reader, keySerializer);
                else
                    reader.Skip();
            });
        }

        /// <summary>
        /// Writes one item per entry inside the current element.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializerNamespaces namespaces = SerialisationHelper.CreateEmptyNamespaces();

            foreach (KeyValuePair<TKey, object> pair in this)
            {
                writer.WriteStartElement("item");
                if (pair.Value != null)
                    writer.WriteAttributeString(SerialisationHelper.TypeAttributeName, SerialisationHelper.GetTypeName(pair.Value.GetType()));

                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, pair.Key, namespaces);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                if (pair.Value != null)
                    new XmlSerializer(pair.Value.GetType()).Serialize(writer, pair.Value, namespaces);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
        #endregion

        #region Private Methods
        private void ReadItem(XmlReader reader, XmlSerializer keySerializer)
        {
            string typeName = reader.GetAttribute(SerialisationHelper.TypeAttributeName);
            Type valueType = null;
            if (!string.IsNullOrEmpty(typeName))
            {
                valueType = SerialisationHelper.ResolveType(typeName);
                if (valueType == null)
                    throw new XmlException("The item type '" + typeName + "' cannot be found.");
            }

            TKey key = default(TKey);
            bool hasKey = false;
            object value = null;

            SerialisationHelper.ReadChildren(reader, name =>
            {
                if (name == "key")
                {
                    key = (TKey)ReadContent(reader, keySerializer);
                    hasKey = true;
                }
                else if (name == "value")
                    value = ReadContent(reader, valueType == null ? null : new XmlSerializer(valueType));
                else
                    reader.Skip();
            });

            if (!hasKey)
                throw new XmlException("An item has no key element.");

            this[key] = value;
        }

        /// <summary>
        /// Reads the single child of a key or value element; null when the element is empty.
        /// </summary>
        private static object ReadContent(XmlReader reader, XmlSerializer serializer)
        {
            object result = null;
            SerialisationHelper.ReadChildren(reader, name =>
            {
                if (serializer == null)
                    throw new XmlException("An item with a value has no type attribute.");
                result = serializer.Deserialize(reader);
            });
            return result;
        }
        #endregion
    }
}
