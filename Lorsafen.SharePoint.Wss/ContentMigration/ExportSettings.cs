using System;

namespace Lorsafen.SharePoint.Wss.ContentMigration
{
    /// <summary>
    /// Where and how an export writes its content migration package (macros set it on an entity).
    /// </summary>
    [Serializable]
    public class ExportSettings
    {
        /// <summary>The folder the package is written to.</summary>
        public string FileLocation { get; set; }

        /// <summary>The package's file name.</summary>
        public string BaseFileName { get; set; }

        public bool FileCompression { get; set; }

        public int FileMaxSize { get; set; }

        /// <summary>Whether a package of that name already there is replaced.</summary>
        public bool OverwriteExistingDataFile { get; set; }

        public string LogFilePath { get; set; }

        /// <summary>Read by web exports only: list and item exports always leave dependencies out.</summary>
        public bool IncludeDependencies { get; set; }

        public bool IncludeVersions { get; set; }

        public bool IncludeSecurity { get; set; }
    }
}
