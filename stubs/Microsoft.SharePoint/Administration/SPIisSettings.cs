// Stand-in for Microsoft.SharePoint.Administration.SPIisSettings and the bindings (stubs/): the IIS
// site of one zone of a web application, kept as a record.
using System.IO;

namespace Microsoft.SharePoint.Administration
{
    public class SPIisSettings
    {
        public SPIisSettings(string serverComment, bool allowAnonymous, bool useNtlm, SPServerBinding serverBinding, SPSecureBinding secureBinding, DirectoryInfo path)
        {
            AllowAnonymous = allowAnonymous;
            UseNtlm = useNtlm;
            ServerBinding = serverBinding;
            Path = path;
        }

        public bool AllowAnonymous { get; }
        /// <summary>True when the site authenticates by NTLM only.</summary>
        public bool UseNtlm { get; }
        /// <summary>The plain HTTP binding; null for an SSL site.</summary>
        public SPServerBinding ServerBinding { get; }
        /// <summary>The site's root folder.</summary>
        public DirectoryInfo Path { get; }
    }

    public class SPServerBinding
    {
        public int Port { get; set; }
        public string HostHeader { get; set; }
    }

    public class SPSecureBinding
    {
        public int Port { get; set; }
    }
}
