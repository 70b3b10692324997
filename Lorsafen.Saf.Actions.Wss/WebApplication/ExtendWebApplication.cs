/*
 * SAF action that extends an existing SharePoint web application into another URL zone and, on
 * undo, removes that zone's IIS settings. DoAction resolves the web application from WebAppUrl and
 * throws if none is found. It then passes the host, port, load-balanced URL, root directory,
 * authentication flags and zone to SPWebApplicationHelper.ExtendWebApplication. IsValid requires a
 * Port and fills defaults for the other flags; DoAction's .Value reads depend on those defaults.
 */
using Microsoft.SharePoint.Administration;
using Lorsafen.SharePoint.Wss.WebApplications;
using Lorsafen.Saf.Actions.Wss.Entities;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using System.Collections.Generic;

namespace Lorsafen.Saf.Actions.Wss.WebApplication
{

    [SafClass(Summary = @"Summarise the Action so much that the Administrator can easily understand what it's actually doing. You may also want to supply a link to any Urls that are relevant, or also any other actions.",
        ReleaseStatus = ReleaseStatus.Untested, Title = @"Extend Web Application",
        Remarks = "PUT A GENERAL REMARKS AND ALSO INFO ABOUT WHAT THE UNDO ACTUALLY DOES.",
        DisableDocumentation = false, ContactAuthorEmail = "support@vendor.example",
        ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C662}")]
    public class ExtendWebApplication : WSSActionBase<ExtendedWebApplicationInfo>
    {
        protected override ProcessStatus UndoAction(SafContext context, ExtendedWebApplicationInfo entity)
        {
            SPWebApplication webApp = SPWebApplicationHelper.GetWebAppFromUrl(entity.WebAppUrl);

            // If no web application is found, undo does nothing and still reports Success.
            if (webApp != null)
            {
                Trace.TraceVerbose("Removing the Extended Web App for this Zone '{0}'", entity.UrlZone);
                // SPUrlZone is recomputed from the UrlZone text on each read, and a null zone name
                // gives Default.
                webApp.IisSettings.Remove(entity.SPUrlZone);

                // The Default zone keeps its response URL. Other zones also have their alternate
                // URL unset and saved before the web application itself is updated.
                if (entity.SPUrlZone != SPUrlZone.Default)
                {
                    webApp.AlternateUrls.UnsetResponseUrl(entity.SPUrlZone);
                    webApp.AlternateUrls.Update();
                }

                webApp.Update();
            }

            return ProcessStatus.Success;
        }

        protected override ProcessStatus DoAction(SafContext context, ExtendedWebApplicationInfo entity)
        {
            Trace.TraceMethodStart("DoAction");

            var webApp = SPWebApplicationHelper.GetWebAppFromUrl(entity.WebAppUrl);


            // This lookup only confirms the web application exists; the extend call is given the
            // URL again rather than this object.
            if (webApp == null)
            {
                throw new System.NullReferenceException(string.Format("Cannot locate a Web Application at this Url : '{0}'", entity.WebAppUrl));
            }

            
            // Extend the WebApp
            SPWebApplicationHelper.ExtendWebApplication( 
                entity.WebAppUrl, entity.WebAppName, entity.HostHeader,
                entity.Port.Value, entity.LoadBalancedUrl, entity.RootDirectory,
                entity.AllowAnonymous.Value, entity.UseNTLM.Value, entity.UseSSL.Value, entity.SPUrlZone);

            Trace.TraceMethodEnd("DoAction");
            return ProcessStatus.Success;
        }

        protected override bool IsValid(SafContext context, ExtendedWebApplicationInfo entity, ref List<ValidationError> errors, ProcessMode mode)
        {
            var originalErrorCount = errors.Count;

            // Port is the only setting that fails validation when missing, since it has no
            // sensible default.
            ValidateNullable<int>(entity.Port, "ExtendedWebApplicationInfo.Port", ref errors);

            // Defaults: SSL off, NTLM on, no overwrite, no anonymous access.
            if (entity.UseSSL == null)
                entity.UseSSL = false;

            if (entity.UseNTLM == null)
                entity.UseNTLM = true;

            if (entity.Overwrite == null)
                entity.Overwrite = false;

            if (entity.AllowAnonymous == null)
                entity.AllowAnonymous = false;

            return originalErrorCount == errors.Count;
        }
    }
}
