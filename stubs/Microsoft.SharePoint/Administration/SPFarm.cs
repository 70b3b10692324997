// Stand-in for Microsoft.SharePoint.Administration.SPFarm, SPWebService and
// SPDatabaseServiceInstance (stubs/): the one in-memory farm of the process, its web services and
// its database server.
using System.Collections;

namespace Microsoft.SharePoint.Administration
{
    public class SPFarm
    {
        private static readonly SPFarm local = new SPFarm();
        private readonly Hashtable properties = new Hashtable();

        private SPFarm()
        {
        }

        /// <summary>The farm of this process.</summary>
        public static SPFarm Local
        {
            get { return local; }
        }

        /// <summary>The farm's property bag.</summary>
        public Hashtable Properties
        {
            get { return properties; }
        }

        /// <summary>Saves the farm's changes; the in-memory farm holds them already.</summary>
        public void Update()
        {
        }
    }

    /// <summary>
    /// A web service of the farm: the content service holds the web applications that sites live
    /// in, the administration service those of central administration.
    /// </summary>
    public class SPWebService
    {
        private static readonly SPWebService contentService = new SPWebService();
        private static readonly SPWebService administrationService = new SPWebService();
        private readonly SPWebApplicationCollection webApplications = new SPWebApplicationCollection();
        private readonly SPDatabaseServiceInstance defaultDatabaseInstance = new SPDatabaseServiceInstance("SQL01");

        private SPWebService()
        {
        }

        public static SPWebService ContentService
        {
            get { return contentService; }
        }

        public static SPWebService AdministrationService
        {
            get { return administrationService; }
        }

        public SPWebApplicationCollection WebApplications
        {
            get { return webApplications; }
        }

        public SPFarm Farm
        {
            get { return SPFarm.Local; }
        }

        /// <summary>The SQL instance new content databases go to: the farm's, on a machine of its own.</summary>
        public SPDatabaseServiceInstance DefaultDatabaseInstance
        {
            get { return defaultDatabaseInstance; }
        }
    }

    public class SPDatabaseServiceInstance
    {
        internal SPDatabaseServiceInstance(string normalizedDataSource)
        {
            NormalizedDataSource = normalizedDataSource;
        }

        /// <summary>The server (and instance) name that connections name.</summary>
        public string NormalizedDataSource { get; private set; }
    }
}
