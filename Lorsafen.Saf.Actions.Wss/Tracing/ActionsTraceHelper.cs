namespace Lorsafen.Saf.Tracing
{
    using System.Diagnostics;

    /// <summary>
    /// The trace switch of the SharePoint actions' entities, "ActionsTrace", shared by the process.
    /// </summary>
    public static class ActionsTraceHelper
    {
        private static TraceSwitch traceSwitch = new TraceSwitch("ActionsTrace", "Trace switch for the Saf actions");

        public static TraceSwitch TraceSwitch
        {
            get { return traceSwitch; }
        }
    }
}
