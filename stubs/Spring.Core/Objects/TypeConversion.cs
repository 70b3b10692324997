// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Objects
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Reflection;

    using Spring.Core.TypeResolution;

    /// <summary>
    /// Converts a value to a required type: strings to simple types, collections to arrays and
    /// lists, dictionaries to dictionaries, or through a one-argument constructor.
    /// </summary>
    internal static class TypeConversion
    {
        public static object Convert(object value, Type target)
        {
            return Convert(value, target, true);
        }

        private static object Convert(object value, Type target, bool allowConstructor)
        {
            if (target == null || target == typeof(object))
                return value;
            if (value == null)
            {
                if (target.IsValueType && Nullable.GetUnderlyingType(target) == null)
                    throw new InvalidCastException("Cannot convert null to the value type '" + target.FullName + "'.");
                return null;
            }
            if (target.IsInstanceOfType(value))
                return value;

            Type underlying = Nullable.GetUnderlyingType(target);
            if (underlying != null)
            {
                if (value is string && ((string)value).Trim().Length == 0)
                    return null;
                return Convert(value, underlying, allowConstructor);
            }

            string text = value as string;
            if (text != null)
            {
                object result;
                if (TryConvertString(text, target, out result))
                    return result;
            }
            else if (value is IDictionary)
            {
                object result = ConvertDictionary((IDictionary)value, target);
                if (result != null)
                    return result;
            }
            else if (value is IEnumerable)
            {
                object result = ConvertCollection((IEnumerable)value, target);
                if (result != null)
                    return result;
            }

            if (allowConstructor)
            {
                object result = ConvertByConstructor(value, target);
                if (result != null)
                    return result;
            }

            if (target.IsEnum && value is IConvertible && !(value is string))
                return Enum.ToObject(target, value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target) && !target.IsEnum)
                return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);

            TypeConverter converter = TypeDescriptor.GetConverter(target);
            if (converter.CanConvertFrom(value.GetType()))
                return converter.ConvertFrom(null, CultureInfo.InvariantCulture, value);
            converter = TypeDescriptor.GetConverter(value);
            if (converter.CanConvertTo(target))
                return converter.ConvertTo(null, CultureInfo.InvariantCulture, value, target);

            throw new InvalidCastException("Cannot convert a value of type '" + value.GetType().FullName
                + "' to the required type '" + target.FullName + "'.");
        }

        private static bool TryConvertString(string text, Type target, out object result)
        {
            result = null;
            if (target == typeof(Type))
                result = TypeResolver.Resolve(text);
            else if (target.IsEnum)
                result = Enum.Parse(target, text.Trim(), true);
            else if (target == typeof(Guid))
                result = new Guid(text.Trim());
            else if (target == typeof(Uri))
                result = new Uri(text.Trim(), UriKind.RelativeOrAbsolute);
            else
            {
                TypeConverter converter = TypeDescriptor.GetConverter(target);
                if (converter.CanConvertFrom(typeof(string)))
                    result = converter.ConvertFromInvariantString(text);
                else if (typeof(IConvertible).IsAssignableFrom(target))
                    result = System.Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
                else
                    return false;
            }
            return true;
        }

        /// <summary>Null when the target is not a collection type this can build.</summary>
        private static object ConvertCollection(IEnumerable source, Type target)
        {
            if (target.IsArray)
            {
                Type elementType = target.GetElementType();
                ArrayList items = new ArrayList();
                foreach (object item in source)
                    items.Add(Convert(item, elementType));
                Array array = Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; i++)
                    array.SetValue(items[i], i);
                return array;
            }

            if (target.IsGenericType)
            {
                Type definition = target.GetGenericTypeDefinition();
                if (definition == typeof(List<>) || definition == typeof(IList<>) || definition == typeof(ICollection<>)
                    || definition == typeof(IEnumerable<>) || definition == typeof(IReadOnlyList<>)
                    || definition == typeof(IReadOnlyCollection<>))
                {
                    Type elementType = target.GetGenericArguments()[0];
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                    foreach (object item in source)
                        list.Add(Convert(item, elementType));
                    return list;
                }
            }

            if (target == typeof(IList) || target == typeof(ICollection) || target == typeof(IEnumerable))
                return new ArrayList(ToList(source));

            if (!target.IsAbstract && !target.IsInterface && target.GetConstructor(Type.EmptyTypes) != null)
            {
                Type collectionInterface = FindGenericInterface(target, typeof(ICollection<>));
                if (collectionInterface != null)
                {
                    Type elementType = collectionInterface.GetGenericArguments()[0];
                    object collection = Activator.CreateInstance(target);
                    MethodInfo add = collectionInterface.GetMethod("Add");
                    foreach (object item in source)
                        add.Invoke(collection, new object[] { Convert(item, elementType) });
                    return collection;
                }
                if (typeof(IList).IsAssignableFrom(target))
                {
                    IList list = (IList)Activator.CreateInstance(target);
                    foreach (object item in source)
                        list.Add(item);
                    return list;
                }
            }
            return null;
        }

        /// <summary>Null when the target is not a dictionary type this can build.</summary>
        private static object ConvertDictionary(IDictionary source, Type target)
        {
            Type dictionaryInterface = FindGenericInterface(target, typeof(IDictionary<,>));
            if (target.IsGenericType && (target.GetGenericTypeDefinition() == typeof(IDictionary<,>)
                || target.GetGenericTypeDefinition() == typeof(IReadOnlyDictionary<,>)))
            {
                Type[] arguments = target.GetGenericArguments();
                target = typeof(Dictionary<,>).MakeGenericType(arguments);
                dictionaryInterface = typeof(IDictionary<,>).MakeGenericType(arguments);
            }
            if (target.IsAbstract || target.IsInterface || target.GetConstructor(Type.EmptyTypes) == null)
                return null;

            if (dictionaryInterface != null)
            {
                Type[] arguments = dictionaryInterface.GetGenericArguments();
                object dictionary = Activator.CreateInstance(target);
                MethodInfo add = dictionaryInterface.GetMethod("Add");
                foreach (DictionaryEntry entry in source)
                    add.Invoke(dictionary, new object[] { Convert(entry.Key, arguments[0]), Convert(entry.Value, arguments[1]) });
                return dictionary;
            }
            if (typeof(IDictionary).IsAssignableFrom(target))
            {
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(target);
                foreach (DictionaryEntry entry in source)
                    dictionary.Add(entry.Key, entry.Value);
                return dictionary;
            }
            return null;
        }

        /// <summary>
        /// Builds the target through a public one-argument constructor, preferring one whose
        /// parameter accepts the value as it is. Null when none fits.
        /// </summary>
        private static object ConvertByConstructor(object value, Type target)
        {
            if (target.IsAbstract || target.IsInterface || target.IsPrimitive)
                return null;
            List<ConstructorInfo> others = new List<ConstructorInfo>();
            foreach (ConstructorInfo constructor in target.GetConstructors())
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                if (parameters.Length != 1 || parameters[0].ParameterType == target)
                    continue;
                if (parameters[0].ParameterType.IsInstanceOfType(value))
                    return Invoke(constructor, value);
                others.Add(constructor);
            }
            foreach (ConstructorInfo constructor in others)
            {
                object argument;
                try
                {
                    argument = Convert(value, constructor.GetParameters()[0].ParameterType, false);
                }
                catch (Exception)
                {
                    continue;
                }
                return Invoke(constructor, argument);
            }
            return null;
        }

        private static object Invoke(ConstructorInfo constructor, object argument)
        {
            try
            {
                return constructor.Invoke(new object[] { argument });
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException ?? ex;
            }
        }

        private static Type FindGenericInterface(Type type, Type definition)
        {
            if (type.IsInterface && type.IsGenericType && type.GetGenericTypeDefinition() == definition)
                return type;
            foreach (Type candidate in type.GetInterfaces())
            {
                if (candidate.IsGenericType && candidate.GetGenericTypeDefinition() == definition)
                    return candidate;
            }
            return null;
        }

        private static ArrayList ToList(IEnumerable source)
        {
            ArrayList items = new ArrayList();
            foreach (object item in source)
                items.Add(item);
            return items;
        }
    }
}
