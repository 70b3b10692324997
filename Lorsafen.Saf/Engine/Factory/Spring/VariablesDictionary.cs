namespace Lorsafen.Saf.Engine.Factory.Spring
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    using global::Spring.Expressions;
    using global::Spring.Objects.Factory;
    using global::Spring.Objects.Factory.Config;
    using global::Spring.Objects.Factory.Support;
    using global::Spring.Context;
    using global::Spring.Context.Support;
    using global::Spring.Core;

    /// <summary>
    /// Dictionary of published variables, with a conversion to string pairs for the expression
    /// resolver.
    /// </summary>
    public class VariablesDictionary : Dictionary<string, object>
    {
        /// <summary>
        /// Each value is flattened with ToString, so non-string values lose their type here; a
        /// null value (a publisher whose action has not set it yet) stays null.
        /// </summary>
        public NameValueCollection Convert()
        {
            NameValueCollection result = new NameValueCollection();

            foreach (string key in this.Keys)
                result.Add(key, this[key] == null ? null : this[key].ToString());

            return result;
        }
    }
}
