// Stand-in for Microsoft.SharePoint.Administration.SPContentDatabase and its collection (stubs/):
// the content databases of a web application, kept as records.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint.Administration
{
    public class SPContentDatabase
    {
        private readonly string name;
        internal SPContentDatabaseCollection Owner;

        internal SPContentDatabase(string name, string normalizedDataSource)
        {
            this.name = name;
            NormalizedDataSource = normalizedDataSource;
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>The database server it is on.</summary>
        public string NormalizedDataSource { get; private set; }

        /// <summary>Drops the database: its web application no longer has it.</summary>
        public void Unprovision()
        {
            if (Owner != null)
                Owner.Items.Remove(this);
            Owner = null;
        }
    }

    public class SPContentDatabaseCollection : IEnumerable<SPContentDatabase>
    {
        internal readonly List<SPContentDatabase> Items = new List<SPContentDatabase>();

        internal void Add(SPContentDatabase database)
        {
            database.Owner = this;
            Items.Add(database);
        }

        /// <summary>Enumerates a copy, so the loop may unprovision the databases.</summary>
        public IEnumerator<SPContentDatabase> GetEnumerator()
        {
            return new List<SPContentDatabase>(Items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
