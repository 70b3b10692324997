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

            // A root that already has a "type" attribute of its own keeps it.
            XmlElement root = document.DocumentElement;
            if (!root.HasAttribute(TypeAttributeName))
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
        /// Reads markup written by Serialize. The root "type" attribute is used when it names T or
        /// a type derived from it; otherwise (or when absent) the markup is read as T.
        /// </summary>
        public static T Deserialize<T>(string xml)
        {
            Type type = typeof(T);
            string typeName = ReadRootTypeName(xml);
            if (!string.IsNullOrEmpty(typeName))
            {
                Type named = ResolveType(typeName);
                if (named != null && type.IsAssignableFrom(named))
                    type = named;
            }

            return (T)DeserializeAs(xml, type);
        }

        /// <summary>
        /// Reads markup whose root "type" attribute names its type.
        /// </summary>
        /// <exception cref="InvalidOperationException">The markup has no type attribute, the
        /// type cannot be found, or the markup does not deserialize to it.</exception>
        /// <exception cref="XmlException">The markup is not well-formed XML.</exception>
        public static object Deserialize(string markup)
        {
            ValidationHelper.VerifyStringArgument(markup, "markup");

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
        /// Finds a type by a name that may lack assembly parts (also in its generic arguments):
        /// Type.GetType first, then every assembly loaded in the AppDomain. Null when not found.
        /// </summary>
        internal static Type ResolveType(string typeName)
        {
            try
            {
                Type type = Type.GetType(typeName, false);
                if (type != null)
                    return type;

                return Type.GetType(typeName, null, FindType, false);
            }
            catch (ArgumentException)
            {
                // A malformed name is treated as not found.
                return null;
            }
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

            Type type = Type.GetType(name, false, ignoreCase);
            if (type != null)
                return type;

            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = loaded.GetType(name, false, ignoreCase);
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
