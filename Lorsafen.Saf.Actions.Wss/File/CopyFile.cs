/*
 * Copies a SharePoint file from one URL to another, and undoes the copy by copying the file back.
 * DoAction and UndoAction both call ProcessCopyFile, which picks the direction and the overwrite
 * flag from the mode. Do copies source to destination using OverwriteInDestination. Undo copies
 * destination back to source using OverwriteInSource. DeleteInSource is passed as the fourth
 * argument in both modes, whichever URL is the copy's origin. IsValid requires both URLs and all
 * three flags.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Microsoft.SharePoint;

using Lorsafen.Saf.Engine;
using Lorsafen.Saf.Attributes;

using Lorsafen.Utils;

using Lorsafen.Sharepoint.WSS.ContentTypes;

using Lorsafen.SharePoint.Wss;
using Lorsafen.Saf.Actions.Wss.Entities;
using Lorsafen.SharePoint.Wss.Files;


namespace Lorsafen.Saf.Actions.Wss.File
{
    [SafClass(
        Title = "Copy File", ReleaseStatus = ReleaseStatus.Beta,
        DisableDocumentation = false,
        ContactAuthorEmail = "support@vendor.example",
        Summary = "Summarise the Action so much that the Administrator can easily understand what it's actually doing. You may also want to supply a link to any Urls that are relevant, or also any other actions.",
        Remarks = @"PUT A GENERAL REMARKS AND ALSO INFO ABOUT WHAT THE UNDO ACTUALLY DOES.",
        ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C647}")]
    public class CopyFile : WSSActionBase<CopyFileInfo>
    {
        protected override ProcessStatus DoAction(SafContext context, CopyFileInfo entity)
        {
            Trace.TraceMethodStart("DoAction");
            // Throws before any copy if the context has no site.
            ValidationHelper.VerifyObjectArgument(context.Site, "context.Site");
            
            ProcessCopyFile(entity, context.Site, ProcessMode.Do);

            Trace.TraceMethodEnd("DoAction");
            // Success is returned only when ProcessCopyFile comes back; a failed copy surfaces as
            // an exception instead of a status.
            return ProcessStatus.Success;
        }

        protected override ProcessStatus UndoAction(SafContext context, CopyFileInfo entity)
        {
            Trace.TraceMethodStart("UndoAction");
            ValidationHelper.VerifyObjectArgument(context.Site, "context.Site");
            ProcessCopyFile(entity, context.Site, ProcessMode.Undo);

            Trace.TraceMethodEnd("UndoAction");
            return ProcessStatus.Success;
        }


        /// <summary>
        /// Any exception from validation or the copy is traced and rethrown, so Do and Undo report
        /// the failure when no file moved.
        /// </summary>
        private void ProcessCopyFile(CopyFileInfo entity, SPSite site, ProcessMode mode)
        {
            Trace.TraceMethodStart("DoCopyFile");

            // These empty defaults are replaced in both branches below.
            string FromFileUrl = string.Empty;
            string ToFileUrl = string.Empty;
            bool overwrite = false;

            // Work out which way round the files need to go.
            if (mode == ProcessMode.Do)
            {
                FromFileUrl = entity.SourceFileUrl;
                ToFileUrl = entity.DestinationFileUrl;
                // IsValid requires OverwriteInDestination, so Value does not throw here.
                overwrite = entity.OverwriteInDestination.Value;
            }
            else
            {
                // Swapping the URLs is how Undo reverses Do. With Source a and Destination b, Do
                // copies a to b, and Undo copies b to a.
                ToFileUrl = entity.SourceFileUrl;
                FromFileUrl = entity.DestinationFileUrl;
                // The original source URL is now the copy target, so its own overwrite flag
                // applies.
                overwrite = entity.OverwriteInSource.Value;
            }
            try
            {

                // These checks run inside the try block, so an empty URL is also traced by the
                // catch before it propagates.
                ValidationHelper.VerifyStringArgument(FromFileUrl, "srcUrl");
                ValidationHelper.VerifyStringArgument(ToFileUrl, "desUrl");

                Trace.TraceVerbose("Coping '{0}' to '{1}'", FromFileUrl, ToFileUrl);
                
                SPFileHelper.CopyFile(FromFileUrl, ToFileUrl, overwrite, entity.DeleteInSource.Value);

            }
            catch (Exception ex)
            {
                Trace.TraceException("DoCopyFile", ex);
                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }
            Trace.TraceMethodEnd("DoCopyFile");
        }

        /// <summary>
        /// The three flags are read with Value, so each must be given.
        /// </summary>
        protected override bool IsValid(SafContext context, CopyFileInfo entity, ref List<ValidationError> errors, ProcessMode mode)
        {
            // Counting from the starting size means only errors added here decide the result.
            int initialErrorCount = errors.Count;

            // Validate required fields, which don't automatically validate against passed input values.
            ValidateStringForNull(entity.DestinationFileUrl, "CopyFileInfo.DestinationFileUrl", ref errors);
            ValidateStringForNull(entity.SourceFileUrl, "CopyFileInfo.SourceFileUrl", ref errors);
            ValidateNullable(entity.DeleteInSource, "CopyFileInfo.DeleteInSource", ref errors);
            ValidateNullable(entity.OverwriteInSource, "CopyFileInfo.OverwriteInSource", ref errors);
            ValidateNullable(entity.OverwriteInDestination, "CopyFileInfo.OverwriteInDestination", ref errors);

            return (errors.Count == initialErrorCount);
        }
    }
}
