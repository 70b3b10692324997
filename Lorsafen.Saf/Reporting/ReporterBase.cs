namespace Lorsafen.Saf.Reporting
{
    /// <summary>
    /// Base of the reporters that keep macro reports.
    /// </summary>
    public class ReporterBase
    {
    }
}
