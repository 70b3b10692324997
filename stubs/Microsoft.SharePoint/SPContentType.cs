// Stand-in for Microsoft.SharePoint.SPContentType, SPContentTypeId, SPContentTypeCollection,
// SPFieldLink and SPFieldLinkCollection (stubs/): a web's content types in memory, each with the
// links to the site columns it uses.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    public partial struct SPContentTypeId
    {
        private readonly string id;

        public SPContentTypeId(string id)
        {
            this.id = id;
        }

        public override string ToString()
        {
            return id ?? "0x";
        }

        public override bool Equals(object obj)
        {
            return obj is SPContentTypeId && string.Equals(ToString(), obj.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return ToString().ToUpperInvariant().GetHashCode();
        }
    }

    public partial class SPContentType
    {
        private readonly SPFieldLinkCollection fieldLinks = new SPFieldLinkCollection();

        internal SPContentType(SPContentTypeId id, string name, string group)
        {
            Id = id;
            Name = name;
            Group = group;
        }

        public SPContentTypeId Id { get; private set; }

        public string Name { get; set; }

        public string Group { get; set; }

        public SPFieldLinkCollection FieldLinks
        {
            get { return fieldLinks; }
        }

        /// <summary>
        /// Does nothing in this stub, since changes to a content type hold at once; in SharePoint,
        /// Update saves the changes to the content database.
        /// </summary>
        public void Update()
        {
        }
    }

    public partial class SPContentTypeCollection : IEnumerable
    {
        private readonly List<SPContentType> contentTypes = new List<SPContentType>();

        /// <summary>
        /// This stub adds without checking for a duplicate; SharePoint refuses a content type whose
        /// name is already in the collection.
        /// </summary>
        public SPContentType Add(SPContentType contentType)
        {
            contentTypes.Add(contentType = Adopt(contentType));
            return contentType;
        }

        /// <summary>
        /// The content type of that ID, or null.
        /// </summary>
        public SPContentType this[SPContentTypeId id]
        {
            get { return contentTypes.Find(c => c.Id.Equals(id)); }
        }

        public IEnumerator GetEnumerator()
        {
            return contentTypes.GetEnumerator();
        }
    }

    public class SPFieldLink
    {
        /// <summary>
        /// Keeps only the field's ID and internal name; SharePoint's link also carries the field's
        /// display name and its required and hidden settings.
        /// </summary>
        public SPFieldLink(SPField field)
        {
            Id = field.Id;
            Name = field.InternalName;
        }

        public Guid Id { get; private set; }

        public string Name { get; private set; }
    }

    public partial class SPFieldLinkCollection
    {
        private readonly List<SPFieldLink> links = new List<SPFieldLink>();

        /// <summary>
        /// The link to the field of that ID, or null.
        /// </summary>
        public SPFieldLink this[Guid id]
        {
            get { return links.Find(l => l.Id == id); }
        }

        public void Add(SPFieldLink fieldLink)
        {
            links.Add(fieldLink);
        }

        public void Delete(Guid id)
        {
            links.RemoveAll(l => l.Id == id);
        }
    }
}
