/*
 * Exports a SharePoint web to a content migration package, with or without its subwebs. DoAction
 * opens the web named by SiteUrl under the context site and chooses how far the export descends
 * from IgnoreSubWebs. It passes the web, that depth and the export settings to a per-instance
 * ContentMigrationHelper. The web is disposed when the export returns.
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
		Title = "Exports a Web to a CMP.",
		ReleaseStatus = Attributes.ReleaseStatus.Released,
		DisableDocumentation = false,
		ContactAuthorEmail = "support@vendor.example",
		Summary = @"Exports a SharePoint Web (SPWeb) to a Content Migration Package (CMP).",
		Remarks = @"<p>The 'Do' method for this action uses the standard SharePoint content migration API to achieve the export. It is highly recommended that the server is running a minimum of SharePoint Service Pack 1.</p><p>This action can easily be paired with <a href=""C:\Temp\safDoc\Lorsafen.Saf.Actions.Wss.ContentMigration.ImportWeb.html"">Import Web</a> to move content between sites and/or farms.</p>",
		ClassGuid="{156E17A5-A7BA-4e1f-8A48-1BC341A7C635}")]
	public class ExportWeb : WSSActionBase<WebExportSettings>
	{
		#region Fields
		ContentMigrationHelper helper = new ContentMigrationHelper(); 
		#endregion

		#region Methods

		#region DoAction
		protected override ProcessStatus DoAction(SafContext context, WebExportSettings entity)
		{
			Trace.TraceMethodStart("DoAction");
			ValidationHelper.VerifyObjectArgument(context.Site, "context.Site");

			using (SPWeb web = SPWebHelper.GetWeb(context.Site, entity.SiteUrl))
			{
				// This is set on this web object only, which is disposed at the end of the block.
				web.AllowUnsafeUpdates = true;
				// The None default is always replaced below: IgnoreSubWebs false gives All, which
				// includes child webs, and true gives Content, which is the web's own content
				// without subwebs.
				SPIncludeDescendants descendents = SPIncludeDescendants.None;
				if (!entity.IgnoreSubWebs)
				{
					descendents = SPIncludeDescendants.All;
				}
				else
				{
					descendents = SPIncludeDescendants.Content;
				}

				helper.ExportWeb(entity.ExportSettings, web, descendents);
			}

			Trace.TraceMethodEnd("DoAction");
			return ProcessStatus.Success;	
		} 
		#endregion

		#region IsValid
		protected override bool IsValid(SafContext context, WebExportSettings entity, ref List<ValidationError> errors, ProcessMode mode)
		{
			// No checks run between the two counts, so this returns true for every entity.
			int initialErrorCount = errors.Count;
			return (errors.Count == initialErrorCount);			
		} 
		#endregion

		#endregion
	}
}
