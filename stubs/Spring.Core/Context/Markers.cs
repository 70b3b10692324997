// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves. The callers only import these two namespaces; the marker
// types are here so that the namespaces exist.
namespace Spring.Context
{
    /// <summary>Marker; nothing in the callers uses a type of this namespace.</summary>
    public static class ContextNamespace
    {
    }
}

namespace Spring.Context.Support
{
    /// <summary>Marker; nothing in the callers uses a type of this namespace.</summary>
    public static class ContextSupportNamespace
    {
    }
}
