// Part of the stand-in for NVelocity (in stubs/), replacing the real library, which no registry
// here serves: the names a template reads.
namespace NVelocity.Context
{
    /// <summary>
    /// The names a template reads, and #set and #foreach write.
    /// </summary>
    public interface IContext
    {
        void Put(string key, object value);

        /// <summary>Null when the name is not set.</summary>
        object Get(string key);
    }
}

namespace NVelocity
{
    using System.Collections.Generic;
    using NVelocity.Context;

    /// <summary>
    /// A context of case-sensitive names; a later Put replaces the value.
    /// </summary>
    public class VelocityContext : IContext
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Put(string key, object value)
        {
            values[key] = value;
        }

        public object Get(string key)
        {
            object value;
            return values.TryGetValue(key, out value) ? value : null;
        }
    }
}
