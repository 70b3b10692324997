/*
 * Hosts the Saf service until Ctrl+C is pressed, printing each base address once the host is open.
 */
namespace Lorsafen.Saf.Agent
{
    using System;
    using System.ServiceModel;
    using System.Threading;

    /// <summary>
    /// Self-hosts the Saf service on the address that App.config gives, until stopped.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            using (ServiceHost host = new ServiceHost(typeof(Saf)))
            {
                host.Open();
                foreach (Uri address in host.BaseAddresses)
                    Console.WriteLine("Saf agent listening on {0}", address);

                ManualResetEvent stopped = new ManualResetEvent(false);
                Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
                {
                    // Cancelling the key press keeps the process alive, so the host is closed and
                    // then disposed by the using block.
                    e.Cancel = true;
                    stopped.Set();
                };
                // Blocks the main thread until the Ctrl+C handler sets the event.
                stopped.WaitOne();
                host.Close();
            }
        }
    }
}
