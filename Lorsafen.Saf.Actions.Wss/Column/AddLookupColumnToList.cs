/*
 * Adds a lookup column to a target SharePoint list, drawing its values from a field of a source
 * list, as one action run by the Saf engine. IsValid checks that all four list and field names are
 * present. DoAction then traces the request and hands the whole job to
 * SPListHelper.AddLookupFieldToList.
 */
using System.Diagnostics;
using System.Collections.Generic;

using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.Saf.Actions.Wss.Entities;
using Microsoft.SharePoint;
using Lorsafen.Utils;
using Lorsafen.SharePoint.Wss.Lists;

namespace Lorsafen.Saf.Actions.Wss.Column
{
    [SafClass(Title = "Add lookup column to a List",
        ReleaseStatus = ReleaseStatus.Released,
        DisableDocumentation = false,
        ContactAuthorEmail = "Support@vendor.example",
        Summary = "Adds a lookup column to a SharePoint List.",
        ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C625}")]
    public class AddLookupColumnToList : WSSActionBase<AddLookupColumnToListInfo>
    {

        protected override ProcessStatus DoAction(SafContext context, AddLookupColumnToListInfo entity)
        {
            Trace.TraceMethodStart("DoAction");
            #region ValidateArgs
            ValidationHelper.VerifyObjectArgument(context.Site, "context.Site");
            #endregion

            TraceHelper.TraceInfo(TraceSwitch,"AddLookupColumnToList", "Adding a lookup column : {0} from list {1} to column {2} in the list {3}.",
                entity.SourceListFieldName, entity.SourceListUrl, entity.TargetListFieldName, entity.TargetListUrl);

            // The target list and field come first, then the source list and field, then whether a
            // value is required. Success is returned whenever this call returns, because the
            // action reads no result from it.
            SPListHelper.AddLookupFieldToList(entity.TargetListUrl, entity.TargetListFieldName, entity.SourceListUrl, entity.SourceListFieldName,entity.FieldValueRequired);           
            Trace.TraceMethodEnd("DoAction");
            return ProcessStatus.Success;
        }

        protected override bool IsValid(SafContext context, AddLookupColumnToListInfo entity, ref List<ValidationError> errors, ProcessMode mode)
        {
            // Only errors added by this call decide the result. With 2 errors already in the list,
            // one missing URL raises the count to 3 and the method returns false, while the
            // earlier 2 alone leave it true.
            int numReasons = errors.Count;
            ValidateStringForNull(entity.SourceListFieldName, "AddLookupColumnToListInfo.SourceListFieldName", ref errors);
            ValidateStringForNull(entity.SourceListUrl, "AddLookupColumnToListInfo.SourceListUrl", ref errors);
            ValidateStringForNull(entity.TargetListFieldName, "AddLookupColumnToListInfo.TargetListFieldName", ref errors);
            ValidateStringForNull(entity.TargetListUrl, "AddLookupColumnToListInfo.TargetListUrl", ref errors);    
            return errors.Count == numReasons;
        }
    }
}
