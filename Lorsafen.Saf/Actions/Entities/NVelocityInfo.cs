/*
 * Holds the inputs and the output of one NVelocity rendering step: the template path, the values
 * to render with, an optional output file and the rendered text. The two nullable flags keep "not
 * set" apart from false. Properties is the only member with its own backing field, which starts as
 * an empty dictionary.
 */
using System;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.Utils;

namespace Lorsafen.Saf.Actions.Entities
{
    /// <summary>
    /// The template one NVelocity step renders, the values it renders with and where the text goes.
    /// </summary>
    [Serializable]
    [SafClass(Title = "NVelocity Info", ReleaseStatus = ReleaseStatus.Beta, DisableDocumentation = false, ContactAuthorEmail = "support@vendor.example", Summary = "This class defines an NVelocity template, the values to render it with and the file to write.")]
    public class NVelocityInfo : EntityBase
    {
        /// <summary>
        /// Initialized here, so reading Properties on a new instance gives an empty dictionary
        /// rather than null.
        /// </summary>
        private SerializableObjectDictionary<string> properties = new SerializableObjectDictionary<string>();

        [SafProperty(Summary = "The full path of the template file.", Title = "Template File", Example = "c:\\temp\\letter.vm", Required = true, InputHint = InputHint.SingleText)]
        public string TemplateFile { get; set; }

        [SafProperty(Summary = "Optional. The file the rendered text is written to.", Title = "Output File", Example = "c:\\temp\\letter.txt", InputHint = InputHint.SingleText)]
        public string OutputFile { get; set; }

        /// <summary>
        /// Null means the flag was not set; this class itself does not turn null into true.
        /// </summary>
        [SafProperty(Summary = "Optional. Whether an existing output file is replaced; true when not set.", Title = "Replace Output File")]
        public bool? ReplaceOutputFile { get; set; }

        [SafProperty(Summary = "Optional. Whether the macro's shared properties are rendered too; true when not set.", Title = "Include Saf Properties")]
        public bool? IncludeSafProperties { get; set; }

        /// <summary>
        /// Starts empty, so a step without its own properties renders with the shared ones only.
        /// </summary>
        [SafProperty(Summary = "The names and values the template reads; they win over shared properties of the same name.", Title = "Properties")]
        public SerializableObjectDictionary<string> Properties
        {
            get { return properties; }
            // The setter accepts any value, null included, and replaces the whole dictionary.
            set { properties = value; }
        }

        /// <summary>
        /// Marked as an output property, unlike every other property of the class.
        /// </summary>
        [SafProperty(Summary = "The rendered text.", Title = "Output Text", OutputProperty = true)]
        public string OutputText { get; set; }
    }
}
