namespace Lorsafen.Utils.Logging
{
    /// <summary>
    /// Holds the Lorsafen.Utils.Logging namespace, which callers import but take no member from.
    /// </summary>
    public static class LogHelper
    {
    }
}
