/*
 * Manages which site templates a publishing web offers for new sub-sites in one language id.
 * SetAsAvailable adds templates to the web's current list and SetAsUnAvailable removes them, and
 * both match templates by name without regard to case. Each reads the current list with
 * GetAvailableWebTemplates, edits a copy, then writes the copy back with SetAvailableWebTemplates
 * followed by Update. An empty input list returns before anything is read.
 */
using System;
using System.Collections.ObjectModel;
using Lorsafen.Utils;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Publishing;

namespace Lorsafen.SharePoint.Moss.Publishing
{
	public class SiteTemplateHelper : MossHelperBase
	{
		/// <summary>
		/// Looks the name up among all templates of the site collection for lcid, not only among
		/// the templates the web currently offers.
		/// </summary>
		public static SPWebTemplate GetSiteTemplate(PublishingWeb pubWeb, string siteTemplateName, uint lcid)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SiteTemplateHelper", "GetSiteTemplate");

			SPWebTemplate ret;

			// The web and the site come from the caller's PublishingWeb, so they stay open for the
			// caller: they are not disposed here.
			SPWeb pubsite = pubWeb.Web;
			SPSite site = pubsite.Site;
			SPWebTemplateCollection siteTempColl = site.GetWebTemplates(lcid);
			ret = siteTempColl[siteTemplateName];

			TraceHelper.TraceMethodEnd(TraceSwitch, "SiteTemplateHelper", "GetSiteTemplate");
			return ret;
		}

		public static void SetAsAvailable(PublishingWeb pubWeb, Collection<SPWebTemplate> newSiteTemplatesCollection, uint lcid, bool forceInherit)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, "SiteTemplateHelper", "SetAsAvailable");

			ValidationHelper.VerifyObjectArgument(pubWeb, "pubWeb");
			ValidationHelper.VerifyObjectArgument(newSiteTemplatesCollection, "newSiteTemplatesCollection");

			if (newSiteTemplatesCollection.Count < 1)
				return;

			SPWebTemplateCollection availableSiteTempaltes = pubWeb.GetAvailableWebTemplates(lcid);
			Collection<SPWebTemplate> mergedTemplatesCollection = new Collection<SPWebTemplate>();

			foreach (SPWebTemplate existingTemplate in availableSiteTempaltes)
			{
				mergedTemplatesCollection.Add(existingTemplate);
			}

			foreach (SPWebTemplate newTemplate in newSiteTemplatesCollection)
			{
				// The template that gets added is the one found in the site collection under that
				// name, not the caller's object; names not found there are skipped.
				SPWebTemplate realNewTemplate = GetSiteTemplate(pubWeb, newTemplate.Name, lcid);

				if (realNewTemplate == null)
				{
					continue;
				}

				bool tempPresent = false;

				// Presence is checked against the web's original list rather than the merged one,
				// so a name repeated in the input is added once for each time it appears.
				foreach (SPWebTemplate existingTemplate in availableSiteTempaltes)
				{
					if (existingTemplate.Name.Equals(newTemplate.Name, StringComparison.OrdinalIgnoreCase))
					{
						tempPresent = true;
						break;
					}
				}

				if (!tempPresent)
				{
					mergedTemplatesCollection.Add(realNewTemplate);
				}
			}

			// The merged list only grows, so equal counts mean nothing was added and the web is
			// not written. For example, with 3 templates available and both inputs already among
			// them, the merged count stays 3 and the method returns.
			if (availableSiteTempaltes.Count >= mergedTemplatesCollection.Count)
			{
				TraceHelper.TraceMethodEnd(TraceSwitch, "SiteTemplateHelper", "SetAsAvailable");

				return;
			}

			// Change is needed
			TraceHelper.TraceInfo(TraceSwitch, "SiteTemplateHelper", "Setting Site Templates as available for this web '{0}'", pubWeb.Title);
			pubWeb.SetAvailableWebTemplates(mergedTemplatesCollection, lcid, forceInherit);
			pubWeb.Update();

			TraceHelper.TraceMethodEnd(TraceSwitch, "SiteTemplateHelper", "SetAsAvailable");
		}

		public static void SetAsUnAvailable(PublishingWeb pubWeb, Collection<SPWebTemplate> newSiteTemplatesCollection, uint lcid, bool forceInherit)
		{
			ValidationHelper.VerifyObjectArgument(pubWeb, "pubWeb");
			ValidationHelper.VerifyObjectArgument(newSiteTemplatesCollection, "newSiteTemplatesCollection");
			TraceHelper.TraceMethodStart(TraceSwitch, "SiteTemplateHelper", "SetAsUnAvailable");

			if (newSiteTemplatesCollection.Count < 1)
				return;

			SPWebTemplateCollection availableSiteTempaltes = pubWeb.GetAvailableWebTemplates(lcid);
			Collection<SPWebTemplate> tempTemplatesCollection = new Collection<SPWebTemplate>();

			foreach (SPWebTemplate existingTemplate in availableSiteTempaltes)
			{
				tempTemplatesCollection.Add(existingTemplate);
			}

			// Each input name removes at most one template, the first name match in the working
			// copy; names the web does not offer are ignored.
			foreach (SPWebTemplate newTemplate in newSiteTemplatesCollection)
			{
				bool tempPresent = false;
				SPWebTemplate foundTemplate = null;

				foreach (SPWebTemplate existingTemplate in tempTemplatesCollection)
				{
					if (!existingTemplate.Name.Equals(newTemplate.Name, StringComparison.OrdinalIgnoreCase))
						continue;

					tempPresent = true;
					foundTemplate = existingTemplate;
					break;
				}

				if (tempPresent)
				{
					tempTemplatesCollection.Remove(foundTemplate);
				}
			}

			// Unlike SetAsAvailable, the list is written back even when no template was removed.
			pubWeb.SetAvailableWebTemplates(tempTemplatesCollection, lcid, forceInherit);
			pubWeb.Update();
			TraceHelper.TraceMethodEnd(TraceSwitch, "SiteTemplateHelper", "SetAsUnAvailable");
		}
	}
}
