namespace Lorsafen.Saf.Agent.Tests.Support.Entity
{
    using System.Collections.Generic;
    using Lorsafen.Saf.Engine;

    /// <summary>
    /// Text that the Echo action writes to a file, with the values it outputs for later actions.
    /// </summary>
    public class TextInfo : EntityBase
    {
        public string FilePath { get; set; }

        public string Text { get; set; }

        public List<string> Items { get; set; }

        public string Output { get; set; }

        public List<string> Words { get; set; }
    }
}
