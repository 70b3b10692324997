// Stand-in for Microsoft.Office.Server.Search.Administration.ScopeDisplayGroupCollection and
// ScopeDisplayGroup (stubs/): the groups of scopes a site collection offers in its search box, in
// memory.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.SharePoint;

namespace Microsoft.Office.Server.Search.Administration
{
    public class ScopeDisplayGroupCollection : IEnumerable
    {
        private readonly SearchContext context;

        internal ScopeDisplayGroupCollection(SearchContext context)
        {
            this.context = context;
        }

        public ScopeDisplayGroup Create(string name, string description, Uri owningSite, bool displayInAdminUI)
        {
            if (Scopes.FindDisplayGroup(context, owningSite, name) != null)
                throw new InvalidOperationException("A display group named '" + name + "' already exists.");
            ScopeDisplayGroup group = new ScopeDisplayGroup(name, owningSite);
            context.DisplayGroupList.Add(group);
            return group;
        }

        public IEnumerator GetEnumerator()
        {
            return context.DisplayGroupList.GetEnumerator();
        }
    }

    /// <summary>The scopes of a group, in the order they were added, and the one shown first.</summary>
    public class ScopeDisplayGroup : IEnumerable
    {
        private readonly List<Scope> scopes = new List<Scope>();

        internal ScopeDisplayGroup(string name, Uri owningSiteUrl)
        {
            Name = name;
            OwningSiteUrl = owningSiteUrl;
        }

        public string Name { get; private set; }

        internal Uri OwningSiteUrl { get; private set; }

        public SPSite OwningSite
        {
            get { return new SPSite(OwningSiteUrl.AbsoluteUri); }
        }

        public Scope Default { get; set; }

        public bool Contains(Scope scope)
        {
            return scopes.Contains(scope);
        }

        public void Add(Scope scope)
        {
            scopes.Add(scope);
        }

        /// <summary>Changes are made on the in-memory state as they happen: nothing is left to save.</summary>
        public void Update()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return scopes.GetEnumerator();
        }

        /// <summary>Takes a deleted scope out of the group, and out of its default.</summary>
        internal void Remove(Scope scope)
        {
            scopes.Remove(scope);
            if (Default == scope)
                Default = null;
        }
    }
}
