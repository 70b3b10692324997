using System;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    /// <summary>
    /// Names a site content type and the list to add it to. Null on a bool? property means it was
    /// not set in the configuration XML, which counts as false.
    /// </summary>
    [Serializable]
    [SafClass(
        Title = "Content Type To List Mapping",
        ReleaseStatus = ReleaseStatus.Experimental,
        Summary = "Defines the parameters to add a site content type to a list.")]
    public class ContentTypeToListMapping : WSSEntityBase
    {
        [SafProperty(Title = "List Name", Example = "Shared Documents", Required = true, InputHint = InputHint.ListSelection,
            Summary = "The title of the list in the target web.")]
        public string ListName { get; set; }

        [SafProperty(Title = "Content Type Name", Example = "Contract", Required = true, InputHint = InputHint.SingleText,
            Summary = "The name of the site content type to add to the list.")]
        public string ContentTypeName { get; set; }

        [SafProperty(Title = "Add If Unavailable", Example = "False", Required = false, InputHint = InputHint.NullableBoolean,
            Summary = "Whether to try the addition even when the content type is not available in the web.")]
        public bool? AddIfUnavailable { get; set; }

        [SafProperty(Title = "Enable Content Types On List", Example = "True", Required = false, InputHint = InputHint.NullableBoolean,
            Summary = "Whether to turn content types on for a list that has them off; otherwise such a list is skipped.")]
        public bool? EnableContentTypesOnList { get; set; }
    }
}
