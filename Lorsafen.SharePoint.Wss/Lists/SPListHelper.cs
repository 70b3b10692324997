/*
 * Static SharePoint helpers that create, find, delete, recycle and restore lists in an SPWeb, and
 * that change their fields, views, lookup columns, event receivers, root-folder properties and
 * saved templates. Lists are found by title through TryGetList and GetList(web, name), or by
 * absolute URL through GetList(string), and most changes are followed by an Update call on the
 * changed object. Failure handling differs per method: some trace and rethrow, some return null,
 * false, Guid.Empty or an empty string, and some trace and return quietly. CreateList composes
 * ListExists, GetListGuid and DeleteList, and SaveListAsTemplate pairs GetCustomListTemplate with
 * DeleteListTemplate.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Lorsafen.SharePoint.Wss.Exceptions;
using Lorsafen.SharePoint.Wss.Resources;
using Lorsafen.SharePoint.Wss.Columns;
using Lorsafen.SharePoint.Wss.Webs;
using Lorsafen.Utils;
using System.Xml;
using System.Xml.Xsl;
using System.Text;
using System.Security;

namespace Lorsafen.SharePoint.Wss.Lists
{
    public class SPListHelper : WssHelperBase
    {
        /// <summary>
        /// Finds the list by title through the web's list indexer and hands it to the SPList
        /// overload, which creates a brand-new field of the given type. When the indexer yields
        /// null, the method returns the empty string without creating anything. There is no catch
        /// here, so an exception from the lookup or from the SPList overload reaches the caller.
        /// </summary>
        public static string AddFieldToList(SPWeb web, string listName, string fieldName, SPFieldType fieldType, bool fieldRequired)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "AddFieldToList");
            string fieldCollectionGuidString = string.Empty;

            ValidationHelper.VerifyStringArgument(listName, "listName");

            SPList list = web.Lists[listName];

            if (list != null)
            {
                fieldCollectionGuidString = AddFieldToList(web, list, fieldName, fieldType, fieldRequired);
            }
            TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "AddFieldToList");
            return fieldCollectionGuidString;
        }

        /// <summary>
        /// Copies an existing column into a list. fiedCollectionUrl names a second web, whose
        /// column called fieldName is looked up through SiteColumnHelper.GetField and added to the
        /// list called listName in web. The returned string is what SPFieldCollection.Add returns
        /// for the new field, or empty when GetField finds nothing. Every failure is traced and
        /// rethrown.
        /// </summary>
        public static string AddFieldToList(SPWeb web, string listName, string fiedCollectionUrl, string fieldName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "AddFieldToList");
            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyObjectArgument(listName, "listName");
            ValidationHelper.VerifyStringArgument(fiedCollectionUrl, "fiedCollectionUrl");
            ValidationHelper.VerifyStringArgument(fieldName, "fieldName");

            string fieldCollectionGuidString = string.Empty;

            try
            {
                // The column's source web is opened in a using block, so it is disposed once the
                // field has been added. The target list comes from the web passed in and is not
                // tied to this one.
                using (SPWeb fieldContainingWeb = SPWebHelper.GetWeb(fiedCollectionUrl))
                {
                    // GetList throws ObjectNotFoundException for an unknown title, and the catch
                    // below traces and rethrows it like any other error here.
                    SPList targetList = GetList(web, listName);
                    SPFieldCollection fields = targetList.Fields;

                    // The duplicate check runs before the source web is searched, so a name the
                    // list already has fails fast with an ApplicationException.
                    if (fields.ContainsField(fieldName))  throw new ApplicationException("Field Name:" + fieldName + " already exist in the list:" + targetList.Title);

                    SPField fieldToAdd = SiteColumnHelper.GetField(fieldContainingWeb, fieldName);

                    // A null from GetField is not an error: no field is added and the empty string
                    // set above is returned.
                    if (fieldToAdd != null)
                        fieldCollectionGuidString = fields.Add(fieldToAdd);                   
                }
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "AddFieldToList", ex);
                throw;
            }
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "AddFieldToList");
            }

            return fieldCollectionGuidString;
        }

        /// <summary>
        /// Same as the overload above, except that the column is taken from the same web that holds
        /// the list, so no second web is opened.
        /// </summary>
        public static string AddFieldToList(SPWeb web, string listName, string fieldName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "AddFieldToList");
            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyObjectArgument(listName, "listName");
            ValidationHelper.VerifyStringArgument(fieldName, "fieldName");

            string fieldCollectionGuidString = string.Empty;

            try
            {                    
                    SPList targetList = GetList(web, listName);
                    SPFieldCollection fields = targetList.Fields;

                    if (fields.ContainsField(fieldName)) throw new ApplicationException("Field Name:" + fieldName + " already exist in the list:" + targetList.Title);

                    SPField fieldToAdd = SiteColumnHelper.GetField(web, fieldName);

                    if (fieldToAdd != null)
                        fieldCollectionGuidString = fields.Add(fieldToAdd);
                
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "AddFieldToList", ex);
                throw;
            }
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "AddFieldToList");
            }

            return fieldCollectionGuidString;
        }

        /// <summary>
        /// Creates a new field on the given list from a name, a SPFieldType and a required flag,
        /// rather than copying a column. For example, fieldName "Due", type DateTime and required
        /// true add a required date column named Due. Calling it again for "Due" throws the
        /// duplicate-name ApplicationException instead of adding a second one.
        /// </summary>
        public static string AddFieldToList(SPWeb web, SPList list, string fieldName, SPFieldType fieldType, bool fieldRequired)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "AddFieldToList");

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyObjectArgument(list, "list");
            ValidationHelper.VerifyStringArgument(fieldName, "fieldName");

            string fieldCollectionGuidString;

            try
            {
                SPFieldCollection fields = list.Fields;

                if (fields.ContainsField(fieldName))
                    throw new ApplicationException("Field Name:" + fieldName + " already exist in the list:" + list.Title);

                // The string Add returns, the new field's internal name, is passed back as the
                // result.
                fieldCollectionGuidString = fields.Add(fieldName, fieldType, fieldRequired);
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "AddFieldToList", ex);
                throw;
            }
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "AddFieldToList");
            }

            return fieldCollectionGuidString;
        }

        /// <summary>
        /// Creates a list from a template title and returns its id. With overwrite false, an
        /// existing list of that title is kept and its id returned, so repeated calls create
        /// nothing new. With overwrite true, the old list is deleted and a new one is built from
        /// the template. For example, name "Tasks" already present with overwrite false returns the
        /// existing Tasks id without reading the template at all. All errors are traced and
        /// rethrown.
        /// </summary>
        public static Guid CreateList(SPWeb web, string template, string name, string description, bool overwrite)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "CreateList");

            try
            {
                ValidationHelper.VerifyStringArgument(template, "template");
                ValidationHelper.VerifyStringArgument(name, "name");
                ValidationHelper.VerifyObjectArgument(web, "web");

                // The parameter dump is built only for the verbose trace below and has no effect
                // on the list that is created.
                string createListParamters =
                          "Web : " + web.Url + Environment.NewLine +
                          " Template : " + template + Environment.NewLine +
                          " Name : " + name + Environment.NewLine +
                          " Description : " + description + Environment.NewLine +
                          " Overwrite : " + overwrite;

                TraceHelper.TraceVerbose(TraceSwitch, "SPListHelper", "Creating List with this parameters. " + createListParamters);

                // ListExists and GetListGuid both look the list up by title. GetListGuid reports
                // any failure as Guid.Empty rather than throwing, which is why its result is
                // tested against Guid.Empty here.
                if (ListExists(web, name))
                {
                    TraceHelper.TraceVerbose(TraceSwitch, "SPListHelper", "Getting the GUID for existing List");
                    Guid existingListGuid = GetListGuid(web, name);

                    if (existingListGuid == Guid.Empty)
                        throw new NullReferenceException("Failed to return the GUID for an Existing List. ListName = " + name);
                    if (!overwrite)
                        return existingListGuid;
                    
                    TraceHelper.TraceVerbose(TraceSwitch, "SPListHelper", "Deleting Existing List");
                    // This DeleteList overload traces a failed delete and passes it on, so the
                    // Lists.Add call below never meets the duplicate name.
                    DeleteList(web, existingListGuid);
                }

                TraceHelper.TraceVerbose(TraceSwitch, "SPListHelper", "Attempting to retrieve SPListTemplate for this string : " + template);
                // The template is chosen by its title in the web's ListTemplates collection. It is
                // put through the same object check as the arguments before it reaches Lists.Add.
                SPListTemplate listTemplate = web.ListTemplates[template];
                ValidationHelper.VerifyObjectArgument(listTemplate, "listTemplate");

                TraceHelper.TraceVerbose(TraceSwitch, "SPListHelper", "Adding new list to the Web Lists Collection");

                // Lists.Add returns the id of the new list, and web.Update then saves the web
                // before that id is returned to the caller.
                Guid listGuid = web.Lists.Add(name, description, listTemplate);

                web.Update();

                ValidationHelper.VerifyObjectArgument(listGuid, "listGuid");

                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "CreateList");

                return listGuid;
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "CreateList", ex);
                throw;
            }
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "CreateList");
            }
        }

        /// <summary>
        /// Adds a view to the list found at listUrl and returns it, or null when anything fails.
        /// The list is opened through GetList(string), which returns null on failure. The
        /// list.Fields access below then throws into the catch, so an unreachable URL also ends as
        /// a null view. The web argument is checked, but the list is not taken from it.
        /// </summary>
        public static SPView CreateListView(SPWeb web, string listUrl, string listViewName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "CreateListView");

            SPView listView = null;

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyStringArgument(listUrl, "listUrl");
            ValidationHelper.VerifyStringArgument(listViewName, "listViewName");

            try
            {
                SPList list = GetList(listUrl);

                StringCollection viewFields = new StringCollection();

                // Fields are read by index from 0 to Count - 1, so a list with 12 fields gives a
                // 12-entry collection in the field collection's own order.
                for (int i = 0; i < list.Fields.Count; i++)
                    viewFields.Add(list.Fields[i].InternalName);


                // The new view takes every field in the list, including hidden and system fields,
                // listed by internal name. It copies the default view's query, row limit and
                // paging. Errors are logged and null is returned.
                listView = list.Views.Add(listViewName,
                    viewFields,
                    list.DefaultView.Query,
                    list.DefaultView.RowLimit,
                    list.DefaultView.Paged,
                    true);

                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "CreateListView");
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "CreateListView", ex);
            }

            return listView;
        }

        /// <summary>
        /// Deletes the list with the given id when the web still has it. An id that matches no list
        /// does nothing, since ListExists turns a failed lookup into false. Errors from the delete
        /// itself are written with Trace.TraceError and rethrown.
        /// </summary>
        public static void DeleteList(SPWeb web, Guid listGuid)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "DeleteList");

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyObjectArgument(listGuid, "listGuid");

            try
            {
                if (ListExists(web, listGuid))
                    web.Lists.Delete(listGuid);

                TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "DeleteList +1");
            }
            catch (Exception x)
            {
                System.Diagnostics.Trace.TraceError(
        "Error found in SPListHelper.DeleteList. " +
        "Error ToString() : '{0}'",
        x.ToString());
                throw;
            }
        }

        /// <summary>
        /// Forwards to the three-argument overload with listItemsOnly false, so the string is
        /// looked up as a list title and the whole list is deleted.
        /// </summary>
        public static void DeleteList(SPWeb web, string listUrl)
        {
            DeleteList(web, listUrl, false);
        }

        public static void DeleteList(SPWeb web, string listName, bool listItemsOnly)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "DeleteList");

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyStringArgument(listName, "listName");

            try
            {
                // A missing list gives Guid.Empty here. The item branch then fails validation, and
                // the catch below traces the error and passes it on to the caller.
                Guid listGuid = GetListGuid(web, listName);

                // With listItemsOnly true, the list itself stays and only its items go. Otherwise
                // the list is deleted only if the id still resolves, so a list removed in between
                // is skipped.
                if (listItemsOnly)
                    DeleteListItems(listGuid, web);
                else
                {
                    if (ListExists(web, listGuid))
                        web.Lists.Delete(listGuid);
                }
                TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "DeleteList +1");
            }
            catch (Exception x)
            {
                System.Diagnostics.Trace.TraceError(
        "Error found in SPListHelper.DeleteList. " +
        "Error ToString() : '{0}'",
        x.ToString());
                throw;
            }
        }

        /// <summary>
        /// Deletes every item permanently but keeps the list, unlike RecycleListItems, which sends
        /// items to the recycle bin. The count is taken once before the loop and index 0 is deleted
        /// that many times, so each pass removes the current first item. For example, a list of 3
        /// items is emptied by three Delete(0) calls.
        /// </summary>
        private static void DeleteListItems(Guid listGuid, SPWeb web)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "DeleteListItems");
            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyGuidArgument(listGuid, "listGuid");

            SPList list = web.Lists[listGuid];

            ValidationHelper.VerifyObjectArgument(list, "list");

            SPListItemCollection items = list.Items;

            int itemCount = items.Count;

            for (int i = 0; i < itemCount; i++)
                items.Delete(0);

            TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "DeleteListItems +1");
        }

        /// <summary>
        /// Instance shortcut for the static overload with listItemsOnly false, which recycles the
        /// whole list and returns a one-element array.
        /// </summary>
        public Guid[] RecycleList(SPWeb web, string listName)
        {
            return RecycleList(web, listName, false);
        }

        /// <summary>
        /// Sends either the list or each of its items to the recycle bin and returns the
        /// recycle-bin ids, which ListInRecycleBin and RestoreFromRecycleBin accept. The list is
        /// found through GetList(web, name), which throws ObjectNotFoundException for an unknown
        /// title. With no catch here, that and any recycle error reach the caller after the finally
        /// traces the exit.
        /// </summary>
        public static Guid[] RecycleList(SPWeb web, string listName, bool listItemsOnly)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "RecycleList");
            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyStringArgument(listName, "listName");

            try
            {
                SPList list = GetList(web, listName);

                if (list != null)
                {
                    // With listItemsOnly false, the array holds one id, from list.Recycle. With
                    // true, it holds one id per item, so a list with no items yields a zero-length
                    // array.
                    if (listItemsOnly)
                        return RecycleListItems(list, web);
                    else
                        return new Guid[] { list.Recycle() };
                }
                else
                    return new Guid[] { Guid.Empty };
            }

            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "RecycleList");
            }
        }

        private static Guid[] RecycleListItems(SPList list, SPWeb web)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "RecycleListItems");
            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyObjectArgument(list, "list");

            Guid[] recyleBinGuids;

            SPListItemCollection items = list.Items;

            int itemCount = items.Count;

            recyleBinGuids = new Guid[itemCount];

            // Items are recycled by descending index, because each recycle takes its item out of
            // the collection, and the result array is sized from the count taken before the loop.
            // Slot i of the returned array holds the recycle-bin id of the i-th item in that
            // original order.
            for (int i = itemCount - 1; i >= 0; i--)
                recyleBinGuids[i] = items[i].Recycle();

            TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "RecycleListItems");
            return recyleBinGuids;
        }

        /// <summary>
        /// Restores a recycled list by title, matched ignoring case, so "tasks" finds a recycled
        /// list titled "Tasks". Only the first matching recycle-bin entry is restored: when several
        /// recycled lists share a title, the one met first in the recycle bin's order wins. A title
        /// with no match does nothing and reports nothing.
        /// </summary>
        public static void RestoreList(SPWeb web, string listName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "RestoreList");

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyStringArgument(listName, "listName");

            try
            {
                // A recycled list is no longer among the web's lists: its recycle-bin item is
                // found by the list's title and restored by that item's id. Failures are logged
                // and swallowed.
                foreach (SPRecycleBinItem item in web.RecycleBin)
                {
                    // Recycle-bin entries of other item types are passed over even when their
                    // title matches.
                    if (item.ItemType == SPRecycleBinItemType.List && item.Title.Equals(listName, StringComparison.OrdinalIgnoreCase))
                    {
                        Guid[] ids = { item.ID };
                        web.RecycleBin.Restore(ids);
                        // The loop stops right after the restore, so the recycle bin is not
                        // enumerated further once it has changed.
                        break;
                    }
                }

                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "RestoreList");
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "RestoreList", ex);
            }
        }

        /// <summary>
        /// Deletes a saved list template from the web's list template gallery by its item name and
        /// reports whether one was found. Both sides are lowercased before comparing, so
        /// "Tasks.stp" and "tasks.STP" match. Only the first match is deleted, and false means no
        /// gallery item had that name. There is no catch, so a failing delete or update reaches the
        /// caller.
        /// </summary>
        public static bool DeleteListTemplate(SPWeb web, string internalName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "DeleteListTemplate");
            ValidationHelper.VerifyStringArgument(internalName, "internalName");
            ValidationHelper.VerifyObjectArgument(web, "web");

            SPList list = web.GetCatalog(SPListTemplateType.ListTemplateCatalog);

            foreach (SPListItem item in list.Items)
            {
                if (item.Name.ToLower() == internalName.ToLower())
                {
                    // Returning straight after the delete keeps the foreach from advancing over
                    // the collection it has just changed. The list and web updates save the
                    // removal first.
                    item.Delete();

                    list.Update();
                    web.Update();

                    TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "DeleteListTemplate");
                    return true;
                }
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "DeleteListTemplate");
            return false;
        }

        /// <summary>
        /// Deletes the view whose title matches listViewName, ignoring case, from the list at
        /// listUrl. The return value tells whether the search ran without an exception. A name that
        /// matches no view leaves the views unchanged and still returns true. A failed list lookup
        /// or delete is traced and gives false.
        /// </summary>
        public static bool DeleteListView(SPWeb web, string listUrl, string listViewName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "DeleteListView");

            bool listViewDeleted = false;

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyStringArgument(listUrl, "listUrl");
            ValidationHelper.VerifyStringArgument(listViewName, "listViewName");

            try
            {
                SPList list = GetList(listUrl);

                for (int ii = 0; ii < list.Views.Count; ii++)
                {
                    if (list.Views[ii].Title.Equals(listViewName, StringComparison.OrdinalIgnoreCase))
                    {
                        list.Views.Delete(list.Views[listViewName].ID);
                        break;
                    }
                }

                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "DeleteListView");
                listViewDeleted = true;
            }
            catch (Exception ex)
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "DeleteListView");
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "DeleteListView", ex);
            }

            return listViewDeleted;
        }

        /// <summary>
        /// Builds an XML string from a list. The XSLT in xslStylesheet is applied to the list's
        /// PropertiesXml, and the {#DATAROWS#} token in the transform's output is then replaced
        /// with a &lt;Rows&gt; element holding the items. The stylesheet output must contain that
        /// token for any rows to appear. Any failure, including a null list, is traced and returned
        /// as the empty string instead of being thrown.
        /// </summary>
        public static string ExportListToXml(SPWeb web, SPList list, string xslStylesheet, string camlFilter)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "ExportListToXml");
            ValidationHelper.VerifyObjectArgument(xslStylesheet, "xslStylesheet");

            try
            {
                if (list != null)
                {
                    SPListItemCollection listItems;

                    // A non-empty camlFilter becomes the Query of an SPQuery, so only matching
                    // items are exported, while an empty one exports list.Items. A null camlFilter
                    // throws on Length and ends in the catch with an empty result.
                    if (camlFilter.Length > 0)
                    {
                        TraceHelper.TraceVerbose(TraceSwitch, "SPListHelper", "Using CamlFilter : " + camlFilter);

                        SPQuery query = new SPQuery();
                        query.Query = camlFilter;

                        listItems = list.GetItems(query);
                    }
                    else
                    {
                        TraceHelper.TraceVerbose(TraceSwitch, "SPListHelper", "No CAML Filter is recognised - returning entire list");
                        listItems = list.Items;
                    }

                    TraceHelper.TraceVerbose(TraceSwitch, "SPListHelper", "Transforming the spList.PropertiesXML with the passed XSLT");


                    // The stylesheet and the list's PropertiesXml are both read from strings, and
                    // the transform writes into sbResult. The item rows are not part of the
                    // transform input and are spliced in afterwards by text replacement.
                    XslCompiledTransform transform = new XslCompiledTransform();

                    StringReader sreader = new StringReader(xslStylesheet);
                    StringReader sreaderX = new StringReader(list.PropertiesXml);

                    StringBuilder sbResult = new StringBuilder(100);

                    transform.Load(System.Xml.XmlReader.Create(sreader));
                    transform.Transform(System.Xml.XmlReader.Create(sreaderX), System.Xml.XmlWriter.Create(sbResult));

                    StringBuilder listItemsBuilder = new StringBuilder(500);

                    listItemsBuilder.Append("<Rows>");

                    // Each item becomes a <Row> with one <Field> per field of the item, named by
                    // the field's display title and holding the item's value as a string. For
                    // example, Title "R&D" gives <Field Name="Title">R&amp;D</Field>, because
                    // SecurityElement.Escape turns & into &amp;. A null value gives an empty Field
                    // element, because Convert.ToString returns an empty string for null.
                    foreach (SPListItem item in listItems)
                    {
                        listItemsBuilder.Append("<Row>");

                        foreach (SPField field in item.Fields)
                            listItemsBuilder.Append("<Field Name=\"" + SecurityElement.Escape(field.Title) + "\">" + SecurityElement.Escape(Convert.ToString(item[field.Title])) + "</Field>");

                        listItemsBuilder.Append("</Row>");
                    }

                    listItemsBuilder.Append("</Rows>");

                    // Every occurrence of the token is replaced, so the rows appear once per
                    // {#DATAROWS#} the stylesheet emits. With no token, the result is the
                    // transform output alone.
                    sbResult = sbResult.Replace("{#DATAROWS#}", listItemsBuilder.ToString());

                    TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "ExportListToXml");
                    return sbResult.ToString();
                }
                else
                    throw new NullReferenceException("Failed to get the list.");
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "ExportListToXml", ex);
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "ExportListToXml");
                return string.Empty;
            }
        }

        /// <summary>
        /// Opens the list from its URL within web and passes it to the SPList overload. Failures in
        /// either method come back as the same empty string, so a caller cannot tell a bad URL from
        /// a failed transform by the result.
        /// </summary>
        public static string ExportListToXml(SPWeb web, string listUrl, string xslStylesheet, string camlFilter)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "ExportListToXml");

            try
            {
                ValidationHelper.VerifyObjectArgument(web, "web");
                ValidationHelper.VerifyStringArgument(listUrl, "listUrl");
                ValidationHelper.VerifyStringArgument(xslStylesheet, "xslStylesheet");

                TraceHelper.TraceVerbose(TraceSwitch, "SPListHelper", "Getting the list for this URL : " + listUrl);

                SPList spList = web.GetList(listUrl);

                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "ExportListToXml");

                return ExportListToXml(web, spList, xslStylesheet, camlFilter);
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "ExportListToXml", ex);
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "ExportListToXml");
                return string.Empty;
            }
        }

        /// <summary>
        /// Looks a custom list template up by name among the templates the site collection offers
        /// this web. A missing template, a null collection or any exception all yield null, which
        /// SaveListAsTemplate treats as no existing template.
        /// </summary>
        public static SPListTemplate GetCustomListTemplate(SPWeb web, string templateName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "GetCustomListTemplate");

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyStringArgument(templateName, "templateName");

            try
            {
                SPListTemplateCollection customTemplates = web.Site.GetCustomListTemplates(web);

                if (customTemplates != null)
                {
                    if (customTemplates[templateName] != null)
                        return customTemplates[templateName];
                    else
                    {
                        TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "GetCustomListTemplate");
                        return null;
                    }
                }
                else
                {
                    TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "GetCustomListTemplate");
                    return null;
                }
            }
            catch (Exception ex)
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "GetCustomListTemplate");
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "GetCustomListTemplate", ex);
            }
            TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "GetCustomListTemplate");
            return null;
        }

        /// <summary>
        /// Resolves a list from an absolute URL alone, opening the site and web that the URL points
        /// at.
        /// </summary>
        public static SPList GetList(string listURL)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "GetList");

            try
            {
                ValidationHelper.VerifyStringArgument(listURL, "listURL");

                TraceHelper.TraceVerbose(TraceSwitch, "SPListHelper", "Opening Site with this listURL " + listURL);


                // The SPSite and SPWeb are left open, because the SPList returned belongs to that
                // web and is used after this method returns. Every failure, including a list that
                // cannot be found, is logged and comes back as null.
                SPSite site = new SPSite(listURL);

                TraceHelper.TraceVerbose(TraceSwitch, "SPListHelper", "Opening Web on site");

                SPWeb webToFind = site.OpenWeb();

                TraceHelper.TraceVerbose(TraceSwitch, "SPListHelper", "Getting List for this Url " + listURL);

                SPList foundList = webToFind.GetList(listURL);

                if (foundList == null)
                    throw new ApplicationException("Failed to get the list : " + listURL);
                else
                {
                    TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "GetList");
                    return foundList;
                }
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "GetList", ex);
                return null;
            }
        }

        /// <summary>
        /// Strict lookup by title: a missing list raises ObjectNotFoundException, so the value
        /// returned here is not null.
        /// </summary>
        public static SPList GetList(SPWeb web, string listName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "GetList");
            SPList foundList = GetList(web, listName, true);
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "GetList");
            return foundList;
        }

        /// <summary>
        /// Wraps TryGetList, which returns null both for a missing list and for any exception from
        /// the title lookup. With throwIfNotFound false, that null is handed back. With true, it
        /// becomes an ObjectNotFoundException whose message is formatted from
        /// Errors.ListNotFoundInWeb, with the list name and the web URL as arguments. The error is
        /// also written with Trace.TraceError before the throw.
        /// </summary>
        public static SPList GetList(SPWeb web, string listName, bool throwIfNotFound)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "GetList");

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyStringArgument(listName, "listName");

            SPList foundList = TryGetList(web, listName);

            if (foundList == null && throwIfNotFound)
            {
                ObjectNotFoundException ex = new ObjectNotFoundException(
                    string.Format(Errors.ListNotFoundInWeb, listName, web.Url),
                    "list");


                Trace.TraceError(
                    "Could not get the list with name: " + listName);

                throw ex;
            }
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "GetList");
            return foundList;
        }

        /// <summary>
        /// Returns the id of the list at an absolute URL, or Guid.Empty on any failure, including a
        /// list that cannot be found. Only the Guid leaves the using blocks, so the site and web
        /// can be disposed here. GetList(string), by contrast, has to hand back an SPList tied to
        /// its open web.
        /// </summary>
        public static Guid GetListGuid(string listURL)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "GetListGuid");

            try
            {
                ValidationHelper.VerifyStringArgument(listURL, "listURL");

                TraceHelper.TraceVerbose(TraceSwitch, "SPListHelper", "Opening Web From this Url : " + listURL);

                using (SPSite site = new SPSite(listURL))
                using (SPWeb web = site.OpenWeb())

                {
                    TraceHelper.TraceVerbose(TraceSwitch, "SPListHelper", "Getting List from this Url : " + listURL);
                    SPList foundList = web.GetList(listURL);

                    if (foundList != null)
                    {
                        TraceHelper.TraceVerbose(TraceSwitch, "SPListHelper", "Found List : " + foundList.ID);
                        Guid listGuid = foundList.ID;
                        TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "GetListGuid");
                        return listGuid;
                    }
                    else
                        throw new ApplicationException("Failed to find the list : " + listURL);
                }
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "GetListGuid", ex);
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "GetListGuid");
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Title-based counterpart of the URL overload. It returns the list's id, or Guid.Empty for
        /// a missing title or any other error, which is written with Trace.TraceError. CreateList
        /// and DeleteList depend on that Guid.Empty result rather than on an exception.
        /// </summary>
        public static Guid GetListGuid(SPWeb web, string listName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "GetListGuid");

            try
            {
                ValidationHelper.VerifyStringArgument(listName, "listName");
                ValidationHelper.VerifyObjectArgument(web, "web");

                TraceHelper.TraceVerbose(
                    TraceSwitch, 
                    "SPListHelper", 
                    "Getting List from this List Name: {0} Web: {1}",
                    listName,
                    web.Url);

                SPList foundList = web.Lists[listName];

                if (foundList != null)
                {
                    TraceHelper.TraceVerbose(
                        TraceSwitch, 
                        "SPListHelper", 
                        "Found List: {0}", 
                        foundList.ID);

                    Guid listGuid = foundList.ID;

                    TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "GetListGuid +1");

                    return listGuid;
                }
                else
                    throw new ApplicationException("Failed to find the list : " + listName);
            }
            catch (Exception x)
            {
                Trace.TraceError(
                    "Error found in SPListHelper.GetListGuid. " +
                    "Error ToString() : '{0}'",
                    x.ToString());

                return Guid.Empty;
            }
        }

        /// <summary>
        /// Resolves a list URL within an already open web and returns its id. Both a null result
        /// and an exception from web.GetList end as Guid.Empty, so the caller gets no reason for
        /// the failure.
        /// </summary>
        public static Guid GetListGuidFromUrl(SPWeb web, string listURL)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "GetListGuidFromUrl");

            try
            {
                ValidationHelper.VerifyStringArgument(listURL, "listURL");
                ValidationHelper.VerifyObjectArgument(web, "web");

                SPList foundList = web.GetList(listURL);

                if (foundList != null)
                    return foundList.ID;
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "GetListGuidFromUrl", ex);
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "GetListGuidFromUrl");
                return Guid.Empty;
            }
            TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "GetListGuidFromUrl");
            return Guid.Empty;
        }

        /// <summary>
        /// Parses a field type name into SPFieldType. Enum.IsDefined with a string matches member
        /// names exactly, including case, so "Text" gives SPFieldType.Text. "text" or the numeric
        /// string "2" fail the check and raise an ApplicationException, which is traced and
        /// rethrown.
        /// </summary>
        public static SPFieldType GetSPFieldType(string fieldType)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "GetSPFieldType");

            ValidationHelper.VerifyStringArgument(fieldType, "fieldType");

            try
            {
                ValidationHelper.VerifyStringArgument(fieldType, "fieldType");
                SPFieldType returnedfieldType;

                if (Enum.IsDefined(typeof(SPFieldType), fieldType))
                    returnedfieldType = (SPFieldType)Enum.Parse(typeof(SPFieldType), fieldType);
                else
                    throw new ApplicationException("Failed to match the SPFieldType for " + fieldType);

                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "GetSPFieldType");

                return returnedfieldType;
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "GetSPFieldType", ex);
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "GetSPFieldType");
                throw;
            }
        }

        /// <summary>
        /// Reports whether content approval is on. Only lists whose base type is DocumentLibrary
        /// are cast and have EnableModeration read. Every other base type returns false without its
        /// moderation setting being looked at. Errors are traced and rethrown.
        /// </summary>
        public static bool IsContentApprovalOn(SPList list)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "IsContentApprovalOn");

            try
            {
                ValidationHelper.VerifyObjectArgument(list, "list");

                if (list.BaseType == SPBaseType.DocumentLibrary)
                {
                    SPDocumentLibrary docLibrary = (SPDocumentLibrary)list;

                    if (docLibrary.EnableModeration == true)
                        return true;
                }

                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "IsContentApprovalOn");
                return false;
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "IsContentApprovalOn", ex);
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "IsContentApprovalOn");
                throw;
            }
        }

        /// <summary>
        /// Tests for a list by title. A failed title lookup surfaces as an exception from the
        /// indexer, so the catch doubles as the not-found path and returns false. Any other error
        /// is reported the same way.
        /// </summary>
        public static bool ListExists(SPWeb web, string listName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "ListExists");

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyStringArgument(listName, "listName");

            try
            {
                SPList list = web.Lists[listName];
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "ListExists");
                return (list != null);
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "ListExists", ex);
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "ListExists");
                return false;
            }
        }

        /// <summary>
        /// Checks whether an id returned by RecycleList still names an item in the web's recycle
        /// bin. Either a null item or an exception from GetItemById gives false.
        /// </summary>
        public static bool ListInRecycleBin(SPWeb web, Guid recycledListGuid)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "ListInRecycleBin");

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyGuidArgument(recycledListGuid, "recycledListGuid");

            try
            {
                SPRecycleBinItem item = web.RecycleBin.GetItemById(recycledListGuid);
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "ListInRecycleBin");
                return (item != null);
            }
            catch (Exception Ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "ListInRecycleBin", Ex);
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "ListInRecycleBin");
                return false;
            }
        }

        /// <summary>
        /// Restores the recycle-bin item with the given id, such as one returned by RecycleList.
        /// There is no catch, so a failed restore reaches the caller, and the finally only traces
        /// the exit. RestoreList, by contrast, searches by title and swallows errors.
        /// </summary>
        public static void RestoreFromRecycleBin(SPWeb web, Guid guid)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "RestoreFromRecycleBin");

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyGuidArgument(guid, "guid");

            try
            {
                Guid[] ids = { guid };

                web.RecycleBin.Restore(ids);
            }
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "RestoreFromRecycleBin");
            }
        }

        /// <summary>
        /// Tests for a list by id. A lookup that throws is written with Trace.TraceError and
        /// reported as false, so DeleteList treats an unknown id as nothing to delete.
        /// </summary>
        public static bool ListExists(SPWeb web, Guid listGuid)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "ListExists");

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyObjectArgument(listGuid, "listGuid");

            try
            {
                SPList list = web.Lists[listGuid];
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "ListExists +1");
                return (list != null);
            }
            catch (Exception x)
            {
                System.Diagnostics.Trace.TraceError(
    "Error found in SPListHelper.ListExists. " +
    "Error ToString() : '{0}'",
    x.ToString());
                return false;
            }
        }

        /// <summary>
        /// Saves the list as a template under templateName and returns the template as the site now
        /// lists it. If a template of that name exists, overwrite false returns it untouched
        /// without saving, and overwrite true deletes it from the gallery first. For example,
        /// saving "Projects" twice with overwrite false returns the first template on the second
        /// call. There is no catch, so save and update errors reach the caller.
        /// </summary>
        public static SPListTemplate SaveListAsTemplate(string filePath, string templateName, string description, bool includeData, SPList list, bool overwrite, SPWeb web)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "SaveListAsTemplate");

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyObjectArgument(list, "list");
            ValidationHelper.VerifyStringArgument(filePath, "filepath");
            ValidationHelper.VerifyStringArgument(templateName, "templateName");

            TraceHelper.TraceVerbose(TraceSwitch, "SPListHelper", "Saving list Template. Params {0}, {1}, {2}, {3}, {4}, {5}, {6}",
                filePath,
                templateName,
                description,
                includeData,
                list.Title,
                overwrite,
                web.Url);

            SPListTemplate customListTemplate = GetCustomListTemplate(web, templateName);

            if (customListTemplate != null)
            {
                if (overwrite)
                {
                    // The gallery item is matched on the existing template's InternalName, which
                    // DeleteListTemplate compares with each gallery item's name.
                    DeleteListTemplate(web, customListTemplate.InternalName);
                }
                else
                {
                    Trace.TraceError("Template Already Exists, and Overwrite is false - no List Template will be saved.");
                    TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "SaveListAsTemplate");
                    return customListTemplate;
                }
            }

            // SaveAsTemplate writes the template under filePath with the given title and
            // description, and includeData decides whether the list's items go into it.
            list.SaveAsTemplate(filePath, templateName, description, includeData);

            web.Update();

            TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "SaveListAsTemplate");

            // The template is read back by name after web.Update, so the result reflects the
            // gallery. A failed lookup there comes back as null.
            return GetCustomListTemplate(web, templateName);
        }

        /// <summary>
        /// Lenient lookup by title: returns null both for a missing list and for any other
        /// exception from the indexer, writing the error with Trace.TraceError. GetList(web, name,
        /// bool) builds on this to choose between null and an exception.
        /// </summary>
        public static SPList TryGetList(SPWeb web, string listName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "TryGetList");

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyStringArgument(listName, "listName");

            try
            {
                SPList foundList = web.Lists[listName];
                TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "TryGetList");
                return foundList;
            }
            catch (Exception x)
            {
                System.Diagnostics.Trace.TraceError(
                    "Error found in SPListHelper.TryGetList. " +
                    "Error ToString() : '{0}'",
                    x.ToString());

                return null;
            }
        }

        #region Property related methods

        /// <summary>
        /// Method to store a property on a list.
        /// </summary>
        public static void AddProperty<T>(SPList list, string name, T value)
        {
            try
            {
                TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "SPListHelper.SaveProperty");
                ValidationHelper.VerifyObjectArgument(list, "list");
                ValidationHelper.VerifyStringArgument(name, "name");
                ValidationHelper.VerifyObjectArgument(value, "value");
                ValidationHelper.VerifySerializableArgument(value, "value");
                // An existing key is removed first because Properties.Add on a key that already
                // exists would fail. This makes AddProperty act as add-or-replace. Errors are
                // logged and passed on, so a failed save reaches the caller.
                if (list.RootFolder.Properties.ContainsKey(name)) RemoveProperty(list, name);
                // The value goes into the property bag of the list's root folder, and
                // RootFolder.Update saves it. GetProperty and RemoveProperty work on the same bag.
                list.RootFolder.Properties.Add(name, value);
                list.RootFolder.Update();
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "SPListHelper.SaveProperty", ex);
                throw;
            }
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "SPListHelper.SaveProperty");
            }
        }

        /// <summary>
        /// Method to remove a property from a list.
        /// </summary>
        public static void RemoveProperty(SPList list, string name)
        {
            try
            {
                TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "SPListHelper.RemoveProperty");
                ValidationHelper.VerifyObjectArgument(list, "list");
                ValidationHelper.VerifyStringArgument(name, "name");
                // Removing an absent key does nothing and saves nothing. Exceptions are traced but
                // not rethrown, so a caller such as AddProperty goes on to its own Add even when
                // the removal failed.
                if (list.RootFolder.Properties.ContainsKey(name))
                {
                    list.RootFolder.Properties.Remove(name);
                    list.RootFolder.Update();
                }
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "SPListHelper.RemoveProperty", ex);
            }
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "SPListHelper.RemoveProperty");
            }
        }

        /// <summary>
        /// Removes a column from the list and returns the internal name it used, or the empty
        /// string when SiteColumnHelper.GetField finds no web column of that name. The list must
        /// already contain fieldName, or an ApplicationException is thrown. The internal name is
        /// then taken from the web's column, not from the list's field, and deleted from the list
        /// by that name. All errors are traced and rethrown.
        /// </summary>
        public static string RemoveFieldFromList(SPWeb web, string listName, string fieldName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "RemoveFieldFromList");

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyObjectArgument(listName, "listName");
            ValidationHelper.VerifyStringArgument(fieldName, "fieldName");

            string InternalName = string.Empty;

            try
            {
                SPList targetList = GetList(web, listName);
                SPFieldCollection fields = targetList.Fields;

                if (!fields.ContainsField(fieldName)) throw new ApplicationException("Field Name:" + fieldName + " doen't exist in the list:" + targetList.Title);

                SPField fieldToRemove = SiteColumnHelper.GetField(web, fieldName);

                if (fieldToRemove != null)
                {
                    InternalName = fieldToRemove.InternalName;
                    fields.Delete(InternalName);
                }
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "RemoveFieldFromList", ex);
                throw;
            }
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "RemoveFieldFromList");
            }

            return InternalName;
        }

        /// <summary>
        /// Method to fetch the 'typed' property from the list.
        /// </summary>
        public static T GetProperty<T>(SPList list, string name)
        {
            try
            {
                TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "SPListHelper.GetProperty");
                ValidationHelper.VerifyObjectArgument(list, "list");
                ValidationHelper.VerifyStringArgument(name, "name");
                // A missing key gives default(T), such as null for string or 0 for int. A stored
                // value of another type fails the cast: an int stored by AddProperty and read back
                // as long throws InvalidCastException, which is traced and rethrown.
                if (!list.RootFolder.Properties.ContainsKey(name)) return default(T);
                return (T)list.RootFolder.Properties[name];
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "SPListHelper.GetProperty", ex);
                throw;
            }
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "SPListHelper.GetProperty");
            }
        }


        #region Nlite

        /// <summary>
        /// Guard that returns normally when the list has a field by that name. Otherwise it writes
        /// the message to the console and throws ArgumentOutOfRangeException. AddLookupFieldToList
        /// and CreateLookupField call it before pointing a lookup at a source field.
        /// </summary>
        public static void FieldExists(SPList list, String fieldName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "FieldExists");

            ValidationHelper.VerifyObjectArgument(list, "list");
            ValidationHelper.VerifyStringArgument(fieldName, "fieldName");

            if (list == null) throw new ArgumentNullException("list");
            if (!list.Fields.ContainsField(fieldName))
            {
                string s = string.Format(
                    CultureInfo.CurrentCulture,
                    "List {0} does not contain field named {1}",
                    list.Title,
                    fieldName);

                Console.WriteLine(s);
                throw new ArgumentOutOfRangeException(s);
            }
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "FieldExists");
        }

        /// <summary>
        /// Same guard starting from a web and a list title. GetList throws ObjectNotFoundException
        /// for an unknown title before the field is checked.
        /// </summary>
        public static void FieldExists(SPWeb web, String listName, string fieldName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "FieldExists");
            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyStringArgument(listName, "listName");
            ValidationHelper.VerifyStringArgument(fieldName, "fieldName");

            if (web == null) throw new ArgumentNullException("web");

            SPList list = GetList(web, listName);
            FieldExists(list, fieldName);

            TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "FieldExists");
        }

        #endregion

        /// <summary>
        /// Registers an event receiver of the given type on the list, identified by assembly name
        /// and class name. The list lookup sits outside the try, so a missing list surfaces as
        /// ObjectNotFoundException without passing through this method's catch. An error from
        /// EventReceivers.Add is traced and rethrown.
        /// </summary>
        public static void AddListItemEvent(SPWeb web, String listName, SPEventReceiverType eventReceiverType, String assemblyName, String className)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "AddListItemEvent");

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyStringArgument(listName, "listName");
            ValidationHelper.VerifyStringArgument(assemblyName, "assemblyName");
            ValidationHelper.VerifyStringArgument(className, "className");

            if (web == null) throw new ArgumentNullException("web");

            SPList list = GetList(web, listName);
            ValidationHelper.VerifyObjectArgument(list, "list");

            try
            {
                list.EventReceivers.Add(eventReceiverType, assemblyName, className);
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "AddListItemEvent", ex);
                throw;
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "AddListItemEvent");
        }

        /// <summary>
        /// Removes a receiver registered by AddListItemEvent, matching its type exactly and its
        /// assembly and class names ignoring case. Guid.Empty marks no match, and the method then
        /// returns without changing or reporting anything.
        /// </summary>
        public static void RemoveListItemEvent(SPWeb web, String listName, SPEventReceiverType eventReceiverType, String assemblyName, String className)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "RemoveListItemEvent");

            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyStringArgument(listName, "listName");
            ValidationHelper.VerifyStringArgument(assemblyName, "assemblyName");
            ValidationHelper.VerifyStringArgument(className, "className");

            if (web == null) throw new ArgumentNullException("web");

            SPList list = GetList(web, listName);
            ValidationHelper.VerifyObjectArgument(list, "list");

            SPEventReceiverDefinitionCollection col = list.EventReceivers;

            Guid eventToRemove = Guid.Empty;

            foreach (SPEventReceiverDefinition definition in col)
            {
                if (definition.Type == eventReceiverType &&
                    definition.Assembly.Equals(assemblyName, StringComparison.OrdinalIgnoreCase) &&
                    definition.Class.Equals(className, StringComparison.OrdinalIgnoreCase))
                {
                    eventToRemove = definition.Id;
                    break;
                }
            }

            // The delete runs after the foreach has ended, by id through the collection's indexer,
            // so the collection is not changed while it is being enumerated.
            if (eventToRemove != Guid.Empty)
            {
                TraceHelper.TraceVerbose(
                    TraceSwitch,
                    "SPListHelper",
                    "Attempting to remove this event '{0}' from this list '{1}",
                    eventToRemove,
                    list.Title);

                // Only the first receiver of that type matching both assembly and class is
                // removed.
                col[eventToRemove].Delete();
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "RemoveListItemEvent");
        }


        /// <summary>
        /// Adds a lookup column named targetFieldName to targetList that points at sourceList,
        /// binds it to sourceFieldName and adds it to the target's default view. The column is
        /// created before the try. If sourceFieldName is missing, the new lookup column stays in
        /// targetList without the later settings, and the error is traced as a warning and
        /// rethrown.
        /// </summary>
        public static void AddLookupFieldToList(SPList targetList, string targetFieldName, SPList sourceList, string sourceFieldName, bool bRequired)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "AddLookupFieldToList");

            ValidationHelper.VerifyObjectArgument(targetList, "targetList");
            ValidationHelper.VerifyStringArgument(targetFieldName, "targetFieldName");
            ValidationHelper.VerifyObjectArgument(sourceList, "sourceList");
            ValidationHelper.VerifyStringArgument(sourceFieldName, "sourceFieldName");

            targetList.Fields.AddLookup(targetFieldName, sourceList.ID, bRequired);
            SPFieldLookup targetField = (SPFieldLookup)targetList.Fields[targetFieldName];
            try
            {
                //check field existence
                FieldExists(sourceList, sourceFieldName);
                // The source field is found by the name given but stored by its internal name, so
                // a display name passed in is bound through the internal name SharePoint holds for
                // that field.
                targetField.LookupField = sourceList.Fields[sourceFieldName].InternalName;
                targetField.Update();

                //add field to default view
                SPView targetListView = targetList.DefaultView;
                targetListView.ViewFields.Add(targetFieldName);
                targetListView.Update();
            }
            catch (Exception ex)
            {
                TraceHelper.TraceWarning(TraceSwitch, "SPListHelper", "Failed to add a lookupfield : {0}", ex);
                throw;
            }
            TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "AddLookupFieldToList");
        }

        /// <summary>
        /// URL form of the overload above. Both lists are opened through GetList(string), which
        /// reports a failed lookup as null rather than throwing, and those results go unchanged to
        /// the list overload's argument checks. Errors are traced as warnings and rethrown.
        /// </summary>
        public static void AddLookupFieldToList(string targetListUrl, string targetFieldName, string sourceListUrl, string sourceFieldName, bool fieldValueRequired)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "AddLookupFieldToList");
            ValidationHelper.VerifyStringArgument(targetListUrl, "targetListUrl");
            ValidationHelper.VerifyStringArgument(sourceFieldName, "sourceFieldName");
            ValidationHelper.VerifyStringArgument(sourceListUrl, "sourceListUrl");
            ValidationHelper.VerifyStringArgument(sourceFieldName, "sourceFieldName");
            try
            {
                SPList targetList = GetList(targetListUrl);
                SPList sourceList = GetList(sourceListUrl);

                AddLookupFieldToList(targetList, targetFieldName, sourceList, sourceFieldName, fieldValueRequired);
            }
            catch (Exception ex)
            {
                TraceHelper.TraceWarning(TraceSwitch, "SPListHelper", "Failed to add a lookupfield : {0}", ex);
                throw;
            }
            TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "AddLookupFieldToList");
        }


        /// <summary>
        /// URL form of the column-creating overload below. The lookup list is opened through
        /// GetList(string), and a null from a failed lookup reaches that overload's argument
        /// checks.
        /// </summary>
        public static SPFieldLookup CreateLookupField(String fieldName, String group, Boolean required, Boolean allowMultipleValues, SPWeb web, string lookupListUrl, String lookupFieldName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "CreateLookupField");

            SPFieldLookup lookupfield = null;

            ValidationHelper.VerifyStringArgument(fieldName, "fieldName");
            ValidationHelper.VerifyStringArgument(group, "group");
            ValidationHelper.VerifyStringArgument(required.ToString(), "required");
            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyStringArgument(lookupListUrl, "lookupListUrl");
            ValidationHelper.VerifyStringArgument(lookupFieldName, "lookupFieldName");

            try
            {
                SPList list = GetList(lookupListUrl);
                lookupfield = CreateLookupField(fieldName, group, required, allowMultipleValues, web, list, lookupFieldName);

            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "CreateLookupField", ex);
                throw;
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "CreateLookupField");

            return lookupfield;
        }


        /// <summary>
        /// Creates a lookup site column in web.Fields rather than on a list. The column points at
        /// lookupList in its parent web, so it can target a list in another web. It sets multiple
        /// values, the target field and the group, and saves with Update(true), which also pushes
        /// the change to lists that already use the column. Unlike AddLookupFieldToList, it stores
        /// lookupFieldName as given, without converting it to an internal name.
        /// </summary>
        public static SPFieldLookup CreateLookupField(String fieldName, String group, Boolean required, Boolean allowMultipleValues, SPWeb web, SPList lookupList, String lookupFieldName)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPListHelper", "CreateLookupField");

            SPFieldLookup lookupfield = null;

            ValidationHelper.VerifyStringArgument(fieldName, "fieldName");
            ValidationHelper.VerifyStringArgument(group, "group");
            ValidationHelper.VerifyStringArgument(required.ToString(), "required");
            ValidationHelper.VerifyObjectArgument(web, "web");
            ValidationHelper.VerifyObjectArgument(lookupList, "lookupList");
            ValidationHelper.VerifyStringArgument(lookupFieldName, "lookupFieldName");

            try
            {
                // FieldExists runs first, so an unknown lookupFieldName throws before any column
                // is added to the web.
                FieldExists(lookupList, lookupFieldName);


                web.Fields.AddLookup(fieldName, lookupList.ID, lookupList.ParentWeb.ID, required);
                // The new column is read back from web.Fields by fieldName and cast, since
                // AddLookup itself returns only a name string.
                lookupfield = (SPFieldLookup)web.Fields[fieldName];
                lookupfield.AllowMultipleValues = allowMultipleValues;
                lookupfield.LookupField = lookupFieldName;
                lookupfield.Group = group;
                lookupfield.Update(true);

            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SPListHelper", "CreateLookupField", ex);
                throw;
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "SPListHelper", "CreateLookupField");

            return lookupfield;
        }
        #endregion
    }
}
