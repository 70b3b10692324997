/*
 * Fills in the status and timing fields of progress reports. StartReport creates a new report of
 * type T and stamps its id, mode, name and start time. FinishReport later sets the status and end
 * time on that same report and returns it as T. Both times come from DateTime.Now, which is local
 * time.
 */
using System;
using Lorsafen.Utils;
using Lorsafen.Saf.Tracing;
using Lorsafen.Saf.Engine;
using Lorsafen.Saf.Engine.Report;

namespace Lorsafen.Saf.Utilities
{
    public class ProgressReportUtils
    {
        private static TraceHelper trace;
        protected static TraceHelper Trace
        {
            get
            {
                // The trace helper is created on first use and then cached in the static field for
                // every later call.
                if (trace == null)
                    trace = new SafTraceHelper(typeof(ProgressReportUtils).ToString());
                return trace;
            }
        }

        /// <summary>
        /// Finishes the report.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="report">The report.</param>
        /// <param name="status">The status.</param>
        /// <returns></returns>
        public static T FinishReport<T>(IProgressReport report, ProcessStatus status)
        {
            Trace.TraceMethodStart("ProgressReportUtils.FinishReport()");
            report.Status = status;
            report.EndDateTime = DateTime.Now;
            Trace.TraceMethodEnd("ProgressReportUtils.FinishReport()");
            // FinishReport places no constraint on T, so this cast throws InvalidCastException
            // when the report is not actually of type T.
            return (T)report;
        }

        /// <summary>
        /// Creates the report.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="mode">The mode.</param>
        /// <param name="actionName">Name of the action.</param>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public static T StartReport<T>(ProcessMode mode, string actionName, Guid id) where T : IProgressReport, new()
        {
            Trace.TraceMethodStart("ProgressReportUtils.CreateReport()");
            // The new() constraint allows T to be created directly, and setting the fields through
            // IProgressReport needs nothing beyond the interface's members.
            IProgressReport report = new T();
            report.Id = id;
            report.Mode = mode;
            report.Name = actionName;
            report.StartDateTime = DateTime.Now;
            Trace.TraceMethodEnd("ProgressReportUtils.CreateReport()");
            return (T)report;
        }
    }
}
