namespace Lorsafen.SharePoint.Moss.Search
{
    /// <summary>
    /// The kind of a scope rule; it decides which fields of SearchRule apply. The XML names the
    /// member.
    /// </summary>
    public enum RuleType
    {
        AllContentSearch,
        PropertyQuerySearch,
        UrlSearch
    }
}
