/*
 * Uploads each file named in an FtpUploadInfo entity to a single FTP address, using the entity's
 * user name and password. IsValid checks that the address and the file list are set. DoAction then
 * calls FtpHelper.UploadFile once for each file.
 */
using System.Collections.Generic;
using Lorsafen.Saf.Engine;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Actions.Entities;
using Lorsafen.Utils;

namespace Lorsafen.Saf.Actions.Ftp
{
    [SafClass(Title = "FTP Upload", ReleaseStatus = ReleaseStatus.Stable, DisableDocumentation = false, UndoImplemented=false,
        ContactAuthorEmail = "Support@vendor.example", Summary = "This action will FTP one or many files to a destination FTP server.", ClassGuid="{156E17A5-A7BA-4e1f-8A48-1BC341A7C614}")]

    public class FtpUpload : ActionBase<FtpUploadInfo>
    {

        protected override ProcessStatus DoAction(SafContext context, FtpUploadInfo entity)
        {
            ProcessStatus status = ProcessStatus.Success;

            // A failed file does not end the loop unless StopOnDoException is set. For example, if
            // three files are listed and only the second fails, the first and third are still sent
            // and Warning is returned.
            foreach(string f in entity.FileNames)
            {
                try
                {
                    FtpHelper.UploadFile(entity.FtpAddress, f, entity.UserName, entity.Password);
                }
                catch
                {
                    // Any exception lowers the result to Warning, not Error. The bare throw keeps
                    // the original stack trace.
                    status = ProcessStatus.Warning;
                    TraceHelper.TraceWarning(TraceSwitch, "FtpUpload", "Unable to Ftp this file '{0}'", f);
                    if (StopOnDoException)
                        throw;
                }
            }

            return status;
        }


        protected override bool IsValid(SafContext context, FtpUploadInfo entity, ref List<ValidationError> errors, ProcessMode mode)
        {
            Trace.TraceMethodStart("IsValid");

            // Comparing the count before and after lets the method judge only the errors it added
            // itself, because the list may already hold errors from earlier checks.
            int errorCount = errors.Count;

            ValidateStringForNull(entity.FtpAddress, "FtpUploadInfo.FtpAddress", ref errors);
            ValidateObjectForNull(entity.FileNames, "FtpUploadInfo.FileNames", ref errors);

            Trace.TraceMethodEnd("IsValid");
            return errorCount == errors.Count;
        }
        
    }
}
