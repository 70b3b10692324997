// Stand-in for Microsoft.SharePoint.Deployment.SPExport and its settings (stubs/): writes the objects
// it is given (webs with their lists, items and sub-webs, or single items with their field values) to
// one XML package file, FileLocation\BaseFileName, that SPImport reads back. Compression, versions,
// security and the log are not written: the in-memory farm holds none of them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Deployment
{
    public class SPExportSettings
    {
        private readonly SPExportObjectCollection exportObjects = new SPExportObjectCollection();

        /// <summary>The URL of the web the export runs from; the objects are looked up in its site collection.</summary>
        public string SiteUrl { get; set; }

        public SPExportMethodType ExportMethod { get; set; }

        public string FileLocation { get; set; }

        public bool FileCompression { get; set; }

        public string BaseFileName { get; set; }

        public int FileMaxSize { get; set; }

        /// <summary>Without it, a package file already there stops the export.</summary>
        public bool OverwriteExistingDataFile { get; set; }

        public string LogFilePath { get; set; }

        public bool HaltOnWarning { get; set; }

        public bool HaltOnNonfatalError { get; set; }

        public bool ExcludeDependencies { get; set; }

        public SPIncludeVersions IncludeVersions { get; set; }

        public SPIncludeSecurity IncludeSecurity { get; set; }

        public SPExportObjectCollection ExportObjects
        {
            get { return exportObjects; }
        }
    }

    /// <summary>
    /// An object to export: a web by its ID or a list item by its UniqueId.
    /// </summary>
    public class SPExportObject
    {
        public Guid Id { get; set; }

        public SPDeploymentObjectType Type { get; set; }

        public SPIncludeDescendants IncludeDescendants { get; set; }
    }

    public class SPExportObjectCollection : IEnumerable
    {
        private readonly List<SPExportObject> objects = new List<SPExportObject>();

        internal SPExportObjectCollection()
        {
        }

        public void Add(SPExportObject exportObject)
        {
            objects.Add(exportObject);
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class SPExport
    {
        private readonly SPExportSettings settings;

        public SPExport(SPExportSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Writes each export object as a root object of the package.
        /// </summary>
        public void Run()
        {
            string file = Path.Combine(settings.FileLocation, settings.BaseFileName);
            if (File.Exists(file) && !settings.OverwriteExistingDataFile)
                throw new IOException("The package file '" + file + "' already exists.");
            List<SPWeb> webs = new SPSite(settings.SiteUrl).RootWeb.AllWebs().ToList();
            XElement package = new XElement("Package", new XAttribute("SourceUrl", settings.SiteUrl));
            foreach (SPExportObject exportObject in settings.ExportObjects)
            {
                if (exportObject.Type == SPDeploymentObjectType.Web)
                {
                    package.Add(Web(Find(webs, w => w.ID == exportObject.Id, exportObject.Id), exportObject.IncludeDescendants));
                    continue;
                }
                SPListItem item = Find(webs.SelectMany(w => w.Lists.Cast<SPList>()).SelectMany(l => l.Items.Cast<SPListItem>()),
                    i => i.UniqueId == exportObject.Id, exportObject.Id);
                package.Add(Item(item, new XAttribute("ParentUrl", item.ParentList.RootFolder.Url)));
            }
            Directory.CreateDirectory(settings.FileLocation);
            package.Save(file);
        }

        private static T Find<T>(IEnumerable<T> objects, Func<T, bool> match, Guid id)
        {
            foreach (T found in objects.Where(match))
                return found;
            throw new ArgumentException("There is no " + typeof(T).Name + " of the ID " + id + " in the site collection.");
        }

        private static XElement Web(SPWeb web, SPIncludeDescendants descendants)
        {
            XElement element = new XElement("Web", new XAttribute("SourceUrl", web.ServerRelativeUrl), new XAttribute("Name", web.Name),
                new XAttribute("Title", web.Title ?? string.Empty), new XAttribute("Description", web.Description ?? string.Empty),
                new XAttribute("Language", web.Language), new XAttribute("Template", web.WebTemplate ?? string.Empty),
                new XAttribute("UniquePermissions", web.HasUniqueRoleAssignments));
            if (descendants == SPIncludeDescendants.None)
                return element;
            foreach (SPList list in web.Lists)
            {
                element.Add(new XElement("List", new XAttribute("Title", list.Title), new XAttribute("Description", list.Description ?? string.Empty),
                    new XAttribute("Template", list.Template.Name), new XAttribute("InternalName", list.Template.InternalName),
                    new XAttribute("Type", (int)list.BaseTemplate), list.Items.Cast<SPListItem>().Select(i => Item(i, null))));
            }
            if (descendants == SPIncludeDescendants.All)
                element.Add(web.Webs.Select(w => Web(w, descendants)));
            return element;
        }

        /// <summary>
        /// The item with its field values, each with its type's name so that the import gives it back.
        /// </summary>
        private static XElement Item(SPListItem item, XAttribute parentUrl)
        {
            XElement element = new XElement("ListItem", new XAttribute("SourceUrl", ServerRelativeUrl(item)), parentUrl);
            foreach (DictionaryEntry value in item.Values)
            {
                if (value.Value != null)
                    element.Add(new XElement("Field", new XAttribute("Name", value.Key), new XAttribute("Type", value.Value.GetType().FullName),
                        Convert.ToString(value.Value, CultureInfo.InvariantCulture)));
            }
            return element;
        }

        internal static string ServerRelativeUrl(SPListItem item)
        {
            return item.ParentList.ParentWeb.ServerRelativeUrl.TrimEnd('/') + "/" + item.Url;
        }
    }
}
