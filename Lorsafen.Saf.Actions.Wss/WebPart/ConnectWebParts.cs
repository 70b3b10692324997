/*
 * Connects a provider web part to a consumer web part on one page of the target web. DoAction
 * passes the page's relative Url, the personalization scope, both web part IDs, both connection
 * point IDs and the transformer from the entity straight to the web part helper. It reports
 * success once that one call returns.
 */
namespace Lorsafen.Saf.Actions.Wss.WebPart
{
	using System;
	using System.Diagnostics;
	using System.Windows.Forms;
	using Engine;
	using Lorsafen.Saf.Actions.Wss.Entities;
	using Microsoft.SharePoint;
	using Attributes;
	using Microsoft.SharePoint.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using Lorsafen.SharePoint.Wss.WebParts;
	using Lorsafen.SharePoint;
	using Lorsafen.SharePoint.Wss.Lists;
	using Lorsafen.SharePoint.Wss.Files;

	/// <summary>
	/// This Action allows to 2 web parts to be connected to each other.
	/// </summary>
	[SafClass(Title = "Connect WebPart",
	ReleaseStatus = ReleaseStatus.Stable, 
    DisableDocumentation = false, 
    ContactAuthorEmail = "support@vendor.example",
	Summary = "This action allows 2 web parts (provider and consumer) to be connected on a particular Web Part Page.",
	Remarks = "This Action doesn't implement 'Undo'",
    ClassGuid = "{156E17A5-A7BA-4e1f-8A48-1BC341A7C664}")]
	public class ConnectWebParts : WSSActionBase<WebPartConnectionInfo>
	{
		/// <summary>
		/// Performs the action.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="entity">The entity.</param>
		/// <returns></returns>
		protected override ProcessStatus DoAction(SafContext context, WebPartConnectionInfo entity)
		{
			Trace.TraceMethodStart("DoAction");

			// Every connection setting comes from the entity unchanged. The page is named here by
			// a single relative Url, unlike the folder and page pair used when adding web parts.
			SPWebPartHelper.ConnectWebParts(TargetWeb, entity.WebPartPageRelativeUrl, entity.PersonalizationScope, entity.ProviderWebPartId, entity.ConsumerWebPartId, entity.ProviderConnectionId, entity.ConsumerConnectionId, entity.WebPartTransformer);

			Trace.TraceMethodEnd("DoAction");
			return ProcessStatus.Success;
		}
	}
}
