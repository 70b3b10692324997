/*
 * Creates, extends, finds and deletes SharePoint web applications through the farm's
 * administration objects, and stores typed values in a web application's property bag.
 * CreateWebApplication hands its arguments to GetWebAppBuilder, creates the application, then
 * saves and provisions it. ExtendWebApplication adds IIS settings for one zone to an existing
 * application and provisions it again. DeleteWebApplication can unprovision content databases
 * before it unprovisions and deletes the application. AddProperty, GetProperty and RemoveProperty
 * work on one shared convention: each value is kept as a serialised string under its name, and a
 * null value reads back as default(T).
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.Administration;
using Lorsafen.Utils;
using System.Security;
using System.ServiceProcess;
using System.IO;

namespace Lorsafen.SharePoint.Wss.WebApplications
{
	public class SPWebApplicationHelper : WssHelperBase
	{
		private const string STR_ClassName = "SPWebApplicationHelper";

		/// <summary>
		/// Creates a web application on the farm's administration service. The caller's name ends
		/// up in two places: GetWebAppBuilder sets it as the IIS server comment, and it is set
		/// again on the returned object as its Name. The object is then persisted with Update and
		/// only afterwards provisioned, so provisioning works from the saved settings. A null
		/// result from the builder is turned into a NullReferenceException, not a null return.
		/// </summary>
		public static SPWebApplication CreateWebApplication(int port, string appPoolId, string appPoolUserName, string appPoolPassword, bool createNewDatabase, string databaseName, string databaseServer, bool useNTLM, bool allowAnonymousAccess, string hostHeader, bool useSSL,string rootDirectory, string name)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, STR_ClassName, "CreateWebApplication");

			ValidationHelper.VerifyIntArgument(port, "port");
			ValidationHelper.VerifyStringArgument(appPoolUserName, "appPoolUserName");
			ValidationHelper.VerifyStringArgument(appPoolPassword, "appPoolPassword");
			
			TraceHelper.TraceVerbose(TraceSwitch, STR_ClassName, "Attempting to Create Web Application - Binding to the Administration Service Farm");
			SPFarm farm = SPWebService.AdministrationService.Farm;

			// create the builder
			SPWebApplicationBuilder builder = GetWebAppBuilder(port, appPoolPassword, appPoolUserName, databaseName, databaseServer, farm, appPoolId, createNewDatabase, allowAnonymousAccess, name, hostHeader, useSSL, rootDirectory, useNTLM);

			// and perform the Create!
			SPWebApplication newWebApp = builder.Create();
			// Without this check, the Name assignment and Update below would fail on a null object
			// with a less descriptive exception.
			if (newWebApp != null)
			{
				if (!string.IsNullOrEmpty(name))
				{
					newWebApp.Name = name;
				}
				newWebApp.Update();
				newWebApp.Provision();

				TraceHelper.TraceMethodEnd(TraceSwitch, STR_ClassName, "CreateWebApplication");

				return newWebApp;
			}
			else
			{
				throw new NullReferenceException("Unable to create web Application");
			}

		}

		/// <summary>
		/// Builds the SPWebApplicationBuilder without creating anything. Optional string arguments
		/// that are null or empty are either skipped, which leaves the builder's own value, or
		/// replaced by a default. Database name and server are defaulted, while server comment,
		/// host header and root directory are skipped.
		/// </summary>
		private static SPWebApplicationBuilder GetWebAppBuilder(int port, string appPoolPassword, string appPoolUserName, string databaseName, string databaseServer, SPFarm farm, string appPoolId, bool createNewDatabase, bool allowAnonymousAccess, string name, string hostHeader, bool useSSL, string rootDirectory, bool useNTLM)
		{			
			SPWebApplicationBuilder builder = new SPWebApplicationBuilder(farm);

			// Set a port and authentication mode for the web application
			builder.Port = port;

			// AppPoolID (this is the guid for the app pool)
			builder.ApplicationPoolId = appPoolId;

			// The specific-user identity is chosen only when both user name and password are
			// non-empty. With a user name but an empty password, for example, the pool still runs
			// as Network Service and the user name is ignored.
			if (string.IsNullOrEmpty(appPoolUserName) || string.IsNullOrEmpty(appPoolPassword))
			{
				builder.IdentityType = IdentityType.NetworkService;
			}
			else
			{
				// needed for non network service accounts.
				builder.IdentityType = IdentityType.SpecificUser;

				// application pool account (with whom to create the application pool. )
				builder.ApplicationPoolUsername = appPoolUserName;
				// SecureString can only be filled one character at a time through AppendChar, so
				// the plain password is copied into it character by character.
				SecureString secPassword = new SecureString();
				foreach (char c in appPoolPassword.ToCharArray())
                    secPassword.AppendChar(c);
				builder.ApplicationPoolPassword = secPassword;
			}

			// Create me a database if it doesn't exist.
			builder.CreateNewDatabase = createNewDatabase;

			// Configure the name of the new database (this is what is created if createNewDatabase = true)
			if (!string.IsNullOrEmpty(databaseName))
			{
				// With no name given, each call generates a fresh GUID suffix. Two calls without a
				// database name therefore never ask for the same database.
				builder.DatabaseName = databaseName;
			}	
			else
			{
				// this is the default for if the database name isn't specified.
				builder.DatabaseName = "WSS_Content_" + Guid.NewGuid().ToString();
			}
			// configure the server in which the new database lives.
			if (string.IsNullOrEmpty(databaseServer))
			{
				// With no server given, the database server defaults to the farm's default database
				// server, which may be another machine than the web front end.
				builder.DatabaseServer = SPWebService.ContentService.DefaultDatabaseInstance.NormalizedDataSource;
			}
			else
			{
				builder.DatabaseServer = databaseServer;
			}
			// choose if you want to allow anonymous access.
			builder.AllowAnonymousAccess = allowAnonymousAccess;

			// give the new web app a description
			if (!string.IsNullOrEmpty(name))
			{
				builder.ServerComment = name;
			}

			// setting the host header 
			if (!string.IsNullOrEmpty(hostHeader))
			{
				builder.HostHeader = hostHeader;
			}

			// enable SSL stuff
			builder.UseSecureSocketsLayer = useSSL;
			
			// setting the directory on the server
			if (!string.IsNullOrEmpty(rootDirectory))
			{
				builder.RootDirectory = new DirectoryInfo(rootDirectory);
			}
			
			// Always assigned, so passing false switches exclusive NTLM off rather than leaving
			// the builder's setting in place.
			builder.UseNTLMExclusively = useNTLM;

			return builder;
		}

		/// <summary>
		/// Deletes the web application found at url. When no application matches, the call only
		/// traces a warning and returns without throwing.
		/// </summary>
		public static void DeleteWebApplication(bool deleteContentDBs, string url)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, STR_ClassName, "DeleteWebApplication");

			ValidationHelper.VerifyStringArgument(url, "Url");

			SPWebApplication webApp = GetWebAppFromUrl(url);
			if (webApp == null)
			{
				TraceHelper.TraceWarning(TraceSwitch, STR_ClassName, "'{0}' cannot be found - unable to delete.", url);
			}
			else
			{
				// Content databases are unprovisioned first, while the web application still
				// exists and its ContentDatabases collection can be walked.
				if (deleteContentDBs)
				{
					TraceHelper.TraceVerbose(TraceSwitch, STR_ClassName, "Deleting the Content Db's for '{0}'", url);
					DeleteContentDBs(webApp);
				}

				TraceHelper.TraceVerbose(TraceSwitch, STR_ClassName, "Unprovisioning the Web App from the Farm. Url : '" + url + "'");
				webApp.Unprovision();

				TraceHelper.TraceVerbose(TraceSwitch, STR_ClassName, "Deleting the Web App. Url : '" + url + "'");
				webApp.Delete();

				TraceHelper.TraceMethodEnd(TraceSwitch, STR_ClassName, "DeleteWebApplication");
			}
		}


		/// <summary>
		/// Looks up the application by URL and passes it to the overload below. A URL with no
		/// matching application is traced and otherwise ignored.
		/// </summary>
		public static void ExtendWebApplication(string webAppUrl, string description, string hostHeader, int port, string loadBalancedUrl, string path, bool allowAnonymous, bool useNTLM, bool useSSL, SPUrlZone zone)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, STR_ClassName, "ExtendWebApplication");

			ValidationHelper.VerifyStringArgument(webAppUrl, "webAppUrl");
			
			SPWebApplication webApp = GetWebAppFromUrl(webAppUrl);
			if (webApp == null)
			{
				TraceHelper.TraceVerbose(TraceSwitch, STR_ClassName, "'" + webAppUrl + "' cannot be found - unable to extend it.");
			}
			else
			{
				ExtendWebApplication(webApp, description, hostHeader, port, loadBalancedUrl, path, allowAnonymous, useNTLM, useSSL, zone);

				TraceHelper.TraceMethodEnd(TraceSwitch, STR_ClassName, "ExtendWebApplication");
			}
		}


		/// <summary>
		/// Adds IIS settings for one zone to the application, optionally sets a response URL for
		/// that zone, then saves and provisions the application. Description and path go through
		/// the argument checks before anything is changed.
		/// </summary>
		public static void ExtendWebApplication(SPWebApplication webApp, string description, string hostHeader, int port, string loadBalancedUrl, string path, bool allowAnonymous, bool useNTLM, bool useSSL, SPUrlZone zone)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, STR_ClassName, "ExtendWebApplication");

			ValidationHelper.VerifyObjectArgument(webApp, "webApp");
			ValidationHelper.VerifyStringArgument(description, "description");
			ValidationHelper.VerifyStringArgument(path, "path");

			// Host header and port can't both be null so need to check this.
			if (string.IsNullOrEmpty(hostHeader) && (port < 1))
			{
				// At least one binding value must be usable. Port 0 with an empty host header
				// throws here, while port 0 with host header "portal" passes.
				throw new NullReferenceException("Either 'port' or 'host header' must be set. (or both)");
			}

			// Configure the binding (either SSL or regular)
			// - Note this can't use constructors due to serialisation constraints. Requires a call to a null
			//   constructor followed by sets.
			SPServerBinding serverBinding = null;
			SPSecureBinding secureBinding = null;

			// Only one of the two bindings is built, and the other stays null in the SPIisSettings
			// constructor. The secure binding gets only the port, so the host header is applied
			// only when SSL is off.
			if (useSSL == false)
			{
				serverBinding = new SPServerBinding();
				serverBinding.Port = port;
				serverBinding.HostHeader = hostHeader;
			}
			else
			{
				secureBinding = new SPSecureBinding();
				secureBinding.Port = port;
			}
            
			// Surrounding whitespace is trimmed from path before it becomes the directory for the
			// zone's site.
			SPIisSettings siteSettings = new SPIisSettings(description, allowAnonymous, useNTLM, serverBinding, secureBinding, new DirectoryInfo(path.Trim()));

			// add the settings to the web application zones
			webApp.IisSettings.Add(zone, siteSettings);

			// add an alternate url for load balanced scenarios.
			if (!string.IsNullOrEmpty(loadBalancedUrl))
			{
				// The load-balanced URL becomes the response URL of the same zone that was just
				// extended. new Uri throws UriFormatException for a string that is not an absolute
				// URI.
				webApp.AlternateUrls.SetResponseUrl(new SPAlternateUrl(new Uri(loadBalancedUrl), zone));
				webApp.AlternateUrls.Update();
			}

			// Update persists the new zone settings before Provision, so provisioning sees them.
			webApp.Update();
			webApp.Provision();

			TraceHelper.TraceMethodEnd(TraceSwitch, STR_ClassName, "ExtendWebApplication");
		}

		public static SPIisSettings GetExtendedSiteSettings(SPWebApplication webApp, SPUrlZone zone)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, STR_ClassName, "GetExtendedSite");

			ValidationHelper.VerifyObjectArgument(webApp, "webApp");

			// Returns whatever the IisSettings collection holds for the zone. The zone is not
			// checked against the extended zones first.
			SPIisSettings siteSettings = webApp.IisSettings[zone];

			TraceHelper.TraceMethodEnd(TraceSwitch, STR_ClassName, "GetExtendedSite");

			return siteSettings;
		}

		public static SPWebApplication GetWebAppFromUrl(string url)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, STR_ClassName, "GetWebAppFromUrl");

			ValidationHelper.VerifyStringArgument(url, "Url");

			// The string must be an absolute URI, otherwise the Uri constructor throws before the
			// lookup runs. Callers in this class treat a null result as "not found".
			Uri uri = new Uri(url);
			SPWebApplication webApp = null;

			webApp = Microsoft.SharePoint.Administration.SPWebApplication.Lookup(uri);

			TraceHelper.TraceMethodEnd(TraceSwitch, STR_ClassName, "GetWebAppFromUrl");

			return webApp;
		}

		/// <summary>
		/// The zone of that name (e.g. 'Internet'); an empty name is the Default zone.
		/// </summary>
		public static SPUrlZone GetUrlZone(string zoneName)
		{
			if (string.IsNullOrEmpty(zoneName))
				return SPUrlZone.Default;
			// Enum.Parse is case-sensitive here and throws ArgumentException for an unknown name.
			// "Internet" parses, while "internet" throws.
			return (SPUrlZone)Enum.Parse(typeof(SPUrlZone), zoneName);
		}

		public static SPWebApplication GetWebAppFromName(string name)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, STR_ClassName, "GetWebAppFromName");

			ValidationHelper.VerifyStringArgument(name, "Url");

			foreach (SPWebApplication webApp in SPWebService.AdministrationService.WebApplications)
			{
				// Names are compared after ToLower, so "Portal" matches "portal". The first match
				// in the service's collection is returned, and null is returned when nothing
				// matches.
				if (webApp.Name.ToLower() == name.ToLower())
					return webApp;
			}

			TraceHelper.TraceMethodEnd(TraceSwitch, STR_ClassName, "GetWebAppFromName");

			return null;
		}


		public static List<string> GetZonePaths(SPWebApplication webapp)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, STR_ClassName, "GetZonePaths");

			ValidationHelper.VerifyObjectArgument(webapp, "WebApplication");

			List<string> list = new List<string>();
			// Collects one path per zone present in IisSettings, in the collection's enumeration
			// order. An application with only the Default zone yields a single entry.
			foreach (SPUrlZone key in webapp.IisSettings.Keys)
			{
				SPIisSettings value = webapp.IisSettings[key];
				
				list.Add(value.Path.ToString());
			}

			TraceHelper.TraceMethodEnd(TraceSwitch, STR_ClassName, "GetZonePaths");

			return list;
		}

		#region Private Methods

		private static void DeleteContentDBs(SPWebApplication webApp)
		{
			TraceHelper.TraceMethodStart(TraceSwitch, STR_ClassName, "DeleteContentDBs");

			foreach (SPContentDatabase contentDB in webApp.ContentDatabases)
			{
				// Unprovisions each database attached to the application. The content-database
				// objects are not deleted here.
				contentDB.Unprovision();
			}

			TraceHelper.TraceMethodEnd(TraceSwitch, STR_ClassName, "DeleteContentDBs");
		}
		#endregion


        #region Web Application Variables management

        /// <summary>
        /// Serialises the value to a string and stores it under name, overwriting any existing
        /// entry. The value must be non-null and must pass the serialisable check first.
        /// Update(true) persists the property bag. Any exception is traced and rethrown unchanged,
        /// and the trace end in finally runs on both paths.
        /// </summary>
        public static void AddProperty<T>(SPWebApplication webApp, string name, T propertyValue)
        {
            try
            {
                TraceHelper.TraceMethodStart(TraceSwitch, STR_ClassName, "SPWebApplicationHelper.SaveProperty");

                ValidationHelper.VerifyObjectArgument(webApp, "webApp");
                ValidationHelper.VerifyStringArgument(name, "name");
                ValidationHelper.VerifyObjectArgument(propertyValue, "propertyValue");
                ValidationHelper.VerifySerializableArgument(propertyValue, "propertyValue");

                string xml = SerialisationHelper.Serialize<T>(propertyValue);

                if (webApp.Properties.ContainsKey(name))
                {
                    webApp.Properties[name] = xml;
                }
                else
                {
                    webApp.Properties.Add(name, xml);
                }
                webApp.Update(true);
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, STR_ClassName, "SPWebApplicationHelper.SaveProperty", ex);
                throw;
            }
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, STR_ClassName, "SPWebApplicationHelper.SaveProperty");
            }
        }

        public static void RemoveProperty(SPWebApplication webApp, string name)
        {
            try
            {
                TraceHelper.TraceMethodStart(TraceSwitch, STR_ClassName, "SPWebApplicationHelper.RemoveProperty");

                ValidationHelper.VerifyStringArgument(name, "name");
                ValidationHelper.VerifyObjectArgument(webApp, "webApp");

                if (webApp.Properties.ContainsKey(name))
                {
                    // The key stays in the bag with a null value instead of being removed.
                    // GetProperty then reads this as missing and returns default(T).
                    webApp.Properties[name] = null;
                    webApp.Update(true);
                }
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, STR_ClassName, "SPWebApplicationHelper.RemoveProperty", ex);
                throw;
            }
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, STR_ClassName, "SPWebApplicationHelper.RemoveProperty");
            }
        }

        /// <summary>
        /// Reverses AddProperty: it reads the stored string for propertyName and deserialises it to
        /// T. A missing key and a null value both return default(T). For example, reading an int
        /// after RemoveProperty gives 0.
        /// </summary>
        public static T GetProperty<T>(SPWebApplication webApp, string propertyName)
        {
            try
            {
                TraceHelper.TraceMethodStart(TraceSwitch, STR_ClassName, "SPWebApplicationHelper.GetProperty");

                ValidationHelper.VerifyObjectArgument(webApp, "webApp");
                ValidationHelper.VerifyStringArgument(propertyName, "propertyName");

                if (!webApp.Properties.ContainsKey(propertyName))
                    return default(T);

                // The explicit cast requires the stored value to be a string. A value of another
                // type throws InvalidCastException, which is traced and rethrown.
                string xml = (string)webApp.Properties[propertyName];

                if (xml != null)
                    return SerialisationHelper.Deserialize<T>(xml);

                return default(T);
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, STR_ClassName, "SPWebApplicationHelper.GetProperty", ex);
                throw;
            }
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, STR_ClassName, "SPWebApplicationHelper.GetProperty");
            }
        }
        #endregion
        
    }
}
