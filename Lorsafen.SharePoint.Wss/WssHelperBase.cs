using System.Diagnostics;
using System.Xml;
using Lorsafen.SharePoint.Wss.Utilities;
using Lorsafen.Utils;

namespace Lorsafen.SharePoint.Wss
{
    /// <summary>
    /// Base of the WSS helpers: their trace switch, and the CAML helpers they call as Utils.
    /// </summary>
    public abstract class WssHelperBase
    {
        private static TraceSwitch traceSwitch = new TraceSwitch("WSSTrace", "Trace switch for the WSS helpers");

        public static TraceSwitch TraceSwitch
        {
            get { return traceSwitch; }
        }

        /// <summary>
        /// Checks a value for a property bag and returns it XML-serialised, as the bags hold it.
        /// </summary>
        protected static string ToPropertyValue<T>(string name, T propertyValue)
        {
            ValidationHelper.VerifyStringArgument(name, "name");
            ValidationHelper.VerifyObjectArgument(propertyValue, "propertyValue");
            ValidationHelper.VerifySerializableArgument(propertyValue, "propertyValue");
            return SerialisationHelper.Serialize<T>(propertyValue);
        }

        protected static class Utils
        {
            public static XmlNamespaceManager CreateCAMLNameSpaceMgr(XmlDocument doc)
            {
                return CAMLUtils.CreateCAMLNameSpaceMgr(doc);
            }
        }
    }
}
