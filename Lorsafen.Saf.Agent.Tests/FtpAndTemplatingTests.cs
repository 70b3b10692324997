/*
 * Exercises the FtpUpload and NVelocity actions end to end. Each test builds the XML of a
 * one-action macro and runs it in Do mode through ListsAndColumnsTests.Run. It then checks the
 * report status and the files left on disk. FtpUploadTests starts one local FTP server process for
 * the whole class, and its tests share the served folder and a local source folder.
 * ClassInitialize must therefore finish before any upload, and ClassCleanup stops the process and
 * deletes both folders. NVelocityTests instead makes a fresh folder for every test, writes the
 * same template into it and renders it to letter.txt.
 */
namespace Lorsafen.Saf.Agent.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using Lorsafen.Saf.Engine;
    using Lorsafen.Saf.Engine.Report;
    using Microsoft.VisualStudio.TestTools.UnitTesting;

    /// <summary>
    /// Runs macros of one FtpUpload or NVelocity action through the agent's service class.
    /// </summary>
    internal static class OneActionMacro
    {
        /// <summary>
        /// Places the properties in a single entity of the given type inside the action's
        /// EntityList. The properties and names are spliced in as raw markup without escaping, so a
        /// quote or angle bracket in a value changes the XML.
        /// </summary>
        public static MacroReport Run(string action, string entity, string properties)
        {
            return ListsAndColumnsTests.Run("http://localhost:3322", ProcessMode.Do, "<object type=\"Action." + action + "\"><property name=\"EntityList\"><list>" +
                "<object type=\"Entity." + entity + "\">" + properties + "</object></list></property></object>");
        }

        public static string NewFolder()
        {
            // The GUID in "N" format (32 hex digits, no dashes) makes each folder name unique, so
            // the served, local and per-test folders never share a path.
            string folder = Path.Combine(Path.GetTempPath(), "Lorsafen.Saf.Agent.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    /// <summary>
    /// Uploads to an FTP server (Debian's python3-pyftpdlib) that the class starts on a free
    /// loopback port, with a user "saf" who may write, and stops after its tests.
    /// </summary>
    [TestClass]
    public class FtpUploadTests
    {
        private static Process server;
        private static string address;
        private static string served;
        private static string local;

        [ClassInitialize]
        public static void StartServer(TestContext context)
        {
            served = OneActionMacro.NewFolder();
            local = OneActionMacro.NewFolder();
            // Port 0 makes the operating system choose a free loopback port. The listener is
            // stopped once the port is read, so the server process can bind that port itself.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // The -d argument makes the served folder the FTP root, so an uploaded a.txt appears
            // as served/a.txt, which is where the tests look for it.
            ProcessStartInfo start = new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + port + " -w -u saf -P secret -d " + served);
            start.UseShellExecute = false;
            // Both streams are redirected and then read asynchronously right after the start, so
            // output from the server cannot fill a pipe and stall it.
            start.RedirectStandardError = start.RedirectStandardOutput = true;
            server = Process.Start(start);
            server.BeginErrorReadLine();
            server.BeginOutputReadLine();
            address = "ftp://127.0.0.1:" + port;
            // Polls until a TCP connect succeeds: up to 101 attempts, 100 ms apart (about 10 s).
            // The SocketException is rethrown on attempt 100, or as soon as the server process has
            // exited, so a dead server fails the class instead of waiting out the loop.
            for (int tries = 0; ; tries++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return;
                }
                catch (SocketException)
                {
                    if (tries == 100 || server.HasExited)
                        throw;
                    Thread.Sleep(100);
                }
            }
        }

        [ClassCleanup]
        public static void StopServer()
        {
            // The process is killed and awaited before its served folder is deleted.
            server.Kill();
            server.WaitForExit();
            Directory.Delete(served, true);
            Directory.Delete(local, true);
        }

        private static string LocalFile(string name)
        {
            string path = Path.Combine(local, name);
            // The content is derived from the name, so each uploaded file can be checked on its
            // own. An existing file of that name is overwritten.
            File.WriteAllText(path, "content of " + name);
            return path;
        }

        private static MacroReport Upload(params string[] files)
        {
            // The paths are joined into value elements; for example two paths give
            // <value>p1</value><value>p2</value> inside the FileNames list.
            return OneActionMacro.Run("FtpUpload", "FtpUploadInfo",
                "<property name=\"FtpAddress\" value=\"" + address + "\"/>" +
                "<property name=\"UserName\" value=\"saf\"/><property name=\"Password\" value=\"secret\"/>" +
                "<property name=\"FileNames\"><list><value>" + string.Join("</value><value>", files) + "</value></list></property>");
        }

        [TestMethod]
        public void FtpUploadSendsEachFile()
        {
            MacroReport report = Upload(LocalFile("a.txt"), LocalFile("b.txt"));

            Assert.AreEqual(ProcessStatus.Success, report.Status);
            Assert.AreEqual("content of a.txt", File.ReadAllText(Path.Combine(served, "a.txt")));
            Assert.AreEqual("content of b.txt", File.ReadAllText(Path.Combine(served, "b.txt")));
        }

        [TestMethod]
        public void AFailedFileGivesWarningAndTheNextFileStillGoes()
        {
            // missing.txt is never written, so its upload fails. The test expects a Warning for
            // the report, and c.txt, listed after it, to still reach the server.
            MacroReport report = Upload(Path.Combine(local, "missing.txt"), LocalFile("c.txt"));

            Assert.AreEqual(ProcessStatus.Warning, report.Status);
            Assert.IsTrue(File.Exists(Path.Combine(served, "c.txt")));
        }
    }

    /// <summary>
    /// Renders templates with the NVelocity action.
    /// </summary>
    [TestClass]
    public class NVelocityTests
    {
        /// <summary>
        /// Set in MakeFolder before every test and removed with the folder in DeleteFolder after
        /// it, so no output survives from one test to the next.
        /// </summary>
        private string folder;
        private string output;

        [TestInitialize]
        public void MakeFolder()
        {
            folder = OneActionMacro.NewFolder();
            output = Path.Combine(folder, "letter.txt");
        }

        [TestCleanup]
        public void DeleteFolder()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Writes a fixed template and runs the action with it. The dictionary defines title, name
        /// and a two-item list named items. nickname, missing and vip are left undefined, so the
        /// template exercises both kinds of reference to an absent value and the #else branch.
        /// </summary>
        private MacroReport Render(string properties)
        {
            string template = Path.Combine(folder, "letter.vm");
            File.WriteAllText(template,
                "Dear ${title} $name ($name.Length letters)$!nickname $missing\n" +
                "#set($greeting = \"Hello $name\")\n" +
                "#if($vip)\n$greeting, welcome back.\n#else\n$greeting.\n#end\n" +
                "#foreach($item in $items)\n- $item\n#end\n");
            return OneActionMacro.Run("NVelocity", "NVelocityInfo",
                "<property name=\"TemplateFile\" value=\"" + template + "\"/>" +
                "<property name=\"OutputFile\" value=\"" + output + "\"/>" + properties +
                "<property name=\"Properties\"><dictionary><entry key=\"title\" value=\"Ms\"/>" +
                "<entry key=\"name\" value=\"Smith\"/><entry key=\"items\"><list><value>one</value><value>two</value></list></entry>" +
                "</dictionary></property>");
        }

        [TestMethod]
        public void NVelocityRendersTheTemplateIntoTheOutputFile()
        {
            MacroReport report = Render("");

            Assert.AreEqual(ProcessStatus.Success, report.Status);
            // Trace: $!nickname renders empty, while $missing stays as written. $name.Length gives
            // 5 for the five-letter name. Since $vip is undefined, the #else branch prints the
            // greeting followed by a period. The #foreach emits one line for each of the two
            // items.
            Assert.AreEqual("Dear Ms Smith (5 letters) $missing\nHello Smith.\n- one\n- two\n", File.ReadAllText(output));
        }

        [TestMethod]
        public void ReplaceOutputFileFalseKeepsAnExistingOutput()
        {
            File.WriteAllText(output, "kept");

            // With ReplaceOutputFile false and letter.txt already present, the test expects a
            // Warning and the earlier text left untouched.
            MacroReport report = Render("<property name=\"ReplaceOutputFile\" value=\"false\"/>");

            Assert.AreEqual(ProcessStatus.Warning, report.Status);
            Assert.AreEqual("kept", File.ReadAllText(output));
        }
    }
}
