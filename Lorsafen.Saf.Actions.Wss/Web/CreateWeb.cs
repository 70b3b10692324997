using System;
using System.Collections.Generic;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.SharePoint.Wss.Webs;
using Lorsafen.Utils;
using Lorsafen.Saf.Actions.Wss.Entities;



namespace Lorsafen.Saf.Actions.Wss.Web
{
    /// <summary>
    /// Create a new web
    /// </summary>
    [SafClass(
        Title = "Create Web",
        ReleaseStatus = ReleaseStatus.Beta,
        DisableDocumentation = false,
        ContactAuthorEmail="support@vendor.example",
        Summary="Summarise the Action so much that the Administrator can easily understand what it's actually doing. You may also want to supply a link to any Urls that are relevant, or also any other actions.",
        Remarks="PUT A GENERAL REMARKS AND ALSO INFO ABOUT WHAT THE UNDO ACTUALLY DOES.",
        ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C658}"
        )]
    public class CreateWeb : WSSActionBase<WebInfo>
    {
        #region Constructors

        /// <summary>
        /// Creates a new CreateWeb instance.
        /// </summary>
        public CreateWeb()
        {
            // Fixes this action to web scope for every instance.
            Scope = SPScope.Web;
        }
        #endregion

        #region Overrided Methods

        /// <summary>
        /// Removes Web if exists, unless DoAction found it there and left it.
        /// </summary>
        /// <param name="context">Module Context Information.</param>
        /// <param name="entity">The entity to work with.</param>
        /// <returns>Execytion Status</returns>
        protected override ProcessStatus UndoAction(SafContext context, WebInfo entity)
        {
            Trace.TraceMethodStart("UndoAction");

            ValidationHelper.VerifyObjectArgument(TargetWeb, "TargetWeb");

            // A web that already existed before DoAction ran (DoAction saved its Url) is left.
            if (GetProperty<string>(TargetWeb, GetUniqueKey(entity)) == null)
                SPWebHelper.DeleteWeb(TargetWeb, entity.Url);
            DeleteProperty(TargetWeb, GetUniqueKey(entity));

            Trace.TraceMethodEnd("UndoAction");

            return ProcessStatus.Success;
        }

        /// <summary>
        /// Execute entity actions.
        /// </summary>
        /// <param name="context">Action execution context.</param>
        /// <param name="entity">The entity to work with.</param>
        /// <returns>Execytion Status</returns>
        protected override ProcessStatus DoAction(SafContext context, WebInfo entity)
        {
            Trace.TraceMethodStart("DoAction");

            ValidationHelper.VerifyObjectArgument(TargetWeb, "TargetWeb");

            //Check for the existence of the web; if it exists and overwrite is set, remove it.
            bool exists = SPWebHelper.WebExists(TargetWeb, entity.Url);

            // Overwrite.Value throws if Overwrite is null. DoAction relies on IsValid having
            // already filled in the default.
            if (exists && entity.Overwrite.Value)
            {
                Trace.TraceVerbose("Deleting Existing Web : '{0}'", entity.Url);
                SPWebHelper.DeleteWeb(TargetWeb, entity.Url);
            }

            // When the web exists and Overwrite is false, nothing is created and the result is
            // Warning rather than failure.
            if (exists && entity.Overwrite.Value == false)
            {
                Trace.TraceError("Web : '{0}' exists nothing will be done.", entity.Url);
                SaveProperty(TargetWeb, GetUniqueKey(entity), entity.Url);

                return ProcessStatus.Warning;
                   
            }
            else
            {
                //now to do the create the new web
                SPWebHelper.CreateWeb(
                    TargetWeb, 
                    entity.Overwrite.Value, 
                    entity.Title, 
                    entity.Description,
                    entity.Template,
                    entity.Url,
                    entity.Lcid.Value,
                    entity.UseUniquePerms.Value,
                    false);

                //Check if the Web has been created.
                if (!SPWebHelper.WebExists(TargetWeb, entity.Url))
                {
                    // Checked again after creation so that a silent failure in the helper still
                    // stops the run.
                    throw new ApplicationException(string.Format("This Web was not created : '{0}'", entity.Url));
                }

                Trace.TraceMethodEnd("DoAction");

                return ProcessStatus.Success;
            }

        }

        /// <summary>
        /// Perform validations on the Entity before sending to Execute.
        /// </summary>
        /// <param name="context">Module Context Information.</param>
        /// <param name="entity">The entity to validate.</param>
        /// <param name="errors">Validation errors encountered.</param>
        protected override bool IsValid(SafContext context, WebInfo entity, ref System.Collections.Generic.List<ValidationError> errors, ProcessMode mode)
        {
            int initialErrorCount = errors.Count;

            ValidateStringForNull(entity.WebName, "entity.WebName", ref errors);
            ValidateStringForNull(entity.Template, "entity.Template", ref errors);
            ValidateStringForNull(entity.Title, "entity.Title", ref errors);
            ValidateStringForNull(entity.Url, "entity.Url", ref errors);

            // Fills in defaults that DoAction reads with .Value: LCID 1033, and Overwrite and
            // UseUniquePerms both false.
            if (!entity.Lcid.HasValue)
                entity.Lcid = 1033;

            if (!entity.Overwrite.HasValue)
                entity.Overwrite = false;

            if (!entity.UseUniquePerms.HasValue)
                entity.UseUniquePerms = false;

            return (errors.Count == initialErrorCount);
        }

        #endregion

    }
}
