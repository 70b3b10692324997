/*
 * Adds and removes web.config modifications on a SharePoint web application, using the owner
 * string as the key that ties them together. AddEntry checks its inputs, builds one owner-tagged
 * modification, saves it on the web application and then has the farm's web service apply all
 * pending modifications. RemoveWebConfigEntries deletes every modification whose owner matches,
 * and saves and applies only when something was actually removed. Both methods trace their start
 * and end.
 */
namespace Lorsafen.SharePoint.Wss.Administraton
{
    using System;
    using System.Diagnostics;
    using System.Collections.ObjectModel;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Administration;
    using Lorsafen.Utils;

    public class SPWebConfigHelper : WssHelperBase
    {
        public static void AddEntry(string modValue, string modName, string modXpath, uint modSequence, SPWebApplication webApp, string owner)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPWebConfigHelper", "AddEntry");
            if (string.IsNullOrEmpty(modName))
                throw new ArgumentNullException("modName");
            if (string.IsNullOrEmpty(modXpath))
                throw new ArgumentNullException("modXpath");
            if (string.IsNullOrEmpty(modValue))
                throw new ArgumentNullException("modValue");
            if (webApp == null)
                throw new ArgumentNullException("webApp");
            // Owner is only checked for null here, so an empty owner is accepted, while
            // RemoveWebConfigEntries rejects an empty owner.
            if (owner == null)
                throw new ArgumentNullException("owner");

            SPWebConfigModification webModification = new SPWebConfigModification(modName, modXpath);
            webModification.Value = modValue;
            webModification.Owner = owner;
            webModification.Sequence = modSequence;
            // EnsureChildNode makes SharePoint ensure the XML in Value exists as a child of the
            // node at modXpath, and Sequence orders it against other modifications.
            webModification.Type = SPWebConfigModification.SPWebConfigModificationType.EnsureChildNode;

            TraceHelper.TraceVerbose(TraceSwitch, "SPWebConfigHelper", "Adding Modification to the web apps in the farm. Mod Name : " + modName);

            webApp.WebConfigModifications.Add(webModification);
            // Update persists the changed collection first, so the apply call that follows
            // includes the new entry.
            webApp.Update();
            webApp.Farm.Services.GetValue<SPWebService>().ApplyWebConfigModifications();
            
            TraceHelper.TraceMethodEnd(TraceSwitch, "SPWebConfigHelper", "AddEntry");
        }


        public static void RemoveWebConfigEntries(SPWebApplication webApp, string owner)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SPWebConfigHelper", "RemoveWebConfigEntries");

            if (webApp == null)
                throw new ArgumentNullException("webApp");
            if (string.IsNullOrEmpty(owner))
                throw new ArgumentNullException("owner");

            TraceHelper.TraceVerbose(TraceSwitch, "SPWebConfigHelper", "Removing Modifications (if any)");
            Collection<SPWebConfigModification> modificationsCollection = webApp.WebConfigModifications;
            int countBeforeMods = modificationsCollection.Count;

            TraceHelper.TraceVerbose(TraceSwitch, "SPWebConfigHelper", "The number of Web.Config Modifications found is : " + countBeforeMods);

            // Remove all modifications by this app
            int i = countBeforeMods - 1;
            // Walking from the last index down keeps the remaining indexes valid after a removal:
            // with 3 entries, removing index 2 leaves indexes 1 and 0 unchanged.
            while (i >= 0)
            {
                SPWebConfigModification mod = modificationsCollection[i];
                // Owners are compared case-insensitively, so "MyApp" and "myapp" match.
                if (mod.Owner.ToLower() == owner.ToLower())
                {
                    TraceHelper.TraceVerbose(TraceSwitch, "SPWebConfigHelper", "Removing Modification as current owner matches. Mod Name : " + mod.Name);
                    modificationsCollection.Remove(mod);
                }
                else
                {
                    TraceHelper.TraceVerbose(TraceSwitch, "SPWebConfigHelper", "Skipping Modification as not current owner. Mod Name : " + mod.Name);
                }
                i--;
            }

            // If there are modifications, we are saving it per web application.
            if (countBeforeMods > modificationsCollection.Count)
            {
                TraceHelper.TraceVerbose(TraceSwitch, "SPWebConfigHelper", "Updating the current web Application as previous modifications have been found by this owner");
                webApp.Update();
                // Now do the farm
                SPFarm.Local.Services.GetValue<SPWebService>().ApplyWebConfigModifications();
            }
            
            TraceHelper.TraceMethodEnd(TraceSwitch, "SPWebConfigHelper", "RemoveWebConfigEntries");
        }
    }
}
