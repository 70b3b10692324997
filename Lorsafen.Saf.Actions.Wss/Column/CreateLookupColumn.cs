/*
 * Creates a lookup site column in the target web whose values come from a field of another list.
 * IsValid requires the name, the group, both flags and the lookup list and field. DoAction passes
 * them to SPListHelper.CreateLookupField and turns a null result into Error.
 */
using System.Collections.Generic;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.Utils;
using Lorsafen.SharePoint.Wss.Lists;
using Lorsafen.Saf.Actions.Wss.Entities;

namespace Lorsafen.Saf.Actions.Wss.Column
{
    [SafClass(Title = "Create Lookup Column.",
        ReleaseStatus = ReleaseStatus.Experimental,
        DisableDocumentation=false,
        ContactAuthorEmail = "Support@vendor.example",
        Summary = "Creates a Site lookup Column pointing to a field in a specified list.",
        ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C631}")]
    public class CreateLookupColumn : WSSActionBase<CreateLookupColumnInfo>
    {

        protected override ProcessStatus DoAction(SafContext context, CreateLookupColumnInfo entity)
        {
            Trace.TraceMethodStart("DoAction");
            #region ValidateArgs
            // Required and AllowMultipleValues are read with .Value below, which throws
            // InvalidOperationException when either is null, so this method depends on IsValid's
            // null checks having passed first.
            ValidationHelper.VerifyObjectArgument(context.Site, "context.Site");
            #endregion
            // create the lookup field in the web specified in the context
            Microsoft.SharePoint.SPFieldLookup spFieldLookup = SPListHelper.CreateLookupField(entity.FieldName, entity.Group,
                entity.Required.Value, entity.AllowMultipleValues.Value, TargetWeb, entity.LookupListUrl, entity.LookupFieldName);
            // A null field from the helper is taken as failure, so the action logs a warning and
            // reports Error instead of Success.
            if (spFieldLookup == null)
            {
                Trace.TraceWarning("Failed to create the lookup.");
                return ProcessStatus.Error;
            }
            // exited gracefully
            Trace.TraceMethodEnd("DoAction");
            return ProcessStatus.Success;
        }

        protected override bool IsValid(SafContext context, CreateLookupColumnInfo entity, ref List<ValidationError> errors, ProcessMode mode)
        {
            // All six checks run even after one fails, so every missing value is reported at once.
            // True means none of them added an error.
            int numReasons = errors.Count;
            ValidateStringForNull(entity.FieldName, "CreateLookupColumnInfo.FieldName", ref errors);
            ValidateStringForNull(entity.Group, "CreateLookupColumnInfo.Group", ref errors);
            ValidateObjectForNull(entity.AllowMultipleValues, "CreateLookupColumnInfo.AllowMultipleValues", ref errors);
            ValidateObjectForNull(entity.Required, "CreateLookupColumnInfo.Required", ref errors);
            ValidateStringForNull(entity.LookupListUrl, "CreateLookupColumnInfo.LookupListUrl", ref errors);
            ValidateStringForNull(entity.LookupFieldName, "CreateLookupColumnInfo.LookupFieldName", ref errors);
            return errors.Count == numReasons;
        }
    }
}
