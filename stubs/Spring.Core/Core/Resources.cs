// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Core.IO
{
    using System.IO;

    /// <summary>
    /// A file on disk, as a source of object definitions.
    /// </summary>
    public class FileSystemResource
    {
        private readonly string path;

        public FileSystemResource(string path)
        {
            this.path = Path.GetFullPath(path);
        }

        /// <summary>Text naming the resource, used in error messages.</summary>
        public string Description
        {
            get { return "file [" + path + "]"; }
        }

        /// <summary>Opens a new stream on the file; the caller closes it.</summary>
        public Stream InputStream
        {
            get { return File.OpenRead(path); }
        }
    }
}
