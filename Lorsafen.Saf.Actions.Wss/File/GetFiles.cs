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
    /// Action is responsible for getting list of files in sharepoint list.
    /// </summary>
    [SafClass(
        Title = "Get Files",
        ReleaseStatus = ReleaseStatus.Stable,
        DisableDocumentation = false,
        ContactAuthorEmail = "support@vendor.example",
        Summary = "This Action is reponsible for reading the list of files specified in the ListFileInfo.",
        Remarks = "This action will also get the list of files during an 'undo' operation by default.",
        UndoImplemented=true,
        ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C648}")]	
    public class GetFiles : WSSActionBase<ListFileInfo>
    {
        #region "Methods"

        /// <summary>
        /// It is used to get list of file names and file urls from a sharepoint list.
        /// </summary>
        /// <param name="context">SAF call context</param>
        /// <param name="entity">ListFileInfo object which contains sharepoint list name and Filter naming pattern</param>
        /// <returns>Execution Status</returns>
        protected override ProcessStatus DoAction(SafContext context, ListFileInfo entity)
        {
            this.Trace.TraceMethodStart("DoAction");
            ValidationHelper.VerifyObjectArgument(this.TargetWeb, "TargetWeb");
            ValidationHelper.VerifyObjectArgument(entity, "entity");
            // Both DoAction and UndoAction perform the same read, so undo repopulates FileNames
            // and FileUrls instead of reversing anything.
            ProcessStatus status = RunGetFiles(entity, context.Web,ProcessMode.Do);
            this.Trace.TraceMethodEnd("DoAction");

            return status;
        }

        /// <summary>
        /// It is used to get list of file names and file urls from a sharepoint list.
        /// </summary>
        /// <param name="context">SAF call context</param>
        /// <param name="entity">ListFileInfo object which contains sharepoint list name and Filter naming pattern</param>
        /// <returns>Execution Status</returns>
        protected override ProcessStatus UndoAction(SafContext context, ListFileInfo entity)
        {
            this.Trace.TraceMethodStart("UndoAction");
            ValidationHelper.VerifyObjectArgument(this.TargetWeb, "TargetWeb");
            ValidationHelper.VerifyObjectArgument(entity, "entity");
            ProcessStatus status = RunGetFiles(entity, context.Web,ProcessMode.Undo);
            this.Trace.TraceMethodEnd("UndoAction");

            return status;
        }

        /// <summary>
        /// It is used to perform validation if the required parameters are supplied or not.
        /// </summary>
        /// <param name="context">SAF call context</param>
        /// <param name="entity">ListFileInfo object which contains sharepoint list name and Filter naming pattern</param>
        /// <param name="errors">List of validation errors</param>
        /// <returns>true, if the Validation Successfull else false</returns>
        protected override bool IsValid(SafContext context, ListFileInfo entity, ref System.Collections.Generic.List<ValidationError> errors, ProcessMode mode)
        {
            int startCount = errors.Count;
            // Only ListUrl is required. FilterPattern is passed through unchecked, including when
            // it is null.
            this.ValidateStringForNull(entity.ListUrl, "ListItemInfo.ListUrl", ref errors);

            return (errors.Count == startCount);
        }

        /// <summary>
        /// It is used to generate the list of files names and urls from a sharepoint list.
        /// </summary>
        /// <param name="entity">ListFileInfo object</param>
        /// <param name="web">SPWeb object</param>
        /// <returns>Execution Status</returns>
        private ProcessStatus RunGetFiles(ListFileInfo entity, SPWeb web, ProcessMode mode)
        {
            this.Trace.TraceMethodStart("RunGetFiles");
            this.Trace.TraceVerbose("Getting the List of files from the list {0} using the filterpattern {1}.", entity.ListUrl,entity.FilterPattern);
            // Names and URLs come from two separate helper calls, so nothing in this method ties
            // their counts or order together.
            List<string> fileNames = SPFileHelper.GetFileNames(this.TargetWeb,entity.ListUrl, entity.FilterPattern);
            // Stores a new list rather than the helper's instance, so later changes to
            // entity.FileNames do not affect the returned list.
            entity.FileNames = new List<string>(fileNames);
            List<string> fileUrls = SPFileHelper.GetFileUrls(this.TargetWeb, entity.ListUrl, entity.FilterPattern);
            // Replaces any FileUrls already on the entity; actions that run later read this value.
            entity.FileUrls = new List<string>(fileUrls);

            this.Trace.TraceMethodEnd("RunGetFiles");

            return ProcessStatus.Success;
        }
        #endregion
    }
}
