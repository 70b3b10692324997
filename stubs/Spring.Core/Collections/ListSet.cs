// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Collections
{
    using System;
    using System.Collections;

    /// <summary>
    /// A non-generic set.
    /// </summary>
    public interface ISet : ICollection
    {
        bool Contains(object item);

        /// <summary>Adds the item; false when it was already present.</summary>
        bool Add(object item);

        /// <summary>Removes the item; false when it was not present.</summary>
        bool Remove(object item);
    }

    /// <summary>
    /// A set that keeps its items in insertion order.
    /// </summary>
    public class ListSet : ISet
    {
        private readonly ArrayList items = new ArrayList();

        public bool Contains(object item)
        {
            return items.Contains(item);
        }

        public bool Add(object item)
        {
            if (items.Contains(item))
                return false;
            items.Add(item);
            return true;
        }

        public bool Remove(object item)
        {
            int index = items.IndexOf(item);
            if (index < 0)
                return false;
            items.RemoveAt(index);
            return true;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return items.SyncRoot; }
        }

        public void CopyTo(Array array, int index)
        {
            items.CopyTo(array, index);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
