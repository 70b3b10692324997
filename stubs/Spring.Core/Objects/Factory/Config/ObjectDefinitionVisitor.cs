// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Objects.Factory.Config
{
    using System.Collections.Generic;

    /// <summary>
    /// Walks the values of a definition (properties, constructor arguments, and what lists,
    /// dictionary entries and inner objects hold), replacing each by what ResolveValue returns.
    /// </summary>
    public class ObjectDefinitionVisitor
    {
        protected ObjectDefinitionVisitor()
        {
        }

        public virtual void VisitObjectDefinition(IObjectDefinition definition)
        {
            ConstructorArgumentValues arguments = definition.ConstructorArgumentValues;
            List<ConstructorArgumentValues.ValueHolder> holders = new List<ConstructorArgumentValues.ValueHolder>(arguments.NamedArgumentValues.Values);
            holders.AddRange(arguments.GenericArgumentValues);
            foreach (ConstructorArgumentValues.ValueHolder holder in holders)
                holder.Value = ResolveValue(holder.Value);
            VisitPropertyValues(definition.PropertyValues);
        }

        protected virtual void VisitPropertyValues(MutablePropertyValues pvs)
        {
            foreach (PropertyValue pv in pvs.PropertyValues)
                pv.Value = ResolveValue(pv.Value);
        }

        /// <summary>Returns the value to store in place of the given one.</summary>
        protected virtual object ResolveValue(object value)
        {
            if (value is string)
                return ResolveStringValue((string)value);

            TypedStringValue typed = value as TypedStringValue;
            if (typed != null)
            {
                typed.Value = ResolveStringValue(typed.Value);
                return typed;
            }

            ExpressionHolder expression = value as ExpressionHolder;
            if (expression != null)
            {
                expression.ExpressionString = ResolveStringValue(expression.ExpressionString);
                return expression;
            }

            ObjectDefinitionHolder holder = value as ObjectDefinitionHolder;
            if (holder != null)
            {
                VisitObjectDefinition(holder.ObjectDefinition);
                return holder;
            }

            ManagedList list = value as ManagedList;
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                    list[i] = ResolveValue(list[i]);
                return list;
            }

            ManagedDictionary dictionary = value as ManagedDictionary;
            if (dictionary != null)
            {
                for (int i = 0; i < dictionary.Count; i++)
                    dictionary[i] = ResolveValue(dictionary[i]);
                return dictionary;
            }
            return value;
        }

        /// <summary>Returns the text to use in place of a string value; unchanged by default.</summary>
        protected virtual string ResolveStringValue(string value)
        {
            return value;
        }
    }
}
