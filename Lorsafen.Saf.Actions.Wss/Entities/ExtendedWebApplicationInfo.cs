using System;
using Lorsafen.SharePoint.Wss.WebApplications;
using Microsoft.SharePoint.Administration;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    /// <summary>
    /// Entity for ExtendWebApplication. It adds the target web application's URL, a load-balanced
    /// URL and a zone name to the settings inherited from WebApplicationInfo.
    /// </summary>
    [global::Lorsafen.Saf.Attributes.SafClass(Summary = "Defines the various parameters required to extend (i.e. into another zone and/or load balancing URL) an existing SharePoint Web Application.", Title = "Extended Web Application Info", ContactAuthorEmail="support@vendor.example", ReleaseStatus = global::Lorsafen.Saf.Attributes.ReleaseStatus.Testing)]
    [Serializable]
    public partial class ExtendedWebApplicationInfo : WebApplicationInfo
    {

        #region Private Members

        private string m_LoadBalancedUrl;
        private string m_szUrlZone;

        #endregion

        #region Public Properties

        /// <summary>
        /// Stored exactly as set. The summary expects a host name with no protocol, but nothing
        /// here strips or checks one.
        /// </summary>
        [global::Lorsafen.Saf.Attributes.SafProperty(Summary="System.String. If this web application is part of a Load Balanced solution, this property states the Url for it. Not including the protocol (e.g. '" + global::Lorsafen.Saf.Engine.SafConstants.Resources.HttpPrefix + "').", Example = "contoso.intranet", Title = "Load Balanced Url", ReleaseStatus = global::Lorsafen.Saf.Attributes.ReleaseStatus.Untested)]
        public string LoadBalancedUrl
        {
            get { return m_LoadBalancedUrl; }
            set { m_LoadBalancedUrl = value; }
        }

        #endregion

        /// <summary>
        /// The name of the Url Zone to extend the Web Application into.
        /// </summary>
        [global::Lorsafen.Saf.Attributes.SafProperty(Summary = "System.String. A readable string representing the Url Zone to install this new extended web application (e.g. 'Internet',''Extranet','Internal', etc.).", Example = "Internet", Title = "Url Zone", InputHint = global::Lorsafen.Saf.Attributes.InputHint.ListSelection, ReleaseStatus = global::Lorsafen.Saf.Attributes.ReleaseStatus.Untested)]
        public string UrlZone
        {
            set { m_szUrlZone = value; }
            get { return m_szUrlZone; }
        }

        /// <summary>
        /// Converts the UrlZone text into an SPUrlZone. Only a null name becomes Default. Any other
        /// string, including an empty one, goes to SPWebApplicationHelper.GetUrlZone, which reads an
        /// empty one as Default too.
        /// </summary>
        public SPUrlZone SPUrlZone
        {
            get
            {
                // A null zone means the default zone. ExtendWebApplication.UndoAction then removes
                // the Default IIS settings and skips the alternate-URL reset.
                if (m_szUrlZone == null)
                    return SPUrlZone.Default;

                return SPWebApplicationHelper.GetUrlZone(m_szUrlZone);
                
            }
        }
    }

}
