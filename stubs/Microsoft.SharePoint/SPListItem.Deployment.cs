// Stand-in for the parts of Microsoft.SharePoint.SPListItem that content migration uses, and for
// SPLink and SPLinkCollection (stubs/): an item's GUID, its field values as the package holds them,
// and the absolute links found in its text values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.SharePoint
{
    public partial class SPListItem
    {
        private readonly Guid uniqueId = Guid.NewGuid();

        /// <summary>The item's GUID, which export objects name it by.</summary>
        public Guid UniqueId
        {
            get { return uniqueId; }
        }

        internal Hashtable Values
        {
            get { return values; }
        }

        /// <summary>The absolute links in the item's text values.</summary>
        public SPLinkCollection ForwardLinks
        {
            get
            {
                return new SPLinkCollection(values.Values.OfType<string>()
                    .SelectMany(text => Regex.Matches(text, @"https?://[^\s""'<>]+").Cast<Match>())
                    .Select(m => new SPLink(m.Value)).ToList());
            }
        }

        /// <summary>Replaces a link's URL with another in every text value of the item.</summary>
        public void ReplaceLink(string oldUrl, string newUrl)
        {
            foreach (object key in new ArrayList(values.Keys))
            {
                string text = values[key] as string;
                if (text != null)
                    values[key] = text.Replace(oldUrl, newUrl);
            }
        }
    }

    public partial class SPList
    {
        internal SPListTemplate Template
        {
            get { return template; }
        }
    }

    public class SPLink
    {
        internal SPLink(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }

        public string ServerRelativeUrl
        {
            get { return new Uri(Url).PathAndQuery; }
        }

        /// <summary>Whether the link points into a site collection of the farm.</summary>
        public bool IsInternal
        {
            get { return SPSite.SiteRoots.Keys.Any(root => (Url + "/").StartsWith(root + "/", StringComparison.OrdinalIgnoreCase)); }
        }
    }

    public class SPLinkCollection : ReadOnlyCollection<SPLink>
    {
        internal SPLinkCollection(IList<SPLink> links)
            : base(links)
        {
        }
    }
}
