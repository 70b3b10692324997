// Stand-in for the sub-web part of Microsoft.SharePoint.SPWeb (stubs/): what a web was made with,
// its sub-webs, and deleting it, on the in-memory farm.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPWeb
    {
        public string Title { get; private set; }

        public string Description { get; private set; }

        public uint Language { get; private set; }

        /// <summary>The template the web was made from, as given (for example "STS#0").</summary>
        public string WebTemplate { get; private set; }

        /// <summary>Whether the web was made with permissions of its own instead of its parent's.</summary>
        public bool HasUniqueRoleAssignments { get; private set; }

        /// <summary>The web's direct sub-webs.</summary>
        public SPWebCollection Webs
        {
            get { return new SPWebCollection(this); }
        }

        /// <summary>
        /// Removes the web from its parent; like the real one, it refuses a web that still has sub-webs.
        /// </summary>
        public void Delete()
        {
            if (parentWeb == null || Children.Count > 0)
                throw new InvalidOperationException("The web '" + url + "' is a root web or has sub-webs, so it cannot be deleted.");
            parentWeb.Children.Remove(this);
        }

        /// <summary>This web and every web below it, each before its sub-webs.</summary>
        internal IEnumerable<SPWeb> AllWebs()
        {
            return new[] { this }.Concat(Webs.SelectMany(w => w.AllWebs()));
        }

        /// <summary>Walks a relative URL ("a/b") down from this web; null where a part is missing.</summary>
        internal SPWeb FindWeb(string relativeUrl)
        {
            SPWeb web = this;
            foreach (string part in relativeUrl.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                web = web.FindChild(part);
                if (web == null)
                    break;
            }
            return web;
        }

        internal SPWeb CreateChild(string name, string title, string description, uint language, string webTemplate, bool uniquePermissions)
        {
            SPWeb web = new SPWeb(url + "/" + name, this);
            Children.Add(web);
            web.Title = title;
            web.Description = description;
            web.Language = language;
            web.WebTemplate = webTemplate;
            web.HasUniqueRoleAssignments = uniquePermissions;
            web.ApplyTemplate(webTemplate);
            return web;
        }
    }
}
