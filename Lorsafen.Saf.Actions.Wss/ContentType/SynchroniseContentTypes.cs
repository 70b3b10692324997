namespace Lorsafen.Saf.Actions.Wss.ContentType
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using Lorsafen.Saf.Engine;
	using Attributes;
	using Entities;
	using Microsoft.SharePoint;
	using Utils;
	using System.IO;
	using Lorsafen.Sharepoint.WSS.ContentTypes;

	/// <summary>
	/// This Action provides the ability to push changes on (source) ContentTypes to (target) ContentTypes using the name only.  
	/// e.g if there are 2 (target) items in a content type group called Test then the code would try to push down the changes to the (target) 
	/// item called test. It might also be possible to filter it further by providing it a specific ContentTypeGroupName.
	/// </summary>
	[SafClass(Title = "Synchronise Content Types",
	ReleaseStatus = ReleaseStatus.Testing,
    DisableDocumentation = false,
    ContactAuthorEmail = "support@vendor.example", 
    Summary = "Summarise the Action so much that the Administrator can easily understand what it's actually doing. You may also want to supply a link to any Urls that are relevant, or also any other actions.",
    Remarks = "PUT A GENERAL REMARKS AND ALSO INFO ABOUT WHAT THE UNDO ACTUALLY DOES.",
    ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C641}")]
	public class SynchroniseContentTypes : WSSActionBase<ContentTypeInfo>
	{
		/// <summary>
		/// Writes out the report file.
		/// </summary>
		/// <param name="entity">The File details.</param>
		/// <param name="report">The report string.</param>
		private static void FlushToFile(ContentTypeInfo entity, StringBuilder report)
		{
			var folderName = Path.GetDirectoryName(entity.ReportFileName);
			// CreateDirectory runs only when the report path names a folder that does not exist
			// yet; a bare file name has an empty folder part and is written to the current
			// directory.
			if (!(string.IsNullOrEmpty(folderName) || Directory.Exists(folderName))) { Directory.CreateDirectory(folderName); }
			// Any earlier report at the same path is deleted first, so each run leaves only its
			// own output.
			if (File.Exists(entity.ReportFileName)) File.Delete(entity.ReportFileName);
			File.WriteAllText(entity.ReportFileName, report.ToString());
		}
		
		/// <summary>
		/// This function performs the actual changes to SPContentTypes within the site.
		/// </summary>
		/// <param name="context"> The context. This is the context of the new enumeration.</param>
		/// <param name="entity"> The content type information. This is the details of the content type to be pushed down..</param>
		/// <returns></returns>
		protected override ProcessStatus DoAction(SafContext context, ContentTypeInfo entity)
		{
			Trace.TraceMethodStart("DoAction");
			// Checks context.Site even though the work below uses TargetWeb and TargetWeb.Site.
			ValidationHelper.VerifyObjectArgument(context.Site, "context.Site");
			var report = new StringBuilder();
			try 
			{
				// The header is written inside the try so that the finally always pairs it with a
				// footer and a file, even when a push-down throws part way.
				SPContentTypeHelper.WriteReportHeader(TargetWeb, report);
				// Every available content type is a candidate parent. An empty group name or
				// content type name means that filter is skipped, so with both empty every
				// available type is pushed down.
				foreach (SPContentType parentType in TargetWeb.AvailableContentTypes)
				{
					if (!string.IsNullOrEmpty(entity.ContentTypeGroupName))
					{
						if (parentType.Group == entity.ContentTypeGroupName)
						{
							// Push down using the name only check as well
							if(!string.IsNullOrEmpty(entity.ContentTypeName))
							{
								// The name match ignores case through ToLower, while the group
								// match above is exact and case-sensitive.
								if (parentType.Name.ToLower() == entity.ContentTypeName.ToLower())
								{
									PushDown(TargetWeb.Site, report, entity, parentType);
								}
							}
							else
							{
								// Append reporting for this parent.
								PushDown(TargetWeb.Site, report, entity, parentType);
							}
						}
					}
					else
					{
						// Push down using the name only check as well
						if (!string.IsNullOrEmpty(entity.ContentTypeName))
						{
							if (parentType.Name.ToLower() == entity.ContentTypeName.ToLower())
							{
								PushDown(TargetWeb.Site, report, entity, parentType);
							}
						}
						else
						{
							// Append reporting for this parent.
							PushDown(TargetWeb.Site, report, entity, parentType);
						}
					}
					
				}
			}
			finally
			{
				// Commit reporting.
				SPContentTypeHelper.WriteReportFooter(TargetWeb, report);
				// Runs even after an exception, so a partial report is still written; if writing
				// the file throws too, that exception replaces the original one.
				FlushToFile(entity, report);				
			}
			Trace.TraceMethodEnd("DoAction");
			return ProcessStatus.Success;
		}

		/// <summary>
		/// Pushes the down.
		/// </summary>
		/// <param name="site">The site.</param>
		/// <param name="report">The report.</param>
		/// <param name="entity">The entity.</param>
		/// <param name="parentType">Type of the parent.</param>
		private void PushDown(SPSite site, StringBuilder report, ContentTypeInfo entity, SPContentType parentType)
		{
			Trace.TraceMethodStart("PushDown");
			// All four flags are read with .Value; IsValid below fills in their defaults, so this
			// depends on validation having run first.
			SPContentTypeHelper.PushChangesDown(entity.ReportOnlyMode.Value, site, parentType, report, entity.ExcludeSystemTypes.Value, entity.VerboseReporting.Value, entity.RemoveColumns.Value);
			Trace.TraceMethodEnd("PushDown");
		}
		
		
		/// <summary>
		/// Validates the properties and applies default values.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="entity">The entity.</param>
		/// <param name="errors">The errors.</param>
		/// <param name="mode">The mode.</param>
		/// <returns></returns>
		protected override bool IsValid(SafContext context, ContentTypeInfo entity, ref List<ValidationError> errors, ProcessMode mode)
		{
			// Don't fall over out of scope here ...
			var preValidationErrorCount = errors.Count;

			// Lets use the built in validation functions here (if you can)
			ValidateStringForNull(entity.ReportFileName, "ContentTypeInfo.ReportFileName", ref errors);

			// Use default values
			if (!entity.ExcludeSystemTypes.HasValue) entity.ExcludeSystemTypes = true;
			// Columns are kept unless asked. ContentTypeInfo starts report-only, so only a
			// ReportOnlyMode set to null gets false here: an entity with only ReportFileName set
			// excludes system types, keeps columns and only reports.
			if (!entity.RemoveColumns.HasValue) entity.RemoveColumns = false;
			if (!entity.ReportOnlyMode.HasValue) entity.ReportOnlyMode = false;
			if (!entity.UpdateFields.HasValue) entity.UpdateFields = false;
			if (!entity.VerboseReporting.HasValue) entity.VerboseReporting = false;
			
			// In scope, carry on
			return errors.Count == preValidationErrorCount;
		}
	}
}
