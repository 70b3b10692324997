// Stand-in for Microsoft.SharePoint.SPUser and SPUserCollection (stubs/): the users of a site
// collection, in memory. SPWeb.SiteUsers and SPWeb.AllUsers both show the site collection's one list.
using System;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    public class SPUser
    {
        internal SPUser(string loginName)
        {
            LoginName = loginName;
        }

        public string LoginName { get; private set; }

        public string Email { get; set; }

        public string Name { get; set; }

        public string Notes { get; set; }

        public bool IsSiteAdmin { get; set; }

        /// <summary>Saves the user's changes; the in-memory user holds them already.</summary>
        public void Update()
        {
        }
    }

    public class SPUserCollection
    {
        private readonly List<SPUser> users = new List<SPUser>();

        /// <summary>The user with this login name (case does not matter); null when there is none.</summary>
        public SPUser this[string loginName]
        {
            get { return users.Find(u => u.LoginName.Equals(loginName, StringComparison.OrdinalIgnoreCase)); }
        }

        /// <summary>Adds a user; one that is there already stays as it is. Null values are kept as empty.</summary>
        public void Add(string loginName, string email, string name, string notes)
        {
            if (this[loginName] == null)
                users.Add(new SPUser(loginName) { Email = email ?? "", Name = name ?? "", Notes = notes ?? "" });
        }

        public void Remove(string loginName)
        {
            users.Remove(this[loginName]);
        }
    }
}
