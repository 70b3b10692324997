// Stand-in for Microsoft.SharePoint.SPRecycleBinItem, SPRecycleBinItemCollection and
// SPRecycleBinItemType (stubs/): a web's recycle bin in memory; each item knows how to put back what
// was recycled.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    /// <summary>What a recycle-bin item holds (the members that are recycled here).</summary>
    public enum SPRecycleBinItemType
    {
        ListItem = 3,
        List = 4
    }

    public class SPRecycleBinItem
    {
        private readonly Guid id = Guid.NewGuid();
        private readonly Action restore;

        internal SPRecycleBinItem(string title, SPRecycleBinItemType itemType, Action restore)
        {
            Title = title;
            ItemType = itemType;
            this.restore = restore;
        }

        public Guid ID
        {
            get { return id; }
        }

        /// <summary>The recycled list's or item's title.</summary>
        public string Title { get; private set; }

        public SPRecycleBinItemType ItemType { get; private set; }

        internal void Restore()
        {
            restore();
        }
    }

    public class SPRecycleBinItemCollection : IEnumerable
    {
        private readonly List<SPRecycleBinItem> items = new List<SPRecycleBinItem>();

        internal Guid Add(string title, SPRecycleBinItemType itemType, Action restore)
        {
            SPRecycleBinItem item = new SPRecycleBinItem(title, itemType, restore);
            items.Add(item);
            return item.ID;
        }

        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// The item of that ID; throws when the bin holds none.
        /// </summary>
        public SPRecycleBinItem GetItemById(Guid id)
        {
            SPRecycleBinItem item = items.Find(i => i.ID == id);
            if (item == null)
                throw new ArgumentException("The recycle bin holds no item '" + id + "'.");
            return item;
        }

        /// <summary>
        /// Puts the items back where they were recycled from and takes them out of the bin.
        /// </summary>
        public void Restore(Guid[] ids)
        {
            foreach (Guid id in ids)
            {
                SPRecycleBinItem item = GetItemById(id);
                items.Remove(item);
                item.Restore();
            }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
