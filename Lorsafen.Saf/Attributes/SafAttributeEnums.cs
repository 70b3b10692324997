/*
 * Defines two enumerations used with the Saf attributes. InputHint lists hints such as TextArea,
 * Date or FileSelector, and ReleaseStatus lists release stages.
 */
using System;
using Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Attributes
{
    public enum InputHint
    {
        Input,
        TextArea,
        Date,
        Time,
        Boolean,
        StringCollection,
        Guid,
        Url,
        SingleText,
        Enum,
        ObjectCollection,
        FileUrl,
        Number,
        NullableBoolean,
        DropDownList,
        FileSelector,
        FolderSelector,
        ListSelection,
        SelectListField,
        SourceFieldName,
        WebPartPageScope
    }


    /// <summary>
    /// The members have no explicit values, so their numbers follow declaration order: Development
    /// is 0 and Stable is 2. Inserting a member shifts every later number.
    /// </summary>
    public enum ReleaseStatus
    {
        Development,
        Beta,
        Stable,
        Alpha,
        Experimental,
        Released,
        Tested,
        Testing,
        Untested
    }
}
