// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Objects
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;

    /// <summary>
    /// Converts a value to a required type: strings to simple types through their type
    /// converters, collections to arrays and lists, dictionaries to generic dictionaries.
    /// </summary>
    internal static class TypeConversion
    {
        public static object Convert(object value, Type target)
        {
            if (target == null || value == null || target.IsInstanceOfType(value))
                return value;

            // A text goes through the target's converter, which also turns "" into null for a
            // nullable target.
            string text = value as string;
            if (text != null)
                return TypeDescriptor.GetConverter(target).ConvertFromInvariantString(text);

            object result = null;
            if (value is IDictionary)
                result = ConvertDictionary((IDictionary)value, target);
            else if (value is IEnumerable)
                result = ConvertCollection((IEnumerable)value, target);
            if (result == null)
                throw new InvalidCastException("Cannot convert a value of type '" + value.GetType().FullName
                    + "' to the required type '" + target.FullName + "'.");
            return result;
        }

        /// <summary>Null when the target is not a collection type this can build.</summary>
        private static object ConvertCollection(IEnumerable source, Type target)
        {
            Type elementType;
            if (target.IsArray)
                elementType = target.GetElementType();
            else if (target.IsGenericType && (target.GetGenericTypeDefinition() == typeof(List<>) || target.GetGenericTypeDefinition() == typeof(IList<>)))
                elementType = target.GetGenericArguments()[0];
            else
                return null;

            IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
            foreach (object item in source)
                list.Add(Convert(item, elementType));
            if (!target.IsArray)
                return list;
            Array array = Array.CreateInstance(elementType, list.Count);
            list.CopyTo(array, 0);
            return array;
        }

        /// <summary>Null when the target is not a dictionary class this can build.</summary>
        private static object ConvertDictionary(IDictionary source, Type target)
        {
            Type dictionaryInterface = Array.Find(target.GetInterfaces(),
                i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
            if (dictionaryInterface == null || target.GetConstructor(Type.EmptyTypes) == null)
                return null;

            Type[] arguments = dictionaryInterface.GetGenericArguments();
            object dictionary = Activator.CreateInstance(target);
            MethodInfo add = dictionaryInterface.GetMethod("Add");
            foreach (DictionaryEntry entry in source)
                add.Invoke(dictionary, new object[] { Convert(entry.Key, arguments[0]), Convert(entry.Value, arguments[1]) });
            return dictionary;
        }
    }
}
