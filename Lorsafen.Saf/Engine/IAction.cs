using System;
using System.Xml.Serialization;
using SafEngine = Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Engine
{
    /// <summary>
    /// This is the contract for one step of a macro. Do and Undo each take the shared SafContext
    /// and return a progress report. StopOnDoException and StopOnUndoException are separate flags,
    /// so a failure can halt one direction but not the other; FtpUpload rethrows only when
    /// StopOnDoException is set. Condition and RefreshDynamicVariables are write-only, so callers
    /// can assign them but cannot read them back. DoCondition and UndoCondition are kept as
    /// separate readable flags. DisableDo and DisableUndo switch each direction independently.
    /// </summary>
    public interface IAction
    {
        /// <summary>
        /// Sets the delegate that refreshes the dynamic variables.
        /// </summary>
        RefreshDynamicVariablesDelegate RefreshDynamicVariables { set; }

        /// <summary>
        /// Performs the action in DO mode.
        /// </summary>
        /// <param name="context">The context.</param>
        SafEngine.Report.IProgressReport Do(SafContext context);


        /// <summary>
        /// Performs the action in UNDO mode.
        /// </summary>
        /// <param name="context">The context.</param>
        SafEngine.Report.IProgressReport Undo(SafContext context);


        /// <summary>
        /// Gets or sets a value indicating whether to [stop on do exception].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [stop on do exception]; otherwise, <c>false</c>.
        /// </value>
        bool StopOnDoException { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether to [stop on undo exception].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [stop on undo exception]; otherwise, <c>false</c>.
        /// </value>
        bool StopOnUndoException { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable do function].
        /// </summary>
        /// <value><c>true</c> if [disable do]; otherwise, <c>false</c>.</value>
        bool DisableDo { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether [disable undo function].
        /// </summary>
        /// <value><c>true</c> if [disable undo]; otherwise, <c>false</c>.</value>
        bool DisableUndo { get; set; }


        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>The ID.</value>
        Guid ID { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; set; }


        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>The index.</value>
        int Index { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [do condition].
        /// </summary>
        /// <value><c>true</c> if [do condition]; otherwise, <c>false</c>.</value>
        bool DoCondition { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [undo condition].
        /// </summary>
        /// <value><c>true</c> if [undo condition]; otherwise, <c>false</c>.</value>
        bool UndoCondition { get; set; }

        /// <summary>
        /// Sets a value indicating whether this <see cref="IAction"/> is condition.
        /// </summary>
        /// <value><c>true</c> if condition; otherwise, <c>false</c>.</value>
        bool Condition { set; }

        /// <summary>
        /// Gets or sets the macro.
        /// </summary>
        /// <value>The macro.</value>
        IMacro Macro { get; set; }

        /// <summary>
        /// Gets or sets the list.
        /// </summary>
        /// <value>The list.</value>
        EntityBase[] EntityList { get; set; }
    }
}
