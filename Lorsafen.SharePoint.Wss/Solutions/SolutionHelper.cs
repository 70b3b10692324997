/*
 * Manages solution packages in the local SharePoint farm: finds them by ID, adds them from a file,
 * deploys them, retracts and removes them, and upgrades them. Each public operation first finds
 * the solution with LocateInFarm and clears a pending timer job with StopSolutionJobs. It then
 * calls Deploy, Retract or Upgrade with the Immediately time and polls WaitForJobToFinish until
 * the solution reports no job. A reinstall chains InstallSolution into UninstallSolution and then
 * into RetractSolution, so the old copy is retracted and removed before the file is added again.
 * Most public methods return false when a NullReferenceException escapes, and wrap other failures
 * in a new Exception. The string-ID overloads parse the ID with new Guid before any try block
 * runs.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;

using Lorsafen.Utils;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace Lorsafen.SharePoint.Wss.Solutions
{
    /// <summary>
    /// The class is stateless: every member is static, and all farm data is read fresh from
    /// SPFarm.Local and SPWebService on each call. The tracing switch, TraceSwitch, comes from
    /// WssHelperBase.
    /// </summary>
    public class SolutionHelper : WssHelperBase
    {
        /// <summary>
        /// Schedule time for every deploy, retract and upgrade call. It is one day before the
        /// moment it is read, so the job is already due when it is created. For example, a read at
        /// 10:00 gives 10:00 on the previous day. It is recomputed on each access, so two calls
        /// never share a stale value.
        /// </summary>
        private static DateTime Immediately
        {
            get
            {
                return DateTime.Now - TimeSpan.FromDays(1);
            }
        }

        /// <summary>
        /// Locates a solution in the current farm based on the passed in solution ID
        /// </summary>
        /// <param name="solutionID"></param>
        /// <returns>SPSolution or null</returns>
        public static SPSolution LocateInFarm(Guid solutionID)
        {

            TraceHelper.TraceMethodStart(TraceSwitch, "SolutionHelper", "LocateInFarm");

            TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Attempting to Locate this Solution : '" + solutionID + "'");

            // Guid.ToString gives one fixed format, and the comparison ignores case, so this
            // string match finds the same solutions as a direct Guid comparison would.
            string solID = solutionID.ToString();

            // Linear scan of every solution in the farm store. The first match is returned. If the
            // farm has no solutions or no match, the loop ends and the method returns null.
            foreach (SPSolution sol in SPFarm.Local.Solutions)
            {
                TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Found this solution : '" + sol.Name + "'");

                if (String.Equals(sol.SolutionId.ToString(), solID, StringComparison.InvariantCultureIgnoreCase))
                {
                    TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Solution was Located in the Farm");
                    TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "LocateInFarm");
                    return sol;
                }
            }

            TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Solution not located in the Farm");
            TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "LocateInFarm");

            return null;
        } // method

        /// <summary>
        /// Stops the Solutions jobs attached to the specified Solution Guid
        /// </summary>
        public static void StopSolutionJobs(SPSolution solution)
        {

            TraceHelper.TraceMethodStart(TraceSwitch, "SolutionHelper", "StopSolutionJobs");
            TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Stopping Jobs for solution : '" + solution.Name + "'");

            // Argument check for a null solution. Only this part and the job handling below sit
            // outside the caller's control; any failure inside the try is traced and rethrown.
            ValidationHelper.VerifyObjectArgument(solution, "solution");

            try
            {
                // If the solution has no pending job, nothing is deleted and the method simply
                // traces its end.
                if (solution.JobExists)
                {
                    TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Solution Job Exists");

                    // A job in the Initialized state is not deleted. The method throws instead,
                    // and the catch below rethrows that exception to the caller, which wraps it in
                    // its own message.
                    if (solution.JobStatus == SPRunningJobStatus.Initialized)
                        throw new Exception("A deployment job already running for this solution.");

                    SPJobDefinition jobDef = null;

                    TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Attempting to bind to a matching SPJobDefinition");

                    // The timer job is matched by title, not by ID. Its title only has to contain
                    // the solution name as a case-sensitive substring. Definitions with a null
                    // title are skipped, and the first match stops the search.
                    foreach (SPJobDefinition definition in SPFarm.Local.TimerService.JobDefinitions)
                    {
                        if ((definition.Title != null) && (definition.Title.Contains(solution.Name)))
                        {
                            TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "This job was found : '" + definition.Title + "'");
                            jobDef = definition;
                            break;
                        }
                    }

                    TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Definition not found");

                    // If no title matched, the pending job is left alone and the method still
                    // returns normally.
                    if (jobDef != null)
                    {
                        TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "A timer job was found so deleting it");
                        jobDef.Delete();

                        // There appears to be a timing thing that comes into play here
                        // so I have put in a quick sleep to make it nicer
                        TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Sleeping");
                        Thread.Sleep(1000); // 1 second                
                    }
                } // job Exists?

                TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "StopSolutionJobs");
            }
            catch (Exception ex)
            {
                // Rethrows with the original type and stack. This lets the Initialized-state
                // exception, or a failure from Delete, reach the caller unchanged.
                TraceHelper.TraceException(TraceSwitch, "SolutionHelper", "StopSolutionJobs", ex);
                TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "StopSolutionJobs");
                throw;
            }

        } // method

        /// <summary>
        /// Appends each web application the solution is currently deployed to. RetractSolution uses
        /// it to retract from exactly those applications. The target collection is neither cleared
        /// nor de-duplicated.
        /// </summary>
        private static void AddAllConfiguredWebApplications(SPSolution solution, ICollection<SPWebApplication> applications)
        {

            TraceHelper.TraceMethodStart(TraceSwitch, "SolutionHelper", "AddAllConfiguredWebApplications");
            TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Adding All Configured Web Applications ('SPSolution.DeployedWebApplications')");

            foreach (SPWebApplication app in solution.DeployedWebApplications)
            {
                TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Adding '" + app.Name + "'");
                applications.Add(app);
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "AddAllConfiguredWebApplications");
        } // method

        /// <summary>
        /// Appends every web application of the content service. DeploySolution uses it when the
        /// content flag is set. Entries already in the collection are kept, so calling it twice
        /// would add each application twice.
        /// </summary>
        private static void AddAllContentWebApplications(ICollection<SPWebApplication> applications)
        {

            TraceHelper.TraceMethodStart(TraceSwitch, "SolutionHelper", "AddAllContentWebApplications");
            TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Adding All Content Web Applications ('SPWebService.ContentService.WebApplications')");

            foreach (SPWebApplication app in SPWebService.ContentService.WebApplications)
            {
                TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Adding '" + app.Name + "'");
                applications.Add(app);
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "AddAllContentWebApplications");
        } // method

        /// <summary>
        /// Appends each content-service web application whose name equals webAppName, ignoring case
        /// through ToLower. Every match is added, not just the first. A null webAppName raises
        /// NullReferenceException on the first application, and DeploySolutionToContentApp turns
        /// that into a false return.
        /// </summary>
        private static void AddContentWebApplication(ICollection<SPWebApplication> applications, string webAppName)
        {

            TraceHelper.TraceMethodStart(TraceSwitch, "SolutionHelper", "AddContentWebApplication");
            TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Adding All Content Web Applications ('SPWebService.ContentService.WebApplications')");

            foreach (SPWebApplication app in SPWebService.ContentService.WebApplications)
            {
                TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Checking '" + app.Name + "'");
                if (app.Name.ToLower() == webAppName.ToLower())
                    applications.Add(app);
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "AddContentWebApplication");
        } // method

        /// <summary>
        /// Appends every web application of the administration service. DeploySolution uses it when
        /// deployToAllWebApplications is set, before any content applications are added.
        /// </summary>
        private static void AddAllWebApplications(ICollection<SPWebApplication> applications)
        {

            TraceHelper.TraceMethodStart(TraceSwitch, "SolutionHelper", "AddAllWebApplications");
            TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Adding All Web Applications ('SPWebService.AdministrationService.WebApplications')");

            foreach (SPWebApplication app in SPWebService.AdministrationService.WebApplications)
            {
                TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Adding '" + app.Name + "'");
                applications.Add(app);
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "AddAllWebApplications");
        } // method

        /// <summary>
        /// Same name matching as AddContentWebApplication, but over the administration service's
        /// web applications. DeploySolutionToAdministrationApp uses it.
        /// </summary>
        private static void AddWebApplication(ICollection<SPWebApplication> applications, string appName)
        {

            TraceHelper.TraceMethodStart(TraceSwitch, "SolutionHelper", "AddWebApplication");
            TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Adding All Web Applications ('SPWebService.AdministrationService.WebApplications')");

            foreach (SPWebApplication app in SPWebService.AdministrationService.WebApplications)
            {
                TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Checking '" + app.Name + "'");
                if (app.Name.ToLower() == appName.ToLower())
                    applications.Add(app);
            }

            TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "AddWebApplication");
        } // method
        
        /// <summary>
        /// Both trace calls run before the lookup, so the trace shows the method ending before
        /// IsAlreadyInstalled starts. A malformed or null ID throws from new Guid here, unwrapped
        /// and without a trace.
        /// </summary>
        public static bool IsAlreadyInstalledByID(string solutionID)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SolutionHelper", "IsAlreadyInstalledByID");
            TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "IsAlreadyInstalledByID");
            return IsAlreadyInstalled(new Guid(solutionID));
        }

        /// <summary>
        /// Reports whether the farm store holds the solution, deployed or not. A
        /// NullReferenceException is traced and read as "not installed". Any other exception is
        /// wrapped with its own message kept.
        /// </summary>
        public static bool IsAlreadyInstalled(Guid solutionID)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SolutionHelper", "IsAlreadyInstalled");
            TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Testing to see if solutions is already installed ('" + solutionID + "')");

            try
            {
                SPSolution sol = LocateInFarm(solutionID);

                if (sol != null)
                {
                    TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Solution found");
                    return true;
                }
                TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Solution not found");
                return false;
            }
            catch (NullReferenceException ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SolutionHelper", "IsAlreadyInstalled", ex);
                return false;
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SolutionHelper", "IsAlreadyInstalled", ex);
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "IsAlreadyInstalled");
            }
        } // method

        /// <summary>
        /// String-ID overload. The Guid is parsed outside the try of the overload it calls, so a
        /// bad ID throws a FormatException instead of returning false.
        /// </summary>
        public static bool InstallSolution(string solutionFile, string solutionID, bool deploy)
        {
            return InstallSolution(solutionFile, new Guid(solutionID), deploy);
        }
        
        /// <summary>
        /// Adds the solution file to the farm and, when deploy is true, may deploy it globally. An
        /// existing copy with the same ID is always retracted and removed first, so the store ends
        /// up holding the package from solutionFilePath.
        /// </summary>
        public static bool InstallSolution(string solutionFilePath, Guid solutionID, bool deploy)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SolutionHelper", "InstallSolution");
            TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Installing the solution (FilePath='" + solutionFilePath + "' | solutionID='" + solutionID + "')");

            try
            {
                SPSolution solution = LocateInFarm(solutionID);

                if (solution != null)
                {
                    TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Solution was already found - Stopping Jobs");
                    // Clears a pending job before uninstalling. RetractSolution calls
                    // StopSolutionJobs again, which finds no job this time unless one was created
                    // in between.
                    StopSolutionJobs(solution);

                    TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Uninstalling the existing Solution");
                    // The boolean result is not checked. The code goes on to add the file even if
                    // UninstallSolution returned false without removing the old copy.
                    UninstallSolution(solutionFilePath, solutionID);

                    // Setting the reference to null forces the add below. This holds whether or
                    // not the old solution was actually removed.
                    solution = null;
                } // solution != null

                if (solution == null)
                {
                    TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Attempting to add '" + solutionFilePath + "' to the Farm solutions store");
                    solution = SPFarm.Local.Solutions.Add(solutionFilePath);
                }

                // Deploys only solutions without web application resources, and deploys them
                // globally. A solution that has such resources is added to the store but not
                // deployed; the only record is the trace.
                if (deploy)
                {
                    if (solution.ContainsWebApplicationResource)
                    {
                        TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Solution contains Web Application Resources");
                    }
                    else
                    {
                        TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Deploying solution ('" + solution.Name + "') Globally");
                        solution.Deploy(Immediately, true, true);
                    }
                }

                // Runs whether or not a deploy was started. It returns at once when the solution
                // has no job, and otherwise waits up to ten minutes.
                WaitForJobToFinish(solution);
            }
            catch (NullReferenceException ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SolutionHelper", "InstallSolution", ex);
                return false;
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SolutionHelper", "InstallSolution", ex);
                // Every other failure, including the wrapped timeout from WaitForJobToFinish, is
                // rethrown under this single message with the original as the inner exception.
                throw new Exception("Unable to install solution. Please Check the Event Logs on all servers in the farm.", ex);
            } // try
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "InstallSolution");
            } // try

            return true;
        } // method - InstallSolution

        /// <summary>
        /// Deploys to the administration and content services' web applications together, because
        /// both flags are passed as true.
        /// </summary>
        public static bool DeploySolution(string solutionFile, string solutionID)
        {
            return DeploySolution(solutionFile, new Guid(solutionID), true, true);
        }

        /// <summary>
        /// Deploys to one named content web application, or globally when the package has no web
        /// application resources. If the solution is missing from the store, it is added from
        /// solutionFile first.
        /// </summary>
        public static bool DeploySolutionToContentApp(string solutionFile, Guid solutionID, string contentAppName)
        {
            //	Note: - Currently this method always deploys immediately
            TraceHelper.TraceMethodStart(TraceSwitch, "SolutionHelper", "DeploySolutionToContentApp");

            try
            {
                SPSolution solution = LocateInFarm(solutionID);

                // A pending job on an existing solution is cleared so the new deployment can be
                // scheduled. For a solution that is not found, this step is skipped.
                if ((solution != null) && (solution.JobExists))
                {
                    StopSolutionJobs(solution);
                }

                if (solution == null)
                {
                    // The file path is checked only when the solution must be added. An
                    // already-installed solution deploys even with an empty solutionFile.
                    ValidationHelper.VerifyStringArgument(solutionFile, "SolutionFile");

                    TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Adding '" + solutionFile + "' to the Farm Solution Store.");
                    solution = SPFarm.Local.Solutions.Add(solutionFile);
                }

                if (solution.ContainsWebApplicationResource)
                {
                    Collection<SPWebApplication> contentWebApplications = new Collection<SPWebApplication>();

                    AddContentWebApplication(contentWebApplications, contentAppName);

                    // When no content application has that name, nothing is deployed and only a
                    // trace records it. The method still returns true, because WaitForJobToFinish
                    // finds no job.
                    if (contentWebApplications.Count > 0)
                    {
                        TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "WSP package deploying to " +
                                                                                contentWebApplications.Count + " webapplication(s).");

                        solution.Deploy(Immediately, true, contentWebApplications, true);
                    }
                    else
                    {
                        TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Could not deploy Solution as '" + contentAppName + "' is not found.");
                    }
                }
                else
                {
                    TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "WSP package deploying global as solution contains " +
                                                                            "no Web Application Resources.");

                    solution.Deploy(Immediately, true, true);
                }

                WaitForJobToFinish(solution);
            }
            catch (NullReferenceException)
            {
                // Unlike the other catches, this one returns false without tracing the exception.
                return false;
            }
            catch (Exception ex)
            {
                // Every other failure is wrapped under a generic message, with the original kept
                // as the inner exception.
                throw new Exception("Unable to deploy solution", ex);
            }
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "DeploySolutionToContentApp");
            } // try

            return true;
        } // method - DeploySolutionToContentApp


        /// <summary>
        /// Same flow as DeploySolutionToContentApp, but it matches the name against the
        /// administration service's web applications.
        /// </summary>
        public static bool DeploySolutionToAdministrationApp(string solutionFile, Guid solutionID, string adminAppName)
        {
            //	Note: - Currently this method always deploys immediately
            TraceHelper.TraceMethodStart(TraceSwitch, "SolutionHelper", "DeploySolutionToAdministrationApp");

            // Both arguments are validated before the try. A validation failure therefore reaches
            // the caller as is, not wrapped or turned into false, and the file path is required
            // even when the solution already exists.
            ValidationHelper.VerifyStringArgument(solutionFile, "solutionFile");
            ValidationHelper.VerifyStringArgument(adminAppName, "adminAppName");

            try
            {
                SPSolution solution = LocateInFarm(solutionID);

                if ((solution != null) && (solution.JobExists))
                {
                    StopSolutionJobs(solution);
                }

                if (solution == null)
                {
                    ValidationHelper.VerifyStringArgument(solutionFile, "SolutionFile");

                    TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Addiing '" + solutionFile + "' to the Farm Solution Store.");
                    solution = SPFarm.Local.Solutions.Add(solutionFile);
                }

                if (solution.ContainsWebApplicationResource)
                {
                    Collection<SPWebApplication> adminWebApplications = new Collection<SPWebApplication>();

                    AddWebApplication(adminWebApplications, adminAppName);

                    // A name that matches nothing means no deploy and a true return, as in the
                    // content-app variant.
                    if (adminWebApplications.Count > 0)
                    {
                        TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "WSP package deploying to " +
                                                                                adminWebApplications.Count + " webapplication(s).");

                        solution.Deploy(Immediately, true, adminWebApplications, true);
                    }
                    else
                    {
                        TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Could not deploy Solution as '" + adminAppName + "' is not found.");
                    }
                }
                else
                {
                    TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "WSP package deploying global as solution contains " +
                                                                            "no Web Application Resources.");

                    solution.Deploy(Immediately, true, true);
                }

                WaitForJobToFinish(solution);
            }
            catch (NullReferenceException)
            {
                return false;
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to deploy solution", ex);
            }
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "DeploySolutionToAdministrationApp");
            } // try

            return true;
        } // method - DeploySolutionToAdministrationApp

        /// <summary>
        /// Deploys to the web applications chosen by the two flags, or globally when the package
        /// has no web application resources. Administration-service applications are added before
        /// content-service applications.
        /// </summary>
        public static bool DeploySolution(string solutionFile, Guid solutionID, bool deployToAllWebApplications, bool deployToAllContentWebApplications)
        {
            //	Note: method always deploys immediately
            TraceHelper.TraceMethodStart(TraceSwitch, "SolutionHelper", "DeploySolution");

            try
            {
                SPSolution solution = LocateInFarm(solutionID);

                if ((solution != null) && (solution.JobExists))
                {
                    StopSolutionJobs(solution);
                }

                if (solution == null)
                {
                    ValidationHelper.VerifyStringArgument(solutionFile, "SolutionFile");

                    TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Addiing '" + solutionFile + "' to the Farm Solution Store.");
                    solution = SPFarm.Local.Solutions.Add(solutionFile);
                }

                // The flags only matter here. A package without web application resources is
                // always deployed globally, whatever the flags are.
                if (solution.ContainsWebApplicationResource)
                {
                    Collection<SPWebApplication> webApplicationCollection = new Collection<SPWebApplication>();

                    if (deployToAllWebApplications) AddAllWebApplications(webApplicationCollection);
                    if (deployToAllContentWebApplications) AddAllContentWebApplications(webApplicationCollection);

                    // Fallback when neither flag is set or the chosen services have no
                    // applications. For example, with both flags false it takes the first
                    // administration-service web application; if that service has none, it takes
                    // the first content-service one.
                    if (webApplicationCollection.Count == 0)
                    {
                        IEnumerator<SPWebApplication> apps = SPWebService.AdministrationService.WebApplications.GetEnumerator();
                        SPWebApplication app = apps.MoveNext() ? apps.Current : null;
                        apps = SPWebService.ContentService.WebApplications.GetEnumerator();
                        if (app == null && apps.MoveNext()) app = apps.Current;
                        webApplicationCollection.Add(app);
                    }

                    // The whole collected set is scheduled in one Deploy call and one timer job.
                    // WaitForJobToFinish below then covers all of the target applications at once.
                    solution.Deploy(Immediately, true, webApplicationCollection, true);
                }
                else
                {
                    TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "WSP package deploying global.");
                    solution.Deploy(Immediately, true, true);
                }

                WaitForJobToFinish(solution);
            }
            catch (NullReferenceException ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SolutionHelper", "DeploySolution", ex);
                return false;
            }
            catch (Exception ex)
            {
                // On this path the method-end trace is written here and again in the finally
                // block. Ordinary failures are wrapped under a generic message, with the original
                // as the inner exception.
                TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "DeploySolution");
                throw new Exception("Unable to deploy solution", ex);
            } // try
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "DeploySolution");
            } // try

            return true;
        } // method - DeploySolution

        /// <summary>
        /// String-ID overload. The Guid is parsed outside the try, so a bad ID throws instead of
        /// returning false.
        /// </summary>
        public static bool UninstallSolution(string solutionFile, string solutionID)
        {
            return UninstallSolution(solutionFile, new Guid(solutionID));
        }

        /// <summary>
        /// Retracts the solution and then removes it from the farm store. A solution that is not
        /// found counts as already uninstalled and gives true.
        /// </summary>
        public static bool UninstallSolution(string solutionFile, Guid solutionID)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SolutionHelper", "UninstallSolution");
            TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Uninstalling the solution (FilePath='" + solutionFile + "' | solutionID='" + solutionID + "')");

            try
            {
                SPSolution solution = LocateInFarm(solutionID);

                if (solution == null)
                {
                    TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Solution NOT found");
                    return true;
                }

                // The name is captured only for the trace below and is not used again.
                string solutionName = solution.Name;

                TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Solution to uninstall : '" + solutionName + "'");

                // Removal happens only after a successful retraction. If RetractSolution returns
                // false, the solution stays in the store and this method still returns true.
                if (RetractSolution(solutionFile, solutionID))
                {
                    // RetractSolution has already waited for its own job. This second wait covers
                    // any job still attached to the solution before the store entry is removed.
                    WaitForJobToFinish(solution);
                    SPFarm.Local.Solutions.Remove(solutionID);
                }
            }
            catch (NullReferenceException ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SolutionHelper", "UninstallSolution", ex);
                return false;
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SolutionHelper", "UninstallSolution", ex);
                // Rethrows without wrapping. Failures from RetractSolution therefore arrive
                // already wrapped under its own message.
                throw;
            } // try
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "UninstallSolution");
            } // try

            return true;
        } // method - UninstallSolution

        public static bool UpgradeSolution(string solutionFile, string solutionID)
        {
            return UpgradeSolution(solutionFile, new Guid(solutionID));
        }

        /// <summary>
        /// Replaces an existing solution's package with solutionFile, after clearing pending jobs.
        /// The two file checks throw plain Exceptions, and the catch-all below wraps them as
        /// "Unable to upgrade solution."
        /// </summary>
        public static bool UpgradeSolution(string solutionFile, Guid solutionID)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, "SolutionHelper", "UpgradeSolution");

            try
            {
                if (String.IsNullOrEmpty(solutionFile))
                {
                    throw (new Exception("No solution file specified."));
                }
                // Checks the file on the local machine only, before anything in the farm is
                // touched.
                if (!File.Exists(solutionFile))
                {
                    throw (new Exception("Solution file not found."));
                }

                // find the solution					
                SPSolution solution = SPFarm.Local.Solutions[solutionID];

                // stop any existing jobs first			
                StopSolutionJobs(solution);

                // then... upgrade
                solution.Upgrade(solutionFile, Immediately);
            }
            catch (NullReferenceException ex)
            {
                // A NullReferenceException, for example from acting on a missing solution, is
                // logged and returned as false.
                TraceHelper.TraceException(TraceSwitch, "SolutionHelper", "UpgradeSolution", ex);
                return false;
            }
            catch (InvalidOperationException ex)
            {
                // The fallback goes through the string overload of DeploySolution, so the Guid is
                // formatted and parsed again. That overload deploys to all administration and
                // content web applications, and its result becomes the result of this method.
                TraceHelper.TraceException(TraceSwitch, "SolutionHelper", "UpgradeSolution", ex);

                // The solution is probably not currently deployed
                return DeploySolution(solutionFile, solutionID.ToString());
            }
            catch (Exception ex)
            {
                // Wraps every other failure. This includes the two file-check exceptions thrown
                // inside this same try.
                TraceHelper.TraceException(TraceSwitch, "SolutionHelper", "UpgradeSolution", ex);
                throw new Exception("Unable to upgrade solution.", ex);
            }
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "UpgradeSolution");
            }

            return true;
        } // method - UpgradeSolution

        /// <summary>
        /// Retracts the specified solution and waits for the retraction job to finish.
        /// </summary>
        public static bool RetractSolution(string solutionFile, Guid solutionID)
        {
            // A solution that is not in the store is an error here. UninstallSolution avoids that
            // case by checking for the solution before it calls this method.
            TraceHelper.TraceMethodStart(TraceSwitch, "SolutionHelper", "RetractSolution");
            TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Retracting Solution (solutionFile='" + solutionFile + "' | solutionID='" + solutionID + "')");

            try
            {
                SPSolution solution = LocateInFarm(solutionID);

                // This exception is caught below and rethrown wrapped under the generic retraction
                // message.
                if (solution == null)
                    throw new Exception("Solution currently not deployed to server.  Cannot retract.");

                // A pending job is cleared before Retract so the retraction can be scheduled. As
                // in StopSolutionJobs, a job in the Initialized state makes this throw.
                StopSolutionJobs(solution);

                // A solution that is in the store but not deployed is left as is, and the method
                // returns true without starting a job.
                if (solution.Deployed)
                {
                    TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Solution is deployed");

                    if (solution.ContainsWebApplicationResource)
                    {
                        Collection<SPWebApplication> webApplicationCollection = new Collection<SPWebApplication>();
                        // Retracts from exactly the applications the solution is deployed to right
                        // now, as reported by DeployedWebApplications.
                        AddAllConfiguredWebApplications(solution, webApplicationCollection);

                        solution.Retract(Immediately, webApplicationCollection);
                    }
                    else
                    {
                        TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Retracting '" + solution.Name + "' now");
                        solution.Retract(Immediately);
                    }

                    // Waits up to ten minutes for the retraction job, so callers such as
                    // UninstallSolution see a finished retraction.
                    WaitForJobToFinish(solution);
                }
                else
                {
                    TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Solution is NOT deployed");
                }
            }
            catch (NullReferenceException ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SolutionHelper", "RetractSolution", ex);
                // A NullReferenceException is logged and returned as false. Any other failure,
                // including a wrapped timeout, is rethrown under one message.
                return false;
            }
            catch (Exception ex)
            {
                TraceHelper.TraceException(TraceSwitch, "SolutionHelper", "RetractSolution", ex);
                throw new Exception("Unable to retract solution. Please Check the Event Logs on all servers in the farm.", ex);
            }
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "RetractSolution");
            }

            return true;
        } // method

        #region helper methods

        /// <summary>
        /// Polls JobExists every 500 milliseconds until the solution has no job. A null solution
        /// returns at once.
        /// </summary>
        private static void WaitForJobToFinish(SPSolution solution, int maxMinutesToWait)
        {

            TraceHelper.TraceMethodStart(TraceSwitch, "SolutionHelper", "WaitForJobToFinish");

            if (solution == null) return;
            // The deadline is fixed once, before polling. With the default of ten minutes that
            // allows about 600 / 0.5 = 1200 polls before the timeout is raised.
            DateTime stopTime = DateTime.Now.AddMinutes(maxMinutesToWait);

            TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Waiting for the Deployment Job to finish");

            try
            {
                while (solution.JobExists)
                {
                    TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Waiting 500 milliseconds for solution ('" +
                                                                            solution.Name + "') timer job to finish.");

                    Thread.Sleep(500);

                    // The deadline is checked only after a sleep. A job that disappears within the
                    // first 500 milliseconds never reaches this check.
                    if (DateTime.Now > stopTime)
                    {
                        TraceHelper.TraceVerbose(TraceSwitch, "SolutionHelper", "Timed out waiting for a WSP job to " +
                            "complete. Please check that all servers in your farm are all operational, to prevent");

                        throw new TimeoutException("Timed out waiting for Deployment job to complete on this solution : " + solution.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                // The TimeoutException thrown above is caught here too. Callers therefore receive
                // a plain Exception with the TimeoutException as its inner exception.
                TraceHelper.TraceException(TraceSwitch, "SolutionHelper", "WaitForJobToFinish", ex);
                throw new Exception("Error while waiting to finish running jobs.", ex);
            }
            finally
            {
                TraceHelper.TraceMethodEnd(TraceSwitch, "SolutionHelper", "WaitForJobToFinish");
            }
        } // method

        /// <summary>
        /// Default wait of ten minutes, used by every caller in the class.
        /// </summary>
        private static void WaitForJobToFinish(SPSolution solution)
        {
            WaitForJobToFinish(solution, 10);
        } // method

        #endregion
    } // class
} // namespace
