namespace Lorsafen.SharePoint.Wss.Sites
{
    /// <summary>
    /// Helpers over site collections (WSSHelper.SPSite gives one); none is called yet.
    /// </summary>
    public class SPSiteHelper : WssHelperBase
    {
    }
}
