/*
 * Creates or updates the content types described in a CAML elements file in the target web, and
 * can roll them back. IsValid loads the XML into the camlDoc field, so it must run before DoAction
 * or UndoAction, which both read their content type ids from that document. DoAction first stores
 * the current schema of each file content type that already exists in a web property keyed by
 * GetUniqueKey. It then applies the file through SPContentTypeHelper. UndoAction reads that stored
 * dictionary back. Types with a saved schema are reverted to it, types with no entry are deleted
 * as new, and types saved without a schema are reported as errors.
 */
using System;
using System.Reflection;
using System.Xml;
using System.Collections.Generic;

using Microsoft.SharePoint;

using Lorsafen.Saf.Engine;
using Lorsafen.Saf.Attributes;

using Lorsafen.Utils;

using Lorsafen.Sharepoint.WSS.ContentTypes;

using Lorsafen.Saf.Actions.Wss.Entities;

namespace Lorsafen.Saf.Actions.Wss.ContentType
{
    /// <summary>
    /// Ensures the content types defined in a CAML elements file exist in the target web.
    /// </summary>
    [SafClass(
        Title = "Ensure Content Type", ReleaseStatus = ReleaseStatus.Released,
        DisableDocumentation = false,
        ContactAuthorEmail = "support@vendor.example",
        Summary = "Summarise the Action so much that the Administrator can easily understand what it's actually doing. You may also want to supply a link to any Urls that are relevant, or also any other actions.",
        Remarks = @"PUT A GENERAL REMARKS AND ALSO INFO ABOUT WHAT THE UNDO ACTUALLY DOES.",
        ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C640}")]
    public class EnsureContentType : WSSActionBase<ElementsInfo>
    {
        /// <summary>
        /// Filled by IsValid and read by both the Do and Undo paths. It stays an empty document
        /// when FilePath is missing or fails to load.
        /// </summary>
        XmlDocument camlDoc;

        protected override ProcessStatus DoAction(SafContext context, ElementsInfo entity)
        {
            // The snapshot has to be taken before RunEnsureContentType changes anything. Taken
            // afterwards, it would capture the new definitions, and Undo would have nothing to
            // revert to.
            SaveOldContentTypes(entity);
            ProcessStatus returnValue = RunEnsureContentType(entity, context);
            Trace.TraceMethodEnd("ProcessAction()");
            return returnValue;
        }

        protected override ProcessStatus UndoAction(SafContext context, ElementsInfo entity)
        {
            ProcessStatus returnValue = UndoContentTypes(entity, context);
            Trace.TraceMethodEnd("UndoAction()");
            return returnValue;
        }

        protected override bool IsValid(SafContext context, ElementsInfo entity, ref List<ValidationError> errors, ProcessMode mode)
        {
            int initialErrorCount = errors.Count;

            ValidateStringForNull(entity.FilePath, "ElementsInfo.FilePath", ref errors);
            // PushChangesToList and RemoveInChild are read with Value in both Do and Undo, so each
            // must be set.
            ValidateNullable(entity.PushChangesToList, "ElementsInfo.PushChangesToList", ref errors);
            ValidateNullable(entity.RemoveInChild, "ElementsInfo.RemoveInChild", ref errors);
            camlDoc = new XmlDocument();
            // With no resolver, loading does not fetch external resources that the XML file refers
            // to.
            camlDoc.XmlResolver = null;
            if (!string.IsNullOrEmpty(entity.FilePath))
            {
                // A load failure becomes a validation error on FilePath carrying the exception
                // message, instead of an exception.
                try { camlDoc.Load(entity.FilePath); }
                catch (Exception ex) { errors.Add(new ValidationError("ElementsInfo.FilePath", ex.Message)); }
            }

            return (errors.Count == initialErrorCount);
        }

        private ProcessStatus RunEnsureContentType(ElementsInfo entity, SafContext context)
        {
            Trace.TraceMethodStart("RunEnsureContentType");

            Trace.TraceVerbose("Starting to Parse {0}", entity.FilePath);
            ProcessStatus returnValue;

            // A false result maps to Error, but the web is still updated afterwards.
            bool returnStatus = SPContentTypeHelper.SaveContentType(TargetWeb, camlDoc, entity.RemoveInChild.Value, base.StopOnDoException, entity.PushChangesToList.Value);

            // Only the helper's boolean decides the status; exceptions it throws are not caught
            // here.
            if (returnStatus)
                returnValue = ProcessStatus.Success;
            else
                returnValue = ProcessStatus.Error;

            TargetWeb.Update();

            Trace.TraceMethodEnd("RunEnsureContentType");

            return returnValue;
        }

        private void SaveOldContentTypes(ElementsInfo entity)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "EnsureContentType", "SaveOldContentTypes");

            // Maps each content type id, as a string, to its schema XML. It is written to the
            // web's property bag so that a later Undo can read it back.
            SerializableStringDictionary oldCamlContentTypeInfo = new SerializableStringDictionary();

            TraceHelper.TraceVerbose(TraceSwitch, "SPContentTypeHelper", "Selecting Content Types from the CAML Xml Document");

            List<SPContentTypeId> camlContentTypeIds = GetContentTypesFromCamlDocument(entity);
            // No ids in the document means there is nothing to snapshot, and no property is
            // written.
            if (camlContentTypeIds == null)
                return;

            foreach (SPContentTypeId aCamlContentTypeId in camlContentTypeIds)
            {
                // If a Content Type Exists.
                if (TargetWeb.ContentTypes[aCamlContentTypeId] != null)
                {
                    try
                    {
                        // Get the Content Type in SharePoint from the SiteCollection's Content Types.
                        SPContentType aContentType = SPContentTypeHelper.GetContentType(TargetWeb, aCamlContentTypeId);
                        if (aContentType != null)
                        {
                            TraceHelper.TraceVerbose(TraceSwitch, "SPContentTypeHelper", "Found this Content Type '{0}' - saving to the Webs Property Bag.", aContentType.Name);
                            oldCamlContentTypeInfo.Add(aCamlContentTypeId.ToString(), SPContentTypeHelper.GetSchema(aContentType));
                        }
                    }
                    catch (Exception ex)
                    {
                        // With StopOnDoException set, the exception leaves DoAction before any
                        // content type is applied.
                        if (StopOnDoException)
                        {
                            TraceHelper.TraceMethodEnd(TraceSwitch, "EnsureContentType", "SaveOldContentTypes");
                            throw;
                        }
                        // Log the DoException and continue.
                        TraceHelper.TraceWarning(TraceSwitch, "SPContentTypeHelper", "There was a problem saving the old Content Type '{0}' into the Property Bag", aCamlContentTypeId.ToString());
                        TraceHelper.TraceException(TraceSwitch, "SPContentTypeHelper", "UndoContentTypes", ex);
                        // Kept with no schema, so that Undo reports it and does not delete it as new.
                        if (!oldCamlContentTypeInfo.ContainsKey(aCamlContentTypeId.ToString()))
                            oldCamlContentTypeInfo.Add(aCamlContentTypeId.ToString(), null);
                    }
                    finally
                    {
                        // The finally block runs once for each existing content type, so the
                        // dictionary is saved again after every entry, including just before a
                        // rethrow. An empty dictionary is not saved, so when none of the file's
                        // content types exist yet, any property left from an earlier run stays as
                        // it was.
                        if (oldCamlContentTypeInfo.Count > 0)
                            this.SaveProperty(TargetWeb, GetUniqueKey(entity), oldCamlContentTypeInfo);
                        TraceHelper.TraceMethodEnd(TraceSwitch, "EnsureContentType", "SaveOldContentTypes");
                    }
                }
            }
        }

        /// <summary>
        /// Returns Error if the file yields no ids or if any stored entry lacks a schema. In the
        /// second case the remaining content types are still reverted or deleted.
        /// </summary>
        private ProcessStatus UndoContentTypes(ElementsInfo entity, SafContext context)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "EnsureContentType", "UndoContentTypes");

            ProcessStatus returnValue = ProcessStatus.Success;

            Trace.TraceVerbose("Starting to Parse {0}", entity.FilePath);

            SerializableStringDictionary oldCamlContentTypeInfo = this.GetProperty<SerializableStringDictionary>(TargetWeb, GetUniqueKey(entity));
            // With no stored property, for example when Do found no existing types, every file
            // content type present in the web falls into the delete branch below.
            if (oldCamlContentTypeInfo == null)
                oldCamlContentTypeInfo = new SerializableStringDictionary();

            List<SPContentTypeId> camlContentTypeIds = GetContentTypesFromCamlDocument(entity);
            // Returns before TargetWeb.Update, so nothing is changed when no ids are found.
            if (camlContentTypeIds == null)
                return ProcessStatus.Error;

            foreach (SPContentTypeId aCamlContentTypeId in camlContentTypeIds)
            {
                // If a Content Type Exists.
                if (TargetWeb.ContentTypes[aCamlContentTypeId] != null)
                {
                    // If the oldCamlContentTypeInfo  Dictionary for this SiteCollection contains a Content Type with the correct GUID.
                    if (oldCamlContentTypeInfo.ContainsKey(aCamlContentTypeId.ToString()))
                    {
                        // Get the OLD Caml Content Type for this SiteCollection's Content Type.
                        string oldCamlContentType = oldCamlContentTypeInfo[aCamlContentTypeId.ToString()];

                        // check to see that there actually was an OLD Content Type as the may not have been one.
                        if (string.IsNullOrEmpty(oldCamlContentType))
                        {
                            TraceHelper.TraceWarning(TraceSwitch, "EnsureContentType", "This Content Type '{0}' exists in the CAML file '{1}' but no old CAML can be found.", aCamlContentTypeId.ToString(), entity.FilePath);
                            // The result stays Error, but the loop continues with the next content
                            // type, which is left unchanged here.
                            returnValue = ProcessStatus.Error;

                            continue;
                        }

                        // Else SAF Do action has a CAML content type on file for this SiteCollection's Content Type, use THAT to update the SPContentType.

                        TraceHelper.TraceVerbose(TraceSwitch, "EnsureContentType", "Reverting this Content Type '{0}' back to this CAML '{1}'", aCamlContentTypeId.ToString(), oldCamlContentType);
                        // Fetches the live content type so the helper can overwrite its definition
                        // with the stored schema.
                        SPContentType contentType = SPContentTypeHelper.GetContentTypeFromAll(TargetWeb, aCamlContentTypeId);

                        // Uses the same PushChangesToList and RemoveInChild flags as the Do path,
                        // so a revert spreads the change in the same way the original update did.
                        SPContentTypeHelper.UpdateContentType(contentType, TargetWeb, oldCamlContentType, entity.PushChangesToList.Value, entity.RemoveInChild.Value);
                    }
                    else
                    {
                        // The SAF Do action did not add a CAML contentType to the Property bag for this Content Type so we must assume
                        // that we added a NEW Content Type to the Website because it didn't exist. In which case we should now remove it.
                        TraceHelper.TraceVerbose(TraceSwitch, "EnsureContentType", "Deleting this Content Type '{0}' as it doesn't exist in this CAML file '{1}'", aCamlContentTypeId.ToString(), entity.FilePath);
                        SPContentTypeHelper.DeleteContentType(TargetWeb, aCamlContentTypeId);
                    }

                }
            }

            // Reached after every content type has been handled, even when some were reported as
            // errors.
            TargetWeb.Update();

            TraceHelper.TraceMethodEnd(TraceSwitch, "EnsureContentType", "UndoContentTypes");

            return returnValue;
        }

        private List<SPContentTypeId> GetContentTypesFromCamlDocument(ElementsInfo entity)
        {
            List<SPContentTypeId> camlContentTypeIds = SPContentTypeHelper.GetContentTypesFromCamlDoc(camlDoc);
            // Only a null result counts as no content types. An empty list passes through, and the
            // callers' loops simply do nothing.
            if (camlContentTypeIds == null)
            {
                TraceHelper.TraceWarning(TraceSwitch, "EnsureContentType", "No Content Types can be found from this CAML File '{0}'.", entity.FilePath);
                return null;
            }
            else
                return camlContentTypeIds;
        }

    }
}
