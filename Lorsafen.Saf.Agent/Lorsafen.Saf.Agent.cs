/*
 * Hosts a WCF operation that passes the caller's URL, mode and macro XML to a new ServiceAdapter
 * and returns its MacroReport.
 */
using System.ServiceModel;

using Lorsafen.Saf.Adapters;
using Lorsafen.Saf.Engine;
using Lorsafen.Saf.Engine.Report;

namespace Lorsafen.Saf.Agent
{
    public class Saf: ISaf
    {
        public MacroReport RunMacro(string contextUrl, ProcessMode mode, string macroXml)
        {
            var adapter = new ServiceAdapter(contextUrl, mode, macroXml);
            return adapter.RunMacro();
        }

        /// <summary>
        /// Absent from ISaf, so WCF does not expose it.
        /// </summary>
        public void GetVersionInfo()
        {
        }
    }

    [ServiceContract]
    public interface ISaf
    {
        [OperationContract]
        MacroReport RunMacro(string contextUrl, ProcessMode mode, string macroXml);

    }
};
