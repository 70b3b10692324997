// Stand-in for Microsoft.SharePoint.SPContentType, SPContentTypeId, SPContentTypeCollection and
// SPFieldLinkCollection (stubs/), the part about derived types: an ID's parent, new content types,
// a type's CAML schema, pushing its links to the types derived from it, and a list's own copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial struct SPContentTypeId
    {
        /// <summary>
        /// The ID this one derives from. Read from the left, an ID is "0x" and steps of two hex
        /// digits, or of "00" and a GUID's 32; the parent lacks the last step.
        /// </summary>
        public SPContentTypeId Parent
        {
            get
            {
                string text = ToString();
                int last = 2;
                for (int i = 2; i < text.Length; i += text.Substring(i, 2) == "00" ? 34 : 2)
                    last = i;
                return new SPContentTypeId(text.Substring(0, last));
            }
        }

        /// <summary>
        /// Whether this ID is the given one or derives from it.
        /// </summary>
        public bool IsChildOf(SPContentTypeId id)
        {
            return ToString().StartsWith(id.ToString(), StringComparison.OrdinalIgnoreCase);
        }
    }

    public partial class SPContentType
    {
        /// <summary>
        /// A new content type for a web's collection (added with Add); it takes the links of its
        /// parent, which must be available in that web.
        /// </summary>
        public SPContentType(SPContentTypeId contentTypeId, SPContentTypeCollection contentTypes, string name)
            : this(contentTypeId, name, "Custom Content Types")
        {
            SPContentType parent = contentTypes.Web.AvailableContentTypes[contentTypeId.Parent];
            if (parent == null)
                throw new ArgumentException("The parent of the content type " + contentTypeId + " is not available.");
            Collection = contentTypes;
            foreach (SPFieldLink link in parent.FieldLinks)
                FieldLinks.Add(link);
        }

        /// <summary>
        /// The web's or list's collection that holds the type.
        /// </summary>
        internal SPContentTypeCollection Collection;

        public string Description { get; set; }

        /// <summary>
        /// The type's CAML definition: its ID, names and the FieldRefs of its links.
        /// </summary>
        public string SchemaXml
        {
            get
            {
                XElement refs = new XElement("FieldRefs");
                foreach (SPFieldLink link in FieldLinks)
                    refs.Add(new XElement("FieldRef", new XAttribute("ID", link.Id.ToString("B")), new XAttribute("Name", link.Name)));
                return new XElement("ContentType", new XAttribute("ID", Id.ToString()), new XAttribute("Name", Name),
                    new XAttribute("Group", Group ?? string.Empty), new XAttribute("Description", Description ?? string.Empty),
                    refs).ToString(SaveOptions.DisableFormatting);
            }
        }

        /// <summary>
        /// Changes hold at once; with updateChildren each content type of the site collection that
        /// derives from this one, in webs and lists, gets the links of this one that it lacks.
        /// </summary>
        public void Update(bool updateChildren)
        {
            if (!updateChildren)
                return;
            foreach (SPContentType child in AllIn(Collection.Web.Site.RootWeb))
            {
                if (child == this || !child.Id.IsChildOf(Id))
                    continue;
                foreach (SPFieldLink link in FieldLinks)
                {
                    if (child.FieldLinks[link.Id] == null)
                        child.AddLink(link);
                }
            }
        }

        private static IEnumerable<SPContentType> AllIn(SPWeb web)
        {
            List<SPContentType> all = new List<SPContentType>();
            foreach (SPWeb each in web.AllWebs())
            {
                foreach (SPContentType type in each.ContentTypes)
                    all.Add(type);
                foreach (SPList list in each.Lists)
                {
                    foreach (SPContentType type in list.ContentTypes)
                        all.Add(type);
                }
            }
            return all;
        }

        /// <summary>
        /// Links a column; a list's type needs the column in its list, so a site column missing
        /// there is copied to the list first.
        /// </summary>
        internal void AddLink(SPFieldLink link)
        {
            SPList list = Collection.List;
            if (list != null && list.Fields.Find(f => f.Id == link.Id) == null)
            {
                for (SPWeb web = list.ParentWeb; web != null; web = web.ParentWeb)
                {
                    SPField column = web.Fields.Find(f => f.Id == link.Id);
                    if (column != null)
                    {
                        list.Fields.Add(column);
                        break;
                    }
                }
            }
            FieldLinks.Add(link);
        }
    }

    public partial class SPContentTypeCollection
    {
        /// <summary>
        /// The web of the collection (the list's web for a list's).
        /// </summary>
        internal SPWeb Web;

        /// <summary>
        /// The list of a list's collection; null for a web's.
        /// </summary>
        internal SPList List;

        /// <summary>
        /// The content type of that name, or null.
        /// </summary>
        public SPContentType this[string name]
        {
            get { return contentTypes.Find(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase)); }
        }

        public void Delete(SPContentTypeId id)
        {
            contentTypes.Remove(this[id]);
        }

        /// <summary>
        /// What Add keeps: a web keeps the type itself; a list takes a copy of its own, with an ID
        /// derived from the type's and the type's columns.
        /// </summary>
        private SPContentType Adopt(SPContentType contentType)
        {
            if (List == null)
            {
                contentType.Collection = contentType.Collection ?? this;
                return contentType;
            }
            SPContentType copy = new SPContentType(new SPContentTypeId(contentType.Id + "00" + Guid.NewGuid().ToString("N").ToUpperInvariant()),
                contentType.Name, contentType.Group) { Description = contentType.Description, Collection = this };
            foreach (SPFieldLink link in contentType.FieldLinks)
                copy.AddLink(link);
            return copy;
        }

        /// <summary>
        /// The content types of a web and of the webs above it, the nearest first.
        /// </summary>
        internal static SPContentTypeCollection Available(SPWeb web)
        {
            SPContentTypeCollection all = new SPContentTypeCollection { Web = web };
            for (SPWeb each = web; each != null; each = each.ParentWeb)
            {
                foreach (SPContentType type in each.ContentTypes)
                {
                    if (all[type.Id] == null)
                        all.contentTypes.Add(type);
                }
            }
            return all;
        }
    }

    public partial class SPFieldLinkCollection : IEnumerable
    {
        /// <summary>
        /// Enumerates a copy, so links may be deleted on the way.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new List<SPFieldLink>(links).GetEnumerator();
        }
    }

    public partial class SPList
    {
        private SPContentTypeCollection contentTypes;

        /// <summary>
        /// Whether the list's content types are shown and can be managed; off for a new list.
        /// </summary>
        public bool ContentTypesEnabled { get; set; }

        public SPContentTypeCollection ContentTypes
        {
            get { return contentTypes ?? (contentTypes = new SPContentTypeCollection { Web = parentWeb, List = this }); }
        }
    }

    public partial class SPWeb
    {
        /// <summary>
        /// The content types the web can use: its own and those of the webs above it.
        /// </summary>
        public SPContentTypeCollection AvailableContentTypes
        {
            get { return SPContentTypeCollection.Available(this); }
        }
    }
}
