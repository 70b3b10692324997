using System;
using SafEngine = Lorsafen.Saf.Engine;

namespace  Lorsafen.Saf.Engine.Report
{
    /// <summary>
    /// Every member is settable. StartReport sets Id, Mode, Name and StartDateTime, and
    /// FinishReport sets Status and EndDateTime. Neither sets AssemblyName or TypeName, so those
    /// stay at their defaults unless someone else assigns them.
    /// </summary>
    public interface IProgressReport
    {
        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value>The mode.</value>
        ProcessMode Mode { get; set; }

        /// <summary>
        /// Gets or sets the name of the assembly.
        /// </summary>
        /// <value>The name of the assembly.</value>
        string AssemblyName { get; set; }

        /// <summary>
        /// Gets or sets the end date time.
        /// </summary>
        /// <value>The end date time.</value>
        DateTime EndDateTime { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the start date time.
        /// </summary>
        /// <value>The start date time.</value>
        DateTime StartDateTime { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        ProcessStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the name of the type.
        /// </summary>
        /// <value>The name of the type.</value>
        string TypeName { get; set; }
    }
}
