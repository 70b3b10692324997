using System;
using Microsoft.SharePoint.Administration;
using System.Runtime.InteropServices;
using Lorsafen.Utils;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Lorsafen.SharePoint.Wss.Administraton
{
    /// <summary>
    /// Helper class for SPM and timer job related operations such as
    /// starting the SPTimer service.
    /// </summary>
    public class SPMgrHelper : WssHelperBase
    {

    #region Service Control Methods

        /// <summary>
        /// Ensures the SPTimerV3 service is started
        /// </summary>
        /// <returns>True if started successfully or if timer service already running. False otherwise.</returns>
        /// <remarks>This method is required for operations that affect the job schedule.</remarks>
        public static bool EnsureTimerServiceStarted()
        {
            TraceHelper.TraceMethodStart( TraceSwitch, "SPMgrHelper", "EnsureTimerServiceStarted" );
            try
            {
                // service control manager time out
                TimeSpan timeOut = new TimeSpan( 0, 0, 60 );

                // instantiate the control object for the timer service
                using ( ServiceController sc = new ServiceController( "SPTimerV3" ) )
                {
                    // check if already running
                    if ( sc.Status == ServiceControllerStatus.Running )
                    {
                        // Already running needs no start call, which would otherwise throw for a
                        // running service.
                        TraceHelper.TraceMethodEnd( TraceSwitch, "SPMgrHelper", "EnsureTimerServiceStarted" );
                        return true;
                    }

                    // start and wait for timer service to start
                    sc.Start();
                    // Start alone returns before the service is up; waiting up to 60 seconds makes a
                    // true result mean Running. A timeout throws and is reported as false.
                    sc.WaitForStatus( ServiceControllerStatus.Running , timeOut );

                    TraceHelper.TraceMethodEnd( TraceSwitch, "SPMgrHelper", "EnsureTimerServiceStarted" );
                    return true;
                }
            }
            catch ( Exception ex )
            {
                // record error and return false
                TraceHelper.TraceException( TraceSwitch, "SPMgrHelper", "EnsureTimerServiceStarted", ex );
                // Any failure, including a missing service, access denial or the timeout, is
                // swallowed here and only traced.
                return false;
            }
        }

        #region UPT

        /// <summary>
        ///  Returns true if current user is a farm administrator
        /// </summary>
        public static bool IsCurrentUserAnAdmin()
        {

            TraceHelper.TraceMethodStart( TraceSwitch, "SPMgrHelper", "IsCurrentUserAnAdmin" );
            try
            {
                if ( SPFarm.Local.CurrentUserIsAdministrator() )
                {
                    TraceHelper.TraceMethodEnd( TraceSwitch, "SPMgrHelper", "IsCurrentUserAnAdmin" );
                    return true;
                }
                TraceHelper.TraceMethodEnd( TraceSwitch, "SPMgrHelper", "IsCurrentUserAnAdmin" );
                return false;
            }
            catch ( Exception ex )
            {
                TraceHelper.TraceException( TraceSwitch, "SPMgrHelper", "IsCurrentUserAnAdmin", ex );
                // Unlike the timer method, failures here are traced and rethrown, so callers never
                // get a silent false.
                throw;
            }
        }

    #endregion

    #region UPT

        /// <summary>
        ///  Returns true if solution file with specified ID is deployed to SharePoint
        /// </summary>
        public static bool IsSolutionFileInstalled( Guid solutionId )
        {

            TraceHelper.TraceMethodStart( TraceSwitch, "SPMgrHelper", "IsSolutionFileInstalled" );
            try
            {
                // The indexer is checked for null, so an unknown id yields false instead of an
                // exception.
                if ( SPFarm.Local.Solutions[solutionId] != null )
                {
                    TraceHelper.TraceMethodEnd( TraceSwitch, "SPMgrHelper", "IsSolutionFileInstalled" );
                    return true;
                }
                TraceHelper.TraceMethodEnd( TraceSwitch, "SPMgrHelper", "IsSolutionFileInstalled" );
                return false;
            }
            catch ( NullReferenceException )
            {
                // A null SPFarm.Local on a machine without a farm surfaces as
                // NullReferenceException and is rethrown with a clearer message; the original
                // exception is not attached.
                throw new ApplicationException( "Unable to locate a local SPFarm - ensure SharePoint is installed on machine." );
            }

        }

    #endregion

    #region UPT

        /// <summary>
        /// Returns true if MOSS 2007 registry key exists and its build version has major version 12. Throws exception if registry key cannot be read.
        /// </summary>
        /// <returns></returns>
        public static bool IsMossInstalled()
        {

            TraceHelper.TraceMethodStart( TraceSwitch, "SPMgrHelper", "IsMossInstalled" );

            // Only the 12.0 key is read, so other product versions always report false.
            const string REGISTRY_KEY = "SOFTWARE\\Microsoft\\Office Server\\12.0";

            try
            {
                // get the registry key
                using ( RegistryKey pKey = Registry.LocalMachine.OpenSubKey( REGISTRY_KEY ) )
                {
                    if ( pKey != null )
                    {
                        // get build value
                        string buildVersion = pKey.GetValue( "BuildVersion" ) as string;
                        // A missing or non-string BuildVersion value counts as not installed.
                        if ( buildVersion != null )
                        {
                            // get version from value
                            Version version = new Version( buildVersion );

                            // check build: we deploy to every pre-release build, as well as official RTM releases
                            // since the latter are not identifiable to us, we check for the major version only
                            // which will be 12 (for MOSS 2007).
                            if ( version.Major == 12 )
                            {
                                // This early return skips the method-end trace that the false path
                                // records.
                                return true;
                            }
                        }
                    }
                }

                TraceHelper.TraceMethodEnd( TraceSwitch, "SPMgrHelper", "IsMossInstalled" );
                return false;
            }
            catch ( System.Security.SecurityException secEx )
            {
                // no read permissions on the key
                TraceHelper.TraceException( TraceSwitch, "SPMgrHelper", "IsMossInstalled", secEx );
                // Only SecurityException is caught; a malformed BuildVersion string makes the
                // Version constructor throw, and that propagates unchanged.
                throw new ApplicationException( "Access denied. Could not read the Windows Registry key '" + REGISTRY_KEY + "'" , secEx );
            }
        } // IsMossInstalled

    #endregion



    #region UPT

        /// <summary>
        /// Returns true if WSS 2007 registry key exists and is marked as installed. Throws exception if registry key cannot be read.
        /// </summary>
        /// <returns></returns>
        public static bool IsWssInstalled()
        {

            TraceHelper.TraceMethodStart( TraceSwitch, "SPMgrHelper", "IsWssInstalled" );

            // Only the 12.0 key is checked, so other versions report false.
            const string REGISTRY_KEY = "SOFTWARE\\Microsoft\\Shared Tools\\Web Server Extensions\\12.0";

            try
            {
                // get the registry key
                using ( RegistryKey pKey = Registry.LocalMachine.OpenSubKey( REGISTRY_KEY ) )
                {
                    // check the key
                    if ( pKey != null )
                    {
                        object oValue = pKey.GetValue( "SharePoint" );

                        // Equals on the object compares against the exact string "Installed",
                        // case-sensitively; a value of another type never matches.
                        if ( oValue != null && oValue.Equals( "Installed" ) )
                        {
                            // found the value - return true
                            TraceHelper.TraceMethodEnd( TraceSwitch, "SPMgrHelper", "IsWssInstalled" );
                            return true;
                        }
                    }
                }

                // no such key - return false
                TraceHelper.TraceMethodEnd( TraceSwitch, "SPMgrHelper", "IsWssInstalled" );
                return false;
            }
            catch ( System.Security.SecurityException secEx )
            {
                // no read permissions on the key
                TraceHelper.TraceException( TraceSwitch, "SPMgrHelper", "IsWssInstalled", secEx );
                // Rethrown as is, while IsMossInstalled wraps the same exception in an
                // ApplicationException.
                throw;
            }
        } // IsWssInstalled

    #endregion

        #endregion
    }
}
