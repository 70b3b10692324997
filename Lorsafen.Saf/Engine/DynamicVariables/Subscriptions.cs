using System.Collections.Generic;

namespace Lorsafen.Saf.Engine.DynamicVariables
{
    /// <summary>
    /// Every subscription to published variables, keyed by variable name, in the order they were
    /// added.
    /// </summary>
    public class Subscriptions
    {
        private Dictionary<string, List<VariableSubscription>> subscriptions = new Dictionary<string, List<VariableSubscription>>();

        public IEnumerable<string> Variables
        {
            get { return subscriptions.Keys; }
        }

        public IEnumerable<VariableSubscription> this[string variableName]
        {
            get { return subscriptions[variableName]; }
        }

        public void AddObjectSubscription(string variableName, VariableSubscription subscription)
        {
            List<VariableSubscription> subs;
            if (!subscriptions.TryGetValue(variableName, out subs))
            {
                subs = new List<VariableSubscription>();
                subscriptions.Add(variableName, subs);
            }
            subs.Add(subscription);
        }

        /// <summary>
        /// Gives the instance to every subscription made by the object of that name.
        /// </summary>
        public void RegisterObjectInstance(string objectName, object instance)
        {
            foreach (List<VariableSubscription> subs in subscriptions.Values)
                foreach (VariableSubscription subscription in subs)
                    if (subscription.ObjectName == objectName)
                        subscription.Instance = instance;
        }

        /// <summary>
        /// Keeps the subscriptions and drops only their instances.
        /// </summary>
        public void ClearObjectInstances()
        {
            foreach (List<VariableSubscription> subs in subscriptions.Values)
                foreach (VariableSubscription subscription in subs)
                    subscription.Instance = null;
        }
    }
}
