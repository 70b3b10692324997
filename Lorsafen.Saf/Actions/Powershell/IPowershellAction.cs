/*
 * Lets a PowerShell action say whether it should exit and with which exit code.
 */
namespace Lorsafen.Saf.Actions.Powershell
{
    public interface IPowershellAction
    {
        bool ShouldExit { get; set; }

        int ExitCode { get; set; }
    }
}
