// Part of the stand-in for Spring.NET's Spring.Core (in stubs/), replacing the real library,
// which no registry here serves.
namespace Spring.Core.IO
{
    using System;
    using System.IO;

    /// <summary>
    /// A source of object definitions.
    /// </summary>
    public interface IResource
    {
        /// <summary>Text naming the resource, used in error messages.</summary>
        string Description { get; }

        /// <summary>Opens a new stream on the resource; the caller closes it.</summary>
        Stream InputStream { get; }
    }

    /// <summary>
    /// A file on disk.
    /// </summary>
    public class FileSystemResource : IResource
    {
        private readonly string path;

        public FileSystemResource(string path)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            this.path = Path.GetFullPath(path);
        }

        public string Description
        {
            get { return "file [" + path + "]"; }
        }

        public Stream InputStream
        {
            get { return File.OpenRead(path); }
        }
    }
}
