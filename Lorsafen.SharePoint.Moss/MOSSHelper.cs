using Microsoft.SharePoint;
using Microsoft.SharePoint.Publishing;
using Lorsafen.SharePoint.Moss.Publishing;

namespace Lorsafen.SharePoint.Moss
{
    /// <summary>
    /// Stateless facade: every accessor builds a new helper on each read, so nothing is cached or
    /// shared between callers and no instance of this class is needed.
    /// </summary>
    public static class MOSSHelper
    {
        #region Public accessors

        /// <summary>
        /// Helper methods for the Site Template feature
        /// </summary>
        public static SiteTemplateHelper SiteTemplate
        {
            get
            {
                // A fresh instance per access means state set on one returned helper is not seen
                // by a later read of this property; keep a local reference to reuse it.
                return new SiteTemplateHelper();
            }
        }

        /// <summary>
        /// Helper methods for the Page Layout feature
        /// </summary>
        public static PageLayoutHelper PageLayout
        {
            get
            {
                return new PageLayoutHelper();
            }
        }

        /// <summary>
        /// Helper methods for creating and managing publishing pages
        /// </summary>
        public static PublishingPageHelper PublishingPage
        {
            get
            {
                return new PublishingPageHelper();
            }
        }

        /// <summary>
        /// Helper methods for managing publishing sites
        /// </summary>
        public static PublishingWebHelper PublishingWeb
        {
            get
            {
                return new PublishingWebHelper();
            }
        }

        /// <summary>
        /// Provides methods for managing the page output cache directives
        /// </summary>
        public static CacheHelper PublishingCache
        {
            get
            {
                // Exposed as PublishingCache, but the returned type is CacheHelper.
                return new CacheHelper();
            }
        }
        #endregion
    }
}
