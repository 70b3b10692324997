using System.Diagnostics;
using System.Xml;
using Lorsafen.SharePoint.Wss.Utilities;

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

        protected static class Utils
        {
            public static XmlNamespaceManager CreateCAMLNameSpaceMgr(XmlDocument doc)
            {
                return CAMLUtils.CreateCAMLNameSpaceMgr(doc);
            }
        }
    }
}
