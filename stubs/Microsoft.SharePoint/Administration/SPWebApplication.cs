// Stand-in for Microsoft.SharePoint.Administration.SPWebApplication and its collection (stubs/):
// web applications are records of the in-memory farm, found by the URLs of their zones.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint.Administration
{
    public class SPWebApplication
    {
        private readonly SPFarm farm;
        private readonly Dictionary<SPUrlZone, SPIisSettings> iisSettings = new Dictionary<SPUrlZone, SPIisSettings>();
        private readonly SPAlternateUrlCollection alternateUrls = new SPAlternateUrlCollection();
        private readonly SPContentDatabaseCollection contentDatabases = new SPContentDatabaseCollection();
        private readonly Hashtable properties = new Hashtable();

        internal SPWebApplication(SPFarm farm, string name)
        {
            this.farm = farm;
            Name = name;
        }

        public string Name { get; set; }

        public SPFarm Farm
        {
            get { return farm; }
        }

        /// <summary>The IIS site of each zone the application is extended into.</summary>
        public Dictionary<SPUrlZone, SPIisSettings> IisSettings
        {
            get { return iisSettings; }
        }

        public SPAlternateUrlCollection AlternateUrls
        {
            get { return alternateUrls; }
        }

        public SPContentDatabaseCollection ContentDatabases
        {
            get { return contentDatabases; }
        }

        /// <summary>The application's property bag.</summary>
        public Hashtable Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// The web application whose alternate URLs answer the URL's scheme, host and port; null
        /// when there is none.
        /// </summary>
        public static SPWebApplication Lookup(Uri requestUri)
        {
            foreach (SPWebService service in new[] { SPWebService.ContentService, SPWebService.AdministrationService })
            {
                foreach (SPWebApplication webApp in service.WebApplications)
                {
                    if (webApp.alternateUrls.Answers(requestUri))
                        return webApp;
                }
            }
            return null;
        }

        /// <summary>Saves the application's changes; the in-memory farm holds them already.</summary>
        public void Update()
        {
        }

        public void Update(bool ensure)
        {
        }

        /// <summary>
        /// Builds the IIS sites of the zones; in the in-memory farm the zones' settings are those
        /// sites, so there is nothing more to build.
        /// </summary>
        public void Provision()
        {
        }

        /// <summary>Removes the IIS sites of the zones; here, as Provision, nothing to remove.</summary>
        public void Unprovision()
        {
        }

        /// <summary>Removes the application from the farm.</summary>
        public void Delete()
        {
            SPWebService.ContentService.WebApplications.Remove(this);
            SPWebService.AdministrationService.WebApplications.Remove(this);
        }
    }

    public class SPWebApplicationCollection : IEnumerable<SPWebApplication>
    {
        private readonly List<SPWebApplication> items = new List<SPWebApplication>();

        internal void Add(SPWebApplication webApp)
        {
            lock (items)
                items.Add(webApp);
        }

        internal void Remove(SPWebApplication webApp)
        {
            lock (items)
                items.Remove(webApp);
        }

        /// <summary>Enumerates a copy, so the loop may add or delete applications.</summary>
        public IEnumerator<SPWebApplication> GetEnumerator()
        {
            lock (items)
                return new List<SPWebApplication>(items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
