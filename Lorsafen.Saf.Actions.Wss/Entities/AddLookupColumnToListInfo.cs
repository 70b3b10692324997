using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Xml.Serialization;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.Utils;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    /// <summary>
    /// Add Lookup Column To List Info
    /// </summary>
    [Serializable]
    [SafClass(
        Title = "Add Lookup Column To List Info",
        ReleaseStatus = Attributes.ReleaseStatus.Released,
        Summary = "Defines the parameters to add a lookup column to a list."
        )]
    public class AddLookupColumnToListInfo : WSSEntityBase
    {
        /// <summary>
        /// The lookup column links a field in the source list to a field in the target list; each
        /// list is given by URL and each field by name.
        /// </summary>
        private string sourceListFieldName;
        private string sourceListUrl;
        private string targetListFieldName;
        private string targetListUrl;
        /// <summary>
        /// A plain bool, not a nullable one, so an unset value serializes as false and cannot be
        /// told apart from an explicit false.
        /// </summary>
        private bool fieldValueRequired;


        /// <summary>
        /// Gets or sets the source list URL.
        /// </summary>
        /// <value>The source list URL.</value>
        [SafProperty(
            Summary = @"A string specifying the Source List containing the source column.",
            Title = "Source List Url",
            Required = true,
            InputHint = InputHint.DropDownList,
            Example = "http://localhost/lists/AllContries"
        )]
        public string SourceListUrl
        {
            get { return sourceListUrl; }
            set { sourceListUrl = value; }
        }

        /// <summary>
        /// Gets or sets the name of the source list field.
        /// </summary>
        /// <value>The name of the source list field.</value>
        [SafProperty(
                Summary = @"A string specifying the source field (column) name.",
                Title = "Source List Field Name",
                Required = true,
                Example = "CustomerCountry",
                InputHint = InputHint.SelectListField
        )]
        public string SourceListFieldName
        {
            get { return sourceListFieldName; }
            set { sourceListFieldName = value; }
        }

        /// <summary>
        /// Gets or sets the name of the target list field.
        /// </summary>
        /// <value>The name of the target list field.</value>
        [SafProperty(
            Summary = @"A string specifying the target field (column) name.",
            Title = "Target List Field Name",
            Example = "Country",
            Required = true,
            InputHint = InputHint.SelectListField
        )]
        public string TargetListFieldName
        {
            get { return targetListFieldName; }
            set { targetListFieldName = value; }
        }

        /// <summary>
        /// Gets or sets the target list URL.
        /// </summary>
        /// <value>The target list URL.</value>
        [SafProperty(
             Summary = @"A string specifying the Target List containing the target column.",
             Title = "Source List Url",
             Required = true,
             InputHint = InputHint.DropDownList,
             Example = "http://localhost/lists/CustomersCountry"
        )]
        public string TargetListUrl
        {
            get { return targetListUrl; }
            set { targetListUrl = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [field value required].
        /// </summary>
        /// <value><c>true</c> if [field value required]; otherwise, <c>false</c>.</value>
        [SafProperty(
            Summary = @"A boolean value specifying whether the field is required when adding a new list item to the list.",
            Title = "Field Value Required",
            Example = "False",
            InputHint = InputHint.DropDownList)]
        public bool FieldValueRequired
        {
            get { return fieldValueRequired; }
            set { fieldValueRequired = value; }
        }
    }
}
