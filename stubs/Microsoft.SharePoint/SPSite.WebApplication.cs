// Stand-in for Microsoft.SharePoint.SPSite.WebApplication (stubs/): the web application a site
// collection lives in.
using System;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPSite
    {
        /// <summary>
        /// The web application that answers at the site's URL; where there is none, as with the
        /// site collection itself, one is made at the URL's scheme://host:port.
        /// </summary>
        public SPWebApplication WebApplication
        {
            get
            {
                Uri uri = new Uri(Url);
                return SPWebApplication.Lookup(uri) ?? new SPWebApplicationBuilder(SPFarm.Local)
                {
                    Port = uri.Port,
                    HostHeader = uri.Host,
                    UseSecureSocketsLayer = uri.Scheme == Uri.UriSchemeHttps
                }.Create();
            }
        }
    }
}
