// Part of the stand-in for NVelocity (in stubs/), replacing the real library, which no registry
// here serves: the engine that evaluates a template against a context.
namespace NVelocity.App
{
    using System.IO;
    using NVelocity.Context;
    using NVelocity.Runtime;

    /// <summary>
    /// Evaluates templates with the parser of NVelocity.Runtime.TemplateParser.
    /// </summary>
    public class VelocityEngine
    {
        /// <summary>
        /// The settings name the real engine's loader, cache, parser and directive classes; this
        /// stand-in has one built-in parser and nothing to plug in, so it does not read them.
        /// </summary>
        public void AddProperty(string key, object value)
        {
        }

        /// <summary>
        /// Nothing to set up: the parser needs no settings.
        /// </summary>
        public void Init()
        {
        }

        /// <summary>
        /// Renders the template read from reader into writer. A template that does not parse throws
        /// a FormatException whose message starts with logTag and the line.
        /// </summary>
        public bool Evaluate(IContext context, TextWriter writer, string logTag, TextReader reader)
        {
            TemplateParser.Parse(reader.ReadToEnd(), logTag)(context, writer);
            return true;
        }
    }
}
