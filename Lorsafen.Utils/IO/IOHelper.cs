namespace Lorsafen.Utils.IO
{
    /// <summary>
    /// Holds the Lorsafen.Utils.IO namespace, which callers import but take no member from.
    /// </summary>
    public static class IOHelper
    {
    }
}
