/*
 * Adds the web parts listed in a zone entity to one page in the target web. DoAction finds the
 * page file from this action's own FolderUrl and PageName properties rather than from the entity,
 * and checks that a file came back. It then hands the web, the file, the entity's web part list,
 * zone ID, clear-zone flag and personalization scope to the web part helper in a single call.
 */
namespace Lorsafen.Saf.Actions.Wss.WebPart
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Windows.Forms;
	using Engine;
	using Lorsafen.Saf.Actions.Wss.Entities;
	using Microsoft.SharePoint;
	using Attributes;
	using Microsoft.SharePoint.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using Lorsafen.SharePoint.Wss.WebParts;
	using Lorsafen.SharePoint;
	using Lorsafen.SharePoint.Wss.Lists;
	using Lorsafen.SharePoint.Wss.Files;
	using Lorsafen.SharePoint.SharedWebParts.Entities;
	using Lorsafen.Utils;

    /// <summary>
    /// This Action Adds a specified list of web parts to the given page.
    /// </summary>
    [SafClass(Title = "Adds WebParts to a specified Web Part Zone",
    ReleaseStatus = ReleaseStatus.Stable, 
    DisableDocumentation = false, 
    ContactAuthorEmail = "support@vendor.example",
    Summary = "This action allows multiple web parts to be added to a web part zone.on a web part page",
    Remarks = "This Action doesn't implement 'Undo'", 
    ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C663}")]
	public class AddWebParts : WSSActionBase<WebPartZoneInfo>
	{
		
		/// <summary>
		/// Performs the action.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="entity">The entity.</param>
		/// <returns></returns>
		protected override ProcessStatus DoAction(SafContext context, WebPartZoneInfo entity)
		{
			Trace.TraceMethodStart("DoAction");
			// The page is looked up through FolderUrl and PageName on this action, not on the
			// entity, so these two properties decide which file receives the web parts.
			SPFile targetFile = SPFileHelper.GetFile(TargetWeb,FolderUrl, PageName);
			// The file is checked before it is handed on, so the helper below is never given the
			// result of a failed lookup.
			ValidationHelper.VerifyObjectArgument(targetFile, "targetFile");
			// ClearZone is read with .Value, so it must already hold a value here, because nothing
			// in this class gives it a default.
			SPWebPartHelper.AddWebParts(TargetWeb, targetFile, entity.WebParts, entity.ZoneId, entity.ClearZone.Value, entity.PersonalizationScope);
			Trace.TraceMethodEnd("DoAction");
			// Success is returned whenever the helper call comes back without an exception. No
			// result from that call is inspected.
			return ProcessStatus.Success;
		}
		/// <summary>
		/// Specifies the Name of the page located in 'List Root Folder'.
		/// </summary>
		[SafProperty(Summary = @"Specifies the name of the page located in 'Folder Url'.",
		Title = "Page Name",
		Example = @"default.aspx",
		Required = true, InputHint = InputHint.FileSelector)]
		public string PageName
		{
			// Stored as given, with no check or default applied.
			get { return pageName; }
			set { pageName = value; }
		}

		/// <summary>
		/// Specifies the List 'RootFolder' property
		/// </summary>
		[SafProperty(Summary = @"Specifies the name of the list in the current web.",
		Title = "Folder Url",
		Example = @"http://${CurrentWeb.Url}/Shared%20Documents",
		Required = true, InputHint = InputHint.FolderSelector)]
		public string FolderUrl
		{
			get { return folderUrl; }
			set { folderUrl = value; }
		}
		
		private string folderUrl;
		private string pageName;
	}
}
