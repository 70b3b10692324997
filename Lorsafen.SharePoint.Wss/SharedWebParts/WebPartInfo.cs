using System;

namespace Lorsafen.SharePoint.SharedWebParts.Entities
{
    /// <summary>
    /// Describes a web part to add to a page: its class and, optionally, its ID and title.
    /// </summary>
    [Serializable]
    public class WebPartInfo
    {
        /// <summary>
        /// The web part's class, by its assembly-qualified name.
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// The web part's ID on the page; the page gives one ("g_" and a GUID) when empty.
        /// </summary>
        public string ID { get; set; }

        public string Title { get; set; }
    }
}
