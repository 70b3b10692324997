// Stand-in for Microsoft.SharePoint.SPListItem, SPListItemCollection and SPQuery (stubs/): an item is
// a set of field values in its list, in memory; a query filters them by its CAML Where clause.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPListItem
    {
        private readonly SPList list;
        private readonly Hashtable values = new Hashtable(StringComparer.OrdinalIgnoreCase);
        private int id;

        internal SPListItem(SPList list)
        {
            this.list = list;
        }

        public int ID
        {
            get { return id; }
        }

        public SPList ParentList
        {
            get { return list; }
        }

        public SPFieldCollection Fields
        {
            get { return list.Fields; }
        }

        public string Title
        {
            get { return this["Title"] as string; }
        }

        /// <summary>
        /// The file name of a library's item; the title of another list's.
        /// </summary>
        public string Name
        {
            get { return this["FileLeafRef"] as string ?? Title; }
        }

        /// <summary>
        /// The item's URL relative to its web.
        /// </summary>
        public string Url
        {
            get { return (File != null ? File.ParentFolder : list.RootFolder).Url + "/" + (this["FileLeafRef"] as string ?? id + "_.000"); }
        }

        /// <summary>
        /// The value of a field, by display or internal name.
        /// </summary>
        public object this[string fieldName]
        {
            get { return fieldName.Equals("ID", StringComparison.OrdinalIgnoreCase) ? id : values[Key(fieldName)]; }
            set { values[Key(fieldName)] = value; }
        }

        private string Key(string fieldName)
        {
            return list.Fields.ContainsField(fieldName) ? list.Fields[fieldName].InternalName : fieldName;
        }

        /// <summary>
        /// Saves the item: a new item joins its list with the next ID.
        /// </summary>
        public void Update()
        {
            if (id == 0)
            {
                id = ++list.LastItemId;
                list.ItemStore.Add(this);
            }
        }

        public void Delete()
        {
            list.ItemStore.Remove(this);
        }

        /// <summary>
        /// Moves the item to its web's recycle bin; returns the ID of the recycle-bin item.
        /// </summary>
        public Guid Recycle()
        {
            Delete();
            return list.ParentWeb.RecycleBin.Add(Title, SPRecycleBinItemType.ListItem, () =>
            {
                list.ItemStore.Add(this);
                list.ItemStore.Sort((a, b) => a.id.CompareTo(b.id));
            });
        }
    }

    /// <summary>
    /// The items of a list as they were when the collection was read.
    /// </summary>
    public partial class SPListItemCollection : IEnumerable
    {
        private readonly SPList list;
        private readonly List<SPListItem> items;

        internal SPListItemCollection(SPList list, List<SPListItem> items)
        {
            this.list = list;
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public SPListItem this[int index]
        {
            get { return items[index]; }
        }

        /// <summary>
        /// A new item of the list, which joins it on Update.
        /// </summary>
        public SPListItem Add()
        {
            return new SPListItem(list);
        }

        public void Delete(int iIndex)
        {
            items[iIndex].Delete();
            items.RemoveAt(iIndex);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class SPQuery
    {
        /// <summary>
        /// The CAML of the query: a Where clause of Eq, Neq, Contains, BeginsWith, IsNull, IsNotNull,
        /// And and Or (an OrderBy is ignored).
        /// </summary>
        public string Query { get; set; }

        internal bool Matches(SPListItem item)
        {
            XElement where = XElement.Parse("<Query>" + Query + "</Query>").Element("Where");
            return where == null || Matches(where.Elements().First(), item);
        }

        private static bool Matches(XElement condition, SPListItem item)
        {
            string op = condition.Name.LocalName;
            if (op == "And")
                return condition.Elements().All(c => Matches(c, item));
            if (op == "Or")
                return condition.Elements().Any(c => Matches(c, item));
            object value = item[(string)condition.Element("FieldRef").Attribute("Name")];
            string text = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
            string wanted = (string)condition.Element("Value");
            switch (op)
            {
                case "Eq": return text == wanted;
                case "Neq": return text != wanted;
                case "Contains": return text != null && text.Contains(wanted);
                case "BeginsWith": return text != null && text.StartsWith(wanted, StringComparison.Ordinal);
                case "IsNull": return text == null;
                case "IsNotNull": return text != null;
                default: throw new NotSupportedException("CAML operator '" + op + "' is not supported.");
            }
        }
    }
}
