// Stand-in for Microsoft.SharePoint.SPFeatureReceiver (stubs/): the base of the classes SharePoint
// creates by name and calls when a feature is installed, activated, deactivated or uninstalled.
namespace Microsoft.SharePoint
{
    public abstract class SPFeatureReceiver
    {
        public abstract void FeatureActivated(SPFeatureReceiverProperties properties);

        public abstract void FeatureDeactivating(SPFeatureReceiverProperties properties);

        public abstract void FeatureInstalled(SPFeatureReceiverProperties properties);

        public abstract void FeatureUninstalling(SPFeatureReceiverProperties properties);
    }
}
