/*
 * Checks the engine's run rules through the agent: the order of Do and Undo, how action statuses
 * combine into the report status, what follows a failure, and XML that cannot be parsed. Each test
 * builds a macro of LogRun actions that all append to one log file, runs it, and compares the log
 * lines with the expected order. The log is deleted before every test, so its lines come only from
 * that test's runs.
 */
namespace Lorsafen.Saf.Agent.Tests
{
    using System.IO;
    using Lorsafen.Saf.Engine;
    using Lorsafen.Saf.Engine.Report;
    using Microsoft.VisualStudio.TestTools.UnitTesting;

    /// <summary>
    /// Runs macros of LogRun actions through the agent's service class and reads the order of the
    /// runs from the log file.
    /// </summary>
    [TestClass]
    public class MacroRunTests
    {
        /// <summary>
        /// One fixed path in the temp folder, shared by every test in the class; DeleteLog clears
        /// it before each one.
        /// </summary>
        private static readonly string LogFile = Path.Combine(Path.GetTempPath(), "Lorsafen.Saf.Agent.Tests.LogRun.txt");

        [TestInitialize]
        public void DeleteLog()
        {
            File.Delete(LogFile);
        }

        /// <summary>
        /// Each action gets a single FileInfo entity pointing at filePath. Extra properties such as
        /// DisableDo, Condition or StopOnDoException are placed before EntityList on the action.
        /// </summary>
        private static string Action(string name, string filePath, string properties = "")
        {
            return "<object type=\"Action.LogRun\"><property name=\"Name\" value=\"" + name + "\"/>" + properties +
                   "<property name=\"EntityList\"><list><object type=\"Entity.FileInfo\">" +
                   "<property name=\"FilePath\" value=\"" + filePath + "\"/></object></list></property></object>";
        }

        /// <summary>
        /// macroProperties follows the constructor arguments, so properties such as AutoUndo are
        /// set on the Macro object itself rather than on an action.
        /// </summary>
        private static string Macro(string macroProperties, params string[] actions)
        {
            return "<objects xmlns=\"http://www.springframework.net\">" +
                   "<object id=\"MacroToProcess\" type=\"Macro\">" +
                   "<constructor-arg name=\"id\" value=\"{41C84942-B11C-4acf-B773-00FA3FF53751}\"/>" +
                   "<constructor-arg name=\"actions\"><list element-type=\"IAction\">" + string.Concat(actions) +
                   "</list></constructor-arg>" + macroProperties + "</object></objects>";
        }

        private static MacroReport Run(ProcessMode mode, string xml)
        {
            return new Saf().RunMacro("http://localhost:3322", mode, xml);
        }

        [TestMethod]
        public void UndoRunsTheActionsInDescendingOrder()
        {
            MacroReport report = Run(ProcessMode.Undo, Macro("", Action("first", LogFile), Action("second", LogFile)));

            Assert.AreEqual(ProcessStatus.Success, report.Status);
            Assert.AreEqual(ProcessMode.Undo, report.Mode);
            CollectionAssert.AreEqual(new[] { "Undo second", "Undo first" }, File.ReadAllLines(LogFile));
        }

        [TestMethod]
        public void TheReportStatusIsTheWorstOfItsActions()
        {
            // ok succeeds, and DisableDo and a false Condition both give Skip. An empty FilePath
            // fails validation with Invalid. The report takes Invalid as the worst of the four,
            // and only ok writes to the log.
            MacroReport report = Run(ProcessMode.Do, Macro("",
                Action("ok", LogFile),
                Action("disabled", LogFile, "<property name=\"DisableDo\" value=\"true\"/>"),
                Action("invalid", ""),
                Action("notMet", LogFile, "<property name=\"Condition\" value=\"false\"/>")));

            Assert.AreEqual(ProcessStatus.Invalid, report.Status);
            Assert.AreEqual(4, report.ActionReports.Count);
            Assert.AreEqual(ProcessStatus.Success, report.ActionReports[0].Status);
            Assert.AreEqual(ProcessStatus.Skip, report.ActionReports[1].Status);
            Assert.AreEqual(ProcessStatus.Invalid, report.ActionReports[2].Status);
            Assert.AreEqual(ProcessStatus.Skip, report.ActionReports[3].Status);
            CollectionAssert.AreEqual(new[] { "Do ok" }, File.ReadAllLines(LogFile));
        }

        [TestMethod]
        public void AFailureGoesOnUnlessItStopsTheRunAndAutoUndoUndoesWhatRan()
        {
            // This folder does not exist, so appending to the path throws and that action fails
            // during Do.
            string missingFolder = Path.Combine(Path.GetTempPath(), "no-such-folder", "log.txt");

            // Without StopOnDoException, the run continues to the third action after the failure,
            // and the report status is Error.
            MacroReport goesOn = Run(ProcessMode.Do, Macro("",
                Action("first", LogFile), Action("fails", missingFolder), Action("third", LogFile)));
            Assert.AreEqual(ProcessStatus.Error, goesOn.Status);
            CollectionAssert.AreEqual(new[] { "Do first", "Do third" }, File.ReadAllLines(LogFile));

            File.Delete(LogFile);
            // StopOnDoException halts at the failing action, so third never runs. AutoUndo then
            // undoes the actions already done (here only first), and the report status is Stop.
            MacroReport stopped = Run(ProcessMode.Do, Macro("<property name=\"AutoUndo\" value=\"true\"/>",
                Action("first", LogFile),
                Action("fails", missingFolder, "<property name=\"StopOnDoException\" value=\"true\"/>"),
                Action("third", LogFile)));
            Assert.AreEqual(ProcessStatus.Stop, stopped.Status);
            CollectionAssert.AreEqual(new[] { "Do first", "Undo first" }, File.ReadAllLines(LogFile));
        }
    
        [TestMethod]
        [ExpectedException(typeof(System.Xml.XmlException))]
        public void MalformedXmlFailsInTheAdapter()
        {
            // The unterminated element makes parsing throw, and the test expects the XmlException
            // to come out of RunMacro as is.
            Run(ProcessMode.Do, "<objects");
        }
    }
}
