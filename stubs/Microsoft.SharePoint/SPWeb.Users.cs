// Stand-in for the user part of Microsoft.SharePoint.SPWeb (stubs/): the root web holds the site
// collection's users, and every web of it shows them.
namespace Microsoft.SharePoint
{
    public partial class SPWeb
    {
        private readonly SPUserCollection users = new SPUserCollection();

        /// <summary>The users of the site collection.</summary>
        public SPUserCollection SiteUsers
        {
            get { return rootWeb.users; }
        }

        /// <summary>The users of the site collection (the stand-in keeps one list for both).</summary>
        public SPUserCollection AllUsers
        {
            get { return rootWeb.users; }
        }
    }
}
