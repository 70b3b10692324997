using Microsoft.SharePoint;
using Lorsafen.Utils;

namespace Lorsafen.SharePoint.Wss.Lists
{
    /// <summary>
    /// Finds list items.
    /// </summary>
    public class SPListItemHelper : WssHelperBase
    {
        /// <summary>
        /// The list's item of that ID, or null when there is none.
        /// </summary>
        public static SPListItem GetListItem(SPWeb web, SPList list, int itemId)
        {
            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyObjectArgument(list, "list");
            foreach (SPListItem item in list.Items)
            {
                if (item.ID == itemId)
                    return item;
            }
            return null;
        }
    }
}
