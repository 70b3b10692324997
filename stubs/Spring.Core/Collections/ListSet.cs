// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Collections
{
    using System.Collections;

    /// <summary>
    /// A non-generic set.
    /// </summary>
    public interface ISet
    {
        bool Contains(object item);

        /// <summary>Adds the item; false when it was already present.</summary>
        bool Add(object item);

        void Remove(object item);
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

        public void Remove(object item)
        {
            items.Remove(item);
        }
    }
}
