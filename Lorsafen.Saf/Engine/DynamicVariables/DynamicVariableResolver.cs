/*
 * Gathers property values that configured objects publish under variable names and writes them
 * into the properties of objects that subscribe to those variables. Publications and subscriptions
 * are first added by name. RegisterObjectInstance then hands each live instance to both sets, and
 * ClearObjectInstances is forwarded to both. Resolve reads each publication's current property
 * value into the shared PublishedVariables dictionary and then writes only to the subscribed
 * properties of the instance passed in. String properties receive the subscription expression
 * resolved against all published values, and other types receive the published value directly.
 */
namespace Lorsafen.Saf.Engine.DynamicVariables
{   
    using System;

    using Lorsafen.Saf.Engine.Factory.Spring;

    public class DynamicVariableResolver
    {
        #region Private Variables
        /// <summary>
        /// May be null, in which case ResolveExpression hands back the raw expression text
        /// unchanged.
        /// </summary>
        private IStringExpressionResolver stringExpressionResolver;
        private Publications publications = new Publications();
        /// <summary>
        /// Keeps the latest value for each variable name across Resolve calls, so a later
        /// publication with the same name replaces an earlier one.
        /// </summary>
        private VariablesDictionary publishedVariables = new VariablesDictionary();
        private Subscriptions subscriptions = new Subscriptions();
        #endregion

        #region Constructor
        public DynamicVariableResolver(IStringExpressionResolver stringExpressionResolver)
        {
            this.stringExpressionResolver = stringExpressionResolver;
        }
        #endregion
        
        #region Public Properties
        internal VariablesDictionary PublishedVariables
        {
            get { return this.publishedVariables; }        
        }
        #endregion
        
        #region Public Methods
        public void AddObjectPublication(string objectName, ObjectPublication publication)
        {
            publications.AddObjectPublication(objectName, publication);
        }
        
        public void AddObjectSubscription(string variableName, VariableSubscription subscription)
        {
            subscriptions.AddObjectSubscription(variableName, subscription);
        }
        
        public void ClearObjectInstances()
        {
            publications.ClearObjectInstances();
            subscriptions.ClearObjectInstances();
        }
        
        public void RegisterObjectInstance(string name, object instance)
        {
            publications.RegisterObjectInstance(name, instance);
            subscriptions.RegisterObjectInstance(name, instance);
        }
        
        /// <summary>
        /// Every publication is re-read on every call before any subscription is applied, so the
        /// subscriber sees values current at this call. A subscription is written only when its
        /// instance is the same reference as the argument.
        /// </summary>
        public void Resolve(object instance)
        {
            Lorsafen.Utils.ValidationHelper.VerifyObjectArgument(instance, "instance");

            object publishedValue;

            foreach (string objectName in publications.Objects)
            {
                foreach (var publication in publications[objectName])
                {
                    // A publication that has no instance yields null, and that null is still
                    // stored under its variable name.
                    publishedValue = GetObjectPropertyValue(publication.Instance, publication.PropertyName);
                    publication.PropertyValue = publishedValue;

                    //Overwrite the existing dictionary value if it already exists.
                    if (PublishedVariables.ContainsKey(publication.VariableName))
                    {
                        PublishedVariables.Remove(publication.VariableName);
                    }

                    // The Remove above lets this Add succeed when two publications share a
                    // variable name, because Add alone throws on a duplicate key; the last one
                    // visited wins.
                    PublishedVariables.Add(publication.VariableName, publishedValue);
                }
            }

            foreach (string variableName in subscriptions.Variables)
            {
                foreach (var subscription in subscriptions[variableName])
                {
                    if (Object.ReferenceEquals(instance, subscription.Instance))
                    {
                        // The result is discarded; a false return leaves the property untouched.
                        if ( SetPropertyValue(
                            subscription.Instance,
                            subscription.ObjectPropertyName,
                            variableName,
                            subscription.PropertyExpression) )
                        {
                        }
                    }
                }
            }
        }
        #endregion
        
        #region Private Methods
        /// <summary>
        /// A null instance gives null instead of an exception, so publications without a registered
        /// instance resolve to null.
        /// </summary>
        private object GetObjectPropertyValue(object objectInstance, string propertyName)
        {
            if (objectInstance != null)
                return new Spring.Objects.ObjectWrapper(objectInstance).GetPropertyValue(propertyName);
            else
                return null;
        }

        /// <summary>
        /// Published values are flattened to strings by Convert before they are passed to the
        /// resolver; for example, a published int 5 reaches it as "5".
        /// </summary>
        private object ResolveExpression(string propertyExpression)
        {
            if (stringExpressionResolver != null)
                return stringExpressionResolver.ResolveExpression(propertyExpression, PublishedVariables.Convert());
            else
                return propertyExpression;
        }

        /// <summary>
        /// Returns false when the instance is null or the wrapper reports no type for the property,
        /// and true after a value has been set.
        /// </summary>
        private bool SetPropertyValue(
            object objectInstance,
            string propertyName,
            string variableName,
            string propertyExpression)
        {
            Lorsafen.Utils.ValidationHelper.VerifyStringArgument(propertyName, "propertyName");
            
            object value = null;

            if (objectInstance != null)
            {
                var wrapper = new Spring.Objects.ObjectWrapper(objectInstance);
                var type = wrapper.GetPropertyType(propertyName);

                if (type == null)
                {
                    return false;
                }
                else
                {
                    // The non-string branch indexes PublishedVariables directly, so it throws
                    // KeyNotFoundException if no publication has stored that variable name yet.
                    if (type == typeof(string))
                    {
                        // it is a string so resolve any string based expressions that maybe contained within it
                        value = ResolveExpression(propertyExpression);
                    }
                    else  
                    {
                        // it is not a string so take the value directly from the published variables
                        value = PublishedVariables[variableName];
                    }

                    wrapper.SetPropertyValue(propertyName, value);

                    return true;
                }
            }
            else
                return false;
        }
        #endregion
    }
}
