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
        /// The page's address; null opens a blank page, as the Windows control does (Mono's throws).
        /// </summary>
        public new Uri Url
        {
            get { return base.Url; }
            set { base.Url = value ?? new Uri("about:blank"); }
        }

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
