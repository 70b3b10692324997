/*
 * Imports content from a content migration package into a named SharePoint list as a workflow
 * action. IsValid requires the list name and the import settings, including a base file name and a
 * file location. DoAction resolves the web from SiteUrl under the context site and finds the list
 * by name. It passes the list, the site URL and the web URL to a per-instance
 * ContentMigrationHelper. No list item ID is involved, unlike the matching export.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.Security.Permissions;
using Lorsafen.SharePoint.Wss;
using Lorsafen.SharePoint.Wss.Webs;
using Lorsafen.SharePoint.Wss.Lists;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Deployment;
using Lorsafen.SharePoint.Wss.ContentMigration;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.Utils;

namespace Lorsafen.Saf.Actions.Wss.ContentMigration
{
	[Serializable]
	[SafClass(
		Title = "Imports a List Item from a CMP.",
		ReleaseStatus = Attributes.ReleaseStatus.Released,
		DisableDocumentation = false,
		ContactAuthorEmail = "support@vendor.example",
		Summary = @"Imports a Web (SPListItem) from a Content Migration Package (CMP).",
		Remarks = @"<p>The 'Do' method for this action uses the standard SharePoint content migration API to achieve the import. It is highly recommended that the server is running a minimum of SharePoint Service Pack 1.</p><p>This action can easily be paired with <a href=""C:\Temp\safDoc\Lorsafen.Saf.Actions.Wss.ContentMigration.ExportListItem.html"">Export Web</a> to move content between sites and/or farms.</p>",
		ClassGuid="{156E17A5-A7BA-4e1f-8A48-1BC341A7C835}")]
	public class ImportListItem : WSSActionBase<ListItemImportSettings>
	{
		#region Fields
		ContentMigrationHelper helper = new ContentMigrationHelper(); 
		#endregion

		#region Methods

		#region DoAction
		protected override ProcessStatus DoAction(SafContext context, ListItemImportSettings entity)
		{
			Trace.TraceMethodStart("DoAction");
			ValidationHelper.VerifyObjectArgument(context.Site, "context.Site");
			// The web, and the list taken from it, are used only inside this block, and the web is
			// disposed afterwards.
			using (SPWeb web = SPWebHelper.GetWeb(context.Site, entity.SiteUrl))
			{
				SPList list = SPListHelper.GetList(web, entity.ListName);
				// The helper receives both the site URL and the web URL alongside the target list.
				helper.ImportToList(entity.ImportSettings, list, context.Site.Url, web.Url);
			}
			
			Trace.TraceMethodEnd("DoAction");
			// Success follows any import that returns without an exception, because no result is
			// read from the helper.
			return ProcessStatus.Success;	
		} 
		#endregion

		#region IsValid
		protected override bool IsValid(SafContext context, ListItemImportSettings entity, ref List<ValidationError> errors, ProcessMode mode)
		{
			// Comparing the counts lets this method judge only the errors it adds, ignoring any
			// already in the list.
			int initialErrorCount = errors.Count;

			ValidateStringForNull(entity.ListName, "ListItemImportSettings.ListName", ref errors);
			ValidateObjectForNull(entity.ImportSettings, "ListItemImportSettings.ImportSettings", ref errors);

			// The file name and location are checked only when ImportSettings is non-null, so a
			// missing settings object yields one error instead of a null dereference.
			if (entity.ImportSettings != null)
			{
				ValidateStringForNull(entity.ImportSettings.BaseFileName, "ListItemImportSettings.ImportSettings.BaseFileName", ref errors);
				ValidateStringForNull(entity.ImportSettings.FileLocation, "ListItemImportSettings.ImportSettings.FileLocation", ref errors);
			}

			return (errors.Count == initialErrorCount);			
		} 
		#endregion

		#endregion
	}
}
