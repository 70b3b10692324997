/*
 * Serializable entity holding the parameters for approving files: a list of file URLs and a
 * comment to apply to them. Both properties are plain accessors over private fields, and the
 * SafClass and SafProperty attributes only supply the titles, examples and input hints shown by
 * the SAF tooling.
 */
using System;
using System.Collections.Generic;

using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    [SafClass(Title = "Approve File Info", Summary = "Defines the parameters to Approve one or more files in a document library.", ReleaseStatus = ReleaseStatus.Tested, DisableDocumentation = false, ContactAuthorEmail = "support@vendor.example")]
    [Serializable]
    public class ApproveFileInfo : WSSEntityBase
    {
        #region Private Members

        /// <summary>
        /// Nothing here initialises these fields, so both stay null until they are set; any null or
        /// empty check is left to whatever consumes the entity.
        /// </summary>
        private List<string> fileUrls;
        private string approveComments;

        #endregion 

        #region Public Properties

        /// <summary>
        /// The setter stores the caller's list reference as is, with no copy, so later changes to
        /// that list are seen through this property. This is what lets another action's output list
        /// be assigned straight in.
        /// </summary>
        [SafProperty(Summary = @"Specifies a list of File Urls to approve.",
            Title=@"List of File Urls", 
            Example=@"<list element-type=""string""> <value>http://sp-server.example:4422/PressReleases/Pages/default.aspx</value> <value>http://sp-server.example:4422/SiteCollectionImages/home.gif</value></list>",
            SerializedExample=@"<ArrayOfString type=""System.Collections.Generic.List`1[[System.String]]""> <string>http://sp-server.example:4422/PressReleases/Pages/default.aspx</string> <string>http://sp-server.example:4422/SiteCollectionImages/home.gif</string></ArrayOfString>",
            Remarks=@"This property can be set by another action that outputs a list of file urls.Please refer to the <a href=""Lorsafen.Saf.Actions.Wss.File.GetFiles.html"">GetFiles Action</a> for an example of how this works."
        )]
        public List<string> FileUrls
        {
            get { return fileUrls; }
            set { fileUrls = value; }
        }

        /// <summary>
        /// The TextArea hint only shapes how the value is entered; the stored string is kept
        /// unchanged, and it is null when not supplied.
        /// </summary>
        [SafProperty(InputHint = InputHint.TextArea, Summary = "String. A string specifying the comments to apply to the approved file(s).", Title = "Approve Comments", Example="Approved by a SAF Action.")]
        public string ApproveComments
        {
            get { return approveComments; }
            set { approveComments = value; }
        }
        #endregion 
    }



}
