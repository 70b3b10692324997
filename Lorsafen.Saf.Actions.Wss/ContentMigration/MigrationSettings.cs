using System;
using Lorsafen.Saf.Engine;
using Lorsafen.SharePoint.Wss.ContentMigration;

namespace Lorsafen.Saf.Actions.Wss.ContentMigration
{
    /// <summary>
    /// Entity for ExportList: the list of the web at SiteUrl whose items are exported.
    /// </summary>
    [Serializable]
    public class ListExportSettings : WSSEntityBase
    {
        public string ListName { get; set; }

        public ExportSettings ExportSettings { get; set; }
    }

    /// <summary>
    /// Entity for ExportListItem: one item, by ID, of a list of the web at SiteUrl.
    /// </summary>
    [Serializable]
    public class ListItemExportSettings : WSSEntityBase
    {
        public string ListName { get; set; }

        public int ListItemId { get; set; }

        public ExportSettings ExportSettings { get; set; }
    }

    /// <summary>
    /// Entity for ExportWeb: the web at SiteUrl, with its sub-webs unless IgnoreSubWebs is set.
    /// </summary>
    [Serializable]
    public class WebExportSettings : WSSEntityBase
    {
        public bool IgnoreSubWebs { get; set; }

        public ExportSettings ExportSettings { get; set; }
    }

    /// <summary>
    /// Entity for ImportListItem: the list of the web at SiteUrl that receives a package's items.
    /// </summary>
    [Serializable]
    public class ListItemImportSettings : WSSEntityBase
    {
        public string ListName { get; set; }

        public ImportSettings ImportSettings { get; set; }
    }
}
