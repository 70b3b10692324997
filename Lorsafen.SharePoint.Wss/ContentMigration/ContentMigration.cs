#region include
using System;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Web;
using System.Web.Hosting;
using System.Web.Configuration;
using Microsoft.Win32;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.WebControls;
using System.Diagnostics.CodeAnalysis;
using Lorsafen.Utils;
#endregion

namespace Lorsafen.SharePoint.Wss.ContentMigration
{
    /// <summary>
    /// Container for storing the names of SharePoint Lists that will be exported
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Scope="type", Target="Lorsafen.SharePoint.Wss.ContentMigration.ExportList")]
    public class ExportList
    {
        #region Internal member variables
		private string listName;
        #endregion

        #region Properties
        /// <summary>
        /// The attribute name is part of the configuration file format. Renaming it breaks existing
        /// files.
        /// </summary>
        [XmlAttribute("ListName")]
        public string ListName
        {
            get { return listName; }
            set { listName = value; }
        }
        #endregion

        #region Constructor
        public ExportList(string listName)
        {
            this.listName = listName;
        }
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. ListName stays null until it is
        /// set from the attribute.
        /// </summary>
        public ExportList()
        {
        }
        #endregion
    }

    /// <summary>
    /// Container for storing the names of SharePoint Lists that will be exported
    /// </summary>
    public class ExportListCollection : List<ExportList>
    {
    }

    /// <summary>
    /// Container for storing the names of SharePoint Lists that will be imported 
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Scope="type", Target="Lorsafen.SharePoint.Wss.ContentMigration.ImportList")]
    public class ImportList
    {
        #region Internal member variables
        private string sourceList;
        private string destinationList;
        private UrlReplaceCollection urlReplacements;
        #endregion

        #region Properites

        /// <summary>
        /// These attribute names are read from existing configuration files, so they must stay
        /// unchanged.
        /// </summary>
        [XmlAttribute("DestinationList")]
        public string DestinationList
        {
            get { return destinationList; }
            set { destinationList = value; }
        }
        [XmlAttribute("SourceList")]
        public string SourceList
        {
            get { return sourceList; }
            set { sourceList = value; }
        }
        /// <summary>
        /// Serialized as a child element rather than an attribute. It may be null for lists that
        /// need no address rewriting.
        /// </summary>
        public UrlReplaceCollection UrlReplacements
        {
            get { return urlReplacements; }
            set { urlReplacements = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// UrlReplacements is not set here and stays null until it is assigned.
        /// </summary>
        public ImportList(string sourceList, string destinationList)
        {
            this.sourceList = sourceList;
            this.destinationList = destinationList;
        }
        /// <summary>
        /// XmlSerializer uses this parameterless constructor, then fills the properties from
        /// attributes and elements.
        /// </summary>
        public ImportList()
        {
        }
        #endregion
    }

    /// <summary>
    /// Container for storing the names of SharePoint Lists that will be imported 
    /// </summary>
    public class ImportListDictionary : Dictionary<string, ImportList>
    {
        /// <summary>
        /// Gets the name of the destination list for the specified source list.
        /// </summary>
        /// <param name="sourceList">The source list.</param>
        public string GetDestinationListName(string sourceList)
        {
            ImportList list;

            // The name is lower-cased before lookup, so entries must be stored under lower-case
            // keys to be found here. A null name throws a NullReferenceException rather than
            // returning null. When no entry matches, null is returned.
            if (TryGetValue(sourceList.ToLower(), out list))
                return list.DestinationList;
            else
                return null;
        }
        public UrlReplaceCollection GetUrlReplaceCollection(string srcListName)
        {
            ImportList list;

            // The name is looked up exactly as given, with no lower-casing, so it must match the
            // stored key's case. Null is returned when there is no entry, or when the entry has no
            // replacements set.
            if (TryGetValue(srcListName, out list))
                return list.UrlReplacements;
            else
                return null;
        }
    }

    /// <summary>
    /// Container for storing the names of SharePoint Lists that will be imported
    /// </summary>
    public class ImportListCollection : List<ImportList>
    {
    }
}
