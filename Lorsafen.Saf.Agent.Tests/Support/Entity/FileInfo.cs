/*
 * Entity carrying one file path, read by the CreateFile action when making that file.
 */
namespace Lorsafen.Saf.Agent.Tests.Support.Entity
{
    using Lorsafen.Saf.Engine;

    public class FileInfo : EntityBase
    {
        private string filePath;

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }
    }
}
