// Stand-in for the web part part of Microsoft.SharePoint.SPFile and SPWeb (stubs/): a page file
// keeps its web parts and their connections; a limited web part manager works on them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint.WebPartPages;

namespace Microsoft.SharePoint
{
    public partial class SPFile
    {
        internal readonly List<SPWebPartState> WebPartStates = new List<SPWebPartState>();
        internal readonly List<SPWebPartConnection> WebPartConnections = new List<SPWebPartConnection>();

        /// <summary>
        /// The manager of the page's web parts; throws when the file is not there. The stand-in
        /// keeps one personalization, the same for every scope.
        /// </summary>
        public SPLimitedWebPartManager GetLimitedWebPartManager(PersonalizationScope scope)
        {
            if (!Exists)
                throw new FileNotFoundException("There is no file at '" + Url + "'.");
            return new SPLimitedWebPartManager(this);
        }
    }

    public partial class SPWeb
    {
        /// <summary>
        /// The manager of the web parts of the page at an absolute, server-relative or web-relative URL.
        /// </summary>
        public SPLimitedWebPartManager GetLimitedWebPartManager(string fullOrRelativeUrl, PersonalizationScope scope)
        {
            return GetFile(fullOrRelativeUrl).GetLimitedWebPartManager(scope);
        }
    }
}
