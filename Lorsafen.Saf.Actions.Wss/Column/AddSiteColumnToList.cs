/*
 * Attaches an existing site column, found by name, to a list in the target web. IsValid requires
 * the list and column names. DoAction works out which web's field collection holds the column and
 * passes everything to SPListHelper.AddFieldToList.
 */
using System.Collections.Generic;

using System.Diagnostics;
using Lorsafen.Saf.Attributes;
using Microsoft.SharePoint;

using Lorsafen.Saf.Engine;
using Lorsafen.Utils;
using Lorsafen.SharePoint.Wss.Lists;
using Lorsafen.Saf.Actions.Wss.Entities;

namespace Lorsafen.Saf.Actions.Wss.Column
{
    [SafClass(Title = "Add a Site Column to a SharePoint List.",
        ReleaseStatus = ReleaseStatus.Released,
        DisableDocumentation = false,
        ContactAuthorEmail = "Support@vendor.example",
        Summary = "Adds a site column to an existing SharePoint List.",
        UndoImplemented = false,
        ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C727}")]
    public class AddSiteColumnToList : WSSActionBase<AddSiteColumnToListInfo>
    {
        protected override ProcessStatus DoAction(SafContext context, AddSiteColumnToListInfo entity)
        {
            // logging
            Trace.TraceMethodStart("DoAction");

            #region ValidateArgs
            // check we have the appropriate params, if we don't then exit gracefully
            ValidationHelper.VerifyObjectArgument(context.Site, "context.Site");
            #endregion

            Trace.TraceVerbose("Adding this SiteColumn {0} to this list {1}", entity.FieldName, entity.ListName);
            string fieldCollectionUrl;
            // FieldCollectionWebUrl is optional. When it is null or empty, the column is looked up
            // in the target web itself, so a column defined in the same web needs no URL, while
            // one defined in another web needs that web's URL here.
            if (string.IsNullOrEmpty(entity.FieldCollectionWebUrl))
                fieldCollectionUrl = TargetWeb.Url;
            else
                fieldCollectionUrl = entity.FieldCollectionWebUrl;
            SPListHelper.AddFieldToList(TargetWeb, entity.ListName, fieldCollectionUrl, entity.FieldName);


            Trace.TraceMethodEnd("DoAction");
            return ProcessStatus.Success;
        }

        protected override bool IsValid(SafContext context, AddSiteColumnToListInfo entity, ref System.Collections.Generic.List<ValidationError> errors, ProcessMode mode)
        {
            // FieldCollectionWebUrl is left out of validation because DoAction falls back to
            // TargetWeb.Url. The result is true only if neither check adds an error.
            int numReasons = errors.Count;
            ValidateStringForNull(entity.ListName, "AddSiteColumnToListInfo.ListName", ref errors);  
            ValidateStringForNull(entity.FieldName, "AddSiteColumnToListInfo.FieldName", ref errors);
            return errors.Count == numReasons;
        }
    }
}
