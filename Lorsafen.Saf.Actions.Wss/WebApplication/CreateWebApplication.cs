namespace Lorsafen.Saf.Actions.Wss.WebApplication
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Windows.Forms;
	using Lorsafen.Saf.Engine;
	using Lorsafen.Saf.Actions.Wss.Entities;
	using Attributes;
	using Lorsafen.SharePoint.Wss.WebApplications;
	using Microsoft.SharePoint.Administration;

    /// <summary>
    /// This Action provides the capability of creating an Extended Web Application. 
    /// </summary>
    [SafClass(Title = "Create Web Application",
    ReleaseStatus = ReleaseStatus.Testing, 
    DisableDocumentation = false, 
    ContactAuthorEmail = "support@vendor.example",
    Summary = "Summarise the Action so much that the Administrator can easily understand what it's actually doing. You may also want to supply a link to any Urls that are relevant, or also any other actions.",
    Remarks = "PUT A GENERAL REMARKS AND ALSO INFO ABOUT WHAT THE UNDO ACTUALLY DOES.",
    ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C661}")]
	public class CreateWebApplication : WSSActionBase<WebApplicationInfo>
	{
		/// <summary>
		/// This performs a default operation -> check inputs, merely checks for nulls here.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="entity">The entity.</param>
		/// <param name="errors">The errors.</param>
		/// <param name="mode">The mode.</param>
		/// <returns></returns>
		protected override bool IsValid(SafContext context, WebApplicationInfo entity, ref System.Collections.Generic.List<ValidationError> errors, ProcessMode mode)
		{
			// Don't fall over out of scope here ...
			var scopeErrCount = errors.Count;

			// Overwrite has no default and must be given; both DoAction and UndoAction read it
			// with .Value.
			ValidateNullable(entity.Overwrite, "WebApplicationInfo.Overwrite", ref errors);

			//The following shouldn't be null ...
			if (!entity.CreateNewDatabase.HasValue) entity.CreateNewDatabase = false;
			if (!entity.DeleteContentDatabases.HasValue) entity.DeleteContentDatabases = false;
			// Port 0 is passed straight to CreateWebApplication when no port is given.
			if (!entity.Port.HasValue) entity.Port = 0;
			// NTLM is on by default; SSL, anonymous access, new database creation and content
			// database deletion are all off.
			if (!entity.UseNTLM.HasValue) entity.UseNTLM = true;
			if (!entity.UseSSL.HasValue) entity.UseSSL = false;
			if (!entity.AllowAnonymous.HasValue) entity.AllowAnonymous = false;

			// In scope, Valid
			return errors.Count == scopeErrCount;
		}
		
		/// <summary>
		/// Deletes the Web Application if it exists and the overwrite flag is set.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="entity">The entity.</param>
		/// <returns></returns>
		protected override ProcessStatus UndoAction(SafContext context, WebApplicationInfo entity)
		{
			var webAppUrl = entity.Url;
			
			var check = SPWebApplicationHelper.GetWebAppFromUrl(webAppUrl);
			// Undo deletes only when the application exists and Overwrite is true, and it always
			// keeps the content databases (false). Any other case reports OperationReverted
			// without changing anything.
			if (check != null && entity.Overwrite.Value)
			{
				Trace.TraceVerbose("Deleting Existing Web Application : '{0}'", webAppUrl);
				SPWebApplicationHelper.DeleteWebApplication(false, webAppUrl);
				return ProcessStatus.Success;
			}
			else
			{
				return ProcessStatus.OperationReverted;
			}
		}
		
		/// <summary>
		/// This performs the action. 
		/// IF the Web Application is already present let's delete it (as per the overwrite) flag OTHERWISE If the Create flag is false and the WebApp Exists
		/// THEN leave said Web Application alone.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="entity">The entity.</param>
		/// <returns></returns>
		protected override ProcessStatus DoAction(SafContext context, WebApplicationInfo entity)
		{
			Trace.TraceMethodStart("DoAction");
			var webAppUrl = entity.Url;

			var check = SPWebApplicationHelper.GetWebAppFromUrl(webAppUrl);

			// Option 1 : Delete the Web Application
			if (check != null && entity.Overwrite.Value)
			{
				Trace.TraceVerbose("Deleting Existing Web Application : '{0}'", webAppUrl);
				// The old application is deleted before creation, so if creation then fails the
				// original is gone as well.
				SPWebApplicationHelper.DeleteWebApplication(entity.DeleteContentDatabases.Value, webAppUrl);				
			}

			// Option 2 ... The Web App exists and we don't have the overwrite 
			if (check != null && entity.Overwrite == false)
			{
				// Logged as an error, yet the action returns Skip, not a failure.
				Trace.TraceError("Web Application : '{0}' exists nothing will be done.", entity.WebAppName);
				return ProcessStatus.Skip;
			}

			// Option 3 : Create
			// Creation goes by port, host header and name; entity.Url is not passed, so the check
			// below only succeeds if these settings produce that same Url.
			SPWebApplicationHelper.CreateWebApplication(entity.Port.Value,
			entity.AppPoolId, entity.AppPoolUserName, entity.AppPoolPassword,
			entity.CreateNewDatabase.Value, entity.DatabaseName, entity.DatabaseServer,
			entity.UseNTLM.Value, entity.AllowAnonymous.Value, entity.HostHeader, entity.UseSSL.Value,
			entity.RootDirectory, entity.WebAppName);

			// We'll verify the operation has succeeded ... but we won't add extended support for the moment ..

			// 4 : Verify and Exit
			if (SPWebApplicationHelper.GetWebAppFromUrl(webAppUrl) == null)
			{
				// Throw.
				throw new ApplicationException(string.Format("This Web Application was not created : '{0}'",webAppUrl));
			}
			Trace.TraceMethodEnd("DoAction");
			return ProcessStatus.Success;
		}
		
	}
}
