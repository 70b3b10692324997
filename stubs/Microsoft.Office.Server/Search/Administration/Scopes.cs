// Stand-in for Microsoft.Office.Server.Search.Administration.Scopes, ScopeCollection and Scope
// (stubs/): the search scopes of a shared services provider, in memory. A shared scope has no
// owning site; a site scope is owned by its site collection.
using System;
using System.Collections.Generic;
using Microsoft.Office.Server.Search.Query;

namespace Microsoft.Office.Server.Search.Administration
{
    public class Scopes
    {
        private readonly SearchContext context;

        public Scopes(SearchContext context)
        {
            this.context = context;
        }

        public ScopeCollection AllScopes
        {
            get { return new ScopeCollection(context); }
        }

        public ScopeDisplayGroupCollection AllDisplayGroups
        {
            get { return new ScopeDisplayGroupCollection(context); }
        }

        /// <summary>The shared scope of that name; throws ScopeNotFoundException where there is none.</summary>
        public Scope GetSharedScope(string name)
        {
            return Find(null, name);
        }

        /// <summary>The site's scope of that name; throws ScopeNotFoundException where there is none.</summary>
        public Scope GetScope(Uri owningSite, string name)
        {
            return Find(owningSite, name);
        }

        /// <summary>The site's display group of that name; throws ScopeNotFoundException where there is none.</summary>
        public ScopeDisplayGroup GetDisplayGroup(Uri owningSite, string name)
        {
            ScopeDisplayGroup group = FindDisplayGroup(context, owningSite, name);
            if (group == null)
                throw new ScopeNotFoundException("The display group '" + name + "' does not exist.");
            return group;
        }

        /// <summary>There is no crawled content in memory, so a scope has no items to compile.</summary>
        public void StartCompilation()
        {
        }

        /// <summary>Changes are made on the in-memory state as they happen: nothing is left to save.</summary>
        public void Update()
        {
        }

        internal static ScopeDisplayGroup FindDisplayGroup(SearchContext context, Uri owningSite, string name)
        {
            return context.DisplayGroupList.Find(g => g.OwningSiteUrl.Equals(owningSite) && g.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        private Scope Find(Uri owningSite, string name)
        {
            Scope scope = ScopeCollection.Find(context, owningSite, name);
            if (scope == null)
                throw new ScopeNotFoundException("The scope '" + name + "' does not exist.");
            return scope;
        }
    }

    public class ScopeCollection
    {
        private readonly SearchContext context;

        internal ScopeCollection(SearchContext context)
        {
            this.context = context;
        }

        /// <summary>Creates a scope owned by owningSiteUrl, or a shared scope where it is null.</summary>
        public Scope Create(string name, string description, Uri owningSiteUrl, bool displayInAdminUI, string alternateResultsPage, ScopeCompilationType compilationType)
        {
            if (Find(context, owningSiteUrl, name) != null)
                throw new InvalidOperationException("A scope named '" + name + "' already exists.");
            Scope scope = new Scope(context, name, owningSiteUrl);
            context.ScopeList.Add(scope);
            return scope;
        }

        internal static Scope Find(SearchContext context, Uri owningSite, string name)
        {
            return context.ScopeList.Find(s => Equals(s.OwningSiteUrl, owningSite) && s.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class Scope
    {
        private readonly SearchContext context;
        private readonly ScopeRuleCollection rules = new ScopeRuleCollection();

        internal Scope(SearchContext context, string name, Uri owningSiteUrl)
        {
            this.context = context;
            Name = name;
            OwningSiteUrl = owningSiteUrl;
        }

        public string Name { get; private set; }

        /// <summary>The owning site collection; null for a shared scope.</summary>
        public Uri OwningSiteUrl { get; private set; }

        public ScopeRuleCollection Rules
        {
            get { return rules; }
        }

        /// <summary>Deletes the scope, and takes it out of every display group.</summary>
        public void Delete()
        {
            context.ScopeList.Remove(this);
            foreach (ScopeDisplayGroup group in context.DisplayGroupList)
                group.Remove(this);
        }
    }
}
