// Stand-in for Microsoft.SharePoint.SPFeatureReceiverProperties (stubs/): what a feature receiver
// is given, the feature and its definition.
namespace Microsoft.SharePoint
{
    public class SPFeatureReceiverProperties
    {
        private readonly SPFeature feature;

        public SPFeatureReceiverProperties(SPFeature feature)
        {
            this.feature = feature;
        }

        public SPFeature Feature
        {
            get { return feature; }
        }

        public SPFeatureDefinition Definition
        {
            get { return feature.Definition; }
        }
    }
}
