using Lorsafen.Saf.Engine;

namespace Lorsafen.Saf.Reporting
{
  public class FileReporter : ReporterBase
  {
    private string filePath;
    private string fileName;

    /// <summary>
    /// Gets or sets the name of the log file.
    /// </summary>
    /// <value>The name of the log file.</value>
    public string FileName
    {
      get { return fileName; }
      set { fileName = value; }
    }
    /// <summary>
    /// Gets and sets the file path.
    /// </summary>
    /// <value>The file path.</value>
    public string FilePath
    {
      get { return filePath; }
      // The value must be non-null and non-empty, since the last character is read directly.
      set {
        //Make sure that filepath ends with "\"
        if (value.Substring(value.Length - 1, 1) != "\\")
        {
          value += "\\";
        }
        filePath = value; }
    }

    /// <summary>
    /// Gets the full log path.
    /// </summary>
    /// <value>The full log path.</value>
    public string FullLogPath
    {
      // For example, FilePath "c:\logs" is stored as "c:\logs\", and with FileName "run.log" this
      // gives "c:\logs\run.log".
      get { return FilePath + FileName; }
    }
  }
}
