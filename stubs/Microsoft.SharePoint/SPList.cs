// Stand-in for Microsoft.SharePoint.SPList, SPDocumentLibrary, SPListCollection, SPFolder and the
// list templates (stubs/): lists live in memory in their web, with their fields, views, items,
// event receivers and the property bag of their root folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public enum SPBaseType
    {
        GenericList = 0,
        DocumentLibrary = 1
    }

    public enum SPListTemplateType
    {
        GenericList = 100,
        DocumentLibrary = 101,
        Tasks = 107,
        ListTemplateCatalog = 114
    }

    public class SPListTemplate
    {
        internal SPListTemplate(string name, string internalName, SPListTemplateType type)
        {
            Name = name;
            InternalName = internalName;
            Type = type;
        }

        public string Name { get; private set; }

        public string InternalName { get; private set; }

        public SPListTemplateType Type { get; private set; }

        public SPBaseType BaseType
        {
            get
            {
                return Type == SPListTemplateType.DocumentLibrary || Type == SPListTemplateType.ListTemplateCatalog
                    ? SPBaseType.DocumentLibrary : SPBaseType.GenericList;
            }
        }
    }

    public class SPListTemplateCollection
    {
        private readonly List<SPListTemplate> templates;

        internal SPListTemplateCollection(List<SPListTemplate> templates)
        {
            this.templates = templates;
        }

        /// <summary>
        /// The template of that name, or null.
        /// </summary>
        public SPListTemplate this[string strName]
        {
            get { return templates.Find(t => t.Name.Equals(strName, StringComparison.OrdinalIgnoreCase)); }
        }
    }

    public partial class SPFolder
    {
        private readonly SPWeb web;
        private readonly Hashtable properties = new Hashtable();

        internal SPFolder(SPWeb web, string url)
        {
            this.web = web;
            Url = url;
        }

        /// <summary>
        /// The folder's URL relative to its web.
        /// </summary>
        public string Url { get; private set; }

        public string ServerRelativeUrl
        {
            get { return web.ServerRelativeUrl.TrimEnd('/') + "/" + Url; }
        }

        public Hashtable Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// Does nothing in this stub, unlike SharePoint, where Update saves the folder's changes,
        /// its property bag included; here Properties changes already hold in memory without it.
        /// </summary>
        public void Update()
        {
        }
    }

    public partial class SPList
    {
        private readonly Guid id = Guid.NewGuid();
        private readonly SPWeb parentWeb;
        private readonly SPListTemplate template;
        private readonly SPFieldCollection fields;
        private readonly SPViewCollection views;
        private readonly SPFolder rootFolder;
        private readonly SPEventReceiverDefinitionCollection eventReceivers = new SPEventReceiverDefinitionCollection();
        internal readonly List<SPListItem> ItemStore = new List<SPListItem>();
        internal int LastItemId;

        internal SPList(SPWeb web, string title, string description, SPListTemplate template)
        {
            parentWeb = web;
            this.template = template;
            Title = title;
            Description = description;
            fields = new SPFieldCollection(web, this);
            // The stub gives a new list only ID and Title (and FileLeafRef for a library), unlike
            // SharePoint, which also adds fields such as Created, Modified, Author and Editor.
            fields.Add("ID", SPFieldType.Counter, false);
            fields.Add("Title", SPFieldType.Text, false);
            if (BaseType == SPBaseType.DocumentLibrary)
                fields.AddFieldAsXml("<Field Name=\"FileLeafRef\" DisplayName=\"Name\" Type=\"File\"/>");
            views = new SPViewCollection(this);
            views.Add("All Items", new StringCollection { "Title" }, string.Empty, 30, true, true);
            rootFolder = new SPFolder(web, template.Type == SPListTemplateType.ListTemplateCatalog ? "_catalogs/lt"
                : BaseType == SPBaseType.DocumentLibrary ? title : "Lists/" + title);
        }

        public Guid ID
        {
            get { return id; }
        }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public SPWeb ParentWeb
        {
            get { return parentWeb; }
        }

        public SPBaseType BaseType
        {
            get { return template.BaseType; }
        }

        public SPListTemplateType BaseTemplate
        {
            get { return template.Type; }
        }

        public SPFieldCollection Fields
        {
            get { return fields; }
        }

        public SPViewCollection Views
        {
            get { return views; }
        }

        public SPView DefaultView
        {
            get { return views.Find(v => v.DefaultView); }
        }

        public SPFolder RootFolder
        {
            get { return rootFolder; }
        }

        public SPEventReceiverDefinitionCollection EventReceivers
        {
            get { return eventReceivers; }
        }

        public int ItemCount
        {
            get { return ItemStore.Count; }
        }

        /// <summary>
        /// The list's items as they are now.
        /// </summary>
        public SPListItemCollection Items
        {
            get { return new SPListItemCollection(this, new List<SPListItem>(ItemStore)); }
        }

        /// <summary>
        /// The items that the query's CAML Where clause matches.
        /// </summary>
        public SPListItemCollection GetItems(SPQuery query)
        {
            return new SPListItemCollection(this, ItemStore.FindAll(query.Matches));
        }

        public string PropertiesXml
        {
            get
            {
                return new XElement("List", new XAttribute("ID", id.ToString("B")), new XAttribute("Title", Title),
                    new XAttribute("Description", Description ?? string.Empty), new XAttribute("BaseType", (int)BaseType),
                    new XAttribute("ServerTemplate", (int)BaseTemplate), new XAttribute("RootFolder", rootFolder.ServerRelativeUrl),
                    new XAttribute("ItemCount", ItemCount)).ToString();
            }
        }

        /// <summary>
        /// Moves the list to its web's recycle bin; returns the ID of the recycle-bin item.
        /// </summary>
        public Guid Recycle()
        {
            parentWeb.Lists.Delete(id);
            return parentWeb.RecycleBin.Add(Title, SPRecycleBinItemType.List, () => parentWeb.Lists.Store.Add(this));
        }

        /// <summary>
        /// Does nothing in this stub, unlike SharePoint, where Update commits the list's changed
        /// properties; here setters already act in memory.
        /// </summary>
        public void Update()
        {
        }

        /// <summary>
        /// Saves the list as a custom template, an item of the site collection's list template gallery.
        /// </summary>
        public void SaveAsTemplate(string strFileName, string strName, string strDescription, bool bSaveData)
        {
            // Unlike SharePoint, which writes the list as a template file into the gallery, the
            // stub adds only an item holding the name, title, description, template type and data
            // flag, with no file content.
            SPListItem item = parentWeb.GetCatalog(SPListTemplateType.ListTemplateCatalog).Items.Add();
            item["FileLeafRef"] = strFileName;
            item["Title"] = strName;
            item["Description"] = strDescription;
            item["ServerTemplate"] = BaseTemplate;
            item["IncludesData"] = bSaveData;
            item.Update();
        }
    }

    public partial class SPDocumentLibrary : SPList
    {
        internal SPDocumentLibrary(SPWeb web, string title, string description, SPListTemplate template)
            : base(web, title, description, template)
        {
        }

        public bool EnableModeration { get; set; }
    }

    public partial class SPListCollection : IEnumerable
    {
        private readonly SPWeb web;
        internal readonly List<SPList> Store = new List<SPList>();

        internal SPListCollection(SPWeb web)
        {
            this.web = web;
        }

        /// <summary>
        /// The list of that title; throws when there is none.
        /// </summary>
        public SPList this[string strListName]
        {
            get { return Get(Find(strListName), strListName); }
        }

        /// <summary>
        /// The list of that title, or null.
        /// </summary>
        internal SPList Find(string title)
        {
            return Store.Find(l => l.Title.Equals(title, StringComparison.OrdinalIgnoreCase));
        }

        public SPList this[Guid uniqueID]
        {
            get { return Get(Store.Find(l => l.ID == uniqueID), uniqueID); }
        }

        private static SPList Get(SPList list, object key)
        {
            if (list == null)
                throw new ArgumentException("List '" + key + "' does not exist at this web.");
            return list;
        }

        public Guid Add(string strTitle, string strDescription, SPListTemplate template)
        {
            if (Find(strTitle) != null)
                throw new ArgumentException("A list named \"" + strTitle + "\" already exists.");
            SPList list = template.BaseType == SPBaseType.DocumentLibrary
                ? new SPDocumentLibrary(web, strTitle, strDescription, template)
                : new SPList(web, strTitle, strDescription, template);
            Store.Add(list);
            return list.ID;
        }

        /// <summary>
        /// Deletes the list for good.
        /// </summary>
        public void Delete(Guid uniqueID)
        {
            Store.Remove(this[uniqueID]);
        }

        public IEnumerator GetEnumerator()
        {
            return Store.GetEnumerator();
        }
    }
}
