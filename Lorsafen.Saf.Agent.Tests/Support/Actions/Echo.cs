namespace Lorsafen.Saf.Agent.Tests.Support.Actions
{
    using System.Collections.Generic;
    using System.IO;
    using Lorsafen.Saf.Engine;

    /// <summary>
    /// Appends the entity's Text and Items to its file, and outputs Text + "!" and Text's words.
    /// </summary>
    public class Echo : ActionBase<Support.Entity.TextInfo>
    {
        protected override ProcessStatus DoAction(SafContext context, Support.Entity.TextInfo entity)
        {
            string items = entity.Items == null ? "" : string.Join(",", entity.Items.ToArray());
            File.AppendAllText(entity.FilePath, entity.Text + "|" + items + "\n");
            entity.Output = entity.Text + "!";
            entity.Words = new List<string>(entity.Text.Split(' '));
            return ProcessStatus.Success;
        }
    }

    /// <summary>
    /// A value whose expression names itself.
    /// </summary>
    public static class Loop
    {
        public static string Value
        {
            get { return "${Lorsafen.Saf.Agent.Tests.Support.Actions.Loop.Value}"; }
        }
    }
}
