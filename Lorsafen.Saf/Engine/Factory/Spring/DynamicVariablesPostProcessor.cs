/*
 * Scans every object definition in a Spring object factory for property values that contain a
 * publishing placeholder, "#{name}" by default, or a subscribing one, "@{name}", and reports each
 * match through the two callbacks given to the constructor. DynamicAssignmentsResolveHandler is
 * passed to the definition visitor as its handler. A publishing match is reported with the
 * definition name, and a subscribing match is reported with the variable name and the full raw
 * value. The placeholder markers are static, so changing them affects every instance.
 */
namespace Lorsafen.Saf.Engine.Factory.Spring
{
    using System;

    using global::Spring.Core;
    using global::Spring.Objects.Factory;
    using global::Spring.Objects.Factory.Config;

    using Lorsafen.Saf.Engine.DynamicVariables;

    public class DynamicVariablesPostProcessor : IObjectFactoryPostProcessor, IOrdered
    {
        #region Private Consts
        private const string DefaultPublishingPlaceholderPrefix = "#{";
        private const string DefaultPublishingPlaceholderSuffix = "}";
        private const string DefaultSubscribingPlaceholderPrefix = "@{";
        private const string DefaultSubscribingPlaceholderSuffix = "}";
        #endregion
        
        #region Private Variables
        private static string placeholderPublishingPrefix = DefaultPublishingPlaceholderPrefix;
        private static string placeholderPublishingSuffix = DefaultPublishingPlaceholderSuffix;
        private static string placeholderSubscribingPrefix = DefaultSubscribingPlaceholderPrefix;
        private static string placeholderSubscribingSuffix = DefaultSubscribingPlaceholderSuffix;
        #endregion

        #region Public Delegates
        public delegate void PublicationHandler(string objectName, ObjectPublication publication);
        public delegate void SubscriptionHandler(string variableName, VariableSubscription subscription);
        #endregion

        #region Private Variables
        /// <summary>
        /// Either handler may be null, and the matching registration is then skipped without error.
        /// </summary>
        private PublicationHandler registerPublication;
        private SubscriptionHandler registerSubscription;
        #endregion

        #region Public Properties
        public static string PlaceholderPublishingPrefix
        {
            get { return DynamicVariablesPostProcessor.placeholderPublishingPrefix; }
            set { DynamicVariablesPostProcessor.placeholderPublishingPrefix = value; }
        }

        public static string PlaceholderPublishingSuffix
        {
            get { return DynamicVariablesPostProcessor.placeholderPublishingSuffix; }
            set { DynamicVariablesPostProcessor.placeholderPublishingSuffix = value; }
        }

        public static string PlaceholderSubscribingPrefix
        {
            get { return DynamicVariablesPostProcessor.placeholderSubscribingPrefix; }
            set { DynamicVariablesPostProcessor.placeholderSubscribingPrefix = value; }
        }

        public static string PlaceholderSubscribingSuffix
        {
            get { return DynamicVariablesPostProcessor.placeholderSubscribingSuffix; }
            set { DynamicVariablesPostProcessor.placeholderSubscribingSuffix = value; }
        }
        #endregion
        
        #region Constructor
        public DynamicVariablesPostProcessor(PublicationHandler registerPublication, SubscriptionHandler registerSubscription)
        {
            this.registerPublication = registerPublication;
            this.registerSubscription = registerSubscription;
        }
        #endregion
        
        #region Public Methods
        public void PostProcessObjectFactory(IConfigurableListableObjectFactory factory)
        {
            SafObjectDefinitionVisitorEx visitor = new SafObjectDefinitionVisitorEx(DynamicAssignmentsResolveHandler);

            string[] objectDefinitionNames = factory.GetObjectDefinitionNames();

            for (int i = 0; i < objectDefinitionNames.Length; i++)
            {
                string name = objectDefinitionNames[i];
                IObjectDefinition definition = factory.GetObjectDefinition(name);

                try
                {
                    visitor.VisitObjectDefinition(definition, name);
                }
                catch (ObjectDefinitionStoreException ex)
                {
                    // The new exception carries the definition's resource description, its name
                    // and only the message of the caught exception; the caught exception itself is
                    // not attached.
                    throw new ObjectDefinitionStoreException(definition.ResourceDescription, name, ex.Message);
                }
            }
        }
        #endregion

        #region IOrdered Members
        public int Order
        {
            // int.MaxValue is the lowest precedence in Spring's ordering, so this processor runs
            // after the other ordered post-processors.
            get { return int.MaxValue; }
        }
        #endregion
       
        #region Private Methods
        /// <summary>
        /// The publishing pattern is tested first, so a value holding both kinds is registered only
        /// as a publication. An empty name such as "#{}" counts as no match and falls through to
        /// the subscribing test. Returns true when either kind matched.
        /// </summary>
        private Boolean DynamicAssignmentsResolveHandler(string rawPropValue, string propName, string definitionName)
        {
            string variableName = GetVariableName(rawPropValue, PlaceholderPublishingPrefix, PlaceholderPublishingSuffix);

            if (!String.IsNullOrEmpty(variableName))
            {
                RegisterPublication(variableName, propName, definitionName);
                return true;
            }
            else
            {
                string subscribedPropertyName = GetVariableName(rawPropValue, PlaceholderSubscribingPrefix, PlaceholderSubscribingSuffix);

                if (!String.IsNullOrEmpty(subscribedPropertyName))
                {                   
                    RegisterSubscription(subscribedPropertyName, rawPropValue, propName, definitionName);
                    return true;
                }
                else
                    return false;
            }
        }
        
        /// <summary>
        /// Returns the text between the first prefix and the next suffix after it; for example, "x
        /// #{Total} y" with "#{" and "}" gives "Total". If no suffix follows the first prefix, it
        /// returns null without looking for later prefixes, so the loop body runs at most once. A
        /// null strVal throws.
        /// </summary>
        private string GetVariableName(string strVal, string placeholderPrefix, string placeholderSuffix)
        {
            int startIndex = strVal.IndexOf(placeholderPrefix);

            while (startIndex != -1)
            {
                int endIndex = strVal.IndexOf(placeholderSuffix, (startIndex + placeholderPrefix.Length));

                if (endIndex != -1)
                {

                    int actualKeyIndex = startIndex + placeholderPrefix.Length;
                    string actualKey = strVal.Substring(actualKeyIndex, endIndex - actualKeyIndex);

                    return actualKey;
                }
                else
                {
                    startIndex = -1;
                }
            }

            return null;
        }
        
        private void RegisterPublication(string variableName, string propName, string definitionName)
        {
            if (registerPublication != null)
            {
                // The two trailing constructor arguments are passed as null here.
                registerPublication(definitionName, new ObjectPublication(variableName, propName, null, null));
            }
       }

        private void RegisterSubscription(string subscribedPropertyName, string rawPropertyValue, string propertyName, string objectName)
        {
            // rawPropertyValue is passed in full, placeholder text included, and not just the
            // extracted name.
            if (registerSubscription != null)
                registerSubscription(subscribedPropertyName, new VariableSubscription(objectName, propertyName, rawPropertyValue, null));
        }
        #endregion
    }
}
