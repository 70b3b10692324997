// Stand-in for Microsoft.SharePoint.SPSite (stubs/): the SharePoint object model cannot run here,
// so site collections live in memory, one farm per process.
using System;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    public partial class SPSite : IDisposable
    {
        /// <summary>Every site collection of the process, keyed by its URL (no trailing slash).</summary>
        internal static readonly Dictionary<string, SPWeb> SiteRoots = new Dictionary<string, SPWeb>(StringComparer.OrdinalIgnoreCase);

        private readonly SPWeb rootWeb;
        private readonly string requestedUrl;

        /// <summary>
        /// Opens the site collection whose URL is the longest prefix of url; where there is none,
        /// makes one at the URL's scheme://host:port root.
        /// </summary>
        public SPSite(string url)
        {
            Uri uri = new Uri(url);
            requestedUrl = uri.GetLeftPart(UriPartial.Path).TrimEnd('/');
            lock (SiteRoots)
            {
                string best = null;
                foreach (string key in SiteRoots.Keys)
                {
                    if ((requestedUrl.Equals(key, StringComparison.OrdinalIgnoreCase) ||
                         requestedUrl.StartsWith(key + "/", StringComparison.OrdinalIgnoreCase)) &&
                        (best == null || key.Length > best.Length))
                    {
                        best = key;
                    }
                }
                if (best == null)
                {
                    best = uri.GetLeftPart(UriPartial.Authority);
                    SiteRoots[best] = SPWeb.CreateRoot(best);
                }
                rootWeb = SiteRoots[best];
            }
        }

        internal SPSite(SPWeb rootWeb)
        {
            this.rootWeb = rootWeb;
            requestedUrl = rootWeb.Url;
        }

        public string Url
        {
            get { return rootWeb.Url; }
        }

        public SPWeb RootWeb
        {
            get { return rootWeb; }
        }

        /// <summary>Opens the deepest existing web on the URL this site was opened with.</summary>
        public SPWeb OpenWeb()
        {
            SPWeb web = rootWeb;
            string rest = requestedUrl.Substring(rootWeb.Url.Length).Trim('/');
            foreach (string part in rest.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                SPWeb child = web.FindChild(part);
                if (child == null)
                    break;
                web = child;
            }
            return web;
        }

        /// <summary>Opens the web at a server-relative or site-relative URL.</summary>
        public SPWeb OpenWeb(string strUrl)
        {
            return OpenWeb(strUrl, true);
        }

        /// <summary>
        /// Opens the web at a server-relative or site-relative URL; with requireExactUrl false, the
        /// deepest existing web on that URL.
        /// </summary>
        public SPWeb OpenWeb(string strUrl, bool requireExactUrl)
        {
            string rest = strUrl ?? string.Empty;
            string rootPath = rootWeb.ServerRelativeUrl.TrimEnd('/');
            if (rootPath.Length > 0 && rest.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
                rest = rest.Substring(rootPath.Length);
            SPWeb web = rootWeb.FindWeb(rest);
            while (web == null && !requireExactUrl)
            {
                rest = rest.Substring(0, Math.Max(0, rest.LastIndexOf('/')));
                web = rootWeb.FindWeb(rest);
            }
            if (web == null)
                throw new System.IO.FileNotFoundException("There is no Web named \"" + strUrl + "\".");
            return web;
        }

        public void Dispose()
        {
        }
    }
}
