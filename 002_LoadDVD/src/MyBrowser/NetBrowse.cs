using System;
using System.Windows.Forms;

namespace MyBrowser
{
    /// <summary>
    /// The player's web browser, with page zoom.
    /// </summary>
    public class NetBrowse : WebBrowser
    {
        private const int OLECMDID_OPTICAL_ZOOM = 63;
        private const int OLECMDEXECOPT_DONTPROMPTUSER = 2;

        /// <summary>
        /// Zooms the page to percent through the browser's optical zoom command.
        /// </summary>
        public void Zoom(int percent)
        {
            dynamic browser = ActiveXInstance;
            if (browser == null) return;
            browser.ExecWB(OLECMDID_OPTICAL_ZOOM, OLECMDEXECOPT_DONTPROMPTUSER, percent, IntPtr.Zero);
        }
    }
}
