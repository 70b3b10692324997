// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Core
{
    /// <summary>
    /// Implemented by post-processors that want to run in a given order; lower values run first.
    /// </summary>
    public interface IOrdered
    {
        int Order { get; }
    }
}
