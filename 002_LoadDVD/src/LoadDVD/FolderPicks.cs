using System;
using System.Drawing;
using System.Windows.Forms;

namespace LoadDVD
{
    /// <summary>
    /// The player's folder picker for Add Files From Folders. Pick adds a folder, checked, and
    /// closes with Yes so that the caller shows it again; Process closes with OK to scan the checked
    /// folders, skipping the extensions in exclude; Stop closes with Cancel. Left alone for
    /// timelimit ms (0: no limit), it closes with OK, so a batch goes on unless it is stopped.
    /// </summary>
    public class FolderPicks : Form
    {
        internal int timelimit;
        internal ListView listView1 = new ListView();
        internal TextBox exclude = new TextBox();
        internal Button process = new Button(), pick = new Button(), stop = new Button();
        private Timer timer = new Timer();

        public FolderPicks(int start)
        {
            timelimit = start;
            listView1.CheckBoxes = true;
            listView1.View = View.Details;
            listView1.HeaderStyle = ColumnHeaderStyle.None;
            listView1.Columns.Add("Folder", 460);
            listView1.Dock = DockStyle.Fill;
            exclude.Name = "exclude";
            exclude.Text = new Settings().excludes;
            exclude.Dock = DockStyle.Bottom;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 34;
            Action(buttons, pick, "Pick Folder...", DialogResult.None);
            Action(buttons, process, "Process", DialogResult.OK);
            Action(buttons, stop, "Stop", DialogResult.Cancel);
            stop.Visible = false;
            pick.Click += new EventHandler(pick_Click);
            Label caption = new Label();
            caption.Text = "Extensions to exclude (e.g. .txt;.db):";
            caption.Dock = DockStyle.Bottom;
            Controls.Add(listView1);
            Controls.Add(caption);
            Controls.Add(exclude);
            Controls.Add(buttons);
            AcceptButton = process;
            Text = "Add Files From Folders";
            ClientSize = new Size(480, 300);
            StartPosition = FormStartPosition.CenterParent;
            timer.Tick += delegate { timer.Stop(); DialogResult = DialogResult.OK; };
            VisibleChanged += delegate
            {
                timer.Stop();
                if (Visible && timelimit > 0)
                {
                    timer.Interval = timelimit;
                    timer.Start();
                }
            };
        }

        private static void Action(FlowLayoutPanel buttons, Button button, string text, DialogResult result)
        {
            button.Text = text;
            button.AutoSize = true;
            button.DialogResult = result;
            buttons.Controls.Add(button);
        }

        private void pick_Click(object sender, EventArgs e)
        {
            timer.Stop();
            FolderBrowserDialog browse = new FolderBrowserDialog();
            if (browse.ShowDialog() == DialogResult.OK) listView1.Items.Add(browse.SelectedPath).Checked = true;
            DialogResult = DialogResult.Yes;
        }
    }
}
