/*
 * Builds the modal dialog that edits the mount command, the mount drive and the unmount command.
 * The constructor reads a new Settings once and hands each value to Field, which puts a caption
 * and a text box into the next two cells of a two-column grid. The three pairs fill three rows,
 * and OK and Cancel share the fourth. The buttons only set DialogResult and nothing is written
 * here, so the caller reads the text boxes afterwards.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LoadDVD
{
    /// <summary>
    /// The player's Configuration dialog: the commands that mount and unmount a disc image and the
    /// drive it is mounted on, filled from the settings. The caller saves them on OK.
    /// </summary>
    public class PlayerOptions : Form
    {
        /// <summary>
        /// Internal so the caller can read the edited text after ShowDialog returns; Field names
        /// each box after its setting.
        /// </summary>
        internal TextBox mountCmd = new TextBox(), mountDrive = new TextBox(), unmountCmd = new TextBox();

        public PlayerOptions()
        {
            Settings config = new Settings();
            TableLayoutPanel grid = new TableLayoutPanel();
            grid.Dock = DockStyle.Fill;
            grid.ColumnCount = 2;
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            Field(grid, "Mount command (%d drive, %f image)", mountCmd, "mountCmd", config.mountCmd);
            Field(grid, "Mount drive letter", mountDrive, "mountDrive", config.mountDrive);
            Field(grid, "Unmount command", unmountCmd, "unmountCmd", config.unmountCmd);
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            grid.Controls.Add(ok);
            grid.Controls.Add(cancel);
            Controls.Add(grid);
            AcceptButton = ok;
            CancelButton = cancel;
            Text = "Player Configuration";
            ClientSize = new Size(520, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
        }

        private static void Field(TableLayoutPanel grid, string label, TextBox box, string name, string value)
        {
            Label caption = new Label();
            caption.Text = label;
            caption.AutoSize = true;
            box.Name = name;
            box.Text = value;
            box.Dock = DockStyle.Fill;
            grid.Controls.Add(caption);
            grid.Controls.Add(box);
        }
    }
}
