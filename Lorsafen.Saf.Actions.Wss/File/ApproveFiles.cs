/*
 * Approves a set of files in the target web in one step, with shared approval comments. DoAction
 * checks that TargetWeb and the entity exist, then calls RunApproveFiles in Do mode, which passes
 * the file URLs and comments to SPFileHelper.ApproveFiles.
 */
using System;
using System.Collections.Generic;
using Lorsafen.Saf.Attributes;
using Microsoft.SharePoint;
using System.Diagnostics;
using Lorsafen.Saf.Engine;
using Lorsafen.Utils;
using Lorsafen.SharePoint.Wss.Files;
using Lorsafen.Saf.Actions.Wss.Entities;


namespace Lorsafen.Saf.Actions.Wss.File
{
    [SafClass(Title = "Approve Files",
        ReleaseStatus = ReleaseStatus.Released,
        DisableDocumentation = false,
        ContactAuthorEmail = "Support@vendor.example",
        Summary = "This Action is reponsible for approving a list of files inside a list.",
        Remarks = "Please note. The undo currently performs no action.",
        ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C644}")]
    public class ApproveFiles : WSSActionBase<ApproveFileInfo>
    {
        protected override ProcessStatus DoAction(SafContext context, ApproveFileInfo entity)
        {
            Trace.TraceMethodStart("DoAction");
            #region ValidateArgs
            // Both objects are checked before any file is touched.
            ValidationHelper.VerifyObjectArgument(TargetWeb, "TargetWeb");
            ValidationHelper.VerifyObjectArgument(entity, "entity");
            #endregion
            ProcessStatus result = RunApproveFiles(entity, TargetWeb, ProcessMode.Do);
            Trace.TraceMethodEnd("DoAction");
            return result;
        }

        protected override bool IsValid(SafContext context, ApproveFileInfo entity, ref List<ValidationError> errors, ProcessMode mode)
        {
            int numReasons = errors.Count;
            ValidationHelper.VerifyObjectArgument(entity.FileUrls, "entity.FileUrls");
            return errors.Count == numReasons;
        }

        /// <summary>
        /// Files are approved only when mode is Do. For any other mode the method returns Success
        /// without calling the helper.
        /// </summary>
        private ProcessStatus RunApproveFiles(ApproveFileInfo entity, SPWeb web, ProcessMode mode)
        {
            Trace.TraceMethodStart("RunApproveFiles");

            if (mode == ProcessMode.Do)
            {
                // All URLs go to the helper in one call with one comment string. The returned
                // status is Success whenever that call completes.
                SPFileHelper.ApproveFiles(TargetWeb, entity.FileUrls, entity.ApproveComments);
            }
            Trace.TraceMethodEnd("RunApproveFiles");
            return ProcessStatus.Success;
        }
    }
}
