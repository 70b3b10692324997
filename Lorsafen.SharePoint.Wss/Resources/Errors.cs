namespace Lorsafen.SharePoint.Wss.Resources
{
    /// <summary>
    /// Texts of the errors the WSS helpers raise.
    /// </summary>
    public static class Errors
    {
        /// <summary>
        /// {0}: the list's name; {1}: the web's URL.
        /// </summary>
        public static string ListNotFoundInWeb
        {
            get { return "The list '{0}' cannot be found in the web '{1}'."; }
        }
    }
}
