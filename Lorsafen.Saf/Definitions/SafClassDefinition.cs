/*
 * Describes a reflected class (its names, assembly, help text and property definitions) and
 * renders it in four text forms: a Spring.NET objects XML macro, an MSBuild project, a SharePoint
 * feature XML and an stsadm command script. Each To* method builds a body by walking Properties.
 * It recurses into a property's nested ClassDefinition and sends each leaf property through a
 * Convert* helper, which picks a converter by the upper-cased type name. The body is then wrapped
 * in a fixed header and footer, cleaned of duplicates where the format needs it, formatted and
 * optionally entity-escaped. Output properties become #{Name} placeholders in the Spring form and
 * are left out of the others. AssignParent and the Spring rendering both write
 * ParentPropertyDefinition on the properties they visit, so the parent links reflect whichever of
 * them ran last.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Lorsafen.Saf.Attributes;
using Lorsafen.Utils;
using System.ComponentModel;
using System.Security;
using Lorsafen.Saf.Utilities;
using Lorsafen.Saf.Converters.Spring;

namespace Lorsafen.Saf.Definitions
{
    [Serializable]
    public class SafClassDefinition
    {
        private string alias;
        private string assembly;
        /// <summary>
        /// Backing field for AssemblyCodebaseLocation.
        /// </summary>
        private string assemblyQualifiedName;
        private string className;
        private string contactAuthorEmail;
        private string full4PartName;
        private string fullAssemblyName;
        private string fullName;
        private string genricTypeName;
        /// <summary>
        /// Backing field for Summary.
        /// </summary>
        private string helpText;
        private bool isAction;
        private SafPropertyDefinitionCollection properties;
        private ReleaseStatus releaseStatus;
        private string remarks;
        private string title;
        private Type underlyingType;
        private TypeConverter _typeConverter;
        private bool _isGeneric;
        private SafClassDefinition _genericTypeClassDefinition;
        private Type _genericUnderlyingType;
        private Dictionary<string, SafClassDefinition> _genericTypeArguments;
        private string nameSpace;
        private bool undoImplemented;
        private string _classGuid;
        private SafPropertyDefinition parent;
        /// <summary>
        /// Rewritten on every read of UniqueObjectId, so it holds the id most recently produced.
        /// </summary>
        private string uniqueObjectId;
        #region Public Methods

        /// <summary>
        /// The alias is looked up from UnderlyingType, the class this definition describes. Generic definitions never get one automatically and keep null unless it
        /// is set. A null result is not cached, so the lookup is repeated on each read.
        /// </summary>
        public string Alias
        {
            get
            {
                if (alias == null)
                {
                    if (!IsGeneric)
                        alias = ActionReflector.GetAlias(this.UnderlyingType);
                }
                return alias;
            }
            set
            {
                alias = value;
            }
        }

        public string AssemblyCodebaseLocation
        {
            get
            {
                return assemblyQualifiedName;
            }
            set
            {
                assemblyQualifiedName = value;
            }
        }

        public string AssemblyFullName
        {
            get
            {
                return fullAssemblyName;
            }
            set
            {
                fullAssemblyName = value;
            }
        }

        public string AssemblyName
        {
            get
            {
                return assembly;
            }
            set
            {
                assembly = value;
            }
        }

        public string ClassName
        {
            get
            {
                return className;
            }
            set
            {
                className = value;
            }
        }

        public string ContactAuthorEmail
        {
            get
            {
                return contactAuthorEmail;
            }
            set
            {
                contactAuthorEmail = value;
            }
        }

        public string Full4PartName
        {
            get
            {
                return full4PartName;
            }
            set
            {
                full4PartName = value;
            }
        }

        public string FullName
        {
            get
            {
                return fullName;
            }
            set
            {
                fullName = value;
            }
        }

        public bool IsAction
        {
            get
            {
                return isAction;
            }
            set
            {
                isAction = value;
            }
        }

        /// <summary>
        /// Created on first read, so readers get an empty collection rather than null; assigning
        /// null makes the next read create a fresh one. It is enumerated as string-keyed pairs of
        /// property definitions.
        /// </summary>
        public SafPropertyDefinitionCollection Properties
        {
            get
            {
                if (properties == null)
                {
                    properties = new SafPropertyDefinitionCollection();
                }

                return properties;
            }
            set
            {
                properties = value;
            }
        }

        public ReleaseStatus ReleaseStatus
        {
            get
            {
                return releaseStatus;
            }
            set
            {
                releaseStatus = value;
            }
        }

        public string Remarks
        {
            get
            {
                return remarks;
            }
            set
            {
                remarks = value;
            }
        }

        public string Summary
        {
            get
            {
                return helpText;
            }
            set
            {
                helpText = value;
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        public Type UnderlyingType
        {
            get
            {
                return underlyingType;
            }
            set
            {
                underlyingType = value;
            }
        }

        public TypeConverter TypeConverter
        {
            get { return _typeConverter; }
            set { _typeConverter = value; }
        }

        public bool IsGeneric
        {
            get { return _isGeneric; }
            set { _isGeneric = value; }
        }

        public string NameSpace
        {
            get
            {
                return nameSpace;
            }
            set
            {
                nameSpace = value;
            }
        }

        public bool UndoImplemented
        {
            get
            {
                return undoImplemented;
            }
            set
            {
                undoImplemented = value;
            }
        }

        public string ClassGuid
        {
            get
            {
                return _classGuid;
            }
            set
            {
                _classGuid = value;
            }
        }
        /// <summary>
        /// The ParentPropertyDefinition representing this instance of ClassDefinition
        /// </summary>
        public SafPropertyDefinition Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        /// <summary>
        /// Walks the property tree and points each property's ParentPropertyDefinition at the given
        /// definition, which may be null at the top level, then recurses into nested class
        /// definitions with the owning property as the new parent. The Parent property of this
        /// object is not changed here.
        /// </summary>
        public void AssignParent(SafPropertyDefinition parentPropertyDef)
        {
            SafPropertyDefinition propertyDef;
            foreach (KeyValuePair<string, SafPropertyDefinition> kvp in Properties)
            {
                propertyDef = kvp.Value;
                
                propertyDef.ParentPropertyDefinition = parentPropertyDef;
                // For a generic property, every non-null type-argument class definition is
                // reassigned once per property of the generic type definition, and each pass
                // overwrites the previous one. With generic properties Key then Value, the
                // arguments' properties end with Value as their parent.
                if (propertyDef.GenericTypeClassDefinition != null)
                {
                    foreach (KeyValuePair<string, SafPropertyDefinition> genericProperty in propertyDef.GenericTypeClassDefinition.Properties)
                    {
                        foreach (KeyValuePair<string, SafClassDefinition> typeArgument in propertyDef.GenericTypeArguments)
                        {
                            if (typeArgument.Value != null)
                                typeArgument.Value.AssignParent(genericProperty.Value);
                        }
                    }

                }
                // Nested definitions get the property that holds them as parent, so a child
                // property's parent is the property one level up, not the top-level argument.
                if (propertyDef.ClassDefinition != null)
                {
                    propertyDef.ClassDefinition.AssignParent(propertyDef);
                }

                
            }
        }

        /// <summary>
        /// Renders a concrete macro rather than a template, with entity escaping on.
        /// </summary>
        public string ToSpring()
        {
            return this.ToSpring(false);
        }

        /// <summary>
        /// Escaping defaults to on.
        /// </summary>
        public string ToSpring(bool renderAsTemplate)
        {
            return this.ToSpring(renderAsTemplate, true);
        }

        /// <summary>
        /// Builds one object element for this definition; nested class definitions become inline
        /// object elements inside a property element, so the XML nests as deep as the property
        /// tree. parentPropertyDef is null for the root and the owning property for each nested
        /// call.
        /// </summary>
        private string ToSpringWithoutHeader(bool renderAsTemplate, SafPropertyDefinition parentPropertyDef)
        {
            try
            {
                // The type attribute is the alias. For a generic definition with no alias set it
                // is null, which concatenates as empty text.
                string result = "<object id=\"" + UniqueObjectId + "\" type=\"" + Alias + "\" lazy-init=\"true\">";

                string currentTypeName;
                SafPropertyDefinition propertyDef;
                foreach (KeyValuePair<string, SafPropertyDefinition> kvp in Properties)
                {
                    propertyDef = kvp.Value;
                    // Parent links are rewritten as a side effect of rendering, replacing whatever
                    // AssignParent set.
                    propertyDef.ParentPropertyDefinition = parentPropertyDef;
                    if (propertyDef.OutputProperty)
                    {
                        // This is a place holder, so render it as one
                        result += "<property name=\"" + propertyDef.Name + "\" ";
                        result += " value=\"#{" + propertyDef.Name + "}\" />";
                    }
                    else
                    {
                        if (propertyDef.ClassDefinition != null)
                        {
                            result += "<property name=\"" + propertyDef.Name + "\">";
                            result += propertyDef.ClassDefinition.ToSpringWithoutHeader(renderAsTemplate, propertyDef);
                            result += "</property>";
                        }
                        else
                        {
                            // The upper-cased Type.Name selects the converter; a generic type
                            // keeps its backtick arity, so SerializableObjectDictionary<T> gives
                            // SERIALIZABLEOBJECTDICTIONARY`1.
                            currentTypeName = propertyDef.UnderlyingType.Name.ToUpper();
                            result += this.ConvertToSpring(propertyDef, currentTypeName, renderAsTemplate);
                        }
                    }
                }
                result += "</object>";
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Each read makes a new id from ClassName plus the first two characters of a fresh GUID,
        /// so two reads of the same definition can give different values, and a value assigned
        /// through the setter is replaced by the next read. Backticks are removed, so a ClassName
        /// such as Foo`1 with suffix 3a becomes Foo13a.
        /// </summary>
        protected string UniqueObjectId
        {
            get
            {
                uniqueObjectId = ClassName + SafClassDefinition.NearlyUniqueString();
                uniqueObjectId = uniqueObjectId.Replace("`", "");
                return uniqueObjectId;
            }
            set
            {
                uniqueObjectId = value;
            }
        }

        /// <summary>
        /// Renders the body first, then wraps it in SpringHeader and SpringFooter, which open and
        /// close the macro object and its action list, making this definition the single action in
        /// that list.
        /// </summary>
        public string ToSpring(bool renderAsTemplate, bool escapeChars)
        {
            string result = ToSpringWithoutHeader(renderAsTemplate, null);
            result = this.SpringHeader() + result + this.SpringFooter();
            // With escapeChars, the formatted XML is entity-escaped by SecurityElement.Escape, for
            // example < becomes &lt;, so it can be shown as text instead of markup.
            if (escapeChars)
                return SecurityElement.Escape(StringHelper.FormatXml(result));
            else
                return StringHelper.FormatXml(result);
        }

        /// <summary>
        /// Opens the objects root, a Macro object and its actions list. The templateid constructor
        /// argument gets a new GUID in braces on every call, so repeated renders differ.
        /// </summary>
        private string SpringHeader()
        {
            string result = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" +
                "<objects xmlns=\"http://www.springframework.net\" default-lazy-init=\"true\">" +
                "<object id=\"MacroToProcess\" type=\"Macro\" >" +
                "<constructor-arg name=\"templateid\" value=\"{" + System.Guid.NewGuid() + "}\" />" +
                "<constructor-arg name=\"actions\">" +
                "<list element-type=\"IAction\">";

            return result;
        }

        /// <summary>
        /// Closes, in reverse order, exactly the elements SpringHeader opened: list,
        /// constructor-arg, object, objects.
        /// </summary>
        private string SpringFooter()
        {
            string result =
                "</list>" +
                "</constructor-arg>" +
                "</object>" +
                "</objects>";
            return result;
        }

        /// <summary>
        /// Convert from ClassDefinition to Spring Definition
        /// </summary>
        /// <returns></returns>
        private string ConvertToSpring(SafPropertyDefinition propertyDefinition, string currentTypeName, bool renderAsTemplate)
        {
            string result = string.Empty;
            // Only these two upper-cased names are matched, and they return at once, so the
            // EntityList check below never applies to them.
            switch (currentTypeName)
            {
                case ("SERIALIZABLESTRINGDICTIONARY"):
                    SerializableStringDictionaryConverter serializableStringDictionaryConverter = new SerializableStringDictionaryConverter();
                    result += serializableStringDictionaryConverter.Convert(propertyDefinition, renderAsTemplate);
                    return result;
                case ("SERIALIZABLEOBJECTDICTIONARY`1"):
                    SerializableObjectDictionaryConverter serializableObjectDictionaryConverter = new SerializableObjectDictionaryConverter();
                    result += serializableObjectDictionaryConverter.Convert(propertyDefinition, renderAsTemplate);
                    return result;
            }
            // Any other property named EntityList contributes nothing; the name test is
            // case-sensitive. RenderAsExpression is passed to the converter only in this Spring
            // path.
            if (propertyDefinition.Name != "EntityList")
            {
                //else, use this converter
                DefaultConverter defaultConverter = new DefaultConverter();
                result += defaultConverter.Convert(propertyDefinition, renderAsTemplate, propertyDefinition.RenderAsExpression);
            }
            return result;
        }

        /// <summary>
        /// Same dispatch as ConvertToSpring, producing command-line text for the stsadm script; the
        /// type cases are tested before the EntityList check, so a dictionary-typed EntityList is
        /// still written.
        /// </summary>
        private string ConvertToCommandLineArg(SafPropertyDefinition propertyDefinition, string currentTypeName)
        {
            string result = string.Empty;
            switch (currentTypeName)
            {
                case ("SERIALIZABLEOBJECTDICTIONARY`1"):
                    SerializableObjectDictionaryConverter serializableObjectDictionaryConverter = new SerializableObjectDictionaryConverter();
                    result += serializableObjectDictionaryConverter.ConvertToCommandLineArg(propertyDefinition);
                    return result;
                case ("SERIALIZABLESTRINGDICTIONARY"):
                    SerializableStringDictionaryConverter serializableStringDictionaryConverter = new SerializableStringDictionaryConverter();
                    result += serializableStringDictionaryConverter.ConvertToCommandLineArg(propertyDefinition);
                    return result;
            }
            if (propertyDefinition.Name != "EntityList")
            {
                //else, use this converter
                DefaultConverter defaultConverter = new DefaultConverter();
                result += defaultConverter.ConvertToCommandLineArg(propertyDefinition);
            }
            return result;
        }

        /// <summary>
        /// Same dispatch, producing the key/value entries placed inside the feature's Properties
        /// element.
        /// </summary>
        private string ConvertToNameValue(SafPropertyDefinition propertyDefinition, string currentTypeName)
        {
            string result = string.Empty;
            switch (currentTypeName)
            {
                case ("SERIALIZABLEOBJECTDICTIONARY`1"):
                    SerializableObjectDictionaryConverter serializableObjectDictionaryConverter = new SerializableObjectDictionaryConverter();
                    result += serializableObjectDictionaryConverter.ConvertToKeyValuePair(propertyDefinition);
                    return result;
                case ("SERIALIZABLESTRINGDICTIONARY"):
                    SerializableStringDictionaryConverter serializableStringDictionaryConverter = new SerializableStringDictionaryConverter();
                    result += serializableStringDictionaryConverter.ConvertToKeyValuePair(propertyDefinition);
                    return result;
            }
            if (propertyDefinition.Name != "EntityList")
            {
                //else, use this converter
                DefaultConverter defaultConverter = new DefaultConverter();
                result += defaultConverter.ConvertToKeyValuePair(propertyDefinition);
            }
            return result;
        }

        /// <summary>
        /// Same dispatch, producing the child elements of the MSBuild Macros item.
        /// </summary>
        private string ConvertToElement(SafPropertyDefinition propertyDefinition, string currentTypeName)
        {
            string result = string.Empty;
            switch (currentTypeName)
            {
                case ("SERIALIZABLEOBJECTDICTIONARY`1"):
                    SerializableObjectDictionaryConverter serializableObjectDictionaryConverter = new SerializableObjectDictionaryConverter();
                    result += serializableObjectDictionaryConverter.ConvertToXmlElement(propertyDefinition);
                    return result;
                case ("SERIALIZABLESTRINGDICTIONARY"):
                    SerializableStringDictionaryConverter serializableStringDictionaryConverter = new SerializableStringDictionaryConverter();
                    result += serializableStringDictionaryConverter.ConvertToXmlElement(propertyDefinition);
                    return result;
            }
            if (propertyDefinition.Name != "EntityList")
            {
                //else, use this converter
                DefaultConverter defaultConverter = new DefaultConverter();
                result += defaultConverter.ConvertToXmlElement(propertyDefinition);
            }
            return result;
        }


        /// <summary>
        /// Escaping defaults to on.
        /// </summary>
        public string ToMSBuild(bool wrapInItemGroup)
        {
            return ToMSBuild(wrapInItemGroup, true);
        }
        /// <summary>
        /// The body is wrapped in the project header and footer, then loaded into an XmlDocument so
        /// duplicates can be removed and Url and InstanceId defaults added before formatting.
        /// LoadXml throws if the assembled text is not well-formed. With wrapInItemGroup false, the
        /// settings sit directly inside ItemGroup and the clean-up step returns early.
        /// </summary>
        public string ToMSBuild(bool wrapInItemGroup, bool escapeChars)
        {
            string result = ToMSBuildWithoutHeader(wrapInItemGroup);
            result = this.MSBuildHeader() + result + this.MSBuildFooter();

            // Format XmlDoc
            // Remove duplicate Settings values and add defaults for InstanceId and Url
            XmlDocument xmlDoc = new XmlDocument();
            RemoveDuplicateNodesAndAddDefaults(result, xmlDoc);
            result = xmlDoc.OuterXml;

            if (escapeChars)
                return SecurityElement.Escape(StringHelper.FormatXml(result));
            else
                return StringHelper.FormatXml(result);

        }
        /// <summary>
        /// Duplicates are resolved by element name only, so repeated settings, including those
        /// brought in by nested class definitions, collapse to one. Works on the
        /// ms:Project/ms:ItemGroup/ms:Macros element, which ToMSBuildWithoutHeader writes only when
        /// wrapInItemGroup is true; without it the document is left as it is.
        /// </summary>
        private void RemoveDuplicateNodesAndAddDefaults(string macroXml, XmlDocument doc)
        {
            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(doc.NameTable);
            namespaceManager.AddNamespace("ms", "http://schemas.microsoft.com/developer/msbuild/2003");
                
            doc.LoadXml(macroXml);
            List<string> items = new System.Collections.Generic.List<string>();
            // go through each node and see if the node already exists, 
            if (doc.DocumentElement != null)
            {
                XmlNode macros = doc.DocumentElement.SelectSingleNode("/ms:Project/ms:ItemGroup/ms:Macros", namespaceManager);
                if (macros == null)
                    return;
                // Walks children from last to first, so the last occurrence of each name is kept.
                // Children A, B, A are visited as A (kept), B (kept), A (removed), leaving B, A.
                // Going backwards also keeps the indexes valid while removing.
                for (int i = macros.ChildNodes.Count - 1; i >= 0; i--)
                {
                    XmlNode node = macros.ChildNodes[i];

                    if (items.Contains(node.Name))
                        node.ParentNode.RemoveChild(node);
                    else
                        items.Add(node.Name);
                }

                // Defaults are appended after the kept settings, Url first and then InstanceId,
                // only when no child already had that name.
                if (!items.Contains("Url"))
                {
                    XmlElement xmlElement = doc.CreateElement("Url", "http://schemas.microsoft.com/developer/msbuild/2003");
                    xmlElement.InnerText = @"http://{YourAddress}";
                    macros.AppendChild(xmlElement);
                }

                if (!items.Contains("InstanceId"))
                {
                    XmlElement xmlElement = doc.CreateElement("InstanceId", "http://schemas.microsoft.com/developer/msbuild/2003");
                    // Unlike the feature output, InstanceId here wraps ClassGuid in braces.
                    xmlElement.InnerText = "{" + this.ClassGuid + "}";
                    macros.AppendChild(xmlElement);
                }
            }

        }

        
        /// <summary>
        /// Returns the first two characters of a new GUID's default string form, which are
        /// lowercase hex digits, giving 256 possible values.
        /// </summary>
        public static string NearlyUniqueString()
        {
            return Guid.NewGuid().ToString().Substring(0,2);
        }

        /// <summary>
        /// For some reason, stsadm does not like Duplicate keys even though it should just override with the lattest instance
        /// So this function gets rid of duplicate keys in the SAF pla definition
        /// </summary>
        /// <param name="macroXml"></param>
        /// <param name="doc"></param>
        private void RemoveDuplicateAttributes(string macroXml, XmlDocument doc)
        {
            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(doc.NameTable);
            namespaceManager.AddNamespace("ms", "http://schemas.microsoft.com/sharepoint/");

            try
            {
                doc.LoadXml(macroXml);
            }
            catch (Exception)
            {
                throw;
            }

            List<string> items = new System.Collections.Generic.List<string>();
            // go through each node and see if the node already exists, 
            if (doc.DocumentElement != null)
            {
                // The feature's Properties element, in the SharePoint namespace written by
                // FeatureXmlHeader.
                XmlNode macros = doc.DocumentElement.SelectSingleNode("/ms:Feature/ms:Properties", namespaceManager);

                // Walks backwards so the last Property with a given Key survives. The header
                // writes MacroFile and InstanceId first, so a later body entry with either key
                // replaces the header's one.
                for (int i = macros.ChildNodes.Count - 1; i >= 0; i--)
                {

                    XmlNode node = macros.ChildNodes[i];
                    // Comment nodes inside Properties have no Attributes collection and are
                    // skipped, so the comments written by the header and footer survive.
                    if (node.Attributes != null && node.Attributes["Key"] != null)
                    {

                        if (items.Contains(node.Attributes["Key"].Value))
                            node.ParentNode.RemoveChild(node);
                        else
                            items.Add(node.Attributes["Key"].Value);
                    }
                }
            }

        }

        /// <summary>
        /// With wrapInItemGroup, the settings sit in one Macros item whose Include path is built
        /// from FullName plus .macroTemplate. Nested class definitions are rendered with false, so
        /// their settings are flattened into the same item instead of opening their own.
        /// </summary>
        public string ToMSBuildWithoutHeader(bool wrapInItemGroup)
        {
            string result = string.Empty;
            if (wrapInItemGroup)
                result = @"<Macros Include=""..\MacroTemplate\" + this.FullName + @".macroTemplate"">";
            string currentTypeName;
            SafPropertyDefinition propertyDef;
            foreach (KeyValuePair<string, SafPropertyDefinition> kvp in Properties)
            {
                propertyDef = kvp.Value;

                // Output properties are not written in this format.
                if (propertyDef.OutputProperty)
                {
                    // Placeholders are not rendered here
                }
                else
                {
                    if (propertyDef.ClassDefinition != null)
                    {
                        result += propertyDef.ClassDefinition.ToMSBuildWithoutHeader(false);
                    }
                    else
                    {
                        currentTypeName = propertyDef.UnderlyingType.Name.ToUpper();
                        result += this.ConvertToElement(propertyDef, currentTypeName);
                    }
                }
            }
            if (wrapInItemGroup)
                result += "</Macros>";

            return result;
        }

        /// <summary>
        /// Declares the MSBuild project with Do as its default target and registers the SAF task
        /// from the assembly. ItemGroup is left open for the body and closed by MSBuildFooter.
        /// </summary>
        private string MSBuildHeader()
        {
            string result = 
@"<?xml version=""1.0"" encoding=""utf-8""?>" +
@"<!-- Defines a 'SAF Macro' containiing 'Actions' to be run on 'Do' and 'Undo' -->" +
@"<!-- Please visit http://www.saf-help.example/Saf/Doc/default.html for more information. -->" +
@"<Project DefaultTargets=""Do"" xmlns=""http://schemas.microsoft.com/developer/msbuild/2003"">" +
@"<UsingTask AssemblyName=""Lorsafen.Saf, Version=2.0.0.0, Culture=neutral, PublicKeyToken=182db3eac6a9e195"" TaskName=""Lorsafen.Saf.Adapters.MSBuild.SAF""/>" +
@"<ItemGroup>";

            return result;
        }

        /// <summary>
        /// Both targets pass every Macros item to the same task and differ only in ProcessMode, Do
        /// or Undo.
        /// </summary>
        private string MSBuildFooter()
        {
            string result =
    @"</ItemGroup>" +
    @"<Target Name=""Do"">" +
    @"<SAF MacroPaths=""@(Macros)"" ProcessMode=""Do""/>" +
    @"</Target>" +
    @"<Target Name=""Undo"">" +
    @"<SAF MacroPaths=""@(Macros)"" ProcessMode=""Undo""/>" +
    @"</Target>" +
    @"</Project>";
            return result;
        }

        /// <summary>
        /// Flattens the property tree into entries for the feature's Properties element; output
        /// properties are skipped and nested class definitions add their entries inline.
        /// </summary>
        public string ToFeatureWithoutHeader()
        {
            string result = String.Empty;

            string currentTypeName;
            SafPropertyDefinition propertyDef;
            foreach (KeyValuePair<string, SafPropertyDefinition> kvp in Properties)
            {
                propertyDef = kvp.Value;

                if (propertyDef.OutputProperty)
                {
                    // Placeholders are not rendered here
                }
                else
                {
                    if (propertyDef.ClassDefinition != null)
                    {
                        result += propertyDef.ClassDefinition.ToFeatureWithoutHeader();
                    }
                    else
                    {
                        currentTypeName = propertyDef.UnderlyingType.Name.ToUpper();
                        result += this.ConvertToNameValue(propertyDef, currentTypeName);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The feature text is loaded into xmlDoc by RemoveDuplicateAttributes, so it must be
        /// well-formed. The cleaned OuterXml is then formatted and optionally escaped.
        /// </summary>
        public string ToFeature(bool escapeChars)
        {
            string result = ToFeatureWithoutHeader();
            string featureXml = this.FeatureXmlHeader() + result + this.FeatureXmlFooter();

            // Format XmlDoc
            // Remove duplicate Settings values
            XmlDocument xmlDoc = new XmlDocument();
            RemoveDuplicateAttributes(featureXml, xmlDoc);
            result = xmlDoc.OuterXml;

            if (escapeChars)
                return SecurityElement.Escape(StringHelper.FormatXml(result));
            else
                return StringHelper.FormatXml(result);
        }

        /// <summary>
        /// The feature Id and the InstanceId property both come from ClassGuid without braces.
        /// Title uses Alias, which is null for a generic definition with no alias set and then
        /// concatenates as empty text. The header opens Properties and writes MacroFile and
        /// InstanceId ahead of the body's entries.
        /// </summary>
        private string FeatureXmlHeader()
        {
            string result = @"<?xml version=""1.0"" encoding=""utf-8""?><Feature  Id=""" + ClassGuid
                + @""" Title=""SAF Sample Feature - '" + Alias + @"'"" Description=""Sample Feature illustrating how to call and run '" + ClassName + @"' from a SAF Macro."" Version=""12.0.0.0"" Hidden=""FALSE""  Scope=""Web"" DefaultResourceFile=""core"" xmlns=""http://schemas.microsoft.com/sharepoint/"" ReceiverAssembly=""Lorsafen.Saf, Version=2.0.0.0, Culture=neutral, PublicKeyToken=182db3eac6a9e195"" ReceiverClass=""Lorsafen.Saf.Adapters.SafFeatureReceiver""><Properties>";
            result += @"<!-- Defines a SAF Macro containiing Actions to be run on Do and Undo --><!-- Please visit http://www.saf-help.example/Saf/Doc/default.html for more information. -->  <Property Key=""MacroFile"" Value=""" + FullName + @".macroTemplate"" /><Property Key=""InstanceId"" Value=""" + ClassGuid + @""" />";
            return result;
        }

        /// <summary>
        /// Closes Properties and Feature; the sample Property in the footer is inside a comment
        /// node, so RemoveDuplicateAttributes does not treat it as a key.
        /// </summary>
        private string FeatureXmlFooter()
        {
            string result = @"<!-- You can also define your own properties to be resolved by PlaceHolders in the Macro ... <Property Key=""YourKey"" Value=""YourValue"" /> --></Properties></Feature>";
            return result;
        }

        /// <summary>
        /// Concatenates command-line arguments for every leaf property, nested ones included,
        /// leaving output properties out. The text is appended straight after the command started
        /// in StsAdmHeader.
        /// </summary>
        public string ToStsAdmWithoutHeader()
        {
            string result = String.Empty;

            string currentTypeName;
            SafPropertyDefinition propertyDef;
            foreach (KeyValuePair<string, SafPropertyDefinition> kvp in Properties)
            {
                propertyDef = kvp.Value;

                if (propertyDef.OutputProperty)
                {
                    // Placeholders are not rendered here
                }
                else
                {
                    if (propertyDef.ClassDefinition != null)
                    {
                        result += propertyDef.ClassDefinition.ToStsAdmWithoutHeader();
                    }
                    else
                    {
                        currentTypeName = propertyDef.UnderlyingType.Name.ToUpper();
                        result += this.ConvertToCommandLineArg(propertyDef, currentTypeName);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Plain text, so unlike the XML forms it is not parsed or formatted. Escaping only
        /// replaces XML special characters such as &amp;, &lt; and quotes.
        /// </summary>
        public string ToStsAdm(bool escapeChars)
        {
            string result = ToStsAdmWithoutHeader();
            result = this.StsAdmHeader() + result + this.StsAdmFooter();

            if (escapeChars)
                return SecurityElement.Escape(result);
            else
                return result;
        }

        /// <summary>
        /// Sets script variables for the stsadm path and ends with the run-saf command naming
        /// FullName.macroTemplate, leaving the line open so the arguments follow on it.
        /// </summary>
        private string StsAdmHeader()
        {
            string result =
"REM Defines a SAF Macro containiing Actions to be run on Do and Undo \r\n" +
"REM Please visit http://www.saf-help.example/Saf/Doc/default.html for more information. \r\n" +
"  \r\n" +
"SET TWELVE_HIVE=\"C:\\Program Files\\Common Files\\Microsoft Shared\\Web Server Extensions\\12\" \r\n" +
"SET STSADM=%TWELVE_HIVE%\\bin\\stsadm.exe \r\n" +
"SET FEATURES=%TWELVE_HIVE%\\TEMPLATE\\FEATURES \r\n" +
"  \r\n" +
"%STSADM% -o run-saf -macrofile " + FullName + ".macroTemplate ";

            return result;
        }

        /// <summary>
        /// Returns an empty string, so the command line ends with the last argument.
        /// </summary>
        private string StsAdmFooter()
        {
            string result = "";
            return result;
        }

        #endregion  
    }
}
