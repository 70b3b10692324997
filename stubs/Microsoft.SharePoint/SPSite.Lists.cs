// Stand-in for Microsoft.SharePoint.SPSite (stubs/), its lists part: the custom list templates that
// the site collection's list template gallery holds.
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    public partial class SPSite
    {
        public SPListTemplateCollection GetCustomListTemplates(SPWeb web)
        {
            List<SPListTemplate> templates = new List<SPListTemplate>();
            foreach (SPListItem item in web.GetCatalog(SPListTemplateType.ListTemplateCatalog).Items)
                templates.Add(new SPListTemplate(item.Title, item.Name, (SPListTemplateType)item["ServerTemplate"]));
            return new SPListTemplateCollection(templates);
        }
    }
}
