using System;
using System.Collections.Generic;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.SharePoint.Wss.Files;
using Lorsafen.Utils;
using Lorsafen.Saf.Actions.Wss.Entities;
using Microsoft.SharePoint;

namespace Lorsafen.Saf.Actions.Wss.File
{
    /// <summary>
    /// Action is used to update file content for list of sharepoint list.
    /// </summary>
    [SafClass(
        Title = "Update File Content",
        ReleaseStatus = ReleaseStatus.Beta,
        DisableDocumentation = false,
        ContactAuthorEmail = "support@vendor.example",
        Summary="This action is reponsible for updating the file content in a list.",
        Remarks="Note: 1. File content will be updated only, if the file is checkeout.",
        ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C650}")]
    public class UpdateFileContent : WSSActionBase<ListFileInfo>
    {
        #region "Methods"

        /// <summary>
        /// It is used to do an updation of file content.
        /// </summary>
        /// <param name="context">SAF call context</param>
        /// <param name="entity">ListFileInfo object</param>
        /// <returns>Execution Status</returns>
        protected override ProcessStatus DoAction(SafContext context, ListFileInfo entity)
        {
            this.Trace.TraceMethodStart("DoAction");
            ValidationHelper.VerifyObjectArgument(this.TargetWeb, "TargetWeb");
            ValidationHelper.VerifyObjectArgument(entity, "entity");

            // The same helper handles both directions; the mode selects update or revert.
            ProcessStatus status = this.UpdateSPFileContent(entity, context.Web, ProcessMode.Do);

            this.Trace.TraceMethodEnd("DoAction");

            return status;
        }

        /// <summary>
        /// It is used to rollback content of file to an earlier status
        /// </summary>
        /// <param name="context">SAF call context</param>
        /// <param name="entity">ListFileInfo object</param>
        /// <returns>Execution Status</returns>
        protected override ProcessStatus UndoAction(SafContext context, ListFileInfo entity)
        {
            this.Trace.TraceMethodStart("UndoAction");
            ValidationHelper.VerifyObjectArgument(this.TargetWeb, "TargetWeb");
            ValidationHelper.VerifyObjectArgument(entity, "entity");

            ProcessStatus status = this.UpdateSPFileContent(entity, context.Web, ProcessMode.Undo);

            this.Trace.TraceMethodEnd("UndoAction");

            return status;
        }

        /// <summary>
        /// It is used to perform validation for the required parameter.
        /// </summary>
        /// <param name="context">SAF Call Context</param>
        /// <param name="entity">ListFileInfo object</param>
        /// <param name="errors">List of validation errors</param>
        /// <returns>true, if validation successfull else false</returns>
        protected override bool IsValid(SafContext context, ListFileInfo entity, ref List<ValidationError> errors, ProcessMode mode)
        {
            int startCount = errors.Count;
            // Only the disk path is checked; FileUrls is not validated here.
            this.ValidateStringForNull(entity.DiskFilePath, "ListFileInfo.DiskFilePath", ref errors);

            return (errors.Count == startCount);
        }

        /// <summary>
        /// It is used to update content of file.
        /// </summary>
        /// <param name="entity">ListFileInfo object</param>
        /// <param name="web">SPWeb object</param>
        /// <param name="mode">ProcessMode value</param>
        /// <returns>Execution Status</returns>
        private ProcessStatus UpdateSPFileContent(ListFileInfo entity, SPWeb web, ProcessMode mode)
        {
            this.Trace.TraceMethodStart("UpdateSPFileContent");
            bool status = false;

            // A mode other than Do or Undo leaves status false, which returns Error.
            if (mode == ProcessMode.Do)
            {
                status = SPFileHelper.UpdateFileContent(this.TargetWeb,entity.FileUrls, entity.DiskFilePath);
            }
            if (mode == ProcessMode.Undo)
            {
                // Undo passes the same FileUrls and disk path that were used for the update.
                status = SPFileHelper.RevertToOldFileContent(this.TargetWeb, entity.FileUrls, entity.DiskFilePath);
            }
            this.Trace.TraceMethodEnd("UpdateSPFileContent");

            // The helper's bool is the only signal; false from either call returns Error.
            if (status)
            {
                return ProcessStatus.Success;
            }
            else
            {
                return ProcessStatus.Error;
            }
        }

        #endregion
    }
}
