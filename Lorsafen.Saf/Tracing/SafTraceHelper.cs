/*
 * Provides the Saf engine's tracing helper. Both constructors pass one static TraceSwitch named
 * "SAFTrace" to the base TraceHelper, and the static TraceSwitch property exposes that same
 * switch.
 */
namespace Lorsafen.Saf.Tracing
{
    using System.Diagnostics;

    using Lorsafen.Utils;

    public class SafTraceHelper : TraceHelper	
    {
        public SafTraceHelper(string ownerClassName) : base(ownerClassName, traceSwitch)
        {
        }

        public SafTraceHelper(object OwnerClass) : base(OwnerClass, traceSwitch)
        {        
        }

        public static TraceSwitch TraceSwitch
        {
            get { return SafTraceHelper.traceSwitch; }
        }

        #region Variables
        private static TraceSwitch traceSwitch = new TraceSwitch("SAFTrace", "Trace switch for the the Saf engine");
        #endregion
    }
}
