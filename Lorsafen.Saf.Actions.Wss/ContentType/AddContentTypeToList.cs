/*
 * Adds a named content type to a list in the target web, after two gates that can end the action
 * with Skip. Unless AddIfUnavailable is true, the content type must be available in the web.
 * Unless EnableContentTypesOnList is true, the list must already have content types enabled.
 * UndoAction removes the named content type from the list again without consulting any saved
 * state.
 */
using System;
using System.Collections.Generic;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Microsoft.SharePoint;
using Lorsafen.Utils;
using Lorsafen.SharePoint.Wss.Lists;
using Lorsafen.Saf.Actions.Wss.Entities;
using Lorsafen.Sharepoint.WSS.ContentTypes;

namespace Lorsafen.Saf.Actions.Wss.ContentType
{
    [SafClass(Title = "Add Content Type To List",
        ReleaseStatus = ReleaseStatus.Experimental,
        DisableDocumentation=false,
        ContactAuthorEmail = "Support@vendor.example",
        Summary = "This action adds a specified Content Type to a SharePoint List. ",
        Remarks = "If the Content Type is NOT in the available Content Types List it will not be added unless you specify 'ListItemUrl' in the entity.",
        ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C639}")]
    public class AddContentTypeToList : WSSActionBase<ContentTypeToListMapping>
    {

        protected override ProcessStatus DoAction(SafContext context, ContentTypeToListMapping entity)
        {
            Trace.TraceMethodStart("DoAction");

            #region ValidateArgs
            // check we have the appropriate params, if we don't then exit gracefully
            ValidationHelper.VerifyObjectArgument(context.Site, "context.Site");
            #endregion
            // A null AddIfUnavailable counts as false. Null or false leads to the
            // IsContentTypeAvailable check, while true skips straight to the second gate.
            if (!entity.AddIfUnavailable.GetValueOrDefault())
            {
                if (!IsContentTypeAvailable(entity, TargetWeb))
                {
                    Trace.TraceVerbose("Content is NOT availalble for the web - Not added");
                    return ProcessStatus.Skip;
                }
            }
            // The action is skipped only when both conditions hold: content types are off on the
            // list, and the flag is null or false. With content types off and the flag true, the
            // code carries on to the add call.
            if (!SPContentTypeHelper.AreContentTypesEnabled(TargetWeb, entity.ListName) && !entity.EnableContentTypesOnList.GetValueOrDefault())
            {
                Trace.TraceVerbose("Content Types are NOT enabled on the List ('{0}') and 'EnableContentTypesOnList' is set 'False'.", entity.ListName);
                return ProcessStatus.Skip;
            }

            Trace.TraceVerbose("Adding this Content Type {0} to this list {1}", entity.ContentTypeName, entity.ListName);
            SPContentTypeHelper.AddContentTypeToList(TargetWeb, entity.ListName, entity.ContentTypeName);

            Trace.TraceMethodEnd("DoAction");
            return ProcessStatus.Success;
        }

        protected override ProcessStatus UndoAction(SafContext context, ContentTypeToListMapping entity)
        {
            Trace.TraceMethodStart("UndoAction");
            #region ValidateArgs
            // check we have the appropriate params, if we don't then exit gracefully
            ValidationHelper.VerifyObjectArgument(context.Site, "context.Site");
            #endregion
            // The list and the content type are identified here only by their names.
            SPContentTypeHelper.RemoveContentTypeFromList(TargetWeb, entity.ListName, entity.ContentTypeName);

            Trace.TraceMethodEnd("UndoAction");
            return ProcessStatus.Success;
        }

        protected override bool IsValid(SafContext context, ContentTypeToListMapping entity, ref List<ValidationError> errors, ProcessMode mode)
        {
            int numReasons = errors.Count;
            ValidateStringForNull(entity.ListName, "ContentTypeToListMapping.ListName", ref errors);
            ValidateStringForNull(entity.ContentTypeName, "ContentTypeToListMapping.ContentTypeName", ref errors);
            return errors.Count == numReasons;
        }

        /// <summary>
        /// Besides the availability lookup, this sets any unset AddIfUnavailable and
        /// EnableContentTypesOnList to false on the entity itself, so both flags have values after
        /// it runs.
        /// </summary>
        private bool IsContentTypeAvailable(ContentTypeToListMapping entity, Microsoft.SharePoint.SPWeb currentWeb)
        {

            Trace.TraceMethodStart("IsContentTypeAvailable()");
            Trace.TraceVerbose("Checking to see if this Ctype {0} is available in this web {1}", entity.ContentTypeName, entity.SiteUrl);

            if (!entity.AddIfUnavailable.HasValue) entity.AddIfUnavailable = false;
            if (!entity.EnableContentTypesOnList.HasValue) entity.EnableContentTypesOnList = false;

            Trace.TraceMethodEnd("IsContentTypeAvailable()");

            // The answer comes from SPContentTypeHelper for the web passed in. The SiteUrl in the
            // trace above is only logged.
            return SPContentTypeHelper.IsContentTypeAvailable(currentWeb, entity.ContentTypeName);
        }
    }
}
