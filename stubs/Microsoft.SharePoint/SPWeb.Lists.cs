// Stand-in for Microsoft.SharePoint.SPWeb (stubs/), its lists part: a web's lists, site columns,
// content types, list templates and recycle bin, in memory, and what a new web's template holds.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.SharePoint
{
    public partial class SPWeb
    {
        private static readonly List<SPListTemplate> StandardTemplates = new List<SPListTemplate>
        {
            new SPListTemplate("Custom List", "custlist", SPListTemplateType.GenericList),
            new SPListTemplate("Document Library", "doclib", SPListTemplateType.DocumentLibrary),
            new SPListTemplate("Tasks", "tasks", SPListTemplateType.Tasks)
        };

        private SPListCollection lists;
        private SPFieldCollection fields;
        private SPContentTypeCollection contentTypes;
        private SPRecycleBinItemCollection recycleBin;

        /// <summary>
        /// A site collection's root web gets its content types and list template gallery; a team
        /// site (STS#0) gets a document library "Shared Documents" and a list "Tasks".
        /// </summary>
        partial void ApplyTemplate(string webTemplate)
        {
            if (ParentWeb == null)
            {
                ContentTypes.Add(new SPContentType(new SPContentTypeId("0x01"), "Item", "List Content Types"));
                ContentTypes.Add(new SPContentType(new SPContentTypeId("0x0101"), "Document", "Document Content Types"));
                Lists.Add("List Template Gallery", string.Empty,
                    new SPListTemplate("List Template Gallery", "listtemplatecatalog", SPListTemplateType.ListTemplateCatalog));
            }
            if ("STS#0".Equals(webTemplate, StringComparison.OrdinalIgnoreCase))
            {
                Lists.Add("Shared Documents", string.Empty, ListTemplates["Document Library"]);
                Lists.Add("Tasks", string.Empty, ListTemplates["Tasks"]);
            }
        }

        public SPListCollection Lists
        {
            get { return lists ?? (lists = new SPListCollection(this)); }
        }

        /// <summary>
        /// The site columns of this web (not those of the webs above it).
        /// </summary>
        public SPFieldCollection Fields
        {
            get { return fields ?? (fields = new SPFieldCollection(this, null)); }
        }

        public SPContentTypeCollection ContentTypes
        {
            get { return contentTypes ?? (contentTypes = new SPContentTypeCollection { Web = this }); }
        }

        public SPRecycleBinItemCollection RecycleBin
        {
            get { return recycleBin ?? (recycleBin = new SPRecycleBinItemCollection()); }
        }

        public SPListTemplateCollection ListTemplates
        {
            get { return new SPListTemplateCollection(StandardTemplates); }
        }

        /// <summary>
        /// The list at an absolute or server-relative URL: its root folder or a page in it.
        /// </summary>
        public SPList GetList(string strUrl)
        {
            string path = ServerPath(strUrl);
            foreach (SPList list in Lists)
            {
                string folder = list.RootFolder.ServerRelativeUrl;
                if (path.Equals(folder, StringComparison.OrdinalIgnoreCase) || path.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase))
                    return list;
            }
            throw new FileNotFoundException("There is no list at '" + strUrl + "'.");
        }

        private static string ServerPath(string url)
        {
            return Uri.UnescapeDataString(url.Contains("://") ? new Uri(url).AbsolutePath : url).TrimEnd('/');
        }

        /// <summary>
        /// The item at an absolute or server-relative URL, or null.
        /// </summary>
        public SPListItem GetListItem(string strUrl)
        {
            SPList list = GetList(strUrl);
            string path = ServerPath(strUrl);
            foreach (SPListItem item in list.Items)
            {
                if (path.Equals(ServerRelativeUrl.TrimEnd('/') + "/" + item.Url, StringComparison.OrdinalIgnoreCase))
                    return item;
            }
            return null;
        }

        /// <summary>
        /// A gallery of the site collection, kept in its root web.
        /// </summary>
        public SPList GetCatalog(SPListTemplateType typeCatalog)
        {
            foreach (SPList list in Site.RootWeb.Lists)
            {
                if (list.BaseTemplate == typeCatalog)
                    return list;
            }
            throw new ArgumentException("There is no catalog of type " + typeCatalog + ".");
        }
    }
}
