// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Objects.Factory.Config
{
    using System.Collections;
    using System.Collections.Specialized;

    /// <summary>A &lt;value type="..."&gt; element: text converted to the named type on creation.</summary>
    public class TypedStringValue
    {
        public TypedStringValue(string value, string targetTypeName)
        {
            Value = value;
            TargetTypeName = targetTypeName;
        }

        public string Value { get; set; }

        public string TargetTypeName { get; private set; }
    }

    /// <summary>A ref to another top-level object of the factory.</summary>
    public class RuntimeObjectReference
    {
        public RuntimeObjectReference(string objectName)
        {
            ObjectName = objectName;
        }

        public string ObjectName { get; private set; }
    }

    /// <summary>A &lt;list&gt;; its items are value holders. ElementTypeName may be null.</summary>
    public class ManagedList : ArrayList
    {
        public string ElementTypeName { get; set; }
    }

    /// <summary>A &lt;dictionary&gt;: entry keys to value holders, in document order.</summary>
    public class ManagedDictionary : OrderedDictionary
    {
    }

    /// <summary>An inner &lt;object&gt; and the name it is created and post-processed under.</summary>
    public class ObjectDefinitionHolder
    {
        public ObjectDefinitionHolder(IObjectDefinition objectDefinition, string objectName)
        {
            ObjectDefinition = objectDefinition;
            ObjectName = objectName;
        }

        public IObjectDefinition ObjectDefinition { get; private set; }

        public string ObjectName { get; private set; }
    }

    /// <summary>An expression="..." value, evaluated when the object is created.</summary>
    public class ExpressionHolder
    {
        public ExpressionHolder(string expressionString)
        {
            ExpressionString = expressionString;
        }

        public string ExpressionString { get; set; }
    }
}
