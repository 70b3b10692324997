// Stand-in for Microsoft.SharePoint.SPView, SPViewCollection and SPViewFieldCollection (stubs/): a
// list's views, in memory: the fields they show, their query, row limit and paging.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Microsoft.SharePoint
{
    public class SPView
    {
        private readonly Guid id = Guid.NewGuid();
        private readonly SPViewFieldCollection viewFields = new SPViewFieldCollection();

        internal SPView(string title, StringCollection fields, string query, uint rowLimit, bool paged)
        {
            Title = title;
            Query = query;
            RowLimit = rowLimit;
            Paged = paged;
            foreach (string field in fields)
                viewFields.Add(field);
        }

        public Guid ID
        {
            get { return id; }
        }

        public string Title { get; set; }

        public string Query { get; set; }

        public uint RowLimit { get; set; }

        public bool Paged { get; set; }

        public bool DefaultView { get; set; }

        public SPViewFieldCollection ViewFields
        {
            get { return viewFields; }
        }

        /// <summary>
        /// Update does nothing in this stub, unlike SharePoint, where SPView.Update writes the
        /// view's changes to the list. The in-memory view already holds every change made through
        /// its setters, so no separate save step exists.
        /// </summary>
        public void Update()
        {
        }
    }

    /// <summary>
    /// The names of the fields a view shows, in order.
    /// </summary>
    public class SPViewFieldCollection
    {
        private readonly List<string> names = new List<string>();

        public void Add(string strField)
        {
            names.Add(strField);
        }

        public bool Exists(string strField)
        {
            return names.Exists(n => n.Equals(strField, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class SPViewCollection
    {
        private readonly SPList list;
        private readonly List<SPView> views = new List<SPView>();

        internal SPViewCollection(SPList list)
        {
            this.list = list;
        }

        internal SPView Find(Predicate<SPView> match)
        {
            return views.Find(match);
        }

        public int Count
        {
            get { return views.Count; }
        }

        public SPView this[int index]
        {
            get { return views[index]; }
        }

        /// <summary>
        /// The view of that title; throws when there is none.
        /// </summary>
        public SPView this[string strDisplayName]
        {
            get
            {
                SPView view = views.Find(v => v.Title.Equals(strDisplayName, StringComparison.OrdinalIgnoreCase));
                if (view == null)
                    throw new ArgumentException("The list '" + list.Title + "' has no view named '" + strDisplayName + "'.");
                return view;
            }
        }

        public SPView Add(string strViewName, StringCollection strCollViewFields, string strQuery, uint iRowLimit, bool bPaged, bool bMakeViewDefault)
        {
            SPView view = new SPView(strViewName, strCollViewFields, strQuery, iRowLimit, bPaged);
            if (bMakeViewDefault)
                views.ForEach(v => v.DefaultView = false);
            view.DefaultView = bMakeViewDefault;
            views.Add(view);
            return view;
        }

        public void Delete(Guid viewId)
        {
            views.RemoveAll(v => v.ID == viewId);
        }
    }
}
