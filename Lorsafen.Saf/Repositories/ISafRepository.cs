/*
 * Loads and saves objects of a reference type T, looked up by name.
 */
namespace Lorsafen.Saf.Repositories
{
    public interface ISafRepository<T> where T: class
    {
        T LoadObject(string name);
        void SaveObject(string name, T report);
    }
}
