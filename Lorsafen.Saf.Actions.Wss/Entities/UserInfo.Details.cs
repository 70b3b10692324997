/*
 * Carries a user's login name, email address, name and notes as plain get/set properties with no
 * validation; the constructor chains to the base and assigns nothing, so each property stays null
 * until set.
 */
namespace Lorsafen.Saf.Actions.Wss.Entities
{
    using System;
    using Lorsafen.Saf;
    using Lorsafen.Saf.Attributes;
    using Lorsafen.Saf.Engine;

    [SafClass(Title = "TO DO",
        Summary = "TODO",
        ReleaseStatus = ReleaseStatus.Experimental)]
    public partial class UserInfo : WSSEntityBase
    {

        /// <summary>
        /// Login name and the display Name are stored independently; nothing keeps them consistent
        /// with each other.
        /// </summary>
        string loginName;

        public string LoginName
        {
            get
            {
                return loginName;
            }
            set
            {
                loginName = value;
            }
        }
        string emailAddress;

        public string EmailAddress
        {
            get
            {
                return emailAddress;
            }
            set
            {
                emailAddress = value;
            }
        }
        /// <summary>
        /// Free text; any value, null included, is stored unchanged.
        /// </summary>
        string notes;

        public string Notes
        {
            get
            {
                return notes;
            }
            set
            {
                notes = value;
            }
        }
        string name;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        public UserInfo()
            : base()
        {
        }
    }
}
