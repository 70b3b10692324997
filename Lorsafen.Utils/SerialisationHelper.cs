using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Lorsafen.Utils
{
    /// <summary>
    /// Turns objects into XmlSerializer markup and back. The root element carries a "type"
    /// attribute holding the type name without assembly parts, for example
    /// <c>&lt;ArrayOfString type="System.Collections.Generic.List`1[[System.String]]"&gt;</c>,
    /// so that markup can be read back without knowing its type in advance.
    /// </summary>
    public static class SerialisationHelper
    {
        /// <summary>
        /// Name of the root attribute that holds the type name.
        /// </summary>
        internal const string TypeAttributeName = "type";

        /// <summary>
        /// Serializes the value with XmlSerializer, using its runtime type, and writes that type's
        /// name in the root "type" attribute. No XML declaration and no xsi/xsd declarations.
        /// </summary>
        public static string Serialize<T>(T value)
        {
            Type type = value == null ? typeof(T) : value.GetType();

            XmlDocument document = new XmlDocument();
            using (XmlWriter writer = document.CreateNavigator().AppendChild())
            {
                new XmlSerializer(type).Serialize(writer, value, CreateEmptyNamespaces());
            }

            XmlElement root = document.DocumentElement;
            root.SetAttribute(TypeAttributeName, GetTypeName(type));

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            settings.Indent = true;

            StringBuilder builder = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(builder, settings))
            {
                root.WriteTo(writer);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Reads markup that Serialize wrote from a T, as a T.
        /// </summary>
        public static T Deserialize<T>(string xml)
        {
            return (T)DeserializeAs(xml, typeof(T));
        }

        /// <summary>
        /// Reads markup whose root "type" attribute names its type.
        /// </summary>
        /// <exception cref="InvalidOperationException">The markup has no type attribute, the
        /// type cannot be found, or the markup does not deserialize to it.</exception>
        /// <exception cref="XmlException">The markup is not well-formed XML.</exception>
        public static object Deserialize(string markup)
        {
            string typeName = ReadRootTypeName(markup);
            if (string.IsNullOrEmpty(typeName))
                throw new InvalidOperationException("The root element of the markup has no '" + TypeAttributeName + "' attribute.");

            Type type = ResolveType(typeName);
            if (type == null)
                throw new InvalidOperationException("The type '" + typeName + "' named in the markup cannot be found.");

            return DeserializeAs(markup, type);
        }

        #region Internal Methods
        /// <summary>
        /// Writes a type name without assembly parts; generic arguments as [[Full.Name]].
        /// </summary>
        internal static string GetTypeName(Type type)
        {
            if (type.IsArray)
            {
                int rank = type.GetArrayRank();
                return GetTypeName(type.GetElementType()) + "[" + new string(',', rank - 1) + "]";
            }

            if (!type.IsGenericType || type.IsGenericTypeDefinition)
                return type.FullName ?? type.Name;

            StringBuilder builder = new StringBuilder(type.GetGenericTypeDefinition().FullName);
            builder.Append('[');
            Type[] arguments = type.GetGenericArguments();
            for (int i = 0; i < arguments.Length; i++)
            {
                if (i > 0)
                    builder.Append(',');
                builder.Append('[').Append(GetTypeName(arguments[i])).Append(']');
            }
            builder.Append(']');
            return builder.ToString();
        }

        /// <summary>
        /// Finds a type by a name that may lack assembly parts (also in its generic arguments): in
        /// the named assembly, or else in every assembly loaded in the AppDomain. Null when not found.
        /// </summary>
        internal static Type ResolveType(string typeName)
        {
            return Type.GetType(typeName, null, FindType, false);
        }

        /// <summary>
        /// Reads the current element: each child element goes to readElement with its local name,
        /// which reads it whole (or skips it); whitespace and text between them are skipped.
        /// </summary>
        internal static void ReadChildren(XmlReader reader, Action<string> readElement)
        {
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
                return;

            reader.MoveToContent();
            while (reader.NodeType != XmlNodeType.EndElement && reader.NodeType != XmlNodeType.None)
            {
                if (reader.NodeType == XmlNodeType.Element)
                    readElement(reader.LocalName);
                else
                    reader.Skip();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// Returns the XmlSerializer namespaces that suppress the xsi and xsd declarations.
        /// </summary>
        internal static XmlSerializerNamespaces CreateEmptyNamespaces()
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            return namespaces;
        }
        #endregion

        #region Private Methods
        private static Type FindType(Assembly assembly, string name, bool ignoreCase)
        {
            if (assembly != null)
                return assembly.GetType(name, false, ignoreCase);

            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = loaded.GetType(name, false, ignoreCase);
                if (type != null)
                    return type;
            }
            return null;
        }

        private static string ReadRootTypeName(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                reader.MoveToContent();
                return reader.GetAttribute(TypeAttributeName);
            }
        }

        private static object DeserializeAs(string xml, Type type)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }
        #endregion
    }
}
