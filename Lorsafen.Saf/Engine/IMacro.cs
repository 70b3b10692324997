/*
 * Describes a macro: a set of actions keyed by integer index, run together in Do or Undo mode
 * against a SafContext, with each run producing a MacroReport.
 */
using System;
using System.Collections.Generic;
using Lorsafen.Saf.Engine.Report;
using SafEngine = Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Engine
{
    public interface IMacro
    {
        bool AutoUndo { get; set; }
        Guid TemplateID { get; }
        Guid InstanceID { get; }
        SafContext Context { get; }
        IDictionary<int, IAction> Actions { get; }
        IAction this[int index] { get; }
        MacroReport Do(SafContext context);
        MacroReport Undo(SafContext context);
        object GetDynamicVariable(string variableName);
    }

}
