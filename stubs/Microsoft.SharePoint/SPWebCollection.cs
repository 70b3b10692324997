// Stand-in for Microsoft.SharePoint.SPWebCollection (stubs/): a web's sub-webs in the in-memory farm.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.SharePoint
{
    public class SPWebCollection : IEnumerable<SPWeb>
    {
        private readonly SPWeb parent;

        internal SPWebCollection(SPWeb parent)
        {
            this.parent = parent;
        }

        /// <summary>Enumerates a copy, so the webs may be deleted on the way.</summary>
        public IEnumerator<SPWeb> GetEnumerator()
        {
            return new List<SPWeb>(parent.Children).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>The web at a URL relative to the parent web ("a" or "a/b"); null when there is none.</summary>
        public SPWeb this[string strWebUrl]
        {
            get { return parent.FindWeb(strWebUrl); }
        }

        /// <summary>
        /// Makes a web at a URL relative to the parent web, whose last part is the new web's name,
        /// and gives it what its template holds. convertIfThere is accepted as it is: the stand-in
        /// holds no plain folder that a web could be made from.
        /// </summary>
        public SPWeb Add(string strWebUrl, string strTitle, string strDescription, uint nLCID, string strWebTemplate, bool useUniquePermissions, bool bConvertIfThere)
        {
            string path = strWebUrl.Trim('/');
            int slash = path.LastIndexOf('/');
            SPWeb owner = slash < 0 ? parent : parent.FindWeb(path.Substring(0, slash));
            if (owner == null)
                throw new FileNotFoundException("There is no web to hold '" + strWebUrl + "'.");
            string name = path.Substring(slash + 1);
            if (owner.FindChild(name) != null)
                throw new InvalidOperationException("A web named '" + strWebUrl + "' already exists.");
            return owner.CreateChild(name, strTitle, strDescription, nLCID, strWebTemplate, useUniquePermissions);
        }
    }
}
