/*
 * Writes each key/value pair from the entity into one property bag chosen by entity.Scope. The bag
 * is the target web, its site collection's root web, the web application or the farm, each reached
 * by walking up from TargetWeb. IsValid only rejects a null pair collection. DoAction returns
 * Success however many pairs are written, and UndoAction changes nothing.
 */
using System.Collections.Generic;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.Saf.Actions.Wss.Entities;
using Microsoft.SharePoint;
using Lorsafen.SharePoint.Wss.WebApplications;
using Lorsafen.SharePoint.Wss.Webs;
using Microsoft.SharePoint.Administration;
using Lorsafen.SharePoint.Wss.Farm;

namespace Lorsafen.Saf.Actions.Wss.PropertyBag
{
    [SafClass(
        Title = "Ensures Property Bag Items.",
        ReleaseStatus = ReleaseStatus.Stable,
        DisableDocumentation = false,
        ContactAuthorEmail = "support@vendor.example",
        Summary = "This action will add (or update) a value in the relevant property bag. The Web, Site, Web Application and Farm property bags can all be updated.",
        Remarks = "Please ensure that the account running the action has the permissions to update the Property Bag",
        ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C655}"
        )]
    public class EnsurePropertyBagItems : WSSActionBase<PropertyBagInfo>
    {
        #region ActionBase Implementation

        protected override ProcessStatus DoAction(SafContext context, PropertyBagInfo entity)
        {
            Trace.TraceMethodStart("DoAction");

            // An empty collection writes nothing and still returns Success.
            foreach (KeyValuePair<string, object> pair in entity.KeyValuePairs)
            {
                // A null Scope becomes default(SPScope). A value that matches none of the four
                // cases skips the pair silently.
                switch (entity.Scope.GetValueOrDefault())
                {
                    case SPScope.Web:
                        SPWebHelper.AddProperty(TargetWeb, pair.Key, pair.Value);
                        break;
                    case SPScope.Site:
                        // Site scope writes to the root web of TargetWeb's site collection, so a
                        // subweb target still updates the root web's bag.
                        SPWebHelper.AddProperty(TargetWeb.Site.RootWeb, pair.Key, pair.Value);
                        break;
                    case SPScope.WebApplication:
                        SPWebApplicationHelper.AddProperty(TargetWeb.Site.WebApplication, pair.Key, pair.Value);
                        break;
                    case SPScope.Farm:
                        SPFarmHelper.AddProperty(TargetWeb.Site.WebApplication.Farm, pair.Key, pair.Value);
                        break;
                }
            }


            Trace.TraceMethodEnd("DoAction");
            return ProcessStatus.Success;
        }

        /// <summary>
        /// Properties written by DoAction stay in place; only entry and exit are traced.
        /// </summary>
        protected override ProcessStatus UndoAction(SafContext context, PropertyBagInfo entity)
        {
            Trace.TraceMethodStart("UndoAction");
            Trace.TraceMethodEnd("UndoAction");
            return ProcessStatus.Success;
        }

        protected override bool IsValid(SafContext context, PropertyBagInfo entity, ref System.Collections.Generic.List<ValidationError> errors, ProcessMode mode)
        {
            int start = errors.Count;

            // Only a null collection is rejected; an empty one passes, and Scope is not checked.
            ValidateObjectForNull(entity.KeyValuePairs, "PropertyBagInfo.KeyValuePairs", ref errors);

            return (errors.Count == start);
        }

        #endregion ActionBase Implementation
    }
}
