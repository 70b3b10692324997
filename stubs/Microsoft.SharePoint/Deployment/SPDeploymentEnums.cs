// Stand-in for the enumerations of Microsoft.SharePoint.Deployment (stubs/): the members the
// content migration helper names.
namespace Microsoft.SharePoint.Deployment
{
    public enum SPDeploymentObjectType
    {
        Web,
        ListItem
    }

    public enum SPExportMethodType
    {
        ExportAll
    }

    public enum SPIncludeVersions
    {
        All,
        CurrentVersion
    }

    public enum SPIncludeSecurity
    {
        All,
        None
    }

    /// <summary>
    /// What an exported web takes with it: nothing, its lists and items, or those and its sub-webs.
    /// </summary>
    public enum SPIncludeDescendants
    {
        None,
        Content,
        All
    }
}
