using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Lorsafen.Utils;
using Microsoft.SharePoint;

namespace Lorsafen.Sharepoint.WSS.ContentTypes
{
    /// <summary>
    /// Content types in lists, from CAML elements files, and pushed down to the lists' types.
    /// </summary>
    public partial class SPContentTypeHelper
    {
        #region Lists

        public static bool AreContentTypesEnabled(SPWeb web, string listName)
        {
            ValidationHelper.VerifyObjectArgument(web, "web");
            return web.Lists[listName].ContentTypesEnabled;
        }

        /// <summary>
        /// Whether the content type is the web's or a web's above it.
        /// </summary>
        public static bool IsContentTypeAvailable(SPWeb web, string contentTypeName)
        {
            ValidationHelper.VerifyObjectArgument(web, "web");
            return web.AvailableContentTypes[contentTypeName] != null;
        }

        /// <summary>
        /// Adds an available content type to a list, turning content types on where they are off;
        /// a list that holds the type already keeps it as it is.
        /// </summary>
        public static void AddContentTypeToList(SPWeb web, string listName, string contentTypeName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPContentTypeHelper", "AddContentTypeToList");
            ValidationHelper.VerifyObjectArgument(web, "web");

            SPContentType contentType = web.AvailableContentTypes[contentTypeName];
            ValidationHelper.VerifyObjectArgument(contentType, contentTypeName);
            SPList list = web.Lists[listName];
            if (!list.ContentTypesEnabled)
            {
                TraceHelper.TraceVerbose(TraceSwitch, "SPContentTypeHelper", "Enabling content types on the list '{0}'.", listName);
                list.ContentTypesEnabled = true;
            }
            if (list.ContentTypes[contentTypeName] == null)
                list.ContentTypes.Add(contentType);
            list.Update();

            TraceHelper.TraceMethodEnd(TraceSwitch, "SPContentTypeHelper", "AddContentTypeToList");
        }

        /// <summary>
        /// Removes the list's content type of that name, if it has one; the columns stay.
        /// </summary>
        public static void RemoveContentTypeFromList(SPWeb web, string listName, string contentTypeName)
        {
            ValidationHelper.VerifyObjectArgument(web, "web");
            SPList list = web.Lists[listName];
            SPContentType contentType = list.ContentTypes[contentTypeName];
            if (contentType != null)
            {
                list.ContentTypes.Delete(contentType.Id);
                list.Update();
            }
        }

        #endregion

        #region Elements files

        /// <summary>
        /// Creates or updates each /Elements/ContentType of the file in the web. A failing type
        /// throws with stopOnError; otherwise the rest go on and the result is false.
        /// </summary>
        public static bool SaveContentType(SPWeb web, XmlDocument camlDoc, bool removeInChild, bool stopOnError, bool pushChangesToList)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPContentTypeHelper", "SaveContentType");
            ValidationHelper.VerifyObjectArgument(web, "web");
            bool result = true;

            foreach (XmlElement node in ContentTypeNodes(camlDoc))
            {
                try
                {
                    ValidationHelper.VerifyStringArgument(node.GetAttribute("ID"), "ContentType/@ID");
                    SPContentTypeId id = new SPContentTypeId(node.GetAttribute("ID"));
                    SPContentType contentType = web.ContentTypes[id];
                    if (contentType == null)
                    {
                        TraceHelper.TraceVerbose(TraceSwitch, "SPContentTypeHelper", "This Content Type '{0}' is not found - performing an 'ADD'.", id);
                        contentType = web.ContentTypes.Add(new SPContentType(id, web.ContentTypes, node.GetAttribute("Name")));
                    }
                    UpdateContentType(contentType, web, node.OuterXml, pushChangesToList, removeInChild);
                }
                catch (Exception ex)
                {
                    if (stopOnError)
                        throw;
                    TraceHelper.TraceException(TraceSwitch, "SPContentTypeHelper", "SaveContentType", ex);
                    result = false;
                }
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "SPContentTypeHelper", "SaveContentType");
            return result;
        }

        /// <summary>
        /// The IDs of the file's content types; null when it has none.
        /// </summary>
        public static List<SPContentTypeId> GetContentTypesFromCamlDoc(XmlDocument camlDoc)
        {
            List<SPContentTypeId> ids = new List<SPContentTypeId>();
            foreach (XmlElement node in ContentTypeNodes(camlDoc))
                ids.Add(new SPContentTypeId(node.GetAttribute("ID")));
            return ids.Count == 0 ? null : ids;
        }

        private static XmlNodeList ContentTypeNodes(XmlDocument camlDoc)
        {
            ValidationHelper.VerifyObjectArgument(camlDoc, "camlDoc");
            return camlDoc.SelectNodes("/CAML:Elements/CAML:ContentType", Utils.CreateCAMLNameSpaceMgr(camlDoc));
        }

        /// <summary>
        /// The web's own content type of that ID, or null.
        /// </summary>
        public static SPContentType GetContentType(SPWeb web, SPContentTypeId id)
        {
            return web.ContentTypes[id];
        }

        /// <summary>
        /// The content type of that ID available in the web, or null.
        /// </summary>
        public static SPContentType GetContentTypeFromAll(SPWeb web, SPContentTypeId id)
        {
            return web.AvailableContentTypes[id];
        }

        public static string GetSchema(SPContentType contentType)
        {
            return contentType.SchemaXml;
        }

        public static void DeleteContentType(SPWeb web, SPContentTypeId id)
        {
            web.ContentTypes.Delete(id);
        }

        /// <summary>
        /// Applies a ContentType element (of an elements file, or a schema GetSchema gave): its
        /// name, group and description, and its FieldRefs' site columns. Links neither in the
        /// FieldRefs nor in the parent type are removed; with removeInChild they are removed from
        /// the list types derived from it too. pushChangesToList gives those the new links.
        /// </summary>
        public static void UpdateContentType(SPContentType contentType, SPWeb web, string caml, bool pushChangesToList, bool removeInChild)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPContentTypeHelper", "UpdateContentType");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(caml);
            XmlElement schema = doc.DocumentElement;
            if (schema.HasAttribute("Name"))
                contentType.Name = schema.GetAttribute("Name");
            if (schema.HasAttribute("Group"))
                contentType.Group = schema.GetAttribute("Group");
            if (schema.HasAttribute("Description"))
                contentType.Description = schema.GetAttribute("Description");

            List<Guid> kept = new List<Guid>();
            foreach (XmlElement fieldRef in schema.SelectNodes("*[local-name()='FieldRefs']/*[local-name()='FieldRef']"))
            {
                SPField column = GetSiteColumn(web, fieldRef.GetAttribute("Name"));
                kept.Add(column.Id);
                if (contentType.FieldLinks[column.Id] == null)
                    contentType.FieldLinks.Add(new SPFieldLink(column));
            }
            SPContentType parent = web.AvailableContentTypes[contentType.Id.Parent];
            List<Guid> removed = new List<Guid>();
            foreach (SPFieldLink link in contentType.FieldLinks)
            {
                if (!kept.Contains(link.Id) && (parent == null || parent.FieldLinks[link.Id] == null))
                {
                    contentType.FieldLinks.Delete(link.Id);
                    removed.Add(link.Id);
                }
            }
            contentType.Update(pushChangesToList);

            if (removeInChild && removed.Count > 0)
            {
                foreach (SPList list in AllLists(web.Site.RootWeb))
                {
                    foreach (SPContentType child in list.ContentTypes)
                    {
                        if (!child.Id.IsChildOf(contentType.Id))
                            continue;
                        removed.ForEach(child.FieldLinks.Delete);
                        child.Update();
                    }
                }
            }
            TraceHelper.TraceMethodEnd(TraceSwitch, "SPContentTypeHelper", "UpdateContentType");
        }

        /// <summary>
        /// The site column of that name in the web or a web above it; throws when there is none.
        /// </summary>
        private static SPField GetSiteColumn(SPWeb web, string name)
        {
            for (SPWeb each = web; each != null; each = each.ParentWeb)
            {
                if (each.Fields.ContainsField(name))
                    return each.Fields.GetField(name);
            }
            throw new ArgumentException(string.Format("There is no site column '{0}' in the web '{1}'.", name, web.Url));
        }

        #endregion

        #region Synchronising

        public static void WriteReportHeader(SPWeb web, StringBuilder report)
        {
            report.AppendLine(string.Format("Content type synchronisation of {0}, {1:u}", web.Url, DateTime.Now));
        }

        public static void WriteReportFooter(SPWeb web, StringBuilder report)
        {
            report.AppendLine(string.Format("End of the content type synchronisation of {0}", web.Url));
        }

        /// <summary>
        /// Gives each list content type of the site collection that has the parent's name the
        /// parent's columns it lacks and, with removeColumns, drops those the parent lacks; reports
        /// each list with changes (every list with verbose), and only reports with reportOnly.
        /// excludeSystemTypes leaves out the types SharePoint provides: those whose ID is made of
        /// two-digit steps only, as Document's 0x0101 (a new type's ID has a GUID step).
        /// </summary>
        public static void PushChangesDown(bool reportOnly, SPSite site, SPContentType parent, StringBuilder report, bool excludeSystemTypes, bool verbose, bool removeColumns)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPContentTypeHelper", "PushChangesDown");
            if (excludeSystemTypes && IsSystemType(parent.Id))
                return;
            report.AppendLine(string.Format("Content type '{0}' ({1}){2}", parent.Name, parent.Id, reportOnly ? ", report only" : string.Empty));

            foreach (SPList list in AllLists(site.RootWeb))
            {
                SPContentType child = list.ContentTypes[parent.Name];
                if (child == null)
                    continue;
                List<string> changes = new List<string>();
                foreach (SPFieldLink link in parent.FieldLinks)
                {
                    if (child.FieldLinks[link.Id] != null)
                        continue;
                    changes.Add("adds column " + link.Name);
                    if (!reportOnly)
                    {
                        if (!list.Fields.ContainsField(link.Name))
                            list.Fields.Add(GetSiteColumn(list.ParentWeb, link.Name));
                        child.FieldLinks.Add(new SPFieldLink(list.Fields.GetField(link.Name)));
                    }
                }
                foreach (SPFieldLink link in child.FieldLinks)
                {
                    if (!removeColumns || parent.FieldLinks[link.Id] != null)
                        continue;
                    changes.Add("removes column " + link.Name);
                    if (!reportOnly)
                        child.FieldLinks.Delete(link.Id);
                }
                if (changes.Count > 0 && !reportOnly)
                    child.Update();
                if (changes.Count > 0 || verbose)
                    report.AppendLine(string.Format("  {0}/{1}: {2}", list.ParentWeb.Url, list.RootFolder.Url,
                        changes.Count == 0 ? "no changes" : string.Join(", ", changes.ToArray())));
            }
            TraceHelper.TraceMethodEnd(TraceSwitch, "SPContentTypeHelper", "PushChangesDown");
        }

        private static bool IsSystemType(SPContentTypeId id)
        {
            for (; id.ToString().Length > 2; id = id.Parent)
            {
                if (id.ToString().Length - id.Parent.ToString().Length > 2)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The lists of the web and of every web below it.
        /// </summary>
        private static List<SPList> AllLists(SPWeb web)
        {
            List<SPList> lists = new List<SPList>();
            foreach (SPList list in web.Lists)
                lists.Add(list);
            foreach (SPWeb child in web.Webs)
                lists.AddRange(AllLists(child));
            return lists;
        }

        #endregion
    }
}
