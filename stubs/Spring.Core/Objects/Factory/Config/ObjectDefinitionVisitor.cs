// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Objects.Factory.Config
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Walks the values of a definition (properties, constructor arguments, and what lists,
    /// dictionaries and inner objects hold), replacing each by what ResolveValue returns.
    /// </summary>
    public class ObjectDefinitionVisitor
    {
        protected ObjectDefinitionVisitor()
        {
        }

        public virtual void VisitObjectDefinition(IObjectDefinition definition)
        {
            if (definition == null)
                throw new ArgumentNullException("definition");
            ConstructorArgumentValues arguments = definition.ConstructorArgumentValues;
            VisitIndexedArgumentValues(arguments.IndexedArgumentValues);
            VisitNamedArgumentValues(arguments.NamedArgumentValues);
            VisitGenericArgumentValues(arguments.GenericArgumentValues);
            VisitPropertyValues(definition.PropertyValues);
        }

        protected virtual void VisitPropertyValues(MutablePropertyValues pvs)
        {
            foreach (PropertyValue pv in pvs.PropertyValues)
                pv.Value = ResolveValue(pv.Value);
        }

        protected virtual void VisitIndexedArgumentValues(IDictionary<int, ConstructorArgumentValues.ValueHolder> ias)
        {
            foreach (ConstructorArgumentValues.ValueHolder holder in ias.Values)
                holder.Value = ResolveValue(holder.Value);
        }

        protected virtual void VisitNamedArgumentValues(IDictionary<string, ConstructorArgumentValues.ValueHolder> nas)
        {
            foreach (ConstructorArgumentValues.ValueHolder holder in nas.Values)
                holder.Value = ResolveValue(holder.Value);
        }

        protected virtual void VisitGenericArgumentValues(IList<ConstructorArgumentValues.ValueHolder> gas)
        {
            foreach (ConstructorArgumentValues.ValueHolder holder in gas)
                holder.Value = ResolveValue(holder.Value);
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
                object[] keys = new object[dictionary.Count];
                dictionary.Keys.CopyTo(keys, 0);
                for (int i = 0; i < keys.Length; i++)
                {
                    object key = ResolveValue(keys[i]);
                    object item = ResolveValue(dictionary[i]);
                    if (Equals(key, keys[i]))
                    {
                        dictionary[i] = item;
                    }
                    else
                    {
                        dictionary.RemoveAt(i);
                        dictionary.Insert(i, key, item);
                    }
                }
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
