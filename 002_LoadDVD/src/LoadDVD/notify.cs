using System.Drawing;
using System.Windows.Forms;

namespace LoadDVD
{
    /// <summary>
    /// A small message window for the [MSG] automation command and changer info. The caller sets
    /// notification.Text, shows it and closes it with its own timer.
    /// </summary>
    public class notify : Form
    {
        internal Label notification;

        public notify()
        {
            notification = new Label();
            notification.Dock = DockStyle.Fill;
            notification.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(notification);
            Text = "LoadDVD";
            ClientSize = new Size(320, 90);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
        }
    }
}
