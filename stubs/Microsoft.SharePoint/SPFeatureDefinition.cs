// Stand-in for Microsoft.SharePoint.SPFeatureDefinition (stubs/): an installed feature, known by
// the folder that holds its files.
namespace Microsoft.SharePoint
{
    public class SPFeatureDefinition
    {
        private readonly string rootDirectory;

        public SPFeatureDefinition(string rootDirectory)
        {
            this.rootDirectory = rootDirectory;
        }

        public string RootDirectory
        {
            get { return rootDirectory; }
        }
    }
}
