using System;
using System.Collections.Generic;

namespace Lorsafen.Saf.Engine.Report
{
    /// <summary>
    /// The report of a macro's run: one report per action, and the worst of their statuses.
    /// </summary>
    public class MacroReport : ActionReport
    {
        private List<ActionReport> actionReports = new List<ActionReport>();

        public List<ActionReport> ActionReports
        {
            get { return actionReports; }
            set { actionReports = value; }
        }

        /// <summary>
        /// Adds an action's report and keeps the macro's status at the worst one seen.
        /// </summary>
        public void Add(ActionReport report)
        {
            actionReports.Add(report);
            Status = Worst(Status, report.Status);
        }

        /// <summary>
        /// Statuses increase with severity, so the worst is the highest.
        /// </summary>
        public static ProcessStatus Worst(ProcessStatus first, ProcessStatus second)
        {
            return first > second ? first : second;
        }
    }
}
