// Stand-in for Microsoft.SharePoint.SPFeaturePropertyCollection (stubs/): the name/value
// properties of a feature, in the order they were added.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    public class SPFeaturePropertyCollection : IEnumerable
    {
        private readonly List<SPFeatureProperty> items = new List<SPFeatureProperty>();

        public void Add(SPFeatureProperty property)
        {
            items.Add(property);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
