/*
 * Holds three strings for adding a site column to a list: the column name, the target list name,
 * and an optional URL of the web whose field collection supplies the column. Each property is a
 * plain get/set over its private field, with no validation or defaulting, so null or empty values
 * are stored and returned as given.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    /// <summary>
    /// Holds the parameters for adding an existing site column to a list.
    /// </summary>
    [SafClass(
        Title = "Add Site Column To List Info",
        ReleaseStatus = ReleaseStatus.Stable,
        DisableDocumentation = false,
        ContactAuthorEmail="support@vendor.example",
        Summary="Defines the parameters to add an existing site column to an existing SharePoint list.")]
    [Serializable]
    public class AddSiteColumnToListInfo : WSSEntityBase
    {
        #region Declarations

        private string fieldName;
        private string listName;
        private string fieldCollectionWebUrl;

        #endregion

        #region Properties


        /// <summary>
        /// The setter stores null or empty values as given; enforcing Required is left to whatever
        /// reads this attribute.
        /// </summary>
        [SafProperty(Summary = "Specifies the name of the site field (column) to add to the List.",
            Example = "CustomerName",
            Title="Field Name",
            InputHint=InputHint.SingleText,
            Required=true)]
        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        [SafProperty(Summary = "Specifies the name of the List to add the column to.",
            Example = "TestList",
            Title = "List Name",
            InputHint = InputHint.SingleText,
            Required = true)]
        public string ListName
        {
            get { return listName; }
            set { listName = value; }
        }

        /// <summary>
        /// Required=false; a null value stays null here, and this class does not apply the fallback
        /// described in Remarks.
        /// </summary>
        [SafProperty(Summary="Specifies the full url of the web site containing the site fields collection, that will be added to the list.",
            Example="http://localhost/Site1",
            Title="Field Collection Web Url",
            InputHint=InputHint.Url,
            Remarks="If this is not supplied then the current Url, of the context Web will be used to identify the field collection.",
            Required=false)]
        public string FieldCollectionWebUrl
        {
            get { return fieldCollectionWebUrl; }
            set { fieldCollectionWebUrl = value; }
        }

        #endregion
    }
}
