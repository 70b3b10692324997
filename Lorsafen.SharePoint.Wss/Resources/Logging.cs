namespace Lorsafen.SharePoint.Wss.Resources
{
    /// <summary>
    /// Texts the WSS helpers write to the trace.
    /// </summary>
    public static class Logging
    {
        /// <summary>
        /// {0}: the link's absolute URL; {1}: its server-relative URL.
        /// </summary>
        public static string UrlReplacing
        {
            get { return "Replacing the link '{0}' with '{1}'."; }
        }
    }
}
