// Stand-in for Microsoft.SharePoint.Deployment.SPImport and its settings and events (stubs/): reads
// the package file SPExport wrote, lets the Started handlers move its root objects, then makes them
// under their target parents (a web's URL, or a list's root folder for an item), raising
// ObjectImported for each web and item made. Items get new IDs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Deployment
{
    public class SPImportSettings
    {
        /// <summary>The URL of the site collection imported into.</summary>
        public string SiteUrl { get; set; }

        /// <summary>The URL of the web imported into; the root objects go where they were in their web.</summary>
        public string WebUrl { get; set; }

        public string FileLocation { get; set; }

        public string BaseFileName { get; set; }

        public bool FileCompression { get; set; }

        public bool RetainObjectIdentity { get; set; }

        public string LogFilePath { get; set; }

        public bool IgnoreWebParts { get; set; }

        public SPIncludeSecurity IncludeSecurity { get; set; }
    }

    /// <summary>
    /// A root object of the package: a web, or a list item.
    /// </summary>
    public class SPImportObject
    {
        internal readonly XElement Element;

        internal SPImportObject(XElement element, string targetParentUrl)
        {
            Element = element;
            TargetParentUrl = targetParentUrl;
        }

        public SPDeploymentObjectType Type
        {
            get { return (SPDeploymentObjectType)Enum.Parse(typeof(SPDeploymentObjectType), Element.Name.LocalName); }
        }

        /// <summary>The object's server-relative URL where it was exported.</summary>
        public string SourceUrl
        {
            get { return (string)Element.Attribute("SourceUrl"); }
        }

        /// <summary>The web (for a web) or list folder (for an item) it goes into: absolute or server-relative.</summary>
        public string TargetParentUrl { get; set; }
    }

    public class SPImportObjectCollection : IEnumerable<SPImportObject>
    {
        internal readonly List<SPImportObject> Objects = new List<SPImportObject>();

        public IEnumerator<SPImportObject> GetEnumerator()
        {
            return Objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SPDeploymentEventArgs : EventArgs
    {
        internal SPDeploymentEventArgs(SPImportObjectCollection rootObjects)
        {
            RootObjects = rootObjects;
        }

        public SPImportObjectCollection RootObjects { get; private set; }
    }

    public class SPObjectImportedEventArgs : EventArgs
    {
        internal SPObjectImportedEventArgs(SPDeploymentObjectType type, string sourceUrl, string targetUrl)
        {
            Type = type;
            SourceUrl = sourceUrl;
            TargetUrl = targetUrl;
        }

        public SPDeploymentObjectType Type { get; private set; }

        public string SourceUrl { get; private set; }

        /// <summary>The server-relative URL of the object made.</summary>
        public string TargetUrl { get; private set; }
    }

    public class SPImport
    {
        private readonly SPImportSettings settings;

        public SPImport(SPImportSettings settings)
        {
            this.settings = settings;
        }

        public SPImportSettings Settings
        {
            get { return settings; }
        }

        public event EventHandler<SPDeploymentEventArgs> Started;

        public event EventHandler<SPObjectImportedEventArgs> ObjectImported;

        public void Run()
        {
            XDocument package = XDocument.Load(Path.Combine(settings.FileLocation, settings.BaseFileName));
            string webPath = ServerPath(settings.WebUrl ?? settings.SiteUrl);
            SPImportObjectCollection roots = new SPImportObjectCollection();
            foreach (XElement element in package.Root.Elements())
                roots.Objects.Add(new SPImportObject(element, webPath + "/" + (string)element.Attribute("ParentUrl")));
            if (Started != null)
                Started(this, new SPDeploymentEventArgs(roots));
            foreach (SPImportObject root in roots)
            {
                string parentPath = ServerPath(root.TargetParentUrl);
                SPWeb parent = new SPSite(new Uri(new Uri(settings.SiteUrl), parentPath).AbsoluteUri).OpenWeb();
                if (root.Type == SPDeploymentObjectType.Web)
                    ImportWeb(parent, root.Element);
                else
                    ImportItem(parent.GetList(parentPath), root.Element);
            }
        }

        private static string ServerPath(string url)
        {
            return (url.Contains("://") ? new Uri(url).AbsolutePath : url).Replace("//", "/").TrimEnd('/');
        }

        /// <summary>
        /// Makes the web under parent, or fills the one of that name already there (the parent itself
        /// for a site collection's root web), with its lists, items and sub-webs.
        /// </summary>
        private void ImportWeb(SPWeb parent, XElement element)
        {
            string name = (string)element.Attribute("Name");
            SPWeb web = name.Length == 0 ? parent : parent.FindChild(name) ?? parent.CreateChild(name, (string)element.Attribute("Title"),
                (string)element.Attribute("Description"), (uint)element.Attribute("Language"), (string)element.Attribute("Template"),
                (bool)element.Attribute("UniquePermissions"));
            Imported(SPDeploymentObjectType.Web, element, web.ServerRelativeUrl);
            foreach (XElement listElement in element.Elements("List"))
            {
                string title = (string)listElement.Attribute("Title");
                SPList list = web.Lists.Find(title);
                if (list == null)
                {
                    list = web.Lists[web.Lists.Add(title, (string)listElement.Attribute("Description"), new SPListTemplate((string)listElement.Attribute("Template"),
                        (string)listElement.Attribute("InternalName"), (SPListTemplateType)(int)listElement.Attribute("Type")))];
                }
                foreach (XElement item in listElement.Elements("ListItem"))
                    ImportItem(list, item);
            }
            foreach (XElement child in element.Elements("Web"))
                ImportWeb(web, child);
        }

        private void ImportItem(SPList list, XElement element)
        {
            SPListItem item = list.Items.Add();
            foreach (XElement field in element.Elements("Field"))
            {
                Type type = Type.GetType((string)field.Attribute("Type"));
                object value = field.Value;
                if (type != null && type.IsEnum)
                    value = Enum.Parse(type, field.Value);
                else if (type != null && typeof(IConvertible).IsAssignableFrom(type))
                    value = Convert.ChangeType(field.Value, type, CultureInfo.InvariantCulture);
                item[(string)field.Attribute("Name")] = value;
            }
            item.Update();
            Imported(SPDeploymentObjectType.ListItem, element, SPExport.ServerRelativeUrl(item));
        }

        private void Imported(SPDeploymentObjectType type, XElement element, string targetUrl)
        {
            if (ObjectImported != null)
                ObjectImported(this, new SPObjectImportedEventArgs(type, (string)element.Attribute("SourceUrl"), targetUrl));
        }
    }
}
