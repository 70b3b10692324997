/*
 * Adds a file from a disk directory to a SharePoint folder, and removes it again on undo. DoAction
 * and UndoAction both verify the target web and the entity, then call one shared routine with
 * their process mode. On add, the routine writes the file URL back onto the entity. When the list
 * item is found, it also records the list title and item ID there. On undo, it removes the file by
 * folder URL and file name.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Xml.Serialization;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.Saf.Actions.Wss.Entities;
using Lorsafen.Utils;
using Lorsafen.SharePoint.Wss.Files;

namespace Lorsafen.Saf.Actions.Wss.File
{
	#region AddFile

	/// <summary>
	/// This Action is reponsible for Adding a file to a list
	/// </summary>
	[SafClass(
		Title = "Add File",
		ReleaseStatus = Attributes.ReleaseStatus.Beta,
        DisableDocumentation = false,
		ContactAuthorEmail = "support@vendor.example",
		Summary = @"This Action is reponsible for Adding a file to a list.",
		Remarks = @"If 
                        - destination file exists 
                        - removeFileIfExist is true    
                        the file will be removed before adding a new one.",
        ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C642}")]
	public class AddFile : WSSActionBase<AddFileInfo>
	{
		#region Methods

		#region DoAction
		// Add the file to the list
		protected override ProcessStatus DoAction(SafContext context, AddFileInfo entity)
		{
			Trace.TraceMethodStart("DoAction");

			ValidationHelper.VerifyObjectArgument(TargetWeb, "TargetWeb");
			ValidationHelper.VerifyObjectArgument(entity, "entity");

			ProcessStatus status = AddFileToFolder(entity, context.Web, ProcessMode.Do);

			Trace.TraceMethodEnd("DoAction");
			return status;
		}
		#endregion

		#region UndoAction
		// Removes the file from the list
		protected override ProcessStatus UndoAction(SafContext context, AddFileInfo entity)
		{
			Trace.TraceMethodStart("UndoAction");

			ValidationHelper.VerifyObjectArgument(TargetWeb, "TargetWeb");
			ValidationHelper.VerifyObjectArgument(entity, "entity");

			// Undo runs the same routine as Do, and only the mode differs.
			ProcessStatus status = AddFileToFolder(entity, context.Web, ProcessMode.Undo);

			Trace.TraceMethodEnd("UndoAction");
			return status;
		}
		#endregion

		#region IsValid
		protected override bool IsValid(SafContext context, AddFileInfo entity, ref List<ValidationError> errors, ProcessMode mode)
		{
			// Only the three path fields are required here; RemoveFileIfExist passes through as
			// set.
			int initialErrorCount = errors.Count;

			ValidateStringForNull(entity.FolderUrl, "AddFileInfo.FolderUrl", ref errors);
			ValidateStringForNull(entity.FileName, "AddFileInfo.FileName", ref errors);
			ValidateStringForNull(entity.FileDirectory, "AddFileInfo.FileDirectory", ref errors);

			return (errors.Count == initialErrorCount);			
		}
		#endregion

		/// <summary>
		/// Do and Undo share this routine; any result other than a reported add or remove is
		/// returned as Error.
		/// </summary>
		private ProcessStatus AddFileToFolder(AddFileInfo entity, SPWeb web, ProcessMode mode)
		{
			Trace.TraceMethodStart("AddFileToFolder");
			bool fileAddedOrDeleted = false;

			if(mode == ProcessMode.Do)
			{
				// An empty or null URL from the helper means nothing was added, and the step
				// reports Error.
				string fileUrl = SPFileHelper.AddFileToList(TargetWeb, entity.FolderUrl, entity.FileName, entity.FileDirectory, entity.RemoveFileIfExist);

				if(!string.IsNullOrEmpty(fileUrl))
				{
					fileAddedOrDeleted = true;
					entity.FileUrl = fileUrl;
					// The item is looked up by a full URL built from the web URL, a slash and the
					// returned relative URL; for example, a web ending "/site" and "Docs/a.txt"
					// give ".../site/Docs/a.txt".
					SPListItem listitem = TargetWeb.GetListItem(TargetWeb.Url + "/" + fileUrl);

					// A missing item still counts as added; only the list name and item ID stay
					// unset.
					if (listitem != null)
                    {
						entity.ListName = listitem.ParentList.Title;
                        entity.ListItemID = listitem.ID;
                    }
				}
			}

			if(mode == ProcessMode.Undo)
			{
				// Undo relies on FolderUrl and FileName, not on the FileUrl saved during Do.
				fileAddedOrDeleted = SPFileHelper.RemoveFileFromList(TargetWeb, entity.FolderUrl, entity.FileName);
			}

			Trace.TraceMethodEnd("AddFileToFolder");

			// Any mode other than Do or Undo leaves the flag false and reports Error.
			if (fileAddedOrDeleted)
				return ProcessStatus.Success;
			else
				return ProcessStatus.Error;

		}
		#endregion
	}
	#endregion
}
