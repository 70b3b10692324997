/*
 * Publishes a set of files in the target web through SPFileHelper.PublishFiles, and also approves
 * them when Approve is true. IsValid requires Approve and FileUrls and supplies a default
 * publishing comment when none is given. It therefore has to run before DoAction for the comment
 * and the Approve value to be in place. DoAction passes the Do mode to RunPublishFiles, which does
 * the work only in that mode and reports Success.
 */
using System;
using System.Collections.Generic;

using Microsoft.SharePoint;

using Lorsafen.Saf.Actions.Wss.Entities;
using Lorsafen.Saf.Engine;
using Lorsafen.Saf.Attributes;

using Lorsafen.Utils;
using Lorsafen.SharePoint.Wss;
using Lorsafen.SharePoint.Wss.Files;


namespace Lorsafen.Saf.Actions.Wss.File
{
    /// <summary>
    /// Publishes a list of files in the target web and optionally approves them.
    /// </summary>
    [SafClass(
        Title = "Publish Files.", ReleaseStatus = ReleaseStatus.Beta,
        DisableDocumentation = false,
        ContactAuthorEmail = "support@vendor.example",
        Summary = "This Action is reponsible for publishing a list of supplied files.",
        Remarks = @"Please Note:<br/>  - 1. Files will be automatically checked in , if they are already checked out. <br/> - 2. if the PublishFileInfo.Approve property is set to 'true', the action will also approve all of the listed files.
                   ",
        ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C649}")]
    public class PublishFiles : WSSActionBase<PublishFileInfo>
    {
        protected override ProcessStatus DoAction(SafContext context, PublishFileInfo entity)
        {
            Trace.TraceMethodStart("DoAction");

            // Throws before any file is touched if there is no target web or no entity.
            ValidationHelper.VerifyObjectArgument(TargetWeb, "TargetWeb");
            ValidationHelper.VerifyObjectArgument(entity, "entity");

            ProcessStatus returnValue = RunPublishFiles(entity, TargetWeb, ProcessMode.Do);

            Trace.TraceMethodEnd("DoAction");
            return returnValue;
        }

        protected override bool IsValid(SafContext context, PublishFileInfo entity, ref List<ValidationError> errors, ProcessMode mode)
        {
            int initialErrorCount = errors.Count;

            ValidateNullable(entity.Approve, "PublishFileInfo.Approve", ref errors);
            ValidateObjectForNull(entity.FileUrls, "PublishFileInfo.FileUrls", ref errors);

            // Both null and empty comments are replaced. The default is written onto the entity
            // itself, so DoAction later passes it on.
            if (string.IsNullOrEmpty(entity.PublishComments))
                entity.PublishComments = "Published by the 'PublishFiles' action in Saf";

            return (errors.Count == initialErrorCount);
        }

        private ProcessStatus RunPublishFiles(PublishFileInfo entity, SPWeb web, ProcessMode mode)
        {
            Trace.TraceMethodStart("RunPublishFiles");

            // In any other mode nothing is published, but Success is still returned.
            if (mode == ProcessMode.Do)
            {
                // Approve.Value does not throw here after IsValid has run, because IsValid reports
                // a null Approve as an error.
                SPFileHelper.PublishFiles(TargetWeb, entity.FileUrls, entity.PublishComments, entity.Approve.Value);
            }

            Trace.TraceMethodEnd("RunCheckInFile");

            return ProcessStatus.Success;

        }
    }
}
