// Stand-in for the web part types of System.Web (System.Web.UI.WebControls.WebParts) that Mono's
// System.Web lacks: WebPartTransformer, the connection point attributes and collections. The
// projects that use them compile against Mono's System.Web ($(MonoSystemWeb)), where these are absent.
using System.Collections;
using System.Linq;

namespace System.Web.UI.WebControls.WebParts
{
    /// <summary>
    /// Converts the data of a provider's connection point for a consumer of another interface.
    /// </summary>
    public abstract class WebPartTransformer
    {
    }

    /// <summary>
    /// Marks a web part's method that gives the object of a provider connection point.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ConnectionProviderAttribute : Attribute
    {
        public ConnectionProviderAttribute(string displayName, string id)
        {
            DisplayName = displayName;
            ID = id;
        }

        public string DisplayName { get; private set; }

        public string ID { get; private set; }
    }

    /// <summary>
    /// Marks a web part's method that receives the object of a consumer connection point.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ConnectionConsumerAttribute : Attribute
    {
        public ConnectionConsumerAttribute(string displayName, string id)
        {
            DisplayName = displayName;
            ID = id;
        }

        public string DisplayName { get; private set; }

        public string ID { get; private set; }
    }

    public class ProviderConnectionPointCollection : ReadOnlyCollectionBase
    {
        public ProviderConnectionPointCollection(ICollection connectionPoints)
        {
            InnerList.AddRange(connectionPoints);
        }

        /// <summary>
        /// The connection point of that ID, or null.
        /// </summary>
        public ProviderConnectionPoint this[string id]
        {
            get { return InnerList.Cast<ProviderConnectionPoint>().FirstOrDefault(p => p.ID == id); }
        }
    }

    public class ConsumerConnectionPointCollection : ReadOnlyCollectionBase
    {
        public ConsumerConnectionPointCollection(ICollection connectionPoints)
        {
            InnerList.AddRange(connectionPoints);
        }

        /// <summary>
        /// The connection point of that ID, or null.
        /// </summary>
        public ConsumerConnectionPoint this[string id]
        {
            get { return InnerList.Cast<ConsumerConnectionPoint>().FirstOrDefault(p => p.ID == id); }
        }
    }
}
