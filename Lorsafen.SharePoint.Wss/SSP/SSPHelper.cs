using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Lorsafen.Utils;


namespace Lorsafen.SharePoint.Wss.SSP
{
    /// <summary>
    /// Helper class for SSP-related operations
    /// </summary>
    /// <remarks>
    /// Do not use the Microsoft.Office.Server namespace as it is in a referenced assembly dll, 
    /// which would create an unnecessary dependency.
    /// Instead use reflection to read the properties of the shared resource provider.
    /// </remarks>
    internal class SSPHelper : WssHelperBase
    {

    #region Constants

        /// <summary>
        /// Name of the property read by reflection from the provider object; it must hold a Guid,
        /// since the value is unboxed directly to Guid.
        /// </summary>
        private const string SITE_ID_PROPERTY = "AdministrationSiteId";

        private const string SSP_KEY = "Microsoft.Office.Server.SharedResourceProvider";

    #endregion

    #region Public Static Methods

        /// <summary>
        /// Returns the URL for the Shared Service Provider for the specified site.
        /// </summary>
        public static string GetSSPUrl( SPSite site )
        {
            TraceHelper.TraceMethodStart( TraceSwitch, "SSPHelper", "GetSSPUrl" );

            ValidationHelper.VerifyObjectArgument( site, "site" );

            // we can't use SPContext.Current.Site.WebApplication.WebService
            // because SPContext references the web context of the running webapp
            // which won't be the one we need
            SPWebService webService = site.WebApplication.WebService;

            // All web applications of the site's web service are scanned, not just the one hosting
            // the given site.
            foreach ( SPWebApplication webApp in webService.WebApplications )
            {
                // scan the properties for the one we're interested in
                if ( webApp.Properties != null && webApp.Properties.Count > 0 )
                {
                    // Property is read by reflection so no compile-time reference to the server
                    // assembly is needed.
                    if ( webApp.Properties.ContainsKey(SSP_KEY) )
                    {
                        // Only the first web application carrying this key is used; later ones are
                        // never examined.
                        object sspProps = webApp.Properties[SSP_KEY];

                        // the site id is stored in a property called "AdministrationSiteId"
                        // retrieve it using reflection
                        Guid siteID = (Guid)sspProps.GetType().GetProperty(SITE_ID_PROPERTY).
                            GetValue( sspProps , null );

                        // get the site this id refers to
                        using ( SPSite adminSite = new SPSite( siteID ) )
                        {
                            TraceHelper.TraceMethodEnd( TraceSwitch, "SSPHelper", "GetSSPUrl" );
                            // The Url string is read before the using block disposes adminSite, so
                            // returning it from inside is fine.
                            return adminSite.Url;
                        }
                    }
                }
            }

            // Reached when no web application in the service holds the provider key; callers must
            // handle a null result.
            TraceHelper.TraceMethodEnd( TraceSwitch, "SSPHelper", "GetSSPUrl" );

            // can't find it
            return null;
        }



    #endregion

    }
}
