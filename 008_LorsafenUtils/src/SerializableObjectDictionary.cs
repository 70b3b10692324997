using System;
using System.Collections;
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

        /// <summary>
        /// Copies the entries of a non-generic dictionary, such as the one Spring.NET builds for a
        /// &lt;dictionary&gt; constructor argument.
        /// </summary>
        public SerializableObjectDictionary(IDictionary dictionary)
        {
            ValidationHelper.VerifyObjectArgument(dictionary, "dictionary");

            foreach (DictionaryEntry entry in dictionary)
                Add((TKey)entry.Key, entry.Value);
        }

        protected SerializableObjectDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion

        /// <summary>
        /// Returns the value stored under the key, or default(T) when the key is absent.
        /// </summary>
        public T Get<T>(TKey key)
        {
            object value;
            if (key == null || !TryGetValue(key, out value) || value == null)
                return default(T);
            return (T)value;
        }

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

            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
                return;

            reader.MoveToContent();
            while (reader.NodeType != XmlNodeType.EndElement && reader.NodeType != XmlNodeType.None)
            {
                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "item")
                    ReadItem(reader, keySerializer);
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

            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement("item");
            if (!isEmpty)
            {
                reader.MoveToContent();
                while (reader.NodeType != XmlNodeType.EndElement && reader.NodeType != XmlNodeType.None)
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "key")
                    {
                        key = (TKey)ReadContent(reader, keySerializer);
                        hasKey = true;
                    }
                    else if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "value")
                    {
                        value = ReadContent(reader, valueType == null ? null : new XmlSerializer(valueType));
                    }
                    else
                    {
                        reader.Skip();
                    }
                    reader.MoveToContent();
                }
                reader.ReadEndElement();
            }

            if (!hasKey)
                throw new XmlException("An item has no key element.");

            this[key] = value;
        }

        /// <summary>
        /// Reads the single child of a key or value element; null when the element is empty.
        /// </summary>
        private static object ReadContent(XmlReader reader, XmlSerializer serializer)
        {
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
                return null;

            object result = null;
            reader.MoveToContent();
            if (reader.NodeType == XmlNodeType.Element)
            {
                if (serializer == null)
                    throw new XmlException("An item with a value has no type attribute.");
                result = serializer.Deserialize(reader);
                reader.MoveToContent();
            }
            reader.ReadEndElement();
            return result;
        }
        #endregion
    }
}
