// Not part of NVelocity: holds the namespace Lorsafen.Saf.Actions.Utils, which the NVelocity action
// (001 Actions/Templating/NVelocity.cs) imports but takes no type from. It lives in this assembly,
// which only Lorsafen.Saf references (privately), and not in Lorsafen.Saf: were the namespace
// visible to 003, the `using Utils;` of SynchroniseContentTypes.cs would bind to it instead of
// Lorsafen.Utils.
namespace Lorsafen.Saf.Actions.Utils
{
    /// <summary>Marker; nothing in the callers uses a type of this namespace.</summary>
    internal static class ActionsUtilsNamespace
    {
    }
}
