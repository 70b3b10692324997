/*
 * Serializable parameter object that names a site column and a content type, both given as
 * strings. The SafClass and SafProperty attributes describe the class and its two properties to
 * the Saf engine, and both properties are marked Required. The properties are plain get/set
 * wrappers over their fields, with no checks of their own.
 */
using System;

using Lorsafen.Saf.Engine;
using Lorsafen.Saf.Attributes;

using Microsoft.SharePoint;


namespace Lorsafen.Saf.Actions.Wss.Entities
{
    [SafClass(
       Title = "Add Site Column To Content Type Info", ReleaseStatus = ReleaseStatus.Beta,
       DisableDocumentation = false,
       ContactAuthorEmail = "support@vendor.example",
        Summary = @"Defines the parameters to add an existing site column to an existing content type.")]
    [Serializable]
    public class AddSiteColumnToContentTypeInfo : WSSEntityBase
    {
        #region AddSiteColumnToContentType Properties
        /// <summary>
        /// No default is assigned, so this stays null until set.
        /// </summary>
        private string fieldName;
        [SafProperty(Title = "Field Name", Example = "CustomerName", Required = true, InputHint = InputHint.SourceFieldName,
            Summary = "Specifies the name of the site field (column) to add to the Content Type.")]
        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        /// <summary>
        /// Holds the content type name the column is to be added to. Like fieldName, it is null
        /// until set.
        /// </summary>
        private string contentTypeName;
        [SafProperty(Title = "Content Type Name", Example = "Customers", Required = true, InputHint = InputHint.SourceFieldName,
            Summary = "Specifies the name of the Content Type.")]
        public string ContentTypeName
        {
            get { return contentTypeName; }
            set { contentTypeName = value; }
        }

        #endregion

    }

}
