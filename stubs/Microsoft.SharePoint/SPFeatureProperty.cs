// Stand-in for Microsoft.SharePoint.SPFeatureProperty (stubs/): one name/value property of a
// feature.
namespace Microsoft.SharePoint
{
    public class SPFeatureProperty
    {
        private readonly string name;
        private readonly string value;

        public SPFeatureProperty(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return name; }
        }

        public string Value
        {
            get { return value; }
        }
    }
}
