using System.Drawing;
using System.Windows.Forms;

namespace LoadDVD
{
    /// <summary>
    /// Preview of the four last browser snapshots that the player compares to tell when a page
    /// has stopped changing.
    /// </summary>
    public class ShowSnaps : Form
    {
        internal PictureBox pictureBox1, pictureBox2, pictureBox3, pictureBox4;

        public ShowSnaps()
        {
            TableLayoutPanel grid = new TableLayoutPanel();
            grid.Dock = DockStyle.Fill;
            grid.ColumnCount = 2;
            grid.RowCount = 2;
            pictureBox1 = Snap(grid);
            pictureBox2 = Snap(grid);
            pictureBox3 = Snap(grid);
            pictureBox4 = Snap(grid);
            Controls.Add(grid);
            Text = "Snapshots";
            ClientSize = new Size(640, 480);
        }

        private static PictureBox Snap(TableLayoutPanel grid)
        {
            PictureBox box = new PictureBox();
            box.Dock = DockStyle.Fill;
            box.SizeMode = PictureBoxSizeMode.Zoom;
            grid.Controls.Add(box);
            return box;
        }
    }
}
