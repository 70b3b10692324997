namespace Lorsafen.SharePoint.Wss.Security
{
    /// <summary>
    /// Holds the Lorsafen.SharePoint.Wss.Security namespace, which callers import but take no
    /// member from (SecurityHelper is left out of the build).
    /// </summary>
    public static class SecurityNamespace
    {
    }
}
