namespace Lorsafen.Saf.Adapters
{
    #region Namespace Imports

    using System;

    using Lorsafen.Saf.Engine;
    using System.Xml;
    using Lorsafen.Saf.Engine.Report;

    #endregion

    /// <summary>
    /// An Adapter for MacroService Clients.
    /// </summary>
    public sealed class ServiceAdapter : AdapterBase
    {
        private readonly Guid instanceId;
        private readonly string instanceFileName;

        private ProcessMode mode;
        private string xml;
        public ServiceAdapter(string contextUrl, ProcessMode processMode, string macroXml)
        {
            this.TargetUrl = contextUrl;
            this.Mode = processMode;
            this.xml = macroXml;

            // We need to save the data we have to a temporary file as that is what
            // GetMacro expects to find..

            instanceId = Guid.NewGuid();

            XmlDocument doc = new XmlDocument();
            // External DTDs and entities are not resolved while the macro XML is parsed.
            doc.XmlResolver = null;
            // Malformed XML throws here, before anything is written to disk.
            doc.LoadXml(macroXml);
            // A new Guid per instance gives each adapter its own file in the system's temp folder,
            // so concurrent requests never overwrite each other's macro; RunMacro deletes it.
            instanceFileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), instanceId + ".macro");
            doc.Save(instanceFileName);

        }

        public string MacroXml
        {
            get
            {
                return xml;
            }

            set
            {
                xml = value;
            }
        }


        public override ProcessMode Mode
        {
            get { return this.mode; }
            set { this.mode = value; }
        }


        public override string AdapterName
        {
            get { return "WCFService"; }
        }

        #region Overrides of AdapterBase

        /// <summary>
        /// The macro name is the full path of the temporary file.
        /// </summary>
        protected override string GetMacroName()
        {
            return instanceFileName;
        }

        /// <summary>
        /// Loads the macro from the temporary file saved by the constructor.
        /// </summary>
        protected override Lorsafen.Saf.Engine.IMacro GetMacro(SafContext ctx)
        {
            return MacroEngine.CreateFromFile(this.instanceFileName, ctx);
        }


        protected override void AddProperties(SafContext ctx)
        {
        }
        #endregion

        public MacroReport RunMacro()
        {
            try
            {
                return this.ExecuteMacro();
            }
            finally
            {
                System.IO.File.Delete(instanceFileName);
            }
        }
    }
}
