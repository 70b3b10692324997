/*
 * Each public method opens a limited web part manager on one page for the given personalization
 * scope, in a using block so the manager is disposed when done. AddWebParts creates web parts from
 * their type names and appends them to a zone. The other two methods look parts up by ID through
 * GetWebPart, which throws ObjectNotFoundException when the page lacks one. ConnectWebParts links
 * two of those parts, and SetWebPartProperties assigns property values by reflection and then
 * saves the part.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;
using Lorsafen.SharePoint.SharedWebParts.Entities;
using Lorsafen.SharePoint.Wss.Exceptions;
using Lorsafen.Utils;

namespace Lorsafen.SharePoint.Wss.WebParts
{
    /// <summary>
    /// Adds, connects and sets up the web parts of web part pages.
    /// </summary>
    public class SPWebPartHelper : WssHelperBase
    {
        /// <summary>
        /// Adds the described web parts to the zone of the page, after those in it, or in their
        /// place when clearZone is set.
        /// </summary>
        public static void AddWebParts(SPWeb web, SPFile page, List<WebPartInfo> webParts, string zoneId, bool clearZone, PersonalizationScope scope)
        {
            ValidationHelper.VerifyObjectArgument(webParts, "webParts");
            using (SPLimitedWebPartManager manager = page.GetLimitedWebPartManager(scope))
            {
                // ToList takes a fixed copy, so the deletes and the Max below work on a list that
                // the manager's changes do not alter.
                List<WebPart> zone = manager.WebParts.Where(p => manager.GetZoneID(p) == zoneId).ToList();
                if (clearZone)
                {
                    zone.ForEach(manager.DeleteWebPart);
                    // Emptying the local copy too makes the new parts start at index 0 in a
                    // cleared zone.
                    zone.Clear();
                }
                // New parts go after the highest existing index, gaps kept: parts at 0 and 3 give
                // a first new index of 4, and an empty zone gives 0.
                int zoneIndex = zone.Count == 0 ? 0 : zone.Max(p => p.ZoneIndex) + 1;
                foreach (WebPartInfo info in webParts)
                {
                    // GetType with true throws when the name cannot be resolved, and the cast
                    // throws when the class is not a WebPart.
                    WebPart webPart = (WebPart)Activator.CreateInstance(Type.GetType(info.TypeName, true));
                    webPart.ID = info.ID;
                    webPart.Title = info.Title;
                    // Each new part takes the next index, so the parts keep the list's order.
                    manager.AddWebPart(webPart, zoneId, zoneIndex++);
                }
            }
        }

        /// <summary>
        /// Connects the provider's connection point to the consumer's, through the transformer
        /// when there is one.
        /// </summary>
        public static void ConnectWebParts(SPWeb web, string pageUrl, PersonalizationScope scope, string providerWebPartId, string consumerWebPartId,
            string providerConnectionPointId, string consumerConnectionPointId, WebPartTransformer transformer)
        {
            using (SPLimitedWebPartManager manager = web.GetLimitedWebPartManager(pageUrl, scope))
            {
                WebPart provider = GetWebPart(manager, providerWebPartId);
                WebPart consumer = GetWebPart(manager, consumerWebPartId);
                // Both connection point collections are looked up by connection point ID on the
                // same manager.
                manager.SPConnectWebParts(provider, manager.GetProviderConnectionPoints(provider)[providerConnectionPointId],
                    consumer, manager.GetConsumerConnectionPoints(consumer)[consumerConnectionPointId], transformer);
            }
        }

        /// <summary>
        /// Sets the web part's properties by name, converting text to the property's type, and
        /// saves them.
        /// </summary>
        public static void SetWebPartProperties(SPWeb web, string pageUrl, string webPartId, PersonalizationScope scope, SerializableObjectDictionary<string> properties)
        {
            ValidationHelper.VerifyObjectArgument(properties, "properties");
            using (SPLimitedWebPartManager manager = web.GetLimitedWebPartManager(pageUrl, scope))
            {
                WebPart webPart = GetWebPart(manager, webPartId);
                foreach (KeyValuePair<string, object> property in properties)
                {
                    // GetProperty matches public properties by exact, case-sensitive name.
                    PropertyInfo info = webPart.GetType().GetProperty(property.Key);
                    if (info == null)
                        throw new ObjectNotFoundException("The web part '" + webPartId + "' has no property '" + property.Key + "'.", property.Key);
                    object value = property.Value;
                    // Null values and values already of the property's type are set as they are;
                    // others go through the type's converter, for example the text "true" to a
                    // bool.
                    if (value != null && !info.PropertyType.IsInstanceOfType(value))
                        value = TypeDescriptor.GetConverter(info.PropertyType).ConvertFrom(value);
                    info.SetValue(webPart, value, null);
                }
                // Saving through the manager keeps the new values once the manager is disposed.
                manager.SaveChanges(webPart);
            }
        }

        private static WebPart GetWebPart(SPLimitedWebPartManager manager, string webPartId)
        {
            WebPart webPart = manager.WebParts[webPartId];
            if (webPart == null)
                throw new ObjectNotFoundException("The page holds no web part '" + webPartId + "'.", webPartId);
            return webPart;
        }
    }
}
