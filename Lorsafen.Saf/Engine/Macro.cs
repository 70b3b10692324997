/*
 * Runs a numbered set of actions against one context and gathers their reports into one macro
 * report, whose status is the worst status seen. The constructor keys each action by its list
 * position and links it back to the macro. Run sorts those keys, ascending for Do and descending
 * for Undo, and calls each action in turn. A failing action gets a built failure report. If that
 * action is marked to stop, the run ends there, and a Do run with AutoUndo then undoes the
 * completed actions, newest first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lorsafen.Saf.Engine.DynamicVariables;
using Lorsafen.Saf.Engine.Report;
using Lorsafen.Saf.Tracing;
using Lorsafen.Saf.Utilities;

namespace Lorsafen.Saf.Engine
{
    /// <summary>
    /// A macro: its actions, keyed by their position. Do runs them in ascending key order, Undo in
    /// descending order.
    /// </summary>
    public class Macro : IMacro
    {
        private readonly Guid templateId;
        /// <summary>
        /// A new id is made for each Macro object, unlike the template id passed in, so two loads
        /// of one file report different instance ids.
        /// </summary>
        private readonly Guid instanceId = Guid.NewGuid();
        private readonly Dictionary<int, IAction> actions = new Dictionary<int, IAction>();
        private SafContext context;
        private SafTraceHelper trace;

        public Macro(Guid id, IList<IAction> actions)
        {
            templateId = id;
            // Each action's Index and dictionary key are its list position, so list order fixes
            // run order.
            for (int i = 0; i < actions.Count; i++)
            {
                actions[i].Index = i;
                actions[i].Macro = this;
                this.actions.Add(i, actions[i]);
            }
            trace = new SafTraceHelper(this);
        }

        /// <summary>
        /// When a Do run is stopped by an action's exception, the actions that ran before it are
        /// undone in reverse order.
        /// </summary>
        public bool AutoUndo { get; set; }

        public Guid TemplateID
        {
            get { return templateId; }
        }

        public Guid InstanceID
        {
            get { return instanceId; }
        }

        public SafContext Context
        {
            get { return context; }
        }

        public IDictionary<int, IAction> Actions
        {
            get { return actions; }
        }

        public IAction this[int index]
        {
            get { return actions[index]; }
        }

        /// <summary>
        /// Set by the engine that loaded the macro; it holds the published variables.
        /// </summary>
        internal DynamicVariableResolver Resolver { get; set; }

        public MacroReport Do(SafContext context)
        {
            return Run(context, ProcessMode.Do);
        }

        public MacroReport Undo(SafContext context)
        {
            return Run(context, ProcessMode.Undo);
        }

        public object GetDynamicVariable(string variableName)
        {
            // Returns null both when no resolver is set and when the name is not published.
            object value;
            if (Resolver != null && Resolver.PublishedVariables.TryGetValue(variableName, out value))
                return value;
            return null;
        }

        private MacroReport Run(SafContext context, ProcessMode mode)
        {
            // UndoDone reads the context from this field.
            this.context = context;
            MacroReport report = ProgressReportUtils.StartReport<MacroReport>(mode, templateId.ToString("B"), instanceId);
            report.AssemblyName = GetType().Assembly.FullName;
            report.TypeName = GetType().FullName;
            // The status starts at Success and Add only raises it, so one Error among Successes
            // leaves the macro at Error.
            report.Status = ProcessStatus.Success;

            List<int> keys = new List<int>(actions.Keys);
            keys.Sort();
            if (mode == ProcessMode.Undo)
                keys.Reverse();

            List<IAction> done = new List<IAction>();
            foreach (int key in keys)
            {
                IAction action = actions[key];
                try
                {
                    // A returned report that is not an ActionReport fails the cast inside the try
                    // and is handled like a thrown exception.
                    report.Add((ActionReport)(mode == ProcessMode.Do ? action.Do(context) : action.Undo(context)));
                    // Only finished actions are listed, so AutoUndo never undoes the action that
                    // failed.
                    done.Add(action);
                }
                catch (Exception ex)
                {
                    trace.TraceException(mode.ToString(), ex);
                    // Without the stop flag, the failure is recorded as Error and the loop
                    // continues.
                    bool stop = mode == ProcessMode.Do ? action.StopOnDoException : action.StopOnUndoException;
                    report.Add(FailedReport(action, mode, stop ? ProcessStatus.Stop : ProcessStatus.Error));
                    if (stop)
                    {
                        // For example, with actions 0, 1 and 2 and a stopping failure at 2,
                        // actions 1 and then 0 are undone, and their reports are added to this
                        // one.
                        if (mode == ProcessMode.Do && AutoUndo)
                            UndoDone(done, report);
                        break;
                    }
                }
            }

            return ProgressReportUtils.FinishReport<MacroReport>(report, report.Status);
        }

        private void UndoDone(List<IAction> done, MacroReport report)
        {
            // An undo failure is recorded as Error and the loop continues, so one failing undo
            // does not stop the others.
            for (int i = done.Count - 1; i >= 0; i--)
            {
                try
                {
                    report.Add((ActionReport)done[i].Undo(context));
                }
                catch (Exception ex)
                {
                    trace.TraceException("AutoUndo", ex);
                    report.Add(FailedReport(done[i], ProcessMode.Undo, ProcessStatus.Error));
                }
            }
        }

        private static ActionReport FailedReport(IAction action, ProcessMode mode, ProcessStatus status)
        {
            // The action's own report is lost with the exception, so one is built from the
            // action's name, ID and type.
            ActionReport failed = ProgressReportUtils.StartReport<ActionReport>(mode, action.Name, action.ID);
            failed.TypeName = action.GetType().FullName;
            failed.AssemblyName = action.GetType().Assembly.FullName;
            return ProgressReportUtils.FinishReport<ActionReport>(failed, status);
        }
    }

    /// <summary>
    /// The entities an action runs over; a macro hands it by reference to an action's EntityList.
    /// </summary>
    public class Entities : List<EntityBase>
    {
        public Entities(IList entities)
        {
            // Every element must be an EntityBase; any other type throws InvalidCastException in
            // this loop.
            foreach (EntityBase entity in entities)
                Add(entity);
        }
    }
}
