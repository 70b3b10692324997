/*
 * Integration tests that run macros through a Saf agent at a local site and check their effects on
 * disk and in SharePoint. The class initializer makes sure the temp folder exists and removes the
 * target file, so the file test only passes if the macro creates it. The embedded macroXml defines
 * a MacroToProcess object whose CreateFile action runs over a one-entity list pointing at that
 * same path.
 */
namespace Lorsafen.Saf.Agent.Tests
{
    using System;
    using System.IO;
    using System.Xml; 
    using Microsoft.VisualStudio.TestTools.UnitTesting;
    using Entity = Lorsafen.Saf.Agent.Tests.Support.Entity;
    using Action = Lorsafen.Saf.Agent.Tests.Support.Actions;
    
    

    /// <summary>
    /// This is a test class for SafTest and is intended
    /// to contain all WssService Unit Tests
    /// </summary>
    [TestClass()]
    public class SafServiceTests
    {

        /// <summary>
        /// A local folder path, not a URL; the trailing backslash lets feature subpaths be appended
        /// directly.
        /// </summary>
        public const string FeaturesUrl = @"C:\Program Files\Common Files\Microsoft Shared\Web Server Extensions\12\TEMPLATE\FEATURES\";

        #region Test initialisation

        /// <summary>
        /// Shared by all tests; its FilePath must match the FilePath in macroXml.
        /// </summary>
        private static Entity.FileInfo fileInfo;

        [ClassInitialize()]
        public static void BeforeAllTests(TestContext testContext)
        {
             
            fileInfo = new Entity.FileInfo();

            // Windows paths are case-insensitive, so c:\Temp and c:\temp name one folder.
            if (!Directory.Exists(@"c:\Temp"))
            {
                Directory.CreateDirectory(@"c:\temp");
            }

            fileInfo.FilePath = @"C:\Temp\Lorsafen.Saf.Agent.Tests.Support.Entity.FileInfo.unitText";

            // Deleting any leftover file keeps the existence assertion from passing on an earlier
            // run's output.
            if (File.Exists(fileInfo.FilePath))
            {
                File.Delete(fileInfo.FilePath);
            }

            
        }


        [TestMethod()]
        public void TestCreatingAFileRemote()
        {

            Saf saf = new Saf();
            // Baseline count of .macro files in the temp folder, compared after the run to show
            // none was left behind.
            int macroFiles = Directory.GetFiles(Path.GetTempPath(), "*.macro").Length;
            
            saf.RunMacro(@"http://localhost:3322", Engine.ProcessMode.Do, macroXml);
          
            // check we can deploy a custom action 
            Assert.IsTrue(File.Exists(fileInfo.FilePath));
            // The file is closed, and the agent's copy of the macro is gone.
            File.WriteAllText(fileInfo.FilePath, "written");
            Assert.AreEqual(macroFiles, Directory.GetFiles(Path.GetTempPath(), "*.macro").Length);

        } 

        [TestMethod()]
        public void TestSimpleRun()
        {
            
            Saf saf = new Saf();
            
            XmlDocument doc = new XmlDocument();

            doc.Load(FeaturesUrl + @"WSS.Web.CreateWeb\Macro.xml");
            
            // Needs an agent listening on localhost:3322 and the installed CreateWeb feature file.
            Engine.Report.MacroReport report = saf.RunMacro(@"http://localhost:3322", Engine.ProcessMode.Do, doc.OuterXml);

            // The feature macro makes the web TeamSite under the context URL's web.
            Assert.AreEqual(Engine.ProcessStatus.Success, report.Status);
            Assert.IsNotNull(new Microsoft.SharePoint.SPSite(@"http://localhost:3322").RootWeb.Webs["TeamSite"]);
        }

        [TestMethod()]
        public void TestInvalidXml()
        {

            Saf saf = new Saf();

            try
            {
                saf.RunMacro(@"http://localhost:3322", Engine.ProcessMode.Do, @"<objects/>");
                // Assert.Fail's exception is caught below too, but its message lacks the expected
                // text, so the test still fails.
                Assert.Fail("A macro without MacroToProcess must fail.");
            }
            catch (Exception ex)
            {
                // Passes only when the failure names the missing object lookup.
                Assert.IsTrue(ex.Message.Contains("No object named"));
            }
            

        }


        
        #endregion

        #region Test Data

        /// <summary>
        /// The ref to EntListing binds the action's EntityList to the list defined after it.
        /// </summary>
        string macroXml = @"<?xml version=""1.0"" encoding=""utf-8"" ?>" +
            @"<objects xmlns=""http://www.springframework.net"">" +
            @"<object id=""MacroToProcess"" type=""Macro"" >" +
            @"  <constructor-arg name=""id"" value=""{41C84942-B11C-4acf-B773-00FA3FF53750}"" />" +
            @"  <constructor-arg name=""actions"">" +
            @"    <list element-type=""IAction"">" +
            @"      <object name=""CreateFile"" type=""Action.CreateFile"">" +
            @"        <property name=""EntityList"" ref=""EntListing""/>" +
            @"      </object>" +
            @"    </list>" +
            @"  </constructor-arg>" +
            @"</object>" +
            @"  <object id=""EntListing"" type=""Entities"">" +
            @"    <constructor-arg>" +
            @"      <list>" +
            @"        <object type=""Entity.FileInfo"">" +
            @"          <property name=""FilePath"" value=""C:\Temp\Lorsafen.Saf.Agent.Tests.Support.Entity.FileInfo.unitText"" />" +
            @"        </object>" +
            @"      </list>" +
            @"    </constructor-arg>" +
            @"  </object>" +
            @"</objects>";



        #endregion

  
    }
}
