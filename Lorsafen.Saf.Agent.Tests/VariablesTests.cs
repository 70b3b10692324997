/*
 * Tests how macro variables move between actions. Echo appends its Text and Items to one log file
 * and sets output values, so each test checks the log lines. #{name} on an output property
 * publishes its value, and @{name} on an input receives it. ${...} placeholders are filled from
 * the context, and Func.Eval turns markup into an object. The log is deleted before each test.
 */
namespace Lorsafen.Saf.Agent.Tests
{
    using System;
    using System.IO;
    using Lorsafen.Saf.Engine;
    using Lorsafen.Saf.Engine.Report;
    using Microsoft.VisualStudio.TestTools.UnitTesting;

    /// <summary>
    /// Macro variables: publications, subscriptions, placeholders and Func.Eval, through the agent.
    /// </summary>
    [TestClass]
    public class VariablesTests
    {
        private static readonly string LogFile = Path.Combine(Path.GetTempPath(), "Lorsafen.Saf.Agent.Tests.Echo.txt");

        /// <summary>
        /// Escaped once so it survives as attribute text. After parsing, it is a serialized
        /// List&lt;string&gt; holding "a" and a placeholder for the newline length, which the test
        /// compares with Environment.NewLine.Length.
        /// </summary>
        private const string Markup = "&lt;ArrayOfString type=&quot;System.Collections.Generic.List`1[[System.String]]&quot;&gt;" +
            "&lt;string&gt;a&lt;/string&gt;&lt;string&gt;${System.Environment.NewLine.Length}&lt;/string&gt;&lt;/ArrayOfString&gt;";

        [TestInitialize]
        public void DeleteLog()
        {
            File.Delete(LogFile);
        }

        private static string Echo(string properties)
        {
            return "<object type=\"Action.Echo\"><property name=\"EntityList\"><list><object type=\"Entity.TextInfo\">" +
                   "<property name=\"FilePath\" value=\"" + LogFile + "\"/>" + properties + "</object></list></property></object>";
        }

        private static MacroReport Run(params string[] actions)
        {
            return ListsAndColumnsTests.Run("http://localhost:3322/sites/vars", ProcessMode.Do, actions);
        }

        [TestMethod]
        public void ALaterActionReceivesWhatAnEarlierOnePublished()
        {
            // The first Echo logs "hello there|", publishes Output "hello there!" as greeting, and
            // publishes its Words list as words. The second Echo receives them, logging "hello
            // there! world" with Items joined as "hello,there".
            MacroReport report = Run(
                Echo("<property name=\"Text\" value=\"hello there\"/><property name=\"Output\" value=\"#{greeting}\"/>" +
                     "<property name=\"Words\" value=\"#{words}\"/>"),
                Echo("<property name=\"Text\" value=\"@{greeting} world\"/><property name=\"Items\" value=\"@{words}\"/>"));

            Assert.AreEqual(ProcessStatus.Success, report.Status);
            CollectionAssert.AreEqual(new[] { "hello there|", "hello there! world|hello,there" }, File.ReadAllLines(LogFile));
        }

        [TestMethod]
        public void FuncEvalTurnsMarkupIntoItsObjectAndAnUnfilledPlaceholderIntoNull()
        {
            // Expected per action: the markup becomes a two-item list, and an unknown type leaves
            // the markup as the text. The unpublished @{later} gives null Items, so nothing
            // follows the bar. Two string placeholders concatenate to "aa".
            MacroReport report = Run(
                Echo("<property name=\"Text\" value=\"markup\"/><property name=\"Items\" expression=\"Func.Eval('" + Markup + "')\"/>"),
                Echo("<property name=\"Text\" expression=\"Func.Eval('&lt;Nope type=&quot;No.Such.Type&quot;/&gt;')\"/>"),
                Echo("<property name=\"Text\" value=\"unfilled\"/><property name=\"Items\" expression=\"Func.Eval('@{later}')\"/>"),
                Echo("<property name=\"Text\" expression=\"Func.Eval('${&amp;quot;a&amp;quot;}${&amp;quot;a&amp;quot;}')\"/>"));

            Assert.AreEqual(ProcessStatus.Success, report.Status);
            CollectionAssert.AreEqual(
                new[] { "markup|a," + Environment.NewLine.Length, "<Nope type=\"No.Such.Type\"/>|", "unfilled|", "aa|" },
                File.ReadAllLines(LogFile));
        }

        [TestMethod]
        public void PlaceholdersAreFilledFromTheContextAndOthersStayAsWritten()
        {
            Run(Echo("<property name=\"Text\" value=\"${CurrentWeb.Url} ${Nobody}\"/>"));

            CollectionAssert.AreEqual(new[] { "http://localhost:3322 ${Nobody}|" }, File.ReadAllLines(LogFile));
        }

        [TestMethod]
        public void ACircularPlaceholderFailsTheLoadAndAnUnpublishedVariableFailsItsAction()
        {
            try
            {
                // Loop.Value returns its own placeholder, so evaluating it never settles. The
                // exception text must contain "Circular placeholder reference".
                Run(Echo("<property name=\"Text\" expression=\"Func.Eval('${Lorsafen.Saf.Agent.Tests.Support.Actions.Loop.Value}')\"/>"));
                Assert.Fail("A circular placeholder must fail.");
            }
            catch (Exception ex)
            {
                StringAssert.Contains(ex.ToString(), "Circular placeholder reference");
            }

            // @{nobody} was never published, so the action fails with Error before Echo writes
            // anything, and the log file is never created.
            MacroReport report = Run(Echo("<property name=\"Text\" value=\"@{nobody}\"/>"));
            Assert.AreEqual(ProcessStatus.Error, report.Status);
            Assert.IsFalse(File.Exists(LogFile));
        }
    }
}
