using System.Windows.Forms;

namespace Netflix
{
    /// <summary>
    /// An off-screen browser window that FlixAux uses to read a title's trailer page.
    /// </summary>
    public class NetflixViewer : Form
    {
        internal WebBrowser webResults;

        public NetflixViewer()
        {
            webResults = new WebBrowser();
            webResults.Dock = DockStyle.Fill;
            webResults.ScriptErrorsSuppressed = true;
            Controls.Add(webResults);
        }
    }
}
