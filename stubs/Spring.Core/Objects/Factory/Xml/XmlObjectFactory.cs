// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Objects.Factory.Xml
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Reflection;
    using System.Xml;

    using Spring.Core.IO;
    using Spring.Core.TypeResolution;
    using Spring.Expressions;
    using Spring.Objects;
    using Spring.Objects.Factory.Config;
    using Spring.Objects.Factory.Support;

    /// <summary>
    /// Reads &lt;objects&gt; definitions from a resource when constructed and creates the objects
    /// on first request, so every object is lazy-init whatever its lazy-init attribute says. Every
    /// top-level object is a singleton; an inner object is created anew with the object that holds it.
    /// </summary>
    public class XmlObjectFactory : IConfigurableListableObjectFactory
    {
        private const string SpringNamespace = "http://www.springframework.net";

        private readonly FileSystemResource resource;
        private readonly List<string> names = new List<string>();
        private readonly Dictionary<string, IObjectDefinition> definitions = new Dictionary<string, IObjectDefinition>();
        private readonly Dictionary<string, object> singletons = new Dictionary<string, object>();
        private readonly List<IObjectPostProcessor> postProcessors = new List<IObjectPostProcessor>();
        private int innerCounter;

        public XmlObjectFactory(FileSystemResource resource)
        {
            this.resource = resource;
            Load();
        }

        public string[] GetObjectDefinitionNames()
        {
            return names.ToArray();
        }

        public IObjectDefinition GetObjectDefinition(string name)
        {
            IObjectDefinition definition;
            if (!definitions.TryGetValue(name, out definition))
                throw new NoSuchObjectDefinitionException(name,
                    "the factory read from " + resource.Description + " holds no definition of that name");
            return definition;
        }

        /// <summary>Post-processors run in the order they were added.</summary>
        public void AddObjectPostProcessor(IObjectPostProcessor objectPostProcessor)
        {
            postProcessors.Add(objectPostProcessor);
        }

        public object GetObject(string name)
        {
            object instance;
            if (!singletons.TryGetValue(name, out instance))
                singletons[name] = instance = CreateObject(GetObjectDefinition(name), name);
            return instance;
        }

        #region Creation

        private object CreateObject(IObjectDefinition definition, string name)
        {
            try
            {
                object instance = Instantiate(definition);
                ObjectWrapper wrapper = new ObjectWrapper(instance);
                foreach (PropertyValue pv in definition.PropertyValues.PropertyValues)
                    wrapper.SetPropertyValue(pv.Name, ResolveValue(pv.Value));
                // Only PostProcessAfterInitialization runs; Spring.NET also calls
                // PostProcessBeforeInitialization and the object's init-method or
                // IInitializingObject.AfterPropertiesSet before this step, and this stub does none
                // of these.
                foreach (IObjectPostProcessor processor in postProcessors)
                    instance = processor.PostProcessAfterInitialization(instance, name) ?? instance;
                return instance;
            }
            catch (Exception ex)
            {
                Exception cause = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                throw new ObjectsException("Error creating object '" + name + "' defined in " + definition.ResourceDescription
                    + ": " + cause.Message, cause);
            }
        }

        /// <summary>
        /// Calls the first public constructor whose parameters take the arguments: named ones by
        /// parameter name, the others in order into the parameters left.
        /// </summary>
        private object Instantiate(IObjectDefinition definition)
        {
            Type type = definition.ObjectType;
            ConstructorArgumentValues arguments = definition.ConstructorArgumentValues;
            int count = arguments.ArgumentCount;
            if (count == 0)
                return Activator.CreateInstance(type);

            Dictionary<string, object> named = new Dictionary<string, object>();
            foreach (KeyValuePair<string, ConstructorArgumentValues.ValueHolder> entry in arguments.NamedArgumentValues)
                named.Add(entry.Key, ResolveValue(entry.Value.Value));
            List<object> generic = new List<object>();
            foreach (ConstructorArgumentValues.ValueHolder holder in arguments.GenericArgumentValues)
                generic.Add(ResolveValue(holder.Value));

            foreach (ConstructorInfo constructor in type.GetConstructors())
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                if (parameters.Length != count)
                    continue;
                object[] values = new object[count];
                try
                {
                    int next = 0;
                    foreach (ParameterInfo parameter in parameters)
                    {
                        object value;
                        if (!named.TryGetValue(parameter.Name, out value))
                            value = generic[next++];
                        values[parameter.Position] = TypeConversion.Convert(value, parameter.ParameterType);
                    }
                }
                catch (Exception)
                {
                    continue;
                }
                return constructor.Invoke(values);
            }
            throw new ObjectsException("No public constructor of '" + type.FullName + "' takes the " + count
                + " constructor argument(s) given.");
        }

        /// <summary>Turns a value as written in a definition into the object it stands for.</summary>
        private object ResolveValue(object value)
        {
            TypedStringValue typed = value as TypedStringValue;
            if (typed != null)
                return TypeConversion.Convert(typed.Value, TypeResolver.Resolve(typed.TargetTypeName));

            RuntimeObjectReference reference = value as RuntimeObjectReference;
            if (reference != null)
                return GetObject(reference.ObjectName);

            ObjectDefinitionHolder holder = value as ObjectDefinitionHolder;
            if (holder != null)
                return CreateObject(holder.ObjectDefinition, holder.ObjectName);

            ExpressionHolder expression = value as ExpressionHolder;
            if (expression != null)
                return ExpressionEvaluator.GetValue(null, expression.ExpressionString);

            ManagedList list = value as ManagedList;
            if (list != null)
            {
                Type elementType = string.IsNullOrEmpty(list.ElementTypeName) ? null : TypeResolver.Resolve(list.ElementTypeName);
                IList result = elementType != null
                    ? (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType))
                    : new ArrayList();
                foreach (object item in list)
                    result.Add(TypeConversion.Convert(ResolveValue(item), elementType));
                return result;
            }

            ManagedDictionary dictionary = value as ManagedDictionary;
            if (dictionary != null)
            {
                OrderedDictionary result = new OrderedDictionary();
                foreach (DictionaryEntry entry in dictionary)
                    result.Add(entry.Key, ResolveValue(entry.Value));
                return result;
            }
            return value;
        }

        #endregion

        #region Parsing

        private void Load()
        {
            XmlDocument document = new XmlDocument();
            using (Stream stream = resource.InputStream)
            {
                document.Load(stream);
            }

            XmlElement root = document.DocumentElement;
            if (!Is(root, "objects"))
                throw new ObjectDefinitionStoreException(resource.Description, root.Name, "the root element must be <objects>");

            foreach (XmlElement element in ChildElements(root))
            {
                // Only <object> is accepted here; Spring.NET's XmlObjectFactory also accepts
                // elements such as <alias>, <import> and <description> inside <objects>, which
                // this stub rejects with an ObjectDefinitionStoreException.
                if (!Is(element, "object"))
                    throw new ObjectDefinitionStoreException(resource.Description, element.Name,
                        "<" + element.Name + "> is not supported inside <objects>");
                // The whole id or name attribute becomes one name; in Spring.NET the name
                // attribute can list several comma-separated aliases, which this stub does not
                // split or register.
                string name = Attribute(element, "id") ?? Attribute(element, "name") ?? GenerateName(element);
                if (definitions.ContainsKey(name))
                    throw new ObjectDefinitionStoreException(resource.Description, name, "an object of this name is already defined");
                definitions.Add(name, ParseObject(element, name));
                names.Add(name);
            }
        }

        private IObjectDefinition ParseObject(XmlElement element, string name)
        {
            string typeName = Attribute(element, "type");
            if (typeName == null)
                throw Error(name, "<object> has no 'type' attribute");
            RootObjectDefinition definition = new RootObjectDefinition(typeName, resource.Description);

            foreach (XmlElement child in ChildElements(element))
            {
                if (Is(child, "constructor-arg"))
                {
                    object value = ParseValueSpec(child, name);
                    string argumentName = Attribute(child, "name");
                    if (argumentName != null)
                        definition.ConstructorArgumentValues.AddNamedArgumentValue(argumentName, value);
                    else
                        definition.ConstructorArgumentValues.AddGenericArgumentValue(value);
                }
                else if (Is(child, "property"))
                {
                    string propertyName = Attribute(child, "name");
                    if (propertyName == null)
                        throw Error(name, "<property> has no 'name' attribute");
                    definition.PropertyValues.Add(propertyName, ParseValueSpec(child, name));
                }
                else
                {
                    // Only <constructor-arg> and <property> are accepted here; Spring.NET also
                    // allows children such as <description> inside <object>, which this stub
                    // rejects.
                    throw Error(name, "<" + child.Name + "> is not supported inside <object>");
                }
            }
            return definition;
        }

        /// <summary>
        /// The value of a constructor-arg, property or entry: a value, ref or expression
        /// attribute, or one child element.
        /// </summary>
        private object ParseValueSpec(XmlElement element, string ownerName)
        {
            XmlAttribute valueAttribute = element.GetAttributeNode("value");
            string reference = Attribute(element, "ref");
            string expression = Attribute(element, "expression");
            List<XmlElement> children = ChildElements(element);
            int count = (valueAttribute != null ? 1 : 0) + (reference != null ? 1 : 0) + (expression != null ? 1 : 0) + children.Count;
            if (count != 1)
                throw Error(ownerName, "<" + element.Name + "> needs exactly one of a 'value', 'ref' or 'expression' attribute "
                    + "or a value element, but has " + count);
            if (valueAttribute != null)
                return valueAttribute.Value;
            if (reference != null)
                return new RuntimeObjectReference(reference);
            if (expression != null)
                return new ExpressionHolder(expression);
            return ParseValueElement(children[0], ownerName);
        }

        private object ParseValueElement(XmlElement element, string ownerName)
        {
            if (Is(element, "value"))
            {
                string type = Attribute(element, "type");
                return type != null ? (object)new TypedStringValue(element.InnerText, type) : element.InnerText;
            }
            if (Is(element, "list"))
            {
                ManagedList list = new ManagedList();
                list.ElementTypeName = Attribute(element, "element-type");
                foreach (XmlElement child in ChildElements(element))
                    list.Add(ParseValueElement(child, ownerName));
                return list;
            }
            if (Is(element, "dictionary"))
            {
                ManagedDictionary dictionary = new ManagedDictionary();
                foreach (XmlElement entry in ChildElements(element))
                {
                    if (!Is(entry, "entry"))
                        throw Error(ownerName, "<" + entry.Name + "> is not supported inside <dictionary>");
                    string key = Attribute(entry, "key");
                    if (key == null)
                        throw Error(ownerName, "<entry> has no 'key' attribute");
                    if (dictionary.Contains(key))
                        throw Error(ownerName, "<dictionary> has two entries with key '" + key + "'");
                    dictionary.Add(key, ParseValueSpec(entry, ownerName));
                }
                return dictionary;
            }
            if (Is(element, "object"))
            {
                string name = Attribute(element, "id") ?? Attribute(element, "name") ?? GenerateName(element);
                return new ObjectDefinitionHolder(ParseObject(element, name), name);
            }
            // Only <value>, <list>, <dictionary> and <object> are accepted as value elements;
            // Spring.NET also accepts elements such as <ref>, <null/> and <set>, which this stub
            // rejects.
            throw Error(ownerName, "<" + element.Name + "> is not a supported value element");
        }

        /// <summary>Name of an object without id or name: its type name, '#', and a counter.</summary>
        private string GenerateName(XmlElement element)
        {
            innerCounter++;
            return (Attribute(element, "type") ?? "object") + "#" + innerCounter;
        }

        private ObjectDefinitionStoreException Error(string name, string message)
        {
            return new ObjectDefinitionStoreException(resource.Description, name, message);
        }

        private static bool Is(XmlElement element, string localName)
        {
            return element.LocalName == localName
                && (element.NamespaceURI == SpringNamespace || element.NamespaceURI.Length == 0);
        }

        private static List<XmlElement> ChildElements(XmlElement element)
        {
            List<XmlElement> result = new List<XmlElement>();
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (child != null)
                    result.Add(child);
            }
            return result;
        }

        /// <summary>The attribute's value, or null when it is missing or empty.</summary>
        private static string Attribute(XmlElement element, string name)
        {
            string value = element.GetAttribute(name);
            return value.Length > 0 ? value : null;
        }

        #endregion
    }
}
