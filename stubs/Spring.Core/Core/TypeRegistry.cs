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
            name = name.Trim();
            Type type = TypeRegistry.Lookup(name);
            if (type != null || builtins.TryGetValue(name, out type))
                return type;
            try
            {
                type = Type.GetType(name, false);
                if (type != null)
                    return type;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(name, false);
                    if (type != null)
                        return type;
                }
            }
            catch (Exception)
            {
                // A name that is no valid type name names no type.
            }
            return null;
        }
    }
}
