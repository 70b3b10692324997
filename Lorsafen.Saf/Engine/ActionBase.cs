/*
 * Runs one action in Do or Undo mode over its entities and returns an ActionReport. Do and Undo
 * each pick their direction's disable flag, condition and stop flag and hand them to Run. Run
 * starts the report and skips when disabled; otherwise it takes each entity in turn through the
 * refresh delegate, a cast to T, IsValid and then DoAction or UndoAction. Subclasses supply
 * DoAction and may override UndoAction and IsValid, using the Validate helpers to add errors. The
 * TraceHelper is created on first use and kept for the instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Lorsafen.Saf.Engine.Report;
using Lorsafen.Saf.Exceptions;
using Lorsafen.Saf.Tracing;
using Lorsafen.Saf.Utilities;
using Lorsafen.Utils;

namespace Lorsafen.Saf.Engine
{
    /// <summary>
    /// Base of every action: runs DoAction or UndoAction over each entity of EntityList, after
    /// refreshing its dynamic variables and checking it with IsValid, and reports the worst status.
    /// </summary>
    public abstract class ActionBase<T> : IAction where T : EntityBase
    {
        /// <summary>
        /// Set from outside. While it is null, Run refreshes nothing and uses the entities as they
        /// stand.
        /// </summary>
        private RefreshDynamicVariablesDelegate refreshDynamicVariables;
        private TraceHelper trace;
        /// <summary>
        /// Both conditions start true, so an action runs unless something sets one of them to
        /// false.
        /// </summary>
        private bool doCondition = true;
        private bool undoCondition = true;

        #region IAction Members

        public RefreshDynamicVariablesDelegate RefreshDynamicVariables
        {
            set { refreshDynamicVariables = value; }
        }

        /// <summary>
        /// When true, the first exception from an entity leaves Do at once, and the report is never
        /// finished.
        /// </summary>
        public bool StopOnDoException { get; set; }

        public bool StopOnUndoException { get; set; }

        public bool DisableDo { get; set; }

        public bool DisableUndo { get; set; }

        public Guid ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Part of GetUniqueKey, so a different Index between Do and Undo gives different keys.
        /// </summary>
        public int Index { get; set; }

        public bool DoCondition
        {
            get { return doCondition; }
            set { doCondition = value; }
        }

        public bool UndoCondition
        {
            get { return undoCondition; }
            set { undoCondition = value; }
        }

        /// <summary>
        /// Sets the conditions of both directions.
        /// </summary>
        public bool Condition
        {
            // Write-only. Setting it to false skips both Do and Undo through their conditions.
            set { doCondition = undoCondition = value; }
        }

        public IMacro Macro { get; set; }

        public EntityBase[] EntityList { get; set; }

        public virtual IProgressReport Do(SafContext context)
        {
            // Skipped when disabled or when DoCondition is false. For example, DoCondition false
            // gives a Skip report even with an empty EntityList.
            return Run(context, ProcessMode.Do, DisableDo || !DoCondition, StopOnDoException);
        }

        public virtual IProgressReport Undo(SafContext context)
        {
            // Mirrors Do, using the undo flags.
            return Run(context, ProcessMode.Undo, DisableUndo || !UndoCondition, StopOnUndoException);
        }

        #endregion

        /// <summary>
        /// The switch of the engine's tracing.
        /// </summary>
        public static TraceSwitch TraceSwitch
        {
            get { return SafTraceHelper.TraceSwitch; }
        }

        protected TraceHelper Trace
        {
            get
            {
                if (trace == null)
                    trace = new SafTraceHelper(this);
                return trace;
            }
        }

        protected abstract ProcessStatus DoAction(SafContext context, T entity);

        /// <summary>
        /// Actions without an undo leave the entity as it is.
        /// </summary>
        protected virtual ProcessStatus UndoAction(SafContext context, T entity)
        {
            return ProcessStatus.Success;
        }

        /// <summary>
        /// Appends to errors what is wrong with the entity; runs before DoAction or UndoAction on
        /// the same instance, so it may also fill in defaults.
        /// </summary>
        protected virtual bool IsValid(SafContext context, T entity, ref List<ValidationError> errors, ProcessMode mode)
        {
            return true;
        }

        /// <summary>
        /// A key that stays the same for this action and entity across a Do run and a later Undo
        /// run of the same macro.
        /// </summary>
        protected string GetUniqueKey(T entity)
        {
            Guid macroId = Macro == null ? Guid.Empty : Macro.TemplateID;
            int position = EntityList == null ? -1 : Array.IndexOf(EntityList, entity);
            // For example, a macro TemplateID in N format (32 hex digits), Index 2, type MyAction
            // and the first entity in the list give "<hex>_2_MyAction_0". An entity that
            // Array.IndexOf does not find gets -1. The key depends on the entity's place in
            // EntityList, so reordering entities between Do and Undo changes it.
            return string.Format("{0}_{1}_{2}_{3}", macroId.ToString("N"), Index, GetType().Name, position);
        }

        protected void ValidateStringForNull(string value, string name, ref List<ValidationError> errors)
        {
            // An empty string counts as missing, just like null.
            if (string.IsNullOrEmpty(value))
                errors.Add(new ValidationError(name, "A value is required."));
        }

        protected void ValidateObjectForNull(object value, string name, ref List<ValidationError> errors)
        {
            if (value == null)
                errors.Add(new ValidationError(name, "A value is required."));
        }

        protected void ValidateNullable<TV>(TV? value, string name, ref List<ValidationError> errors) where TV : struct
        {
            if (!value.HasValue)
                errors.Add(new ValidationError(name, "A value is required."));
        }

        protected void ValidateIntForZero(int value, string name, ref List<ValidationError> errors)
        {
            // Only zero is rejected; negative values pass.
            if (value == 0)
                errors.Add(new ValidationError(name, "The value must not be zero."));
        }

        private IProgressReport Run(SafContext context, ProcessMode mode, bool disabled, bool stopOnException)
        {
            // The report is started and stamped with the assembly and type before the disabled
            // check, so a skipped action reports them too.
            ActionReport report = ProgressReportUtils.StartReport<ActionReport>(mode, Name, ID);
            report.AssemblyName = GetType().Assembly.FullName;
            report.TypeName = GetType().FullName;

            if (disabled)
                return ProgressReportUtils.FinishReport<ActionReport>(report, ProcessStatus.Skip);

            // Reached only when the action is enabled. An action with no entities throws rather
            // than reporting Success.
            if (EntityList == null || EntityList.Length == 0)
                throw new ActionNoEntityRunException(string.Format("The action '{0}' has no entity to run.", Name ?? GetType().Name));

            ProcessStatus status = ProcessStatus.Success;
            // One list serves the whole run and is handed by reference to each IsValid call.
            List<ValidationError> errors = new List<ValidationError>();

            foreach (EntityBase item in EntityList)
            {
                ProcessStatus entityStatus;
                try
                {
                    if (refreshDynamicVariables != null)
                    {
                        // The action is refreshed before the entity, and both before the cast and
                        // IsValid, so validation and the step see current values.
                        refreshDynamicVariables(this);
                        refreshDynamicVariables(item);
                    }

                    // An entity of another type throws InvalidCastException here, which the catch
                    // turns into Error.
                    T entity = (T)item;
                    if (!IsValid(context, entity, ref errors, mode))
                    {
                        Trace.TraceWarning("Invalid entity: {0}", string.Join("; ", errors.ConvertAll(e => e.ToString()).ToArray()));
                        // An invalid entity is not run, and the loop goes on to the next one.
                        entityStatus = ProcessStatus.Invalid;
                    }
                    else if (mode == ProcessMode.Do)
                    {
                        entityStatus = DoAction(context, entity);
                    }
                    else
                    {
                        entityStatus = UndoAction(context, entity);
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceException(mode.ToString(), ex);
                    // The exception is rethrown as is when this direction stops on exceptions, and
                    // the report is then never finished.
                    if (stopOnException)
                        throw;
                    // Otherwise the entity counts as Error and the remaining entities still run.
                    entityStatus = ProcessStatus.Error;
                }

                // Folding starts from Success, so a run in which every entity returns Success ends
                // as Success.
                status = MacroReport.Worst(status, entityStatus);
            }

            return ProgressReportUtils.FinishReport<ActionReport>(report, status);
        }
    }
}
