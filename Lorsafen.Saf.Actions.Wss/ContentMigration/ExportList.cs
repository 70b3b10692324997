/*
 * Exports one SharePoint list to a content migration package through a shared
 * ContentMigrationHelper. IsValid runs first and requires a list name, an export settings object,
 * and a base file name and file location inside those settings. DoAction then opens the web given
 * by SiteUrl under the context site and looks up the list by name. It passes the export settings,
 * the list and the web's URL to the helper. DoAction returns Success whenever the helper returns
 * without throwing.
 */
using System.Collections.Generic;

using Microsoft.SharePoint;

using Lorsafen.Saf.Engine;
using Lorsafen.Saf.Attributes;

using Lorsafen.Utils;

using Lorsafen.SharePoint.Wss;
using Lorsafen.SharePoint.Wss.Webs;
using Lorsafen.SharePoint.Wss.Lists;
using Lorsafen.SharePoint.Wss.ContentMigration;

namespace Lorsafen.Saf.Actions.Wss.ContentMigration
{
	/// <summary>
	/// <para>Exports a SharePoint List to a Content Migration Package (CMP) based on the containing web and list name.</para>
	/// </summary>
	[SafClass(
		Title="Exports a List to a CMP.",
		ReleaseStatus=ReleaseStatus.Released,
		DisableDocumentation=false,
		ContactAuthorEmail="support@vendor.example",
        Summary = "Exports a SharePoint List to a Content Migration Package (CMP) based on the containing web and list name.",
		Remarks="<p>The 'Do' method for this action uses the standard SharePoint content migration API to achieve the export. It is highly recommended that the server is running a minimum of SharePoint Service Pack 1.</p><p>This action can easily be paired with <a href=\"C:\\Temp\\safDoc\\Lorsafen.Saf.Actions.Wss.ContentMigration.ImportList.html\">Import List</a> to move content between sites and/or farms.</p>",
		ClassGuid="{156E17A5-A7BA-4e1f-8A48-1BC341A7C633}")]
	public class ExportList : WSSActionBase<ListExportSettings>
	{
		/// <summary>
		/// A single helper instance belongs to each action object and is reused by every DoAction
		/// call on it.
		/// </summary>
		ContentMigrationHelper helper = new ContentMigrationHelper();

        protected override ProcessStatus DoAction(SafContext context, ListExportSettings entity)
        {
            Trace.TraceMethodStart("DoAction");

            // Throws before any web is opened if the context carries no web.
            ValidationHelper.VerifyObjectArgument(context.Web, "context.Web");

            // The opened web is disposed when the block ends, which is after the helper has
            // finished exporting from it.
            using (SPWeb web = SPWebHelper.GetWeb(context.Site, entity.SiteUrl))
            {
                SPList list = SPListHelper.GetList(web, entity.ListName);

                // A list name that matches nothing stops the action here with an exception, so the
                // helper never receives a null list.
                ValidationHelper.VerifyObjectArgument(list, "list");

                helper.ExportList(entity.ExportSettings, list, web.Url);
            }

            Trace.TraceMethodEnd("DoAction");
            return ProcessStatus.Success;
        }

        protected override bool IsValid(SafContext context, ListExportSettings entity, ref List<ValidationError> errors, ProcessMode mode)
        {
            Trace.TraceMethodStart("IsValid");
            // The list may already hold errors from other checks, so only new errors count. For
            // example, starting with 2 errors and adding none returns true.
            int initialErrorCount = errors.Count;

            ValidateStringForNull(entity.ListName, "ListExportSettings.ListName", ref errors);
            ValidateObjectForNull(entity.ExportSettings, "ListExportSettings.ExportSettings", ref errors);

            // The nested file settings are checked only when the settings object exists, because a
            // null object has already been reported above.
            if (entity.ExportSettings != null)
            {
                ValidateStringForNull(entity.ExportSettings.BaseFileName, "ListExportSettings.ExportSettings.BaseFileName", ref errors);
                ValidateStringForNull(entity.ExportSettings.FileLocation, "ListExportSettings.ExportSettings.FileLocation", ref errors);
            }

            Trace.TraceMethodEnd("IsValid");
            return (errors.Count == initialErrorCount);
        }
    }
}
