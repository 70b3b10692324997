using System.Xml.Serialization;

namespace Lorsafen.Saf
{
    /// <summary>
    /// Describes which collection of sharepoint objects
    /// an ID refers to.
    /// </summary>
    public enum SPScope
    {
        /// <summary>
        /// No scoping.
        /// </summary>
        None = 0,
        /// <summary>
        /// Web object scope.
        /// </summary>
        Web = 10,
        /// <summary>
        /// Site object scope.
        /// </summary>
        Site = 20,
        /// <summary>
        /// Web application (top-level web application)
        /// object scope.
        /// </summary>
        WebApplication = 30,
        /// <summary>
        /// Farm scope.
        /// </summary>
        Farm = 40
    }
}
