// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Core.TypeResolution
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// Process-wide table of type aliases used for type names in object definitions and
    /// expressions.
    /// </summary>
    public static class TypeRegistry
    {
        private static readonly Dictionary<string, Type> aliases = new Dictionary<string, Type>();

        /// <summary>Registers (or replaces) an alias for a type.</summary>
        public static void RegisterType(string alias, Type type)
        {
            if (alias == null || alias.Trim().Length == 0)
                throw new ArgumentException("The alias must not be empty.", "alias");
            if (type == null)
                throw new ArgumentNullException("type");
            lock (aliases)
            {
                aliases[alias.Trim()] = type;
            }
        }

        internal static Type Lookup(string alias)
        {
            lock (aliases)
            {
                Type type;
                return aliases.TryGetValue(alias, out type) ? type : null;
            }
        }
    }

    /// <summary>
    /// Resolves a type name: alias first, then built-in short names, then full .NET names.
    /// </summary>
    internal static class TypeResolver
    {
        private static readonly Dictionary<string, Type> builtins = new Dictionary<string, Type>();
        private static readonly Dictionary<string, Type> found = new Dictionary<string, Type>();

        static TypeResolver()
        {
            builtins["object"] = typeof(object);
            builtins["string"] = typeof(string);
            builtins["bool"] = typeof(bool);
            builtins["byte"] = typeof(byte);
            builtins["sbyte"] = typeof(sbyte);
            builtins["char"] = typeof(char);
            builtins["short"] = typeof(short);
            builtins["ushort"] = typeof(ushort);
            builtins["int"] = typeof(int);
            builtins["uint"] = typeof(uint);
            builtins["long"] = typeof(long);
            builtins["ulong"] = typeof(ulong);
            builtins["float"] = typeof(float);
            builtins["double"] = typeof(double);
            builtins["decimal"] = typeof(decimal);
        }

        public static Type Resolve(string name)
        {
            Type type = TryResolve(name);
            if (type == null)
                throw new TypeLoadException("Could not resolve type '" + name + "': it is neither a registered type alias, "
                    + "a built-in type name, nor a type in the loaded assemblies.");
            return type;
        }

        public static Type TryResolve(string name)
        {
            if (name == null || name.Trim().Length == 0)
                return null;
            name = name.Trim();

            Type type = TypeRegistry.Lookup(name);
            if (type != null)
                return type;
            if (builtins.TryGetValue(name, out type))
                return type;
            if (name.EndsWith("[]"))
            {
                type = TryResolve(name.Substring(0, name.Length - 2));
                return type != null ? type.MakeArrayType() : null;
            }
            if (name.EndsWith("?"))
            {
                type = TryResolve(name.Substring(0, name.Length - 1));
                return type != null && type.IsValueType ? typeof(Nullable<>).MakeGenericType(type) : null;
            }

            lock (found)
            {
                if (found.TryGetValue(name, out type))
                    return type;
            }
            type = FindFullName(name);
            if (type != null)
            {
                lock (found)
                {
                    found[name] = type;
                }
            }
            return type;
        }

        private static Type FindFullName(string name)
        {
            Type type = SafeGetType(name);
            if (type != null)
                return type;

            // "Name, Assembly" that was not found as written: look for the bare name.
            int comma = TopLevelIndexOf(name, ',', 0);
            if (comma >= 0)
                return TryResolve(name.Substring(0, comma));

            // Generic names such as "Ns.Gen`1[[Arg]]" whose arguments live in other assemblies.
            int bracket = name.IndexOf('[');
            if (bracket > 0 && name.IndexOf('`') >= 0 && name.IndexOf('`') < bracket && name.EndsWith("]"))
                return ResolveGeneric(name.Substring(0, bracket), name.Substring(bracket + 1, name.Length - bracket - 2));

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    type = assembly.GetType(name, false);
                }
                catch (Exception)
                {
                    type = null;
                }
                if (type != null)
                    return type;
            }
            return null;
        }

        private static Type ResolveGeneric(string baseName, string argumentList)
        {
            Type definition = TryResolve(baseName);
            if (definition == null || !definition.IsGenericTypeDefinition)
                return null;

            List<Type> arguments = new List<Type>();
            int start = 0;
            while (start <= argumentList.Length)
            {
                int comma = TopLevelIndexOf(argumentList, ',', start);
                int end = comma < 0 ? argumentList.Length : comma;
                string argument = argumentList.Substring(start, end - start).Trim();
                if (argument.StartsWith("[") && argument.EndsWith("]"))
                    argument = argument.Substring(1, argument.Length - 2);
                Type type = TryResolve(argument);
                if (type == null)
                    return null;
                arguments.Add(type);
                if (comma < 0)
                    break;
                start = comma + 1;
            }
            if (arguments.Count != definition.GetGenericArguments().Length)
                return null;
            return definition.MakeGenericType(arguments.ToArray());
        }

        private static int TopLevelIndexOf(string text, char wanted, int start)
        {
            int depth = 0;
            for (int i = start; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '[')
                    depth++;
                else if (c == ']')
                    depth--;
                else if (c == wanted && depth == 0)
                    return i;
            }
            return -1;
        }

        private static Type SafeGetType(string name)
        {
            try
            {
                return Type.GetType(name, false);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
