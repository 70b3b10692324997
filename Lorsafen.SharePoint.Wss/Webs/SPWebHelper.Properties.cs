using Microsoft.SharePoint;
using Lorsafen.Utils;

namespace Lorsafen.SharePoint.Wss.Webs
{
    /// <summary>
    /// Helpers over webs: the web's property bag.
    /// </summary>
    public partial class SPWebHelper : WssHelperBase
    {
        /// <summary>
        /// Adds the value, XML-serialised, to the web's property bag or replaces the one there.
        /// </summary>
        public static void AddProperty<T>(SPWeb web, string name, T propertyValue)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPWebHelper", "AddProperty");

            ValidationHelper.VerifyObjectArgument(web, "web");

            web.AllProperties[name] = ToPropertyValue(name, propertyValue);
            web.Update();

            TraceHelper.TraceMethodEnd(TraceSwitch, "SPWebHelper", "AddProperty");
        }
    }
}
