using System;

namespace Lorsafen.Saf.Engine
{
    /// <summary>
    /// Base of every entity: the settings one action runs over.
    /// </summary>
    [Serializable]
    public class EntityBase
    {
    }

    /// <summary>
    /// Base of the entities of SharePoint actions.
    /// </summary>
    [Serializable]
    public class WSSEntityBase : EntityBase
    {
        private string siteUrl;

        /// <summary>
        /// URL of the web an entity names for actions that open a web of their own.
        /// </summary>
        public string SiteUrl
        {
            get { return siteUrl; }
            set { siteUrl = value; }
        }
    }
}
