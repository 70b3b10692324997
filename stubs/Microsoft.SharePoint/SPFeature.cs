// Stand-in for Microsoft.SharePoint.SPFeature (stubs/): a feature activated on its parent (a site
// collection for a site-scoped feature), with the properties of its definition.
namespace Microsoft.SharePoint
{
    public class SPFeature
    {
        private readonly object parent;
        private readonly SPFeatureDefinition definition;
        private readonly SPFeaturePropertyCollection properties = new SPFeaturePropertyCollection();

        public SPFeature(object parent, SPFeatureDefinition definition)
        {
            this.parent = parent;
            this.definition = definition;
        }

        public object Parent
        {
            get { return parent; }
        }

        public SPFeatureDefinition Definition
        {
            get { return definition; }
        }

        public SPFeaturePropertyCollection Properties
        {
            get { return properties; }
        }
    }
}
