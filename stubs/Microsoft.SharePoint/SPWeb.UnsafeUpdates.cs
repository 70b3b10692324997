// Stand-in for Microsoft.SharePoint.SPWeb.AllowUnsafeUpdates (stubs/): the in-memory farm has no
// requests to guard, so the flag is only kept.
namespace Microsoft.SharePoint
{
    public partial class SPWeb
    {
        public bool AllowUnsafeUpdates { get; set; }
    }
}
