// Stand-in for Microsoft.SharePoint.Administration.SPFarm and SPWebService (stubs/): the one
// in-memory farm of the process and its web services.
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
    }
}
