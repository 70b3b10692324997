/*
 * Serializable parameter set describing a connection between two web parts on one page. It holds
 * the page URL, the personalization scope, the provider and consumer web part ids, their
 * connection point ids, and a transformer. Every property is a plain get/set over a private field
 * with no validation. The six properties carrying SafProperty are each marked Required, while
 * WebPartTransformer carries no attribute.
 */
using System;
using System.Web.UI.WebControls.WebParts;

using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;

using Microsoft.SharePoint;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    [SafClass(
        Title = "Web Part Information", ReleaseStatus = ReleaseStatus.Alpha,
        Summary = "Defines a set of parameters for a SharePoint Web Part.")]
    [Serializable]
    public class WebPartConnectionInfo : WSSEntityBase
    {
        #region WebPart Connection Properties

        /// <summary>
        /// The example shows a path relative to the web, with spaces written as %20.
        /// </summary>
        private string webPartPageRelativeUrl;
        [SafProperty(
            Summary = "The relative path to the web part page containing the webparts to connect.",
            Title = "Page Name",
            Example = "/Shared%20Documents/Default.aspx",
            InputHint = InputHint.SourceFieldName,
            Required = true)]
        public string WebPartPageRelativeUrl
        {
            get
            {
                return webPartPageRelativeUrl;
            }
            set
            {
                webPartPageRelativeUrl = value;
            }
        }

        /// <summary>
        /// PersonalizationScope is a value type, so it holds the enum's zero value when never set
        /// rather than null.
        /// </summary>
        private PersonalizationScope personalizationScope;
        [SafProperty(Summary = "Indicates the personalization personalizationScope for a WebPartManager object or the personalization personalizationScope that applies to a property on a Web Parts control.", Title = "Personalization Scope", Example = "Shared", InputHint = InputHint.WebPartPageScope, Required = true)]
        public PersonalizationScope PersonalizationScope
        {
            get { return personalizationScope; }
            set { personalizationScope = value; }
        }

        /// <summary>
        /// Backs ProviderConnectionId, which is the provider's connection point id, not the web
        /// part id held in providerWebPartId.
        /// </summary>
        private string providerId;
        [SafProperty(Summary = "Specifies the ID of the provider connection.", Title = "Provider Connection Id", Example = "customer_id_connection_src", InputHint = InputHint.SourceFieldName, Required = true)]
        public string ProviderConnectionId
        {
            get { return providerId; }
            set { providerId = value; }
        }


        /// <summary>
        /// Backs ConsumerConnectionId, the consumer's connection point id, kept separate from
        /// consumerWebPartId.
        /// </summary>
        private string consumerId;
        [SafProperty(Summary = "Specifies the ID of the consumer connection.", Title = "Consumer Connection Id", Example = "customer_id_connection_dest", InputHint = InputHint.SourceFieldName, Required = true)]
        public string ConsumerConnectionId
        {
            get { return consumerId; }
            set { consumerId = value; }
        }


        private string providerWebPartId;
        [SafProperty(Summary = "Specifies the ID of the providing Web Part.", Title = "Provider WebPart Id", Example = "CustomerWebPart", InputHint = InputHint.SourceFieldName, Required = true)]
        public string ProviderWebPartId
        {
            get { return providerWebPartId; }
            set { providerWebPartId = value; }
        }


        private string consumerWebPartId;
        [SafProperty(Summary = "Specifies the ID of the consuming Web Part.", Title = "Consumer WebPart Id", Example = "CustomerDetailsWebPart", InputHint = InputHint.SourceFieldName, Required = true)]
        public string ConsumerWebPartId
        {
            get { return consumerWebPartId; }
            set { consumerWebPartId = value; }
        }


        /// <summary>
        /// A System.Web web parts transformer converts the data passed between provider and
        /// consumer. This one stays null unless assigned, and it has no SafProperty attribute,
        /// unlike the other properties.
        /// </summary>
        private WebPartTransformer webPartTransformer;
        public WebPartTransformer WebPartTransformer
        {
            get { return webPartTransformer; }
            set { webPartTransformer = value; }
        }
        #endregion

    }
}
