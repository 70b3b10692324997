/*
 * Holds the settings for exposing a CSV file as a DataSet. The table name and file path are
 * required inputs. CsvDataSet is flagged as an output so that later actions can receive the
 * result. The class only stores these values and never reads the file, so CsvDataSet stays null
 * until other code assigns it.
 */
namespace Lorsafen.Saf.Actions.Entities
{
  using System;
  using Lorsafen.Saf.Attributes;
  using Lorsafen.Saf.Engine;
  using System.Data;

	/// <summary>
	/// This class defines a CSV file to export as a DataSet.
	/// </summary>
  [SafClass(Title = "CSV File Info",
    ReleaseStatus = ReleaseStatus.Stable,
    DisableDocumentation = false,
    ContactAuthorEmail = "support@vendor.example",
    Summary = "This class defines the settings to export a CSV file as a DataSet.",
    Remarks = "The DataSet is stored in a property within the entity called 'CsvDataSet'. This can then be passed into subsequent actions using Output properties.")]
  [Serializable]
	public class CSVFileInfo : Lorsafen.Saf.Engine.EntityBase
	{
    #region Properties

    #region TableName

    /// <summary>
    /// The setter stores any value, null included; Required in the attribute is metadata and is not
    /// enforced here.
    /// </summary>
    private string _tableName;
    /// <summary>
    /// Gets or sets the table name.
    /// </summary>
    [SafProperty(Summary = "The internal name of the data table.", Title = "Table Name", Example = "AccountsCSVExtract", Required = true, InputHint = InputHint.SingleText)]
    public string TableName
    {
      get { return _tableName; }
      set { _tableName = value; }
    }
    #endregion

    #region CsvDataSet

    private DataSet csvDataSet;

    /// <summary>
    /// This is the only property marked OutputProperty, and it is not Required.
    /// </summary>
    [SafProperty(Summary = "The DataSet that will be returned from the CSV File.",
    Title = "Table Name", OutputProperty = true)]
    public DataSet CsvDataSet
    {
      get { return this.csvDataSet; }
      set { this.csvDataSet = value; }
    }
    #endregion

    #region FilePath

    /// <summary>
    /// The path is kept exactly as given, with no existence or format check.
    /// </summary>
    private string filePath;

    /// <summary>
    /// Gets or sets the file path.
    /// </summary>
    [SafProperty(Summary = "The full path and file name of the CSV File.", Title = "File Path", Example = "c:\\temp\\test.csv", Required = true, InputHint = InputHint.SingleText)]
    public string FilePath
    {
      get { return this.filePath; }
      set { this.filePath = value; }
    }
    #endregion


    #endregion
	}
}
