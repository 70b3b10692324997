namespace Lorsafen.Saf.Engine
{
    /// <summary>
    /// Constants of the engine.
    /// </summary>
    public static class SafConstants
    {
        /// <summary>
        /// Fixed texts, usable in attribute arguments.
        /// </summary>
        public static class Resources
        {
            /// <summary>
            /// The protocol part of a web URL.
            /// </summary>
            public const string HttpPrefix = "http://";
        }
    }
}
