using System;
using Microsoft.SharePoint;
using Lorsafen.Utils;

namespace Lorsafen.Saf.Engine
{
    /// <summary>
    /// The context one macro run works in: the site collection and web opened from the target URL,
    /// and the properties shared by every action of the run.
    /// </summary>
    public class SafContext : IDisposable
    {
        private readonly SPSite site;
        private readonly SPWeb web;
        private readonly SerializableObjectDictionary<string> actionProperties = new SerializableObjectDictionary<string>();

        public SafContext(string url)
        {
            ValidationHelper.VerifyStringArgument(url, "url");
            site = new SPSite(url);
            web = site.OpenWeb();
        }

        public SPSite Site
        {
            get { return site; }
        }

        public SPWeb Web
        {
            get { return web; }
        }

        /// <summary>
        /// Shared properties: the adapter adds them, they fill the macro's ${name} placeholders, and
        /// actions read and add to them.
        /// </summary>
        public SerializableObjectDictionary<string> ActionProperties
        {
            get { return actionProperties; }
        }

        public void Dispose()
        {
            web.Dispose();
            site.Dispose();
        }
    }
}
