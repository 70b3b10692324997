/*
 * Exports SharePoint lists, list items and webs to deployment package files with SPExport, and
 * imports such packages into a chosen list or web with SPImport. Export methods come in pairs: one
 * adds SPExportObject entries to a collection, and the other builds SPExportSettings from an
 * ExportSettings value, fills its ExportObjects through the first, then runs the export. The
 * import methods store the destination and two flags in instance fields before calling Run,
 * because the Started and ObjectImported handlers that fire during Run read them. On start, root
 * objects are retargeted under the destination. After each list item is imported, its internal
 * links can be rewritten to server-relative form.
 */
using System;
using Lorsafen.Utils;
using Lorsafen.Utils.Logging;
using Lorsafen.SharePoint;
using Lorsafen.SharePoint.Wss;
using Lorsafen.SharePoint.Wss.Webs;
using Lorsafen.SharePoint.Wss.Resources;
using Lorsafen.SharePoint.Wss.Tracing;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Deployment;

namespace Lorsafen.SharePoint.Wss.ContentMigration
{
    /// <summary>
    /// Helper methods for exporting and importing lists, list items and webs
    /// </summary>
    public class ContentMigrationHelper : WssHelperBase
    {
        /// <summary>
        /// Destination list for ImportToList. OnImportStarted moves list item root objects under
        /// its root folder and rejects a null value.
        /// </summary>
        private SPList importList;
        /// <summary>
        /// Destination web for ImportToWeb. OnWebImportStarted parents every root object under its
        /// Url and builds delete targets from its ServerRelativeUrl.
        /// </summary>
        private SPWeb importWeb;
        /// <summary>
        /// When true, OnWebImportStarted deletes the existing web that a Web root object would land
        /// on before the import writes it. Only ImportToWeb sets it, and OnImportStarted never
        /// reads it.
        /// </summary>
        private bool deleteDestinationWeb;
        /// <summary>
        /// Read by OnImported. ImportToList and ImportToWeb set it from their import settings.
        /// </summary>
        private bool makeInternalLinksRelative;
        #region Export
        /// <summary>
        /// Exports an SPList
        /// </summary>
        /// <param name="exportObjects"></param>
        /// <param name="list"></param>
        public void ExportList(SPExportObjectCollection exportObjects, SPList list)
        {
            // Adds one ListItem entry per item, and the list itself is not added as an object. An
            // empty list adds nothing. Entries already in exportObjects stay, so several lists can
            // be gathered into one collection.
            Trace.TraceMethodStart(" ExportList");

            ValidationHelper.VerifyObjectArgument(exportObjects, "exportObjects");
            ValidationHelper.VerifyObjectArgument(list, "list");

            foreach (SPListItem item in list.Items)
            {
                ExportListItem(exportObjects, item);
            }

            Trace.TraceMethodEnd(" ExportList");
        }

        /// <summary>
        /// Builds the settings from exportSettings and srcWebUrl, queues every item of the list,
        /// and then runs one export.
        /// </summary>
        public void ExportList(ExportSettings exportSettings, SPList list, string srcWebUrl)
        {
            Trace.TraceMethodStart(" ExportList(ExportSettings exportSettings, SPList list)");

            ValidationHelper.VerifyObjectArgument(exportSettings, "exportSettings");
            ValidationHelper.VerifyObjectArgument(exportSettings.FileLocation, "exportSettings.FileLocation");
            ValidationHelper.VerifyObjectArgument(exportSettings.BaseFileName, "exportSettings.BaseFileName");
            ValidationHelper.VerifyObjectArgument(list, "list");
            ValidationHelper.VerifyObjectArgument(srcWebUrl, "srcWebUrl");

            SPExportSettings settings = new SPExportSettings();
            InitExportSettings(exportSettings, srcWebUrl, settings);

            // The items must be in settings.ExportObjects before SPExport is built and run, so
            // this call has to come before the export is created.
            ExportList(settings.ExportObjects, list);

            SPExport export = new SPExport(settings);
            export.Run();

            Trace.TraceMethodEnd(" ExportList(ExportSettings exportSettings, SPList list)");
        }


        /// <summary>
        /// Exports an SPListItem
        /// </summary>
        /// <param name="exportObjects"></param>
        /// <param name="listItem"></param>
        public void ExportListItem(SPExportObjectCollection exportObjects, SPListItem listItem)
        {
            Trace.TraceMethodStart(" ExportListItem");

            ValidationHelper.VerifyObjectArgument(exportObjects, "exportObjects");
            ValidationHelper.VerifyObjectArgument(listItem, "listItem");

            SPExportObject exportObject = new SPExportObject();
            // Items are identified by UniqueId, the item's Guid, because SPExportObject.Id is a
            // Guid and the integer item ID would not fit.
            exportObject.Id = listItem.UniqueId;
            exportObject.Type = SPDeploymentObjectType.ListItem;

            exportObjects.Add(exportObject);

            Trace.TraceMethodEnd(" ExportListItem");
        }

        /// <summary>
        /// Follows the same flow as the list overload but queues a single item, so the package
        /// holds one list item.
        /// </summary>
        public void ExportListItem(ExportSettings exportSettings, SPListItem listItem, string srcWebUrl)
        {
            Trace.TraceMethodStart(" ExportListItem(ExportSettings exportSettings, SPListItem listItem)");

            ValidationHelper.VerifyObjectArgument(exportSettings, "exportSettings");
            ValidationHelper.VerifyObjectArgument(exportSettings.FileLocation, "exportSettings.FileLocation");
            ValidationHelper.VerifyObjectArgument(exportSettings.BaseFileName, "exportSettings.BaseFileName");
            ValidationHelper.VerifyObjectArgument(listItem, "listItem");
            ValidationHelper.VerifyObjectArgument(srcWebUrl, "srcWebUrl");

            SPExportSettings settings = new SPExportSettings();
            InitExportSettings(exportSettings, srcWebUrl, settings);

            ExportListItem(settings.ExportObjects, listItem);

            SPExport export = new SPExport(settings);
            export.Run();

            Trace.TraceMethodEnd(" ExportListItem(ExportSettings exportSettings, SPListItem listItem)");
        }

        /// <summary>
        /// Queues the items of every list in the web through ExportList. The web object itself is
        /// not queued, and lists of subwebs are not visited because only web.Lists is walked.
        /// </summary>
        public void ExportWebListsOnly(SPExportObjectCollection exportObjects, SPWeb web)
        {
            Trace.TraceMethodStart(" ExportWebListsOnly");

            ValidationHelper.VerifyObjectArgument(exportObjects, "exportObjects");
            ValidationHelper.VerifyObjectArgument(web, "web");

            foreach (SPList list in web.Lists)
            {
                ExportList(exportObjects, list);
            }

            Trace.TraceMethodEnd(" ExportWebListsOnly");
        }

        /// <summary>
        /// Unlike the overloads built on InitExportSettings, this exports the web itself as one Web
        /// object found by its ID. includeDesc decides which descendants come along, and
        /// ExcludeDependencies follows IncludeDependencies instead of being forced to true.
        /// </summary>
        public void ExportWeb(ExportSettings exportSettings, SPWeb web, SPIncludeDescendants includeDesc)
        {
            Trace.TraceMethodStart(" ExportWeb");

            ValidationHelper.VerifyObjectArgument(exportSettings, "exportObjects");
            ValidationHelper.VerifyObjectArgument(web, "web");

            SPExportObject exportObject = new SPExportObject();
            exportObject.Id = web.ID;
            exportObject.IncludeDescendants = includeDesc;
            exportObject.Type = SPDeploymentObjectType.Web;

            SPExportSettings settings = new SPExportSettings();
            // SiteUrl comes from the web being exported, so the export opens that web's site.
            settings.SiteUrl = web.Url;
            settings.ExportMethod = SPExportMethodType.ExportAll;
            settings.FileLocation = exportSettings.FileLocation;
            settings.FileCompression = exportSettings.FileCompression;
            settings.BaseFileName = exportSettings.BaseFileName;
            settings.FileMaxSize = exportSettings.FileMaxSize;
            settings.OverwriteExistingDataFile = exportSettings.OverwriteExistingDataFile;
            settings.LogFilePath = exportSettings.LogFilePath;
            // Any warning stops the export, but non-fatal errors do not, the same as in
            // InitExportSettings.
            settings.HaltOnWarning = true;
            settings.HaltOnNonfatalError = false;
            settings.ExcludeDependencies = !exportSettings.IncludeDependencies;

            if (exportSettings.IncludeVersions)
            {
                settings.IncludeVersions = SPIncludeVersions.All;
            }
            else
            {
                settings.IncludeVersions = SPIncludeVersions.CurrentVersion;
            }

            if (exportSettings.IncludeSecurity)
            {
                settings.IncludeSecurity = SPIncludeSecurity.All;
            }
            else
            {
                settings.IncludeSecurity = SPIncludeSecurity.None;
            }

            settings.ExportObjects.Add(exportObject);

            SPExport export = new SPExport(settings);
            export.Run();

            Trace.TraceMethodEnd(" ExportWeb");
        }

        public void ExportWebListsOnly(ExportSettings exportSettings, SPWeb web)
        {
            Trace.TraceMethodStart(" ExportWebListsOnly(ExportSettings exportSettings, SPWeb web)");

            ValidationHelper.VerifyObjectArgument(exportSettings, "exportSettings");
            ValidationHelper.VerifyObjectArgument(exportSettings.FileLocation, "exportSettings.FileLocation");
            ValidationHelper.VerifyObjectArgument(exportSettings.BaseFileName, "exportSettings.BaseFileName");
            ValidationHelper.VerifyObjectArgument(web, "web");

            SPExportSettings settings = new SPExportSettings();
            // The web's own Url is used as the source site URL, so this overload needs no
            // srcWebUrl argument.
            InitExportSettings(exportSettings, web.Url, settings);

            ExportWebListsOnly(settings.ExportObjects, web);

            SPExport export = new SPExport(settings);
            export.Run();

            Trace.TraceMethodEnd(" ExportWebListsOnly(ExportSettings exportSettings, SPWeb web)");
        }
        #endregion

        #region Import
        public void ImportToList(ImportSettings importSettings, SPList destinationList, string destSiteUrl, string destWebUrl)
        {
            Trace.TraceMethodStart(" ImportListItem");

            // Both fields are set before Run because the handlers attached below fire during Run
            // and read them. destinationList must not be null, or OnImportStarted fails its
            // argument check.
            this.importList = destinationList;
            this.makeInternalLinksRelative = importSettings.MakeInternalLinksRelative;

            SPImportSettings settings = new SPImportSettings();
            InitImportSettings(importSettings, destSiteUrl, settings, destWebUrl);

            // OnImportStarted retargets list item roots into importList, and OnImported handles
            // link rewriting for each imported object.
            SPImport import = new SPImport(settings);
            import.Started += new EventHandler<SPDeploymentEventArgs>(OnImportStarted);
            import.ObjectImported += new EventHandler<SPObjectImportedEventArgs>(OnImported);

            Trace.TraceVerbose("Importing Content.");

            import.Run();

            Trace.TraceMethodEnd(" ImportListItem");
        }

        public void ImportToWeb(ImportSettings importSettings, SPWeb destinationWeb, string destSiteUrl, string destWebUrl, bool deleteDestinationWebFirst)
        {
            Trace.TraceMethodStart(" ImportWebItem");

            this.importWeb = destinationWeb;
            // deleteDestinationWebFirst is kept for OnWebImportStarted, which reads it when Run
            // starts.
            this.deleteDestinationWeb = deleteDestinationWebFirst;
            this.makeInternalLinksRelative = importSettings.MakeInternalLinksRelative;

            SPImportSettings settings = new SPImportSettings();
            InitImportSettings(importSettings, destSiteUrl, settings, destWebUrl);

            // This import uses OnWebImportStarted instead of OnImportStarted, so root objects are
            // parented under importWeb rather than a list. The link-rewriting handler is shared
            // with ImportToList.
            SPImport import = new SPImport(settings);
            import.Started += new EventHandler<SPDeploymentEventArgs>(OnWebImportStarted);
            import.ObjectImported += new EventHandler<SPObjectImportedEventArgs>(OnImported);

            Trace.TraceVerbose("Importing Content.");

            import.Run();

            Trace.TraceMethodEnd(" ImportWebItem");
        }

        /// <summary>
        /// Copies the location, file name, compression, object identity, log path and web part
        /// options. Versions and halt behavior are not set here, so SPImportSettings keeps its own
        /// values for those.
        /// </summary>
        private static void InitImportSettings(ImportSettings importSettings, string destSiteUrl, SPImportSettings settings, string destWebUrl)
        {
            settings.SiteUrl = destSiteUrl;
            settings.WebUrl = destWebUrl;

            settings.FileLocation = importSettings.FileLocation;
            settings.BaseFileName = importSettings.BaseFileName;
            settings.FileCompression = importSettings.FileCompression;
            settings.RetainObjectIdentity = importSettings.RetainObjectIdentity;
            settings.LogFilePath = importSettings.LogFilePath;
            settings.IgnoreWebParts = importSettings.IgnoreWebParts;

            // Security is all or nothing: true maps to SPIncludeSecurity.All and false to None, so
            // no middle setting can be reached.
            if (importSettings.IncludeSecurity)
            {
                settings.IncludeSecurity = SPIncludeSecurity.All;
            }
            else
            {
                settings.IncludeSecurity = SPIncludeSecurity.None;
            }
        }

        /// <summary>
        /// Shared by the list, list item and lists-only exports. webUrl becomes SiteUrl, each
        /// queued object is exported in full, and dependencies are excluded whatever
        /// exportSettings.IncludeDependencies says.
        /// </summary>
        private static void InitExportSettings(ExportSettings exportSettings, string webUrl, SPExportSettings settings)
        {
            settings.SiteUrl = webUrl;
            settings.ExportMethod = SPExportMethodType.ExportAll;
            settings.FileLocation = exportSettings.FileLocation;
            settings.FileCompression = exportSettings.FileCompression;
            settings.BaseFileName = exportSettings.BaseFileName;
            settings.FileMaxSize = exportSettings.FileMaxSize;

            settings.ExcludeDependencies = true;
            settings.OverwriteExistingDataFile = exportSettings.OverwriteExistingDataFile;
            settings.LogFilePath = exportSettings.LogFilePath;
            // A warning aborts the export, while non-fatal errors do not stop it.
            settings.HaltOnWarning = true;
            settings.HaltOnNonfatalError = false;
            // With IncludeVersions true, every version is exported; with false, only the current
            // version is.
            if (exportSettings.IncludeVersions)
            {
                settings.IncludeVersions = SPIncludeVersions.All;
            }
            else
            {
                settings.IncludeVersions = SPIncludeVersions.CurrentVersion;
            }

            if (exportSettings.IncludeSecurity)
            {
                settings.IncludeSecurity = SPIncludeSecurity.All;
            }
            else
            {
                settings.IncludeSecurity = SPIncludeSecurity.None;
            }
        }

        /// <summary>
        /// Returns the text after the last '/', so "/sites/a/sub" gives "sub". With no '/',
        /// LastIndexOf gives -1 and Substring(0) returns the whole string. A trailing '/' yields an
        /// empty string.
        /// </summary>
        private static string GetSourceListName(string sourceUrl)
        {
            int index = sourceUrl.LastIndexOf('/');

            return sourceUrl.Substring(index + 1);
        }

        /// <summary>
        /// Drops the last two path segments: "/web/Docs/Folder/file.txt" becomes "/web/Docs/Folder"
        /// and then "/web/Docs". The input needs at least two '/' characters after the first; "/a"
        /// leaves an empty listUrl, LastIndexOf returns -1, and Substring(0, -1) throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string GetSourceWebName(string relativeListItemUrl)
        {
            int index = relativeListItemUrl.LastIndexOf('/');
            string listUrl = relativeListItemUrl.Substring(0, index);

            index = listUrl.LastIndexOf('/');
            return listUrl.Substring(0, index);
        }

        private void OnImportStarted(object sender, SPDeploymentEventArgs args)
        {
            Trace.TraceMethodStart(" ContentMigrationHelper.OnImportStarted");

            ValidationHelper.VerifyObjectArgument(importList, "importList");

            // Only ListItem roots are moved to the list's root folder, and roots of other types
            // are left unchanged.
            SPImportObjectCollection rootObjects = args.RootObjects;

            foreach (SPImportObject obj in rootObjects)
            {
                if (obj.Type == SPDeploymentObjectType.ListItem)
                {
                    obj.TargetParentUrl = importList.RootFolder.ServerRelativeUrl;
                }
            }

            Trace.TraceMethodEnd(" ContentMigrationHelper.OnImportStarted");
        }

        private void OnImported(object sender, SPObjectImportedEventArgs eventArgs)
        {
            Trace.TraceMethodEnd(" ContentMigrationHelper.OnImported");

            // Returns at once when link rewriting is off, so nothing is opened for any object.
            if (!makeInternalLinksRelative)
            {
                return;
            }

            SPSite site = null;
            SPWeb web = null;

            SPListItem listItem = null;
            // sender is the SPImport that is running the package, and its Settings.SiteUrl gives
            // the site to open.
            SPImport import = sender as SPImport;
            try
            {
                // Only list items are processed. Any item whose source URL contains "masterpage"
                // in any letter case is skipped, because ToLower is applied before Contains.
                if (eventArgs.Type == SPDeploymentObjectType.ListItem && !eventArgs.SourceUrl.ToLower().Contains("masterpage"))
                {
                    string destWebName = GetSourceWebName(eventArgs.TargetUrl);

                    eventArgs.TargetUrl.Replace(destWebName, "");
                    // The site and web opened here are disposed in the finally block, also when
                    // OpenWeb or GetListItem throws. destWebName is the item's web or a folder below
                    // it (a list under Lists, or a subfolder), so the nearest web is opened.
                    site = new SPSite(import.Settings.SiteUrl);
                    web = site.OpenWeb(destWebName, false);

                    // GetListItem takes the full target URL. A null result leaves the item
                    // untouched.
                    listItem = web.GetListItem(eventArgs.TargetUrl);

                    if (null != listItem)
                    {
                        int forwardLinksCount = 0;

                        // Any exception from reading ForwardLinks or from ReplaceLink is caught
                        // and logged as a warning, so one item's failure does not stop the import
                        // or the items after it.
                        try
                        {
                            forwardLinksCount = listItem.ForwardLinks.Count;

                            // Walks the indexes from Count - 1 down to 0, for example 2, 1, 0 for
                            // three links. A count of 0 skips the loop.
                            for (int i = forwardLinksCount - 1; i >= 0; i--)
                            {
                                SPLink link = listItem.ForwardLinks[i];
                                // Only internal links are rewritten. Each link's Url is replaced
                                // in the item by its ServerRelativeUrl, which carries no scheme or
                                // host.
                                if (link.IsInternal)
                                {
                                    Trace.TraceVerbose(Logging.UrlReplacing, link.Url, link.ServerRelativeUrl);
                                    listItem.ReplaceLink(link.Url, link.ServerRelativeUrl);
                                }
                            }
                        }
                        catch
                        {
                            Trace.TraceWarning("SPListItem.ForwardLinkds.Count through an exception for this item '{0}'", listItem.Url);
                        }
                    }
                }
            }
            finally
            {
                if (null != web)
                {
                    web.Dispose();
                }
                if (null != site)
                {
                    site.Dispose();
                }
            }
        }

        private void OnWebImportStarted(object sender, SPDeploymentEventArgs args)
        {
            Trace.TraceMethodStart(" ContentMigrationHelper.OnWebImportStarted");

            // importWeb must be set by ImportToWeb before Run starts, or this check fails.
            ValidationHelper.VerifyObjectArgument(importWeb, "importWeb");

            // One SPWebHelper serves every deletion in the loop.
            SPWebHelper helper = new SPWebHelper();
            SPImport import = (SPImport)sender;
            SPImportObjectCollection rootObjects = args.RootObjects;

            // Every root object, whatever its type, gets importWeb.Url as its target parent after
            // the optional deletion.
            foreach (SPImportObject obj in rootObjects)
            {
                // Deletion happens only for Web root objects and only when deleteDestinationWeb is
                // set. The target URL is importWeb's URL, where the import lands, joined with the
                // source web's name, with "//" collapsed to "/".
                if (obj.Type == SPDeploymentObjectType.Web && deleteDestinationWeb)
                {
                    // GetSourceListName gives the source web's last URL segment. For a root
                    // importWeb, "/" + "/" + "sub" gives "//sub", which the next line turns into
                    // "/sub".
                    string destWebUrl = importWeb.ServerRelativeUrl + "/" + GetSourceListName(obj.SourceUrl);
                    destWebUrl = destWebUrl.Replace("//", "/");
                    // The using blocks dispose the site and the web as soon as the delete returns
                    // or throws.
                    using (SPSite site = new SPSite(import.Settings.SiteUrl))
                    {
                        using (SPWeb web = site.OpenWeb(destWebUrl))
                        {
                            helper.DeleteWeb(web, true);
                        }
                    }
                }

                // copy web into this destination web
                obj.TargetParentUrl = importWeb.Url;
            }

            Trace.TraceMethodEnd(" ContentMigrationHelper.OnWebImportStarted");
        }
        #endregion
    }
}
