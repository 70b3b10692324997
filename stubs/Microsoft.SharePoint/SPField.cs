// Stand-in for Microsoft.SharePoint.SPField, SPFieldLookup, SPFieldCollection and SPFieldType
// (stubs/): a field is its schema, a CAML <Field> element held in memory; site columns belong to a
// web's collection, list columns to a list's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public enum SPFieldType
    {
        Invalid, Integer, Text, Note, DateTime, Counter, Choice, Lookup, Boolean, Number, Currency, URL,
        Computed, Threading, Guid, MultiChoice, GridChoice, Calculated, File, Attachments, User, Recurrence,
        CrossProjectLink, ModStat, Error, ContentTypeId, PageSeparator, ThreadIndex, WorkflowStatus,
        AllDayEvent, WorkflowEventType, MaxItems
    }

    public class SPField
    {
        private XElement schema;
        private readonly SPFieldCollection parentFields;

        internal SPField(SPFieldCollection parentFields, XElement schema)
        {
            this.parentFields = parentFields;
            this.schema = schema;
        }

        internal XElement Schema
        {
            get { return schema; }
        }

        protected string GetAttribute(string name)
        {
            XAttribute attribute = schema.Attribute(name);
            return attribute == null ? null : attribute.Value;
        }

        protected void SetAttribute(string name, object value)
        {
            schema.SetAttributeValue(name, value);
        }

        public Guid Id
        {
            get { return new Guid(GetAttribute("ID")); }
        }

        public string InternalName
        {
            get { return GetAttribute("Name"); }
        }

        public string Title
        {
            get { return GetAttribute("DisplayName") ?? InternalName; }
        }

        public bool Required
        {
            get { return "TRUE".Equals(GetAttribute("Required"), StringComparison.OrdinalIgnoreCase); }
        }

        public string Group
        {
            get { return GetAttribute("Group"); }
            set { SetAttribute("Group", value); }
        }

        /// <summary>
        /// The field's CAML definition; setting it replaces the whole definition.
        /// </summary>
        public string SchemaXml
        {
            get { return schema.ToString(SaveOptions.DisableFormatting); }
            set { schema = XElement.Parse(value); }
        }

        public void Update()
        {
            Update(false);
        }

        /// <summary>
        /// Changes hold at once; with pushChangesToLists a site column's definition is copied to the
        /// list columns made from it in its web and the webs below.
        /// </summary>
        public void Update(bool pushChangesToLists)
        {
            if (!pushChangesToLists || parentFields.Web == null)
                return;
            foreach (SPWeb web in parentFields.Web.AllWebs())
            {
                foreach (SPList list in web.Lists)
                {
                    SPField copy = list.Fields.Find(f => f.Id == Id);
                    if (copy != null)
                        copy.schema = new XElement(schema);
                }
            }
        }
    }

    public class SPFieldLookup : SPField
    {
        internal SPFieldLookup(SPFieldCollection parentFields, XElement schema)
            : base(parentFields, schema)
        {
        }

        /// <summary>
        /// The ID of the list looked up, as a string.
        /// </summary>
        public string LookupList
        {
            get { return GetAttribute("List"); }
        }

        public string LookupField
        {
            get { return GetAttribute("ShowField") ?? "Title"; }
            set { SetAttribute("ShowField", value); }
        }

        public bool AllowMultipleValues
        {
            get { return "TRUE".Equals(GetAttribute("Mult"), StringComparison.OrdinalIgnoreCase); }
            set { SetAttribute("Mult", value ? "TRUE" : "FALSE"); }
        }
    }

    /// <summary>
    /// The site columns of a web (List is null) or the columns of a list.
    /// </summary>
    public class SPFieldCollection : IEnumerable
    {
        private readonly List<SPField> fields = new List<SPField>();

        internal SPFieldCollection(SPWeb web, SPList list)
        {
            Web = web;
            List = list;
        }

        internal SPWeb Web { get; private set; }

        internal SPList List { get; private set; }

        internal SPField Find(Predicate<SPField> match)
        {
            return fields.Find(match);
        }

        private SPField Find(string name)
        {
            return fields.Find(f => string.Equals(f.InternalName, name, StringComparison.OrdinalIgnoreCase) ||
                                    string.Equals(f.Title, name, StringComparison.OrdinalIgnoreCase));
        }

        public int Count
        {
            get { return fields.Count; }
        }

        public SPField this[int index]
        {
            get { return fields[index]; }
        }

        /// <summary>
        /// The field of that display or internal name; throws when there is none.
        /// </summary>
        public SPField this[string displayName]
        {
            get { return GetField(displayName); }
        }

        public bool ContainsField(string fieldName)
        {
            return Find(fieldName) != null;
        }

        public SPField GetField(string strName)
        {
            SPField field = Find(strName);
            if (field == null)
                throw new ArgumentException("Value does not fall within the expected range: no field named '" + strName + "'.");
            return field;
        }

        /// <summary>
        /// Adds a field from its CAML definition (given an ID when it has none); returns its internal name.
        /// </summary>
        public string AddFieldAsXml(string strXml)
        {
            XElement schema = XElement.Parse(strXml);
            if (schema.Attribute("ID") == null)
                schema.SetAttributeValue("ID", Guid.NewGuid().ToString("B"));
            if (schema.Attribute("Name") == null)
                schema.SetAttributeValue("Name", (string)schema.Attribute("DisplayName"));
            if (Find((string)schema.Attribute("Name")) != null)
                throw new ArgumentException("A duplicate field name \"" + (string)schema.Attribute("Name") + "\" was found.");
            SPField field = "Lookup".Equals((string)schema.Attribute("Type"), StringComparison.OrdinalIgnoreCase)
                ? new SPFieldLookup(this, schema) : new SPField(this, schema);
            fields.Add(field);
            return field.InternalName;
        }

        /// <summary>
        /// Adds a copy of a field, a site column for example, keeping its ID.
        /// </summary>
        public string Add(SPField field)
        {
            return AddFieldAsXml(field.SchemaXml);
        }

        public string Add(string strDisplayName, SPFieldType type, bool bRequired)
        {
            return AddFieldAsXml(Schema(strDisplayName, type.ToString(), bRequired).ToString());
        }

        public string AddLookup(string displayName, Guid lookupListId, bool bRequired)
        {
            return AddLookup(displayName, lookupListId, List.ParentWeb.ID, bRequired);
        }

        public string AddLookup(string displayName, Guid lookupListId, Guid lookupWebId, bool bRequired)
        {
            XElement schema = Schema(displayName, "Lookup", bRequired);
            schema.SetAttributeValue("List", lookupListId.ToString("B"));
            schema.SetAttributeValue("WebId", lookupWebId.ToString("B"));
            return AddFieldAsXml(schema.ToString());
        }

        private static XElement Schema(string name, string type, bool required)
        {
            return new XElement("Field", new XAttribute("Name", name), new XAttribute("DisplayName", name),
                new XAttribute("Type", type), new XAttribute("Required", required ? "TRUE" : "FALSE"));
        }

        public void Delete(string strName)
        {
            fields.Remove(GetField(strName));
        }

        public IEnumerator GetEnumerator()
        {
            return fields.GetEnumerator();
        }
    }
}
