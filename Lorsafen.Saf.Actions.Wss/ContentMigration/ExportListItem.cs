/*
 * Exports one SharePoint list item to a content migration package as a workflow action. IsValid
 * checks the list name, the item ID and the export settings, including their base file name and
 * file location. DoAction then resolves the web, the list and the item in that order. It hands the
 * item and its web URL to a per-instance ContentMigrationHelper. The web is opened and disposed
 * inside DoAction, so the list and item are used only while it is open.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Deployment;

using Lorsafen.SharePoint.Wss;
using Lorsafen.SharePoint.Wss.Webs;
using Lorsafen.SharePoint.Wss.Lists;
using Lorsafen.SharePoint.Wss.ContentMigration;

using Lorsafen.Utils.IO;
using Lorsafen.Utils;

using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Actions.Wss.ContentMigration
{
	[SafClass(
		Title = "Exports a List Item to a CMP.",
		ReleaseStatus = Attributes.ReleaseStatus.Released,
		DisableDocumentation = false,
		ContactAuthorEmail = "support@vendor.example",
		Summary = @"Exports a SharePoint List Item to a Content Migration Package (CMP) based on the containing web, list name and list item ID.",
		Remarks = @"<p>The 'Do' method for this action uses the standard SharePoint content migration API to achieve the export. It is highly recommended that the server is running a minimum of SharePoint Service Pack 1.</p><p>This action can easily be paired with <a href=""C:\Temp\safDoc\Lorsafen.Saf.Actions.Wss.ContentMigration.ImportListItem.html"">Import List Item</a> to move content between sites and/or farms.</p>",
		ClassGuid="{156E17A5-A7BA-4e1f-8A48-1BC341A7C634}")]
	public class ExportListItem : WSSActionBase<ListItemExportSettings>
	{
		#region Fields
		/// <summary>
		/// One helper is created per action instance and reused by every DoAction call on that
		/// instance.
		/// </summary>
		ContentMigrationHelper helper = new ContentMigrationHelper(); 
		#endregion

		#region Methods

		#region DoAction
		protected override ProcessStatus DoAction(SafContext context, ListItemExportSettings entity)
		{
			Trace.TraceMethodStart("DoAction");
			// The site is checked first because the web is resolved from it.
			ValidationHelper.VerifyObjectArgument(context.Site, "context.Site");

			// The using block disposes the web after the export, and the list and item taken from
			// it are not kept past this block.
			using (SPWeb web = SPWebHelper.GetWeb(context.Site, entity.SiteUrl))
			{
				SPList list = SPListHelper.GetList(web, entity.ListName);
				SPListItem item = SPListItemHelper.GetListItem(web, list, entity.ListItemId);
				// Checked so that a null item is never passed to the export.
				ValidationHelper.VerifyObjectArgument(item, "item");
				helper.ExportListItem(entity.ExportSettings, item, web.Url);
			}

			Trace.TraceMethodEnd("DoAction");
			// Success is returned whenever the export call comes back, because no status is read
			// from the helper.
			return ProcessStatus.Success;	
		} 
		#endregion

		#region IsValid
		protected override bool IsValid(SafContext context, ListItemExportSettings entity, ref List<ValidationError> errors, ProcessMode mode)
		{
			// Errors are counted before and after the checks, so errors already in the list do not
			// fail this action; for example, 2 on entry and 1 added gives 3 != 2, which returns
			// false.
			int initialErrorCount = errors.Count;

			ValidateStringForNull(entity.ListName, "ListItemExportSettings.ListName", ref errors);
			ValidateIntForZero(entity.ListItemId, "ListItemExportSettings.ListItemId", ref errors);
			ValidateObjectForNull(entity.ExportSettings, "ListItemExportSettings.ExportSettings", ref errors);

			// The nested fields are checked only when ExportSettings exists, so a null settings
			// object records one error instead of being dereferenced.
			if (entity.ExportSettings != null)
			{
				ValidateStringForNull(entity.ExportSettings.BaseFileName, "ListItemExportSettings.ExportSettings.BaseFileName", ref errors);
				ValidateStringForNull(entity.ExportSettings.FileLocation, "ListItemExportSettings.ExportSettings.FileLocation", ref errors);
			}

			return (errors.Count == initialErrorCount);			
		} 
		#endregion

		#endregion
	}
}
