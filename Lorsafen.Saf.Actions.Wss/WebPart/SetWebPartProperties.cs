/*
 * Sets properties of one web part on a page in the target web. DoAction passes the page name, web
 * part ID, personalization scope and property values straight to
 * SPWebPartHelper.SetWebPartProperties and returns Success once that call returns. This class adds
 * no validation of its own.
 */
using System;
using Lorsafen.SharePoint.Wss.WebParts;
using Lorsafen.Saf.Attributes;

using Lorsafen.Saf.Engine;
using Lorsafen.Saf.Actions.Wss.Entities;
using Lorsafen.Utils;

namespace Lorsafen.Saf.Actions.Wss.WebPart
{
    [SafClass(Title = "Sets the WebPart properties.",
        ReleaseStatus = ReleaseStatus.Beta,
        DisableDocumentation=false,
        ContactAuthorEmail = "Support@vendor.example",
        Summary = "This action allows to set the WebPart properties in a page.",
        Remarks = "This Action doesn't implement 'Undo'",
        ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C665}")]
    public class SetWebPartProperties : WSSActionBase<WebPartPropertiesInfo>
    {
        protected override ProcessStatus DoAction(SafContext context, WebPartPropertiesInfo entity)
        {
            Trace.TraceMethodStart("DoAction");
            SPWebPartHelper.SetWebPartProperties(TargetWeb, entity.PageName, entity.WebPartID,
            entity.PersonalizationScope, entity.Properties);
            Trace.TraceMethodEnd("DoAction");
            return ProcessStatus.Success;
        }
    }
}
