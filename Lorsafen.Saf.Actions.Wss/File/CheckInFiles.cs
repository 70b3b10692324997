/*
 * SAF action that checks in the files listed on a CheckInFileInfo entity against the target web,
 * and on undo checks the same files out again. DoAction and UndoAction each verify TargetWeb and
 * the entity first. Both then call RunCheckInFile, whose ProcessMode chooses between the
 * SPFileHelper check-in and check-out calls. IsValid records errors when the check-in type,
 * comments or file list are null.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;

using Lorsafen.SharePoint.Wss.Files;
using Lorsafen.Saf.Actions.Wss.Entities;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.Utils;

namespace Lorsafen.Saf.Actions.Wss.File
{
    [SafClass(Summary = "This Action can be used to check in a list of files to one or more document libraries.",
        Remarks = @"<p>This action can also receive a list of files (to checkin) from other actions.Please refer to the <a href=""Lorsafen.Saf.Actions.Wss.File.GetFiles.html"">GetFiles Action</a> for an example of how this works.</p><p>The Undo will attempt to Checkout any files supplied in the in the list of files</p>",
        ReleaseStatus = ReleaseStatus.Untested, Title = "Checkin Files", UndoImplemented = true, ContactAuthorEmail = "support@vendor.example", ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C646}", DisableDocumentation = false)]
    public class CheckInFiles : WSSActionBase<CheckInFileInfo>
    {
        protected override ProcessStatus DoAction(SafContext context, CheckInFileInfo entity)
        {
            Trace.TraceMethodStart("DoAction");
            
            // These checks run before dispatch because RunCheckInFile passes TargetWeb and the
            // entity's members to SPFileHelper without further checks.
            ValidationHelper.VerifyObjectArgument(TargetWeb, "TargetWeb");
            ValidationHelper.VerifyObjectArgument(entity, "entity");

            var status = RunCheckInFile(entity, TargetWeb, ProcessMode.Do);

            Trace.TraceMethodEnd("DoAction");
            return status;
        }


        protected override ProcessStatus UndoAction(SafContext context, CheckInFileInfo entity)
        {
            Trace.TraceMethodStart("UndoAction");

            ValidationHelper.VerifyObjectArgument(TargetWeb, "TargetWeb");
            ValidationHelper.VerifyObjectArgument(entity, "entity");

            // Undo uses the same file list as Do, so it acts on exactly the files that were
            // checked in.
            var status = RunCheckInFile(entity, TargetWeb, ProcessMode.Undo);

            Trace.TraceMethodEnd("UndoAction");
            return status;
        }

        protected override bool IsValid(SafContext context, CheckInFileInfo entity, ref List<ValidationError> errors, ProcessMode mode)
        {
            // The list may already hold errors from earlier checks. Comparing counts before and
            // after means validity depends only on whether this method added any.
            var originalErrorCount = errors.Count;
            ValidateObjectForNull(entity.CheckInType, "entity.CheckInType", ref errors);
            ValidateStringForNull(entity.CheckInComments, "entity.CheckInComments", ref errors);
            ValidateObjectForNull(entity.FileUrls, "entity.FileUrls", ref errors);

            return errors.Count == originalErrorCount;
        }

        private ProcessStatus RunCheckInFile(CheckInFileInfo entity, SPWeb web, ProcessMode mode)
        {
            Trace.TraceMethodStart("RunCheckInFile");

            // Comments and check-in type are passed only on the Do path; the check-out call uses
            // just the file URLs.
            if (mode == ProcessMode.Do)
            {
                SPFileHelper.CheckInFiles(TargetWeb, entity.FileUrls, entity.CheckInComments, entity.CheckInType);
            }
            else if (mode == ProcessMode.Undo)
            {
                // This could be more sophisticated - for now simply checkout the document
                SPFileHelper.CheckOutFiles(TargetWeb, entity.FileUrls);
            }

            Trace.TraceMethodEnd("RunCheckInFile");
            // Success is returned whenever the helper call does not throw. A mode other than Do or
            // Undo does nothing and still reports Success.
            return ProcessStatus.Success;
        }
    }
}
