/*
 * Holds the inputs of one FTP upload step: the FTP folder, the local files to send and an optional
 * login. Its SafProperty attributes give each value a title and summary, and mark the address and
 * the file list as required.
 */
using System;
using System.Collections.Generic;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Actions.Entities
{
    /// <summary>
    /// The files one FtpUpload step sends and the server they go to.
    /// </summary>
    [Serializable]
    [SafClass(Title = "FTP Upload Info", ReleaseStatus = ReleaseStatus.Stable, DisableDocumentation = false, ContactAuthorEmail = "Support@vendor.example", Summary = "This class defines the files to send and the FTP server to send them to.")]
    public class FtpUploadInfo : EntityBase
    {
        [SafProperty(Summary = "The FTP folder the files go to; each keeps its own file name.", Title = "FTP Address", Example = "ftp://127.0.0.1:2121/upload", Required = true, InputHint = InputHint.SingleText)]
        public string FtpAddress { get; set; }

        /// <summary>
        /// A plain list of full paths with no initializer, so it stays null until it is set.
        /// </summary>
        [SafProperty(Summary = "The full paths of the local files to send.", Title = "File Names", Required = true)]
        public List<string> FileNames { get; set; }

        [SafProperty(Summary = "Optional. The user to log in as; without one the login is anonymous.", Title = "User Name", InputHint = InputHint.SingleText)]
        public string UserName { get; set; }

        /// <summary>
        /// Password has no default and is not marked required, and the class does not tie it to
        /// UserName.
        /// </summary>
        [SafProperty(Summary = "Optional. The password of UserName.", Title = "Password", InputHint = InputHint.SingleText)]
        public string Password { get; set; }
    }
}
