using System;

using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Actions.Wss.Entities
{
    /// <summary>
    /// Entity for CreateUser: the site admin flag; UserInfo.Details.cs holds the login, e-mail, notes and name.
    /// </summary>
    [Serializable]
    public partial class UserInfo : WSSEntityBase
    {
        #region Private Members

        private bool? m_bMakeAdmin;

        #endregion

        #region Public Properties

        /// <summary>
        /// Null is turned into false in CreateUser.IsValid, which means an existing admin loses
        /// admin rights.
        /// </summary>
        [SafProperty(InputHint = InputHint.Boolean, Title = "Make Admin?", Summary = "This is a Nullable Bool. If true, the new (or existing) user are made administrator on this web (site).", ReleaseStatus = ReleaseStatus.Tested)]
        public bool? MakeAdmin
        {
            get { return m_bMakeAdmin; }
            set { m_bMakeAdmin = value; }
        }
        #endregion
    }
}
