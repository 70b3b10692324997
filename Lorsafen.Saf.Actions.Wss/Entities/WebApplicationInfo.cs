/*
 * Serializable entity holding the settings for a SharePoint web application: port, application
 * pool, database, authentication, host header, SSL, root directory and name. The flags and the
 * port are nullable, so an unset value can be told apart from false or zero. Defaults are filled
 * in by the Url getter and by callers such as ExtendWebApplication.IsValid. The Url getter builds
 * a scheme, host and optional port from these settings.
 */
using System;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.Utils;


namespace Lorsafen.Saf.Actions.Wss.Entities
{
    [SafClass(Summary = "TODO", Title = "TO DO", ReleaseStatus = ReleaseStatus.Untested )]
    [Serializable]
    public class WebApplicationInfo : WSSEntityBase 
    {
        #region Private Members

        /// <summary>
        /// Null in any of these nullable fields means no value was given; consumers decide the
        /// default.
        /// </summary>
        private bool? m_bOverwrite;
        private int? m_iPort;
        private string m_szAppPoolId;
        private string m_szAppPoolUserName;
        private string m_szAppPoolPassword;
        private bool? m_bCreateNewDatabase;
        private string m_szDatabaseName;
        private string m_szDatabaseServer;
        private bool? m_bUseNtlm;
        private bool? m_bAllowAnonymous;
        private string m_szHostHeader;
        private bool? m_bUseSsl;
        private string m_szRootDirectory;
        private string m_szSearchServer;
        private string m_szName;
        private bool? m_bDeleteContentDatabases;
        
        #endregion

        #region Public Properties

        public bool? Overwrite
        {
            get { return m_bOverwrite; }
            set { m_bOverwrite = value; }
        }

        public int? Port
        {
            get { return m_iPort; }
            set { m_iPort = value; }
        }

        public string AppPoolId
        {
            get { return m_szAppPoolId; }
            set { m_szAppPoolId = value; }
        }

        public string AppPoolUserName
        {
            get { return m_szAppPoolUserName; }
            set { m_szAppPoolUserName = value; }
        }

        public string AppPoolPassword
        {
            get { return m_szAppPoolPassword; }
            set { m_szAppPoolPassword = value; }
        }

        public bool? CreateNewDatabase
        {
            get { return m_bCreateNewDatabase; }
            set { m_bCreateNewDatabase = value; }
        }

        public string DatabaseName
        {
            get { return m_szDatabaseName; }
            set { m_szDatabaseName = value; }
        }

        public string DatabaseServer
        {
            get { return m_szDatabaseServer; }
            set { m_szDatabaseServer = value; }
        }

        public bool? UseNTLM
        {
            get { return m_bUseNtlm; }
            set { m_bUseNtlm = value; }
        }

        public bool? AllowAnonymous
        {
            get { return m_bAllowAnonymous; }
            set { m_bAllowAnonymous = value; }
        }

        public string HostHeader
        {
            get { return m_szHostHeader; }
            set { m_szHostHeader = value; }
        }

        public bool? UseSSL
        {
            get { return m_bUseSsl; }
            set { m_bUseSsl = value; }
        }

        public string RootDirectory
        {
            get { return m_szRootDirectory; }
            set { m_szRootDirectory = value; }
        }

        /// <summary>
        /// WebAppName is backed by m_szName.
        /// </summary>
        public string WebAppName
        {
            get { return m_szName; }
            set { m_szName = value; }
        }

        public bool? DeleteContentDatabases
        {
            get { return m_bDeleteContentDatabases; }
            set { m_bDeleteContentDatabases = value; }
        }

        #endregion

        /// <summary>
        /// Gets a friendly URL for the current settings.
        /// </summary>
        public string Url
        {
            get
            {
                TraceHelper.TraceMethodStart(Lorsafen.Saf.Tracing.ActionsTraceHelper.TraceSwitch, nameof(WebApplicationInfo), "GetUrl");

                string url = string.Empty;

                // The getter writes defaults back into the entity: a null UseSSL becomes false and
                // a null Port becomes 0. Reading Url therefore changes the entity's state, and it
                // ensures that the UseSSL.Value read below cannot throw.
                if (UseSSL == null)
                    m_bUseSsl = false;

                if (Port == null)
                    Port = 0;

                if (UseSSL.Value)
                    url = "https://";
                else
                    url = "http://";

                // A null or empty host header falls back to the current machine name.
                if (string.IsNullOrEmpty(HostHeader))
                    url = url + EnvironmentHelper.GetCurrentMachineName();
                else
                    url = url + m_szHostHeader;

                if (Port > 0 && Port != 80)
                    url = url + ":" + Port;

                TraceHelper.TraceMethodEnd(Lorsafen.Saf.Tracing.ActionsTraceHelper.TraceSwitch, nameof(WebApplicationInfo), "GetUrl");
                return url;
            }
        }
    }
}
