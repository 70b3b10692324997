namespace  Lorsafen.Saf.Engine
{
    /// <summary>
    /// Defines an interface that any factory must support.
    /// </summary>
    public interface ISafFactory
    {
        /// <summary>
        /// Deletes all stored instances from the factory.
        /// </summary>
        void DeleteAllInstances();

        /// <summary>
        /// Creates the macro.
        /// </summary>
        /// <returns></returns>
        IMacro CreateMacro();

        /// <summary>
        /// Creates the action.
        /// </summary>
        /// <param name="actionName">Name of the action.</param>
        /// <returns></returns>
        IAction CreateAction(string actionName);
    }
}
