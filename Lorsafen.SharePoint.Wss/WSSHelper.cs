/*
 * Exposes each helper class as a static property of one entry point. Every getter builds a new
 * helper, so nothing is cached or shared between reads. A caller that needs state kept across
 * several calls, as the content migration imports do, must read the property once and hold on to
 * the instance.
 */
using Lorsafen.SharePoint.Wss.Administraton; 
using Lorsafen.SharePoint.Wss.ContentMigration;
using Lorsafen.SharePoint.Wss.Security; 
using Lorsafen.SharePoint.Wss.Sites;
using Lorsafen.SharePoint.Wss.Solutions;
using Lorsafen.SharePoint.Wss.WebApplications;
using Lorsafen.Sharepoint.WSS.ContentTypes;
using Lorsafen.SharePoint.Wss.DocumentLibraries;
using Lorsafen.SharePoint.Wss.Files;
using Lorsafen.SharePoint.Wss.Lists;
using Lorsafen.SharePoint.Wss.Columns;
using Lorsafen.SharePoint.Wss.Users;
using Lorsafen.SharePoint.Wss.Webs;
using Lorsafen.SharePoint.Wss.Workflows;

namespace Lorsafen.SharePoint.Wss
{
    /// <summary>
    /// Holds no fields; it is only a set of factory properties.
    /// </summary>
    public static class WSSHelper
    {
        /// <summary>
        /// Each read returns a fresh ContentMigrationHelper. Its import fields are per instance, so the
        /// same instance must be used for the whole import call.
        /// </summary>
        public static ContentMigrationHelper ContentMigration
        {
            get { return new ContentMigrationHelper();}
        }
        /// <summary>
        /// Two reads give two distinct objects, so comparing the results by reference is always
        /// false.
        /// </summary>
        public static SecurityHelper Security
        {
            get { return new SecurityHelper();}
        }
        /// <summary>
        /// Helper class used for Solutions Developement!
        /// </summary>
        public static SolutionHelper SolutionHelper
        {
            get { return new SolutionHelper();}
        }
        public static SPContentTypeHelper SPContentType
        {
            get { return new SPContentTypeHelper();}
        }
        public static SPDocumentLibraryHelper SPDocLibHelper
        {
            get { return new SPDocumentLibraryHelper();}
        }

        public static SPEmailHelper SPEmail
        {
            get { return new SPEmailHelper();}
        }
        public static SPFileHelper SPFile
        {
            get { return new SPFileHelper();}
        }

        public static SPFolderHelper SPFolder
        {
            get { return new SPFolderHelper(); }
        }

        /// <summary>
        /// SPList, SPListItem, SPSite, SPWeb and similar property names match SharePoint type names
        /// but return helper objects. For example, WSSHelper.SPWeb is an SPWebHelper, not an SPWeb.
        /// </summary>
        public static SPListHelper SPList
        {
            get{return new SPListHelper();}
        }

        /// <summary>
        /// SPField returns a SiteColumnHelper, whose name differs from the property's.
        /// </summary>
        public static SiteColumnHelper SPField
        {
            get{return new SiteColumnHelper();}
        }

        public static SPListItemHelper SPListItem
        {
            get { return new SPListItemHelper(); }
        }

        public static SPRegionalSettingsHelper SPRegionalSettings
        {
            get { return new SPRegionalSettingsHelper();}
        }

        public static SPSiteHelper SPSite
        {
            get { return new SPSiteHelper();}
        }

        public static SPUserHelper SPUser
        {
            get { return new SPUserHelper();}
        }

        public static SPWebHelper SPWeb
        {
            get{return new SPWebHelper();}
        }

        public static SPWebApplicationHelper SPWebApplication
        {
            get { return new SPWebApplicationHelper();}
        }

        public static SPWebConfigHelper SPWebConfig
        {
            get { return new SPWebConfigHelper();}
        }

        public static SPWorkFlowHelper SPWorflow
        {
            get{return new SPWorkFlowHelper();}
        }
    }
}
