// Stand-in for Microsoft.SharePoint.WebPartPages.SPLimitedWebPartManager, SPLimitedWebPartCollection,
// SPWebPartConnection and SPWebPartConnectionCollection (stubs/): the web parts of a page file in
// their zones, and the connections between them, with no page to show them. The page keeps each
// web part's type, ID, zone, zone index, title and [Personalizable] property values; a manager
// makes new web part objects from them, and SaveChanges writes a changed one back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Web.UI.WebControls.WebParts;

namespace Microsoft.SharePoint.WebPartPages
{
    public class SPLimitedWebPartManager : IDisposable
    {
        private static readonly MethodInfo SetZoneIndex = typeof(WebPart).GetMethod("SetZoneIndex", BindingFlags.NonPublic | BindingFlags.Instance);
        private readonly SPFile page;
        private readonly List<WebPart> webParts;

        internal SPLimitedWebPartManager(SPFile page)
        {
            this.page = page;
            webParts = page.WebPartStates.Select(Open).ToList();
        }

        public SPLimitedWebPartCollection WebParts
        {
            get { return new SPLimitedWebPartCollection(webParts); }
        }

        public SPWebPartConnectionCollection SPWebPartConnections
        {
            get { return new SPWebPartConnectionCollection(page.WebPartConnections); }
        }

        /// <summary>
        /// Adds the web part to the page, in the zone at the index; one without an ID gets "g_"
        /// and a new GUID.
        /// </summary>
        public void AddWebPart(WebPart webPart, string zoneId, int zoneIndex)
        {
            if (string.IsNullOrEmpty(webPart.ID))
                webPart.ID = "g_" + Guid.NewGuid().ToString().Replace('-', '_');
            if (WebParts[webPart.ID] != null)
                throw new ArgumentException("The page '" + page.Url + "' holds a web part '" + webPart.ID + "' already.");
            page.WebPartStates.Add(new SPWebPartState { Type = webPart.GetType(), ID = webPart.ID, ZoneId = zoneId });
            SetZoneIndex.Invoke(webPart, new object[] { zoneIndex });
            webParts.Add(webPart);
            SaveChanges(webPart);
        }

        /// <summary>
        /// Deletes the web part and its connections from the page.
        /// </summary>
        public void DeleteWebPart(WebPart webPart)
        {
            page.WebPartStates.Remove(State(webPart));
            page.WebPartConnections.RemoveAll(c => c.ProviderID == webPart.ID || c.ConsumerID == webPart.ID);
            webParts.Remove(webPart);
        }

        public string GetZoneID(WebPart webPart)
        {
            return State(webPart).ZoneId;
        }

        /// <summary>
        /// Writes the web part's zone index, title and [Personalizable] property values to the page.
        /// </summary>
        public void SaveChanges(WebPart webPart)
        {
            SPWebPartState state = State(webPart);
            state.ZoneIndex = webPart.ZoneIndex;
            state.Values = webPart.GetType().GetProperties()
                .Where(p => p.Name == "Title" || p.IsDefined(typeof(PersonalizableAttribute), true))
                .ToDictionary(p => p.Name, p => p.GetValue(webPart, null));
        }

        /// <summary>
        /// The web part's methods marked [ConnectionProvider]; each gives an object of the interface it returns.
        /// </summary>
        public ProviderConnectionPointCollection GetProviderConnectionPoints(WebPart webPart)
        {
            return new ProviderConnectionPointCollection(Points<ConnectionProviderAttribute>(webPart,
                (m, a) => new ProviderConnectionPoint(m, m.ReturnType, webPart.GetType(), a.DisplayName, a.ID, false)));
        }

        /// <summary>
        /// The web part's methods marked [ConnectionConsumer]; each takes an object of the interface of its parameter.
        /// </summary>
        public ConsumerConnectionPointCollection GetConsumerConnectionPoints(WebPart webPart)
        {
            return new ConsumerConnectionPointCollection(Points<ConnectionConsumerAttribute>(webPart,
                (m, a) => new ConsumerConnectionPoint(m, m.GetParameters()[0].ParameterType, webPart.GetType(), a.DisplayName, a.ID, false)));
        }

        /// <summary>
        /// Connects two web parts of the page; without a transformer, the consumer's interface must
        /// take the provider's.
        /// </summary>
        public SPWebPartConnection SPConnectWebParts(WebPart provider, ProviderConnectionPoint providerConnectionPoint,
            WebPart consumer, ConsumerConnectionPoint consumerConnectionPoint, WebPartTransformer transformer)
        {
            if (providerConnectionPoint == null || consumerConnectionPoint == null)
                throw new ArgumentNullException(providerConnectionPoint == null ? "providerConnectionPoint" : "consumerConnectionPoint");
            if (transformer == null && !consumerConnectionPoint.InterfaceType.IsAssignableFrom(providerConnectionPoint.InterfaceType))
                throw new InvalidOperationException("The connection point '" + consumerConnectionPoint.ID + "' does not take the interface of '" + providerConnectionPoint.ID + "'.");
            SPWebPartConnection connection = new SPWebPartConnection
            {
                ProviderID = State(provider).ID, ProviderConnectionPointID = providerConnectionPoint.ID,
                ConsumerID = State(consumer).ID, ConsumerConnectionPointID = consumerConnectionPoint.ID, Transformer = transformer
            };
            page.WebPartConnections.Add(connection);
            return connection;
        }

        public void Dispose()
        {
        }

        private SPWebPartState State(WebPart webPart)
        {
            SPWebPartState state = page.WebPartStates.FirstOrDefault(s => s.ID == webPart.ID);
            if (state == null)
                throw new ArgumentException("The page '" + page.Url + "' holds no web part '" + webPart.ID + "'.");
            return state;
        }

        private static WebPart Open(SPWebPartState state)
        {
            WebPart webPart = (WebPart)Activator.CreateInstance(state.Type);
            webPart.ID = state.ID;
            foreach (KeyValuePair<string, object> value in state.Values)
                state.Type.GetProperty(value.Key).SetValue(webPart, value.Value, null);
            SetZoneIndex.Invoke(webPart, new object[] { state.ZoneIndex });
            return webPart;
        }

        private static ICollection Points<T>(WebPart webPart, Func<MethodInfo, T, ConnectionPoint> point) where T : Attribute
        {
            return webPart.GetType().GetMethods()
                .Where(m => m.IsDefined(typeof(T), true))
                .Select(m => point(m, (T)m.GetCustomAttributes(typeof(T), true)[0])).ToList();
        }
    }

    /// <summary>
    /// A web part as its page keeps it.
    /// </summary>
    internal class SPWebPartState
    {
        internal Type Type;
        internal string ID;
        internal string ZoneId;
        internal int ZoneIndex;
        internal Dictionary<string, object> Values;
    }

    public class SPLimitedWebPartCollection : ReadOnlyCollection<WebPart>
    {
        internal SPLimitedWebPartCollection(IList<WebPart> webParts) : base(webParts)
        {
        }

        /// <summary>
        /// The web part of that ID, or null.
        /// </summary>
        public WebPart this[string id]
        {
            get { return this.FirstOrDefault(p => p.ID == id); }
        }
    }

    public class SPWebPartConnection
    {
        public string ProviderID { get; internal set; }

        public string ProviderConnectionPointID { get; internal set; }

        public string ConsumerID { get; internal set; }

        public string ConsumerConnectionPointID { get; internal set; }

        public WebPartTransformer Transformer { get; internal set; }
    }

    public class SPWebPartConnectionCollection : ReadOnlyCollection<SPWebPartConnection>
    {
        internal SPWebPartConnectionCollection(IList<SPWebPartConnection> connections) : base(connections)
        {
        }
    }
}
