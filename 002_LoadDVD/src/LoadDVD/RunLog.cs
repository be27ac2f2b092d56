using System;
using System.IO;
using System.Windows.Forms;

namespace LoadDVD
{
    /// <summary>
    /// Appends time-stamped lines to LoadDVD.log in the plug-in's folder. A message that is shown
    /// also goes to the host as a notification (a message box when no host is loaded). Safe to
    /// call from worker threads.
    /// </summary>
    internal class RunLog
    {
        private static readonly object sync = new object();

        internal void LogMsg(string message, bool show)
        {
            lock (sync)
            {
                try
                {
                    File.AppendAllText(c.mcpath + "LoadDVD.log", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + "\r\n");
                }
                catch { }
            }
            if (!show) return;
            if (LoadDVD.DVDProfilerAPI != null) LoadDVD.DVDProfilerAPI.ShowNotification(message, "LoadDVD");
            else MessageBox.Show(message, "LoadDVD");
        }
    }
}
