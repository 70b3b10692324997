using Microsoft.SharePoint;

namespace Lorsafen.Saf.Engine
{
    /// <summary>
    /// Describes the process mode of the engine - Do or Undo.
    /// </summary>
    public enum ProcessMode
    {
        /// <summary>
        /// Do is 0, so an unassigned ProcessMode reads as Do.
        /// </summary>
        Do,
        Undo
    }


    /// <summary>
    /// Describes possible events throw within a Microsoft SharePoint feature.
    /// </summary>
    public enum FeatureEvent
    {
        Activated,
        Deactivating,
        Installed,
        Uninstalling
    }

    
    /// <summary>
    /// Describes the final status of a macro/action report. 
    /// </summary>
    public enum ProcessStatus
    {
        /// <summary>
        /// NotSet is 0, the default of an unassigned status. Values increase from Warning to Stop,
        /// so any numeric comparison relies on this order.
        /// </summary>
        NotSet = 0,
        Success = 1,
        Warning = 10,
        /// <summary>
        /// The object to work on is already gone.
        /// </summary>
        NoLongerAvailable = 20,
        Skip = 25,
        /// <summary>
        /// The operation was not carried out, so what it would change stays as it was.
        /// </summary>
        OperationReverted = 27,
        Invalid = 30,
        Error = 50,
        Stop = 100
    }
}
