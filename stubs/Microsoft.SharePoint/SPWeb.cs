// Stand-in for Microsoft.SharePoint.SPWeb (stubs/): one in-memory object per web, shared by every
// site that opens it, so Dispose releases nothing.
using System;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    public partial class SPWeb : IDisposable
    {
        private readonly Guid id = Guid.NewGuid();
        private readonly string url;
        private readonly SPWeb parentWeb;
        private readonly SPWeb rootWeb;
        internal readonly List<SPWeb> Children = new List<SPWeb>();
        private readonly System.Collections.Hashtable allProperties = new System.Collections.Hashtable();

        private SPWeb(string url, SPWeb parentWeb)
        {
            this.url = url.TrimEnd('/');
            this.parentWeb = parentWeb;
            this.rootWeb = parentWeb == null ? this : parentWeb.rootWeb;
        }

        /// <summary>
        /// A new site collection's root web is made from the team site template.
        /// </summary>
        internal static SPWeb CreateRoot(string url)
        {
            SPWeb web = new SPWeb(url, null);
            web.ApplyTemplate("STS#0");
            return web;
        }

        /// <summary>
        /// Gives a new web what its template holds (the lists of a team site, for example).
        /// </summary>
        partial void ApplyTemplate(string webTemplate);

        internal SPWeb FindChild(string name)
        {
            return Children.Find(w => w.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public Guid ID
        {
            get { return id; }
        }

        public string Url
        {
            get { return url; }
        }

        public string Name
        {
            get { return parentWeb == null ? string.Empty : url.Substring(url.LastIndexOf('/') + 1); }
        }

        public string ServerRelativeUrl
        {
            get
            {
                string path = new Uri(url).AbsolutePath;
                return path.Length > 1 ? path.TrimEnd('/') : "/";
            }
        }

        public SPWeb ParentWeb
        {
            get { return parentWeb; }
        }

        public SPSite Site
        {
            get { return new SPSite(rootWeb); }
        }

        /// <summary>
        /// The web's property bag.
        /// </summary>
        public System.Collections.Hashtable AllProperties
        {
            get { return allProperties; }
        }

        /// <summary>
        /// Saves the web's changes; the in-memory web holds them already.
        /// </summary>
        public void Update()
        {
        }

        public void Dispose()
        {
        }
    }
}
