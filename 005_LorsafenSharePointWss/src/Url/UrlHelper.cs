namespace Lorsafen.SharePoint.Wss.Url
{
    /// <summary>
    /// Holds the Lorsafen.SharePoint.Wss.Url namespace, which callers import but take no member from.
    /// </summary>
    public static class UrlHelper
    {
    }
}
