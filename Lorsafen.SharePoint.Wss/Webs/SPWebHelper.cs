using Microsoft.SharePoint;
using Lorsafen.Utils;

namespace Lorsafen.SharePoint.Wss.Webs
{
    /// <summary>
    /// Opens, checks, creates and deletes webs. URLs of sub-webs are relative to the parent web.
    /// </summary>
    public partial class SPWebHelper : WssHelperBase
    {
        private const string STR_ClassName = "SPWebHelper";

        /// <summary>
        /// Opens the web at an absolute URL; the caller disposes it.
        /// </summary>
        public static SPWeb GetWeb(string webUrl)
        {
            ValidationHelper.VerifyStringArgument(webUrl, "webUrl");
            using (SPSite site = new SPSite(webUrl))
            {
                return site.OpenWeb();
            }
        }

        /// <summary>
        /// Opens the web of the site collection at an absolute or server-relative URL; with none,
        /// the web the site was opened at. The caller disposes it.
        /// </summary>
        public static SPWeb GetWeb(SPSite site, string webUrl)
        {
            ValidationHelper.VerifyObjectArgument(site, "site");
            if (string.IsNullOrEmpty(webUrl))
                return site.OpenWeb();
            return site.OpenWeb(webUrl.Contains("://") ? new System.Uri(webUrl).AbsolutePath : webUrl);
        }

        public static bool WebExists(SPWeb parent, string url)
        {
            ValidationHelper.VerifyObjectArgument(parent, "parent");
            return parent.Webs[url] != null;
        }

        /// <summary>
        /// Makes a sub-web of parent. The caller (CreateWeb) has dealt with a web already at url,
        /// as overwrite says.
        /// </summary>
        public static SPWeb CreateWeb(SPWeb parent, bool overwrite, string title, string description, string template, string url, uint lcid, bool useUniquePermissions, bool convertIfThere)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, STR_ClassName, "CreateWeb");
            SPWeb web = parent.Webs.Add(url, title, description, lcid, template, useUniquePermissions, convertIfThere);
            TraceHelper.TraceMethodEnd(TraceSwitch, STR_ClassName, "CreateWeb");
            return web;
        }

        /// <summary>
        /// Deletes the sub-web at url with its own sub-webs; nothing when there is none.
        /// </summary>
        public static void DeleteWeb(SPWeb parent, string url)
        {
            if (WebExists(parent, url))
                new SPWebHelper().DeleteWeb(parent.Webs[url], true);
        }

        /// <summary>
        /// Deletes the web, after its sub-webs when recursive is set.
        /// </summary>
        public void DeleteWeb(SPWeb web, bool recursive)
        {
            TraceHelper.TraceVerbose(TraceSwitch, STR_ClassName, "Deleting web '{0}'", web.Url);
            if (recursive)
            {
                foreach (SPWeb child in web.Webs)
                    DeleteWeb(child, true);
            }
            web.Delete();
        }
    }
}
