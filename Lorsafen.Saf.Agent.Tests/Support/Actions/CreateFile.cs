namespace Lorsafen.Saf.Agent.Tests.Support.Actions
{
    using Lorsafen.Saf.Engine;
    using Entity = Lorsafen.Saf.Agent.Tests.Support.Entity;

    /// <summary>
    /// Action applied to each FileInfo entity that the macro passes through its EntityList.
    /// </summary>
    public class CreateFile : ActionBase<Support.Entity.FileInfo>
    {
        /// <summary>
        /// Does the action.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="entity">The entity.</param>
        protected override ProcessStatus DoAction(SafContext context, Support.Entity.FileInfo entity)
        {
           
            // Creates the file, or truncates it if it already exists, and closes it.
            System.IO.File.Create(entity.FilePath).Dispose();

            return ProcessStatus.Success;
        }
    }
}
