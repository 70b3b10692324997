// Stand-in for Microsoft.SharePoint.Administration.SPAlternateUrl, its collection and SPUrlZone
// (stubs/): the URL each zone of a web application answers at.
using System;
using System.Collections.Generic;

namespace Microsoft.SharePoint.Administration
{
    /// <summary>The zones of a web application, with the SDK's names and numbers.</summary>
    public enum SPUrlZone
    {
        Default = 0,
        Intranet = 1,
        Internet = 2,
        Custom = 3,
        Extranet = 4
    }

    public class SPAlternateUrl
    {
        internal readonly Uri Uri;
        internal readonly SPUrlZone UrlZone;

        public SPAlternateUrl(Uri uri, SPUrlZone zone)
        {
            Uri = uri;
            UrlZone = zone;
        }
    }

    public class SPAlternateUrlCollection
    {
        private readonly List<SPAlternateUrl> urls = new List<SPAlternateUrl>();

        /// <summary>Makes the URL the one its zone answers at, in place of any earlier one.</summary>
        public void SetResponseUrl(SPAlternateUrl url)
        {
            UnsetResponseUrl(url.UrlZone);
            urls.Add(url);
        }

        public void UnsetResponseUrl(SPUrlZone zone)
        {
            urls.RemoveAll(u => u.UrlZone == zone);
        }

        /// <summary>Saves the collection; the in-memory farm holds the changes already.</summary>
        public void Update()
        {
        }

        /// <summary>True when one of the URLs has the request's scheme, host and port.</summary>
        internal bool Answers(Uri requestUri)
        {
            string authority = requestUri.GetLeftPart(UriPartial.Authority);
            return urls.Exists(u => string.Equals(u.Uri.GetLeftPart(UriPartial.Authority), authority, StringComparison.OrdinalIgnoreCase));
        }
    }
}
