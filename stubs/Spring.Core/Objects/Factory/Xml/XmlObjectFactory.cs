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

    using Spring.Core;
    using Spring.Core.IO;
    using Spring.Core.TypeResolution;
    using Spring.Expressions;
    using Spring.Objects;
    using Spring.Objects.Factory.Config;
    using Spring.Objects.Factory.Support;

    /// <summary>
    /// Reads &lt;objects&gt; definitions from a resource when constructed and creates the objects
    /// on first request. Every top-level object is a singleton; an inner object is created anew
    /// with the object that holds it.
    /// </summary>
    public class XmlObjectFactory : IConfigurableListableObjectFactory
    {
        private const string SpringNamespace = "http://www.springframework.net";

        private readonly IResource resource;
        private readonly List<string> names = new List<string>();
        private readonly Dictionary<string, IObjectDefinition> definitions = new Dictionary<string, IObjectDefinition>();
        private readonly Dictionary<string, object> singletons = new Dictionary<string, object>();
        private readonly List<string> inCreation = new List<string>();
        private readonly List<IObjectPostProcessor> postProcessors = new List<IObjectPostProcessor>();
        private readonly object sync = new object();
        private bool defaultLazyInit;
        private int innerCounter;

        public XmlObjectFactory(IResource resource)
        {
            if (resource == null)
                throw new ArgumentNullException("resource");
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
            if (name == null || !definitions.TryGetValue(name, out definition))
                throw new NoSuchObjectDefinitionException(name, NotFoundDetail());
            return definition;
        }

        public bool ContainsObjectDefinition(string name)
        {
            return name != null && definitions.ContainsKey(name);
        }

        /// <summary>Post-processors run in IOrdered order; the others after them, as added.</summary>
        public void AddObjectPostProcessor(IObjectPostProcessor objectPostProcessor)
        {
            if (objectPostProcessor == null)
                throw new ArgumentNullException("objectPostProcessor");
            lock (sync)
            {
                int order = OrderOf(objectPostProcessor);
                int index = postProcessors.Count;
                while (index > 0 && OrderOf(postProcessors[index - 1]) > order)
                    index--;
                postProcessors.Insert(index, objectPostProcessor);
            }
        }

        public object GetObject(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            lock (sync)
            {
                object instance;
                if (singletons.TryGetValue(name, out instance))
                    return instance;
                IObjectDefinition definition = GetObjectDefinition(name);
                if (inCreation.Contains(name))
                    throw new ObjectsException("Error creating object '" + name + "' defined in " + definition.ResourceDescription
                        + ": circular reference (" + string.Join(" -> ", inCreation.ToArray()) + " -> " + name + ").");
                inCreation.Add(name);
                try
                {
                    instance = CreateObject(definition, name);
                }
                finally
                {
                    inCreation.Remove(name);
                }
                singletons[name] = instance;
                return instance;
            }
        }

        private static int OrderOf(IObjectPostProcessor postProcessor)
        {
            IOrdered ordered = postProcessor as IOrdered;
            return ordered != null ? ordered.Order : int.MaxValue;
        }

        private string NotFoundDetail()
        {
            return "the factory read from " + resource.Description + " holds no definition of that name";
        }

        #region Creation

        private object CreateObject(IObjectDefinition definition, string name)
        {
            try
            {
                object instance = Instantiate(definition, name);
                ObjectWrapper wrapper = new ObjectWrapper(instance);
                foreach (PropertyValue pv in definition.PropertyValues.PropertyValues)
                    wrapper.SetPropertyValue(pv.Name, ResolveValue(pv.Value));
                IObjectPostProcessor[] processors = postProcessors.ToArray();
                foreach (IObjectPostProcessor processor in processors)
                    instance = processor.PostProcessBeforeInitialization(instance, name) ?? instance;
                foreach (IObjectPostProcessor processor in processors)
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

        private object Instantiate(IObjectDefinition definition, string name)
        {
            Type type = definition.ObjectType;
            ConstructorArgumentValues arguments = definition.ConstructorArgumentValues;
            int count = arguments.ArgumentCount;
            if (count == 0)
                return Activator.CreateInstance(type);

            List<KeyValuePair<int, object>> indexed = new List<KeyValuePair<int, object>>();
            foreach (KeyValuePair<int, ConstructorArgumentValues.ValueHolder> entry in arguments.IndexedArgumentValues)
                indexed.Add(new KeyValuePair<int, object>(entry.Key, ResolveValue(entry.Value.Value)));
            List<KeyValuePair<string, object>> named = new List<KeyValuePair<string, object>>();
            foreach (KeyValuePair<string, ConstructorArgumentValues.ValueHolder> entry in arguments.NamedArgumentValues)
                named.Add(new KeyValuePair<string, object>(entry.Key, ResolveValue(entry.Value.Value)));
            List<object> generic = new List<object>();
            foreach (ConstructorArgumentValues.ValueHolder holder in arguments.GenericArgumentValues)
                generic.Add(ResolveValue(holder.Value));

            ConstructorInfo best = null;
            object[] bestValues = null;
            int bestScore = -1;
            List<string> mismatches = new List<string>();
            foreach (ConstructorInfo constructor in type.GetConstructors())
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                if (parameters.Length != count)
                    continue;
                object[] values = new object[count];
                bool[] filled = new bool[count];
                int score = 0;
                try
                {
                    foreach (KeyValuePair<string, object> entry in named)
                        score += Fill(parameters, values, filled, IndexOfParameter(parameters, entry.Key), entry.Value, "named '" + entry.Key + "'");
                    foreach (KeyValuePair<int, object> entry in indexed)
                        score += Fill(parameters, values, filled, entry.Key, entry.Value, "at index " + entry.Key);
                    int next = 0;
                    foreach (object value in generic)
                    {
                        while (next < count && filled[next])
                            next++;
                        score += Fill(parameters, values, filled, next, value, "at position " + next);
                    }
                }
                catch (Exception ex)
                {
                    mismatches.Add(constructor + ": " + ex.Message);
                    continue;
                }
                if (score > bestScore)
                {
                    best = constructor;
                    bestValues = values;
                    bestScore = score;
                }
            }
            if (best == null)
                throw new ObjectsException("No public constructor of '" + type.FullName + "' takes the " + count
                    + " constructor argument(s) given" + (mismatches.Count > 0 ? " (" + string.Join("; ", mismatches.ToArray()) + ")" : "") + ".");
            return best.Invoke(bestValues);
        }

        /// <summary>Converts one argument into its slot; returns 1 when no conversion was needed.</summary>
        private static int Fill(ParameterInfo[] parameters, object[] values, bool[] filled, int index, object value, string what)
        {
            if (index < 0 || index >= parameters.Length)
                throw new InvalidOperationException("no parameter " + what);
            if (filled[index])
                throw new InvalidOperationException("parameter '" + parameters[index].Name + "' is given twice");
            Type type = parameters[index].ParameterType;
            values[index] = TypeConversion.Convert(value, type);
            filled[index] = true;
            return value == null || type.IsInstanceOfType(value) ? 1 : 0;
        }

        private static int IndexOfParameter(ParameterInfo[] parameters, string name)
        {
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].Name == name)
                    return i;
            }
            for (int i = 0; i < parameters.Length; i++)
            {
                if (string.Equals(parameters[i].Name, name, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        /// <summary>Turns a value as written in a definition into the object it stands for.</summary>
        private object ResolveValue(object value)
        {
            TypedStringValue typed = value as TypedStringValue;
            if (typed != null)
                return string.IsNullOrEmpty(typed.TargetTypeName)
                    ? typed.Value
                    : TypeConversion.Convert(typed.Value, TypeResolver.Resolve(typed.TargetTypeName));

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
                    result.Add(ResolveValue(entry.Key), ResolveValue(entry.Value));
                return result;
            }
            return value;
        }

        #endregion

        #region Parsing

        private void Load()
        {
            XmlDocument document = new XmlDocument();
            try
            {
                using (Stream stream = resource.InputStream)
                {
                    document.Load(stream);
                }
            }
            catch (XmlException ex)
            {
                throw new ObjectDefinitionStoreException(resource.Description, "", "the XML is not well-formed: " + ex.Message);
            }

            XmlElement root = document.DocumentElement;
            if (!Is(root, "objects"))
                throw new ObjectDefinitionStoreException(resource.Description, root.Name, "the root element must be <objects>");
            defaultLazyInit = Attribute(root, "default-lazy-init") == "true";

            foreach (XmlElement element in ChildElements(root))
            {
                if (!Is(element, "object"))
                    throw new ObjectDefinitionStoreException(resource.Description, element.Name,
                        "<" + element.Name + "> is not supported inside <objects>");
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
            string lazy = Attribute(element, "lazy-init");
            bool isLazy = lazy == null || lazy == "default" ? defaultLazyInit : lazy == "true";
            RootObjectDefinition definition = new RootObjectDefinition(typeName, resource.Description, isLazy);

            foreach (XmlElement child in ChildElements(element))
            {
                if (Is(child, "constructor-arg"))
                {
                    object value = ParseValueSpec(child, name);
                    string argumentName = Attribute(child, "name");
                    string index = Attribute(child, "index");
                    int position;
                    if (argumentName != null)
                        definition.ConstructorArgumentValues.AddNamedArgumentValue(argumentName, value);
                    else if (index == null)
                        definition.ConstructorArgumentValues.AddGenericArgumentValue(value);
                    else if (int.TryParse(index, out position) && position >= 0)
                        definition.ConstructorArgumentValues.AddIndexedArgumentValue(position, value);
                    else
                        throw Error(name, "<constructor-arg index=\"" + index + "\"> is not a valid index");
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
            if (Is(element, "ref"))
            {
                string target = Attribute(element, "object");
                if (target == null)
                    throw Error(ownerName, "<ref> has no 'object' attribute");
                return new RuntimeObjectReference(target);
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

        /// <summary>Child elements, leaving out &lt;description&gt;.</summary>
        private static List<XmlElement> ChildElements(XmlElement element)
        {
            List<XmlElement> result = new List<XmlElement>();
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (child != null && !Is(child, "description"))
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
