namespace Lorsafen.Saf.Adapters
{
    using Lorsafen.Saf.Engine;
    using Lorsafen.Saf.Engine.Report;
    using Lorsafen.Saf.Tracing;

    /// <summary>
    /// Base of the ways a macro reaches the engine: an adapter names the target site, the mode and
    /// the macro, and runs it.
    /// </summary>
    public abstract class AdapterBase
    {
        private string targetUrl;

        /// <summary>
        /// URL of the SharePoint web the macro runs against.
        /// </summary>
        public string TargetUrl
        {
            get { return targetUrl; }
            set { targetUrl = value; }
        }

        public abstract ProcessMode Mode { get; set; }

        public abstract string AdapterName { get; }

        protected abstract string GetMacroName();

        protected abstract IMacro GetMacro(SafContext ctx);

        /// <summary>
        /// Adds the adapter's own properties to the context; they fill the macro's placeholders.
        /// </summary>
        protected abstract void AddProperties(SafContext ctx);

        /// <summary>
        /// Opens the context on the target URL, loads the macro and runs it in the adapter's mode.
        /// </summary>
        protected MacroReport ExecuteMacro()
        {
            SafTraceHelper trace = new SafTraceHelper(this);
            trace.TraceInfo("{0}: running '{1}' ({2}) against {3}", AdapterName, GetMacroName(), Mode, TargetUrl);

            using (SafContext ctx = new SafContext(TargetUrl))
            {
                // The web's URL fills ${CurrentWeb.Url} in any macro; adapters add their own.
                ctx.ActionProperties["CurrentWeb.Url"] = ctx.Web.Url;
                AddProperties(ctx);
                IMacro macro = GetMacro(ctx);
                return Mode == ProcessMode.Undo ? macro.Undo(ctx) : macro.Do(ctx);
            }
        }
    }
}
