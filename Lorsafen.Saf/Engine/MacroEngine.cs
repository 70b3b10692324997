/*
 * Builds a macro from a Spring.NET XML file in a fixed order. Type aliases are registered once per
 * process, and then the definitions are read. Two factory post-processors then rewrite the
 * definitions: one fills placeholders from the context's properties, and the other is given a
 * shared DynamicVariableResolver's publication and subscription callbacks. An object
 * post-processor then reports each created object to that resolver. Only after these steps is the
 * macro object fetched, and the same resolver is wired into each action and into an engine Macro.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using Lorsafen.Saf.Engine.DynamicVariables;
using Lorsafen.Saf.Engine.Factory.Spring;
using Spring.Core;
using Spring.Core.IO;
using Spring.Core.TypeResolution;
using Spring.Objects.Factory.Config;
using Spring.Objects.Factory.Xml;

namespace Lorsafen.Saf.Engine
{
    /// <summary>
    /// Loads macros from Spring.NET object definitions.
    /// </summary>
    public static class MacroEngine
    {
        /// <summary>
        /// The id of the macro object in a macro file.
        /// </summary>
        public const string MacroObjectName = "MacroToProcess";

        private static readonly object aliasLock = new object();
        /// <summary>
        /// The flag is set only after every alias is registered, so a scan that throws leaves it
        /// false and the next call tries again.
        /// </summary>
        private static bool aliasesRegistered;

        /// <summary>
        /// Loads the macro file, fills its ${name} placeholders from the context's properties and
        /// returns the object named MacroToProcess.
        /// </summary>
        public static IMacro CreateFromFile(string fileName, SafContext ctx)
        {
            // This runs before the factory is built and any object is created, so alias names used
            // in the file can resolve.
            RegisterTypeAliases();

            XmlObjectFactory factory = new XmlObjectFactory(new FileSystemResource(fileName));

            PropertyPlaceholderConfigurer configurer = new PropertyPlaceholderConfigurer();
            configurer.Properties = new NameValueCollection();
            foreach (string key in ctx.ActionProperties.Keys)
                configurer.Properties.Add(key, Convert.ToString(ctx.ActionProperties[key]));

            DynamicVariableResolver resolver = new DynamicVariableResolver(new VariableExpressionResolver());
            DynamicVariablesPostProcessor variables = new DynamicVariablesPostProcessor(
                resolver.AddObjectPublication, resolver.AddObjectSubscription);

            // Post-processors run in IOrdered order.
            IObjectFactoryPostProcessor[] postProcessors = { configurer, variables };
            // The processors are sorted ascending by Order, so the lower order runs first. Each
            // processor must implement IOrdered or the cast throws.
            Array.Sort(postProcessors, (a, b) => ((IOrdered)a).Order.CompareTo(((IOrdered)b).Order));
            foreach (IObjectFactoryPostProcessor postProcessor in postProcessors)
                postProcessor.PostProcessObjectFactory(factory);

            // This is added before GetObject, so objects created for the macro are registered with
            // the resolver as they are built.
            factory.AddObjectPostProcessor(new InstanceRegistration(resolver));

            IMacro macro = (IMacro)factory.GetObject(MacroObjectName);
            // Each action receives the resolver's Resolve method as its refresh delegate.
            foreach (IAction action in macro.Actions.Values)
                action.RefreshDynamicVariables = resolver.Resolve;
            Macro engineMacro = macro as Macro;
            // Any other IMacro implementation gets no resolver from here.
            if (engineMacro != null)
                engineMacro.Resolver = resolver;
            return macro;
        }

        /// <summary>
        /// Gives every object the factory creates to the resolver under its name, so that its
        /// publications and subscriptions find it.
        /// </summary>
        private class InstanceRegistration : IObjectPostProcessor
        {
            private readonly DynamicVariableResolver resolver;

            public InstanceRegistration(DynamicVariableResolver resolver)
            {
                this.resolver = resolver;
            }

            public object PostProcessAfterInitialization(object instance, string objectName)
            {
                // Registration uses the factory's object name, and the instance is returned
                // unchanged.
                resolver.RegisterObjectInstance(objectName, instance);
                return instance;
            }
        }

        /// <summary>
        /// Registers the aliases that macros use for types: Macro, IAction, Entities, Func, and
        /// Action.ClassName and Entity.ClassName for the concrete actions and entities in the
        /// assemblies of the application's folder.
        /// </summary>
        private static void RegisterTypeAliases()
        {
            lock (aliasLock)
            {
                if (aliasesRegistered)
                    return;

                TypeRegistry.RegisterType("Macro", typeof(Macro));
                TypeRegistry.RegisterType("IAction", typeof(IAction));
                TypeRegistry.RegisterType("Entities", typeof(Entities));
                TypeRegistry.RegisterType("Func", typeof(Functions));

                foreach (Assembly assembly in FolderAssemblies())
                {
                    foreach (Type type in LoadableTypes(assembly))
                    {
                        // Interfaces, abstract classes and open generic types cannot be created
                        // from a definition, so they get no alias.
                        if (!type.IsClass || type.IsAbstract || type.IsGenericTypeDefinition)
                            continue;
                        // IAction is tested first, so a type that is also an EntityBase gets only
                        // the Action alias. Aliases use Type.Name without the namespace.
                        if (typeof(IAction).IsAssignableFrom(type))
                            TypeRegistry.RegisterType("Action." + type.Name, type);
                        else if (typeof(EntityBase).IsAssignableFrom(type))
                            TypeRegistry.RegisterType("Entity." + type.Name, type);
                    }
                }

                aliasesRegistered = true;
            }
        }

        /// <summary>
        /// The engine's assembly and those of the application's folder that reference it.
        /// </summary>
        private static System.Collections.Generic.List<Assembly> FolderAssemblies()
        {
            Assembly engine = typeof(MacroEngine).Assembly;
            // The engine's own assembly always comes first, and a folder file with its name is
            // skipped below so it is not added twice.
            var result = new System.Collections.Generic.List<Assembly> { engine };
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string file in Directory.GetFiles(folder))
            {
                if (!file.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) && !file.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                    continue;
                // Native DLLs (BadImageFormatException) and files that fail to load
                // (FileLoadException) are skipped; any other exception leaves CreateFromFile.
                try
                {
                    AssemblyName name = AssemblyName.GetAssemblyName(file);
                    if (name.Name == engine.GetName().Name)
                        continue;
                    Assembly assembly = Assembly.Load(name);
                    // Only a direct reference to the engine counts, and the assembly stays loaded
                    // in the domain even when it is not kept.
                    foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                    {
                        if (reference.Name == engine.GetName().Name)
                        {
                            result.Add(assembly);
                            break;
                        }
                    }
                }
                catch (BadImageFormatException)
                {
                    // Not a managed assembly.
                }
                catch (FileLoadException)
                {
                }
            }
            return result;
        }

        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // When some types fail to load, ReflectionTypeLoadException.Types holds null in
                // their places, and the types that did load are kept.
                return Array.FindAll(ex.Types, t => t != null);
            }
        }
    }
}
