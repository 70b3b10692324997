/*
 * Carries, as a serializable entity, the six settings of one site lookup column. The SafClass and
 * SafProperty attributes give each property a title, an example, whether it is required and an
 * input hint, and mark the class as experimental.
 */
using System;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    /// <summary>
    /// Defines a site lookup column: its name and group, and the list field it looks up.
    /// </summary>
    [Serializable]
    [SafClass(
        Title = "Create Lookup Column Info",
        ReleaseStatus = ReleaseStatus.Experimental,
        Summary = "Defines the parameters to create a site lookup column on a field of a list.")]
    public class CreateLookupColumnInfo : WSSEntityBase
    {
        [SafProperty(Title = "Field Name", Example = "Country", Required = true, InputHint = InputHint.SingleText,
            Summary = "The name of the site column to create.")]
        public string FieldName { get; set; }

        [SafProperty(Title = "Group", Example = "Custom Columns", Required = true, InputHint = InputHint.SingleText,
            Summary = "The group of site columns the new column belongs to.")]
        public string Group { get; set; }

        /// <summary>
        /// Marked required even though its type is bool?, so code can still see null here; the
        /// NullableBoolean hint matches that type.
        /// </summary>
        [SafProperty(Title = "Required", Example = "False", Required = true, InputHint = InputHint.NullableBoolean,
            Summary = "Whether an item must give the column a value.")]
        public bool? Required { get; set; }

        /// <summary>
        /// Same pattern as Required: a required bool? with the NullableBoolean hint.
        /// </summary>
        [SafProperty(Title = "Allow Multiple Values", Example = "False", Required = true, InputHint = InputHint.NullableBoolean,
            Summary = "Whether the column holds more than one looked-up value.")]
        public bool? AllowMultipleValues { get; set; }

        /// <summary>
        /// A full list URL, as in the example, unlike FieldName and LookupFieldName, which are
        /// plain names.
        /// </summary>
        [SafProperty(Title = "Lookup List Url", Example = "http://localhost/Lists/AllCountries", Required = true, InputHint = InputHint.Url,
            Summary = "The URL of the list the column looks up.")]
        public string LookupListUrl { get; set; }

        /// <summary>
        /// Given by field name, as in the example Title, and picked with the SelectListField hint.
        /// </summary>
        [SafProperty(Title = "Lookup Field Name", Example = "Title", Required = true, InputHint = InputHint.SelectListField,
            Summary = "The field of that list whose values the column shows.")]
        public string LookupFieldName { get; set; }
    }
}
