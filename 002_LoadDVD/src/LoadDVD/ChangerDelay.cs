using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace LoadDVD
{
    /// <summary>
    /// The wait between the IR keys sent to one changer unit. The keys are sent from menu clicks,
    /// so the host's window keeps pumping messages while it waits.
    /// </summary>
    internal class ChangerDelay
    {
        internal void delay(int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
