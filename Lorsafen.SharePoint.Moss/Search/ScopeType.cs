namespace Lorsafen.SharePoint.Moss.Search
{
    /// <summary>
    /// Where a scope lives: owned by the site collection, or shared by the shared services
    /// provider. The XML names the member.
    /// </summary>
    public enum ScopeType
    {
        Site,
        Shared
    }
}
