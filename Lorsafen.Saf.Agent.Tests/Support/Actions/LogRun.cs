namespace Lorsafen.Saf.Agent.Tests.Support.Actions
{
    using System.Collections.Generic;
    using System.IO;
    using Lorsafen.Saf.Engine;

    /// <summary>
    /// Appends "Do Name" or "Undo Name" to the entity's file, so a test can read which actions ran
    /// and in what order.
    /// </summary>
    public class LogRun : ActionBase<Support.Entity.FileInfo>
    {
        protected override ProcessStatus DoAction(SafContext context, Support.Entity.FileInfo entity)
        {
            File.AppendAllText(entity.FilePath, "Do " + Name + "\n");
            return ProcessStatus.Success;
        }

        protected override ProcessStatus UndoAction(SafContext context, Support.Entity.FileInfo entity)
        {
            File.AppendAllText(entity.FilePath, "Undo " + Name + "\n");
            return ProcessStatus.Success;
        }

        protected override bool IsValid(SafContext context, Support.Entity.FileInfo entity, ref List<ValidationError> errors, ProcessMode mode)
        {
            int count = errors.Count;
            ValidateStringForNull(entity.FilePath, "FilePath", ref errors);
            return count == errors.Count;
        }
    }
}
