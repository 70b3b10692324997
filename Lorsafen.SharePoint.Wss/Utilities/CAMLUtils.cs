/*
 * Builds an XmlNamespaceManager that binds the CAML prefix to the SharePoint schema namespace, for
 * XPath queries over SharePoint XML held in the given document.
 */
#region Using Directives
using System.Xml;
using Lorsafen.SharePoint.Wss.Utilities;
using Lorsafen.Utils;
using Microsoft.SharePoint;
#endregion

namespace Lorsafen.SharePoint.Wss.Utilities
{
	public class CAMLUtils
	{
        public static XmlNamespaceManager CreateCAMLNameSpaceMgr(XmlDocument doc)
        {
            ValidationHelper.VerifyObjectArgument(doc, "doc");

            //Initialize XmlNamespaceManager and add the SharePoint namespace to it.
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(doc.NameTable);
            // XPath 1.0 has no default namespace, so queries using this manager must write each
            // SharePoint element with the prefix, as CAML:Name.
            nsMgr.AddNamespace("CAML", "http://schemas.microsoft.com/sharepoint/");

            return nsMgr;
        }

	}
}
