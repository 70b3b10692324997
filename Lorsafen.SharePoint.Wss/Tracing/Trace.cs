using Lorsafen.Utils;

namespace Lorsafen.SharePoint.Wss.Tracing
{
    /// <summary>
    /// Traces of the WSS helpers that call it without a class of their own, on the WSS trace switch.
    /// </summary>
    public static class Trace
    {
        private static readonly TraceHelper helper = new TraceHelper("Lorsafen.SharePoint.Wss", WssHelperBase.TraceSwitch);

        public static void TraceMethodStart(string methodName)
        {
            helper.TraceMethodStart(methodName);
        }

        public static void TraceMethodEnd(string methodName)
        {
            helper.TraceMethodEnd(methodName);
        }

        public static void TraceVerbose(string format, params object[] args)
        {
            helper.TraceVerbose(format, args);
        }

        public static void TraceWarning(string format, params object[] args)
        {
            helper.TraceWarning(format, args);
        }
    }
}
