using System;
using System.Collections.Generic;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.Saf.Actions.Wss.Entities;
using Lorsafen.SharePoint.Wss.Columns;
using Lorsafen.SharePoint.Wss.Webs;
using Lorsafen.Utils;

namespace Lorsafen.Saf.Actions.Wss.Column
{
    /// <summary>
    /// Add a site column to a content type.
    /// </summary>
    [SafClass(
        Title = "Add a Site Column to Content Type",
        ReleaseStatus = ReleaseStatus.Stable,
        DisableDocumentation = false,
        ContactAuthorEmail = "support@vendor.example",
        Summary="Adds a site column to an existing Content Type.",
        Remarks="The Undo will attemot to remove the site column from the list.",
        UndoImplemented=true,
        ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C627}")]
    public class AddSiteColumnToContentType : WSSActionBase<AddSiteColumnToContentTypeInfo>
    {
        #region Overrided Methods

        /// <summary>
        /// Execute entity actions.
        /// </summary>
        /// <param name="context">Action execution context.</param>
        /// <param name="entity">The entity to work with.</param>
        /// <returns>Execytion Status</returns>
        protected override ProcessStatus DoAction(SafContext context, AddSiteColumnToContentTypeInfo entity)
        {
            Trace.TraceMethodStart("DoAction");

            ProcessStatus processStatus;

            // Make sure the site is specified.
            ValidationHelper.VerifyObjectArgument(context.Site, "context.Site");

            Trace.TraceVerbose("Adding this SiteColumn {0} to this ContenType {1}", entity.FieldName, entity.ContentTypeName);

            processStatus = ProcessStatus.Success;

            // Add the site column to the content type
            bool result = SiteColumnHelper.AddSiteColumnToContentType(TargetWeb, entity.FieldName, entity.ContentTypeName);
            
            if (!result)
            {
                processStatus = ProcessStatus.Error;
            }
            
            Trace.TraceMethodEnd("DoAction");

            return processStatus;
        }

        /// <summary>
        /// Perform validations on the Entity before sending to Execute.
        /// </summary>
        /// <param name="context">Module Context Information.</param>
        /// <param name="entity">The entity to validate.</param>
        /// <param name="errors">Validation errors encountered.</param>
        protected override bool IsValid(SafContext context, AddSiteColumnToContentTypeInfo entity, ref System.Collections.Generic.List<ValidationError> errors, ProcessMode mode)
        {
            int initialErrorCount = errors.Count;

            // Both names must be present. The error labels use the AddSiteColumnToListInfo prefix
            // as written.
            ValidateStringForNull(entity.ContentTypeName, "AddSiteColumnToListInfo.ContentTypeName", ref errors);
            ValidateStringForNull(entity.FieldName, "AddSiteColumnToListInfo.FieldName", ref errors);

            return (errors.Count == initialErrorCount);
        }

        #endregion


        /// <summary>
        /// Remove a site column from a content type.
        /// </summary>
        /// <param name="context">Action execution context.</param>
        /// <param name="entity">The entity to work with.</param>
        /// <returns>Execytion Status</returns>
        protected override ProcessStatus UndoAction(SafContext context, AddSiteColumnToContentTypeInfo entity)
        {
            Trace.TraceMethodStart("UndoAction");

            ProcessStatus processStatus;

            // Make sure the site is specified.
            ValidationHelper.VerifyObjectArgument(context.Site, "context.Site");

            Trace.TraceVerbose("Removing this SiteColumn {0} from this ContenType {1}", entity.FieldName,entity.ContentTypeName);

            processStatus = ProcessStatus.Success;

            // Remove the site column from the content type
            bool result = SiteColumnHelper.RemoveSiteColumnFromContentType(TargetWeb, entity.FieldName, entity.ContentTypeName);

            if (!result)
            {
                processStatus = ProcessStatus.Error;
            }

            Trace.TraceMethodEnd("UndoAction");

            return processStatus;
        }
    }
}
