using System;

namespace Lorsafen.Saf.Engine.Report
{
    /// <summary>
    /// The report of one action's run: its status is the worst status of its entities.
    /// </summary>
    public class ActionReport : IProgressReport
    {
        public ProcessMode Mode { get; set; }

        public string AssemblyName { get; set; }

        public DateTime EndDateTime { get; set; }

        public string Name { get; set; }

        public Guid Id { get; set; }

        public DateTime StartDateTime { get; set; }

        public ProcessStatus Status { get; set; }

        public string TypeName { get; set; }
    }
}
