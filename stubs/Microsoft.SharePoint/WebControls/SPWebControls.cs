// Stand-in for the namespace Microsoft.SharePoint.WebControls (stubs/), which callers import but
// take nothing from.
namespace Microsoft.SharePoint.WebControls
{
    /// <summary>
    /// Holds the namespace.
    /// </summary>
    public static class SPWebControls
    {
    }
}
