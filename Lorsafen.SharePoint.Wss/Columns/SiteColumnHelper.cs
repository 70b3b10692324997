using System;
using System.Xml;
using Microsoft.SharePoint;
using Lorsafen.Utils;
using Lorsafen.Sharepoint.WSS.ContentTypes;

namespace Lorsafen.SharePoint.Wss.Columns
{
    /// <summary>
    /// The SiteColumnHelper class provides functionality to Create/Update SPFields and related objects.
    /// </summary>
    public class SiteColumnHelper:WssHelperBase
    {
        #region Public Methods

        public static bool SaveSiteColumn(SPWeb web, XmlDocument camlDoc, bool removeColumns, bool stopOnError)
        {

            TraceHelper.TraceMethodStart(TraceSwitch, "SiteColumnHelper", "SaveSiteColumn");
            // Stays true only if every field with an ID was added or updated without an exception.
            bool result = true;

            ValidationHelper.VerifyObjectArgument(camlDoc, "camlDoc");
            ValidationHelper.VerifyObjectArgument(web, "web");

            XmlNamespaceManager nsMgr = Utils.CreateCAMLNameSpaceMgr(camlDoc);

            TraceHelper.TraceVerbose(TraceSwitch, "SiteColumnHelper", "Selecting Fields from the CAML Xml Document");

            // Only Field elements directly under the root Elements node in the CAML namespace are
            // picked up. A document with none leaves the loop empty, and the method returns true.
            XmlNodeList fields = camlDoc.SelectNodes("/CAML:Elements/CAML:Field", nsMgr);
            foreach (XmlNode fieldNode in fields)
            {
                XmlAttribute idAttribute = fieldNode.Attributes["ID"];
                XmlAttribute nameAttribute = fieldNode.Attributes["Name"];
                string fieldId = idAttribute == null ? null : idAttribute.Value;
                string fieldName = nameAttribute == null ? null : nameAttribute.Value;

                // A Field without an ID is never passed on. It either aborts the whole run or is
                // logged and skipped, depending on stopOnError.
                if (string.IsNullOrEmpty(fieldId))
                {
                    string error = string.Format("An 'ID' cannot be found from this Xml '{0}'", fieldNode.OuterXml);
                    if (stopOnError)
                        throw new NullReferenceException(error);

                    TraceHelper.TraceWarning(TraceSwitch, "SiteColumnHelper", error);
                    continue;
                }

                try
                {
                    UpdateSaveSiteColumn(web, removeColumns, fieldNode, fieldId, fieldName);
                }
                catch (Exception ex)
                {
                    // With stopOnError false, one failing field does not stop the rest. The only
                    // sign of the failure is the traced exception and a false return value.
                    if (stopOnError)
                        throw;

                    TraceHelper.TraceException(TraceSwitch, "SiteColumnHelper", "SaveSiteColumn", ex);
                    result = false;
                }
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "SiteColumnHelper", "SaveSiteColumn");
            return result;
        }

        
        /// <summary>
        /// Gets a field by looking it up in the web object passed in. If the field is not found this will return null.
        /// </summary>
        /// <param name="web">The SPWeb object.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <returns>SPField object</returns>
        /// <exception cref="ArgumentNullException">Thrown when the passed in parameters are null.</exception>
        public static SPField GetField(SPWeb web, string fieldName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SiteColumnHelper", "GetField");

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyStringArgument(fieldName, "fieldName");

            SPField retValue = null;
            // ContainsField is checked first so that a missing column comes back as null instead
            // of an exception from GetField.
            if (web.Fields.ContainsField(fieldName))
            {
                retValue = web.Fields.GetField(fieldName);
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "SiteColumnHelper", "GetField");
            return retValue;
        }

        /// <summary>
        /// Adds the site column to the passed in content type name.
        /// </summary>
        /// <param name="web">The web.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="contentTypeName">Name of the content type.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Thrown when the passed in parameters are null.</exception>
        /// <exception cref="ArgumentException">Thrown when the passed in parameters are empty.</exception>
        public static bool AddSiteColumnToContentType(SPWeb web, string fieldName, string contentTypeName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SiteColumnHelper", "AddSiteColumnToContentType");

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyStringArgument(fieldName, "fieldName");
            ValidationHelper.VerifyStringArgument(contentTypeName, "contentTypeName");

            bool result = false;

            try
            {
                // The column is looked up by name on this web only. A missing column gives null,
                // and reading its Id later fails inside the try, so the method returns false.
                SPField column = GetField(web, fieldName);

                SPContentTypeId ctId = SPContentTypeHelper.GetContentTypeIdFromName(web, contentTypeName);

                // Content types are indexed by ID, so the name is first resolved to an ID.
                SPContentType contentType = web.ContentTypes[ctId];
                if (contentType == null)
                {
                    TraceHelper.TraceError(TraceSwitch, "SiteColumnHelper", "Failed to get the content type : {0}", contentTypeName);
                    return false;
                }

                // A link is added only when the content type does not already hold one for this
                // column ID. This makes repeated runs harmless.
                SPFieldLink fieldLink = contentType.FieldLinks[column.Id];
                if (fieldLink == null)
                {
                    fieldLink = new SPFieldLink(column);
                    contentType.FieldLinks.Add(fieldLink);
                    // The content type must be updated for the added link to be saved.
                    contentType.Update();
                    result = true;
                }
                else
                {
                    TraceHelper.TraceWarning(TraceSwitch, "SiteColumnHelper", "Field {0} already exist in the content type {1}", fieldName, contentTypeName);
                }
            }
            catch (Exception ex)
            {
                // Every failure is traced and turned into a false return, so callers never see the
                // exception.
                TraceHelper.TraceError(TraceSwitch, "SiteColumnHelper", "Failed to add column to content type : {0}", ex);
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "SiteColumnHelper", "AddSiteColumnToContentType");

            return result;
        }

        /// <summary>
        /// Removes the site column from the passed in content type name.
        /// </summary>
        /// <param name="web">The web.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="contentTypeName">Name of the content type.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Thrown when the passed in parameters are null.</exception>
        /// <exception cref="ArgumentException">Thrown when the passed in parameters are empty.</exception>
        public static bool RemoveSiteColumnFromContentType(SPWeb web, string fieldName, string contentTypeName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SiteColumnHelper", "RemoveSiteColumnFromContentType");

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyStringArgument(fieldName, "fieldName");
            ValidationHelper.VerifyStringArgument(contentTypeName, "contentTypeName");

            bool result = false;

            try
            {
                SPField column = GetField(web, fieldName);

                SPContentTypeId ctId = SPContentTypeHelper.GetContentTypeIdFromName(web, contentTypeName);

                SPContentType contentType = web.ContentTypes[ctId];
                if (contentType == null)
                {
                    TraceHelper.TraceError(TraceSwitch, "SiteColumnHelper", "Failed to get the content type : {0}", contentTypeName);
                    return false;
                }

                SPFieldLink fieldLink = contentType.FieldLinks[column.Id];
                if (fieldLink == null)
                {
                    TraceHelper.TraceWarning(TraceSwitch, "SiteColumnHelper", "Field {0} doesn't exist in the content type {1}", fieldName, contentTypeName);
                }
                else
                {
                    // The new link is built only to get its Id, which comes from the column's Id.
                    // It is the same key used in the lookup above.
                    fieldLink = new SPFieldLink(column);
                    contentType.FieldLinks.Delete(fieldLink.Id);
                    // The removal is not saved until the content type is updated.
                    contentType.Update();
                    result = true;
                }
            }
            catch (Exception ex)
            {
                TraceHelper.TraceError(TraceSwitch, "SiteColumnHelper", "Failed to remove column from the content type : {0}", ex);
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "SiteColumnHelper", "RemoveSiteColumnFromContentType");

            return result;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Adds the site column described by the field node, or updates it when it already exists.
        /// </summary>
        /// <param name="web">The web.</param>
        /// <param name="removeColumns">if set to <c>true</c> [remove columns].</param>
        /// <param name="fieldNode">The field node.</param>
        /// <param name="fieldId">The field id.</param>
        /// <param name="fieldName">Name of the field.</param>
        private static void UpdateSaveSiteColumn(SPWeb web, bool removeColumns, XmlNode fieldNode, string fieldId, string fieldName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SiteColumnHelper", "UpdateSaveSiteColumn");

            // A malformed ID throws FormatException here. SaveSiteColumn then handles it according
            // to stopOnError.
            Guid fieldIdGuid = new Guid(fieldId);
            SPField existingField = null;

            // Whether to add or update is decided by the Name attribute, not by the ID. A null or
            // empty name is not checked beforehand.
            if (web.Fields.ContainsField(fieldName))
                existingField = web.Fields.GetField(fieldName);


            XmlNodeReader reader = new XmlNodeReader(fieldNode);
            // A new XmlNodeReader sits before any node. This Read moves it onto the Field element
            // itself; without it LocalName would be empty and nothing would be added or updated.
            reader.Read();
            if (null == existingField)
            {
                TraceHelper.TraceVerbose(TraceSwitch, "SiteColumnHelper", "This Field '{0}' (passed in via the XML), is not found - peforming an 'ADD'.", fieldIdGuid.ToString());
                AddNewSiteColumn(web, reader);
            }
            else
            {
                TraceHelper.TraceVerbose(TraceSwitch, "SiteColumnHelper", "This Field '{0}' (passed in via the XML), already exists - peforming an 'UPDATE'.", fieldIdGuid.ToString());
                UpdateSiteColumn(ref existingField, reader);
            }


            TraceHelper.TraceMethodEnd(TraceSwitch, "SiteColumnHelper", "UpdateSaveSiteColumn");
        }

        /// <summary>
        /// Adds the new site column.
        /// </summary>
        /// <param name="web">The web.</param>
        /// <param name="nodeReader">The node reader.</param>
        private static void AddNewSiteColumn(SPWeb web, XmlNodeReader nodeReader)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SiteColumnHelper", "AddNewSiteColumn");

            // Only a Field element is sent to SharePoint; any other node is ignored without an
            // error.
            if (nodeReader.LocalName == "Field")
            {
                string outerXml = nodeReader.ReadOuterXml();
                // The outer XML holds the whole Field element, including its ID, so the new column
                // keeps the ID given in the file.
                web.Fields.AddFieldAsXml(outerXml);
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "SiteColumnHelper", "AddNewSiteColumn");
        }

        /// <summary>
        /// Updates the site column.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="nodeReader">The node reader.</param>
        private static void UpdateSiteColumn(ref SPField field, XmlNodeReader nodeReader)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SiteColumnHelper", "UpdateSiteColumn");

            if (nodeReader.LocalName == "Field")
            {
                string outerXml = nodeReader.ReadOuterXml();
                // The column's schema is replaced by the XML from the file; attributes missing
                // from the file are not merged back in.
                field.SchemaXml = outerXml;
                // Passing true also pushes the change to the lists and content types that use this
                // column.
                field.Update(true);
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "SiteColumnHelper", "UpdateSiteColumn");
        }

        #endregion
    }
}
