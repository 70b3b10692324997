using System.Diagnostics;

namespace Lorsafen.SharePoint.Moss
{
    /// <summary>
    /// Base of the MOSS helpers: the trace switch their static methods write through.
    /// </summary>
    public abstract class MossHelperBase
    {
        private static readonly TraceSwitch traceSwitch = new TraceSwitch("MOSSTrace", "Trace switch for the MOSS helpers");

        protected static TraceSwitch TraceSwitch
        {
            get { return traceSwitch; }
        }
    }
}
