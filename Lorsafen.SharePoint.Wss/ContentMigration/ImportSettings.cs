using System;

namespace Lorsafen.SharePoint.Wss.ContentMigration
{
    /// <summary>
    /// Where an import reads its content migration package from, and how (macros set it on an entity).
    /// </summary>
    [Serializable]
    public class ImportSettings
    {
        /// <summary>The folder the package is read from.</summary>
        public string FileLocation { get; set; }

        /// <summary>The package's file name.</summary>
        public string BaseFileName { get; set; }

        public bool FileCompression { get; set; }

        public bool RetainObjectIdentity { get; set; }

        public string LogFilePath { get; set; }

        public bool IgnoreWebParts { get; set; }

        public bool IncludeSecurity { get; set; }

        /// <summary>Read by list and web imports: imported items' internal links are made server-relative.</summary>
        public bool MakeInternalLinksRelative { get; set; }
    }
}
