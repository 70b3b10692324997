using Lorsafen.SharePoint.Wss;
using Lorsafen.Utils;
using Microsoft.SharePoint;

namespace Lorsafen.Sharepoint.WSS.ContentTypes
{
    /// <summary>
    /// Helpers over a web's content types.
    /// </summary>
    public partial class SPContentTypeHelper : WssHelperBase
    {
        /// <summary>
        /// The ID of the web's content type of that name; an empty ID, which names no content type,
        /// when there is none.
        /// </summary>
        public static SPContentTypeId GetContentTypeIdFromName(SPWeb web, string name)
        {
            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyStringArgument(name, "name");

            foreach (SPContentType contentType in web.ContentTypes)
            {
                if (contentType.Name == name)
                    return contentType.Id;
            }
            return new SPContentTypeId();
        }
    }
}
