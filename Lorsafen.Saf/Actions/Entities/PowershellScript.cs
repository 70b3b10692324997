/*
 * Holds the settings for running a PowerShell script from Saf: preference strings, either a script
 * file path or inline script text, and a list of separate commands. The class only stores values.
 * Each public property reads and writes its own private field with no checks or conversion, so any
 * validation or interpretation happens wherever these settings are used. The SafClass and
 * SafProperty attributes carry the titles and examples that describe the class and each property.
 */
using System;
using System.Collections.Generic;
using Lorsafen.Saf.Attributes;
using Lorsafen.Saf.Engine;
using Lorsafen.Utils;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.IO;
using System.Diagnostics;

namespace Lorsafen.Saf.Actions.Entities
{
    /// <summary>
    /// Instances can be persisted by runtime serialization because every field is either a string
    /// or a List&lt;string&gt;, and both are serializable types.
    /// </summary>
    [Serializable()]
    [SafClass(Title = "PowerShell Script", ReleaseStatus = ReleaseStatus.Stable, DisableDocumentation = false, ContactAuthorEmail = "Support@vendor.example", Summary = "This class defines the settings to run a Powerscript script from Saf.", Remarks = "")]
    public class PowershellScript : WSSEntityBase
    {
        /// <summary>
        /// Starts as null rather than an empty list, so anything reading Commands must handle null
        /// when no commands were set.
        /// </summary>
        private List<string> commands;
        private string verbosePreference;
        private string debugPreference;
        private string errorActionPreference;
        private string shouldProcessPreference;
        private string processReturnPreference;
        /// <summary>
        /// ScriptFile and ScriptText are independent. Nothing here stops both from being set, or
        /// both from being left null.
        /// </summary>
        private string scriptFile;
        private string script;

        /// <summary>
        /// The five preference properties accept any string, including null or empty, and none of
        /// them is checked against a known set of values here.
        /// </summary>
        [SafProperty(Summary = "Optional. TODO ", Title = "Verbose Preference", Remarks = "TODO.")]
        public string VerbosePreference
        {
            get { return verbosePreference; }
            set { verbosePreference = value; }
        }


        [SafProperty(Summary = "Optional. TODO ", Title = "Debug Preference", Remarks = "TODO.")]
        public string DebugPreference
        {
            get { return debugPreference; }
            set { debugPreference = value; }
        }


        [SafProperty(Summary = "Optional. TODO ", Title = "Error Action Preference", Remarks = "TODO.")]
        public string ErrorActionPreference
        {
            get { return errorActionPreference; }
            set { errorActionPreference = value; }
        }

        [SafProperty(Summary = "Optional. TODO ", Title = "Should Process Preference", Remarks = "TODO.")]
        public string ShouldProcessPreference
        {
            get { return shouldProcessPreference; }
            set { shouldProcessPreference = value; }
        }

        [SafProperty(Summary = "Optional. TODO ", Title = "Process Return Preference", Remarks = "TODO.")]
        public string ProcessReturnPreference
        {
            get { return processReturnPreference; }
            set { processReturnPreference = value; }
        }

        [SafProperty(Summary = "Optional. TODO ", Title = "Script File", Remarks = "TODO.")]
        public string ScriptFile
        {
            get { return scriptFile; }
            set { scriptFile = value; }
        }

        [SafProperty(Summary = "Optional. TODO ", Title = "Powershell Script", Remarks = "Saf can resolve placeholder in the script.")]
        public string ScriptText
        {
            get { return script; }
            set { script = value; }
        }

        /// <summary>
        /// Example shows the list form with one command per value element. SerializedExample shows
        /// the matching XmlSerializer output for a List&lt;string&gt;, with one string element per
        /// command.
        /// </summary>
        [SafProperty(Summary = "Optional. TODO ",
            Example = "<list element-type=\"string\"> <value>stop-process -name notepad</value> <value>stop-process -id 6464 -confirm -passthru</value></list>",
            SerializedExample = "<ArrayOfString type=\"System.Collections.Generic.List`1[[System.String]]\"> <string>stop-process -name notepad</string> <string>stop-process -id 6464 -confirm -passthru</string></ArrayOfString>",
            Title="List of Powershell Commands", Remarks = "TODO.")]
        public List<string> Commands
        {
            // The getter returns the stored list itself, so a caller that adds to it changes this
            // entity's commands.
            get { return commands; }
            set { commands = value; }
        }

    }
}
