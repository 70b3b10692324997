// Stand-in for Microsoft.SharePoint.Administration.SPWebApplicationBuilder (stubs/): makes a web
// application in the in-memory farm from the settings given.
using System;
using System.IO;
using System.Security;

namespace Microsoft.SharePoint.Administration
{
    public class SPWebApplicationBuilder
    {
        private readonly SPFarm farm;

        public SPWebApplicationBuilder(SPFarm farm)
        {
            this.farm = farm;
        }

        /// <summary>0 takes the scheme's default port.</summary>
        public int Port { get; set; }
        public string ApplicationPoolId { get; set; }
        public IdentityType IdentityType { get; set; }
        public string ApplicationPoolUsername { get; set; }
        public SecureString ApplicationPoolPassword { get; set; }
        public bool CreateNewDatabase { get; set; }
        public string DatabaseName { get; set; }
        public string DatabaseServer { get; set; }
        public bool AllowAnonymousAccess { get; set; }
        public string ServerComment { get; set; }
        public string HostHeader { get; set; }
        public bool UseSecureSocketsLayer { get; set; }
        public DirectoryInfo RootDirectory { get; set; }
        public bool UseNTLMExclusively { get; set; }

        /// <summary>
        /// The URL of the default zone for the settings so far: the host header, or this machine's
        /// name, at the port.
        /// </summary>
        public Uri DefaultZoneUri
        {
            get
            {
                string host = string.IsNullOrEmpty(HostHeader) ? Environment.MachineName : HostHeader;
                return new UriBuilder(UseSecureSocketsLayer ? Uri.UriSchemeHttps : Uri.UriSchemeHttp, host, Port > 0 ? Port : -1).Uri;
            }
        }

        /// <summary>
        /// Makes the web application: its default zone's IIS site, alternate URL and content
        /// database. Fails when another application already answers at the URL.
        /// </summary>
        public SPWebApplication Create()
        {
            Uri uri = DefaultZoneUri;
            if (SPWebApplication.Lookup(uri) != null)
                throw new InvalidOperationException("A web application already answers at '" + uri + "'.");

            SPWebApplication webApp = new SPWebApplication(farm, ServerComment ?? "SharePoint - " + uri.Port);
            SPServerBinding serverBinding = UseSecureSocketsLayer ? null : new SPServerBinding { Port = uri.Port, HostHeader = HostHeader };
            DirectoryInfo path = RootDirectory ?? new DirectoryInfo(@"C:\Inetpub\wwwroot\wss\VirtualDirectories\" + uri.Port);
            webApp.IisSettings.Add(SPUrlZone.Default, new SPIisSettings(webApp.Name, AllowAnonymousAccess, UseNTLMExclusively, serverBinding, null, path));
            webApp.AlternateUrls.SetResponseUrl(new SPAlternateUrl(uri, SPUrlZone.Default));
            webApp.ContentDatabases.Add(new SPContentDatabase(DatabaseName, DatabaseServer));
            SPWebService.ContentService.WebApplications.Add(webApp);
            return webApp;
        }
    }

    /// <summary>The account an application pool runs as.</summary>
    public enum IdentityType
    {
        NetworkService,
        SpecificUser
    }
}
