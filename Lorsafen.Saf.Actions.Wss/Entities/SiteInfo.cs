/*
 * Holds the settings for one site collection as a plain property bag: database name, server and
 * credentials, owner and secondary contact, title, description, locale, template, an overwrite
 * flag and the site collection and web application URLs. Each property reads and writes its own
 * private backing field with no checks, so null, empty or repeated values are stored exactly as
 * given. The class itself enforces no rule tying one property to another.
 */
namespace Lorsafen.Saf.Actions.Wss.Entities
{
    using System;
    using Lorsafen.Saf;
    using Lorsafen.Saf.Attributes;
    using Lorsafen.Saf.Engine;

    /// <summary>
    /// Serializable covers every private field, the database credentials included, so renaming or
    /// retyping a field changes the serialized form of any instance written earlier.
    /// </summary>
    [Serializable]
    [SafClass(Title = "TO DO",
        Summary = "TODO",
        ReleaseStatus = ReleaseStatus.Experimental)]
    public class SiteInfo : WSSEntityBase
    {

        /// <summary>
        /// With databaseServer, databaseUserName and databasePassword, this describes one database
        /// connection; the four are set independently and nothing here checks that they belong
        /// together.
        /// </summary>
        string databaseName;

        public string DatabaseName
        {
            get
            {
                return databaseName;
            }
            set
            {
                databaseName = value;
            }
        }
        /// <summary>
        /// The password is held as the plain string it was given, both in memory and in any
        /// serialized copy of the instance.
        /// </summary>
        string databasePassword;

        public string DatabasePassword
        {
            get
            {
                return databasePassword;
            }
            set
            {
                databasePassword = value;
            }
        }
        string databaseServer;

        public string DatabaseServer
        {
            get
            {
                return databaseServer;
            }
            set
            {
                databaseServer = value;
            }
        }
        string databaseUserName;

        public string DatabaseUserName
        {
            get
            {
                return databaseUserName;
            }
            set
            {
                databaseUserName = value;
            }
        }
        string description;

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }
        /// <summary>
        /// Unsigned, so no negative locale can be stored; an instance whose LocaleId is never set
        /// keeps 0.
        /// </summary>
        uint localeId;

        public uint LocaleId
        {
            get
            {
                return localeId;
            }
            set
            {
                localeId = value;
            }
        }
        /// <summary>
        /// Defaults to false when never assigned, so callers must set Overwrite explicitly to turn
        /// it on.
        /// </summary>
        bool overwrite;

        public bool Overwrite
        {
            get
            {
                return overwrite;
            }
            set
            {
                overwrite = value;
            }
        }
        /// <summary>
        /// The owner and secondary contact each have separate email, login and name fields, and
        /// each is settable on its own, so a partly filled contact is possible.
        /// </summary>
        string ownerEmail;

        public string OwnerEmail
        {
            get
            {
                return ownerEmail;
            }
            set
            {
                ownerEmail = value;
            }
        }
        string ownerLogin;

        public string OwnerLogin
        {
            get
            {
                return ownerLogin;
            }
            set
            {
                ownerLogin = value;
            }
        }
        string ownerName;

        public string OwnerName
        {
            get
            {
                return ownerName;
            }
            set
            {
                ownerName = value;
            }
        }
        string secondaryContactEmail;

        public string SecondaryContactEmail
        {
            get
            {
                return secondaryContactEmail;
            }
            set
            {
                secondaryContactEmail = value;
            }
        }
        string secondaryContactLogin;

        public string SecondaryContactLogin
        {
            get
            {
                return secondaryContactLogin;
            }
            set
            {
                secondaryContactLogin = value;
            }
        }
        string secondaryContactName;

        public string SecondaryContactName
        {
            get
            {
                return secondaryContactName;
            }
            set
            {
                secondaryContactName = value;
            }
        }
        string title;

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }
        /// <summary>
        /// Backing field for SiteCollectionUrl; its name differs from the property, so search for
        /// both when tracing uses.
        /// </summary>
        string url;

        public string SiteCollectionUrl
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
            }
        }
        /// <summary>
        /// Defaults to false when never assigned.
        /// </summary>
        bool useHostHeaderAsSiteName;

        public bool UseHostHeaderAsSiteName
        {
            get
            {
                return useHostHeaderAsSiteName;
            }
            set
            {
                useHostHeaderAsSiteName = value;
            }
        }
        /// <summary>
        /// Kept apart from SiteCollectionUrl; neither URL is derived from the other, and nothing
        /// checks that the site collection lies under this web application.
        /// </summary>
        string webApplicationUrl;

        public string WebApplicationUrl
        {
            get
            {
                return webApplicationUrl;
            }
            set
            {
                webApplicationUrl = value;
            }
        }
        string webTemplate;

        public string WebTemplate
        {
            get
            {
                return webTemplate;
            }
            set
            {
                webTemplate = value;
            }
        }
        /// <summary>
        /// Chains to the base constructor and assigns nothing, so every string property starts null
        /// and LocaleId, Overwrite and UseHostHeaderAsSiteName start at 0 or false until set.
        /// </summary>
        public SiteInfo()
            : base()
        {
        }
    }
}
