using System;
using Microsoft.SharePoint;

using System.Security.Permissions;
using System.Diagnostics;

namespace Lorsafen.SharePoint.Moss.Search
{
    /// <summary>
    /// Feature receiver for activating the search configuration
    /// </summary>
    class SearchFeature : SPFeatureReceiver
    {
        const string SHARED_SERVICES = "Shared services";
        const string FILENAME = "Filename";

        /// <summary>
        /// Parent is cast to SPSite, so the feature must be site-scoped. "Filename" is resolved
        /// relative to the feature folder. "Shared services" names the SSP used for shared scopes.
        /// </summary>
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            Trace.Write("Search feature receiver started");

            SPSite site = (SPSite) properties.Feature.Parent;
            SPFeaturePropertyCollection spFeaturePropertyCollection = properties.Feature.Properties;

            //get the relative paths for the sspSettingsFile
            string fileName = null, sspName = null;

            // Property names match case-insensitively, and a later duplicate overwrites an earlier
            // one. Without a "Filename" property, fileName stays null and reading the file throws.
            foreach (SPFeatureProperty prop in spFeaturePropertyCollection)
            {
                //load the filename form the list
                if (String.Compare(prop.Name, FILENAME, true) == 0)
                    fileName = properties.Definition.RootDirectory + @"\" + prop.Value;

                if (String.Compare(prop.Name, SHARED_SERVICES, true) == 0)
                    sspName = prop.Value;
            }


            


            //create the search helper, with are the place to configure the search settings
            SearchConfigurationHelper searchConfigurationHelper = new SearchConfigurationHelper(site, sspName);

            //load up the serach config
            SearchConfiguration searchConfiguration =  searchConfigurationHelper.Deserialize(fileName);

            //configure the helper
            searchConfigurationHelper.Configure(searchConfiguration);

        }

        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            
        }

        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
            
        }

        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {
            
        }


    }
}
