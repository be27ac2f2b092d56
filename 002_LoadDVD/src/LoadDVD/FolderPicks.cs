using System;
using System.Windows.Forms;

namespace LoadDVD
{
    /// <summary>
    /// The player's folder picker (job P28); a placeholder until that job lands.
    /// </summary>
    public class FolderPicks : Form
    {
        internal int timelimit;
        internal ListView listView1 = new ListView();
        internal TextBox exclude = new TextBox();
        internal Button process = new Button(), pick = new Button(), stop = new Button();

        public FolderPicks(int start) { throw new NotImplementedException(); }
    }
}
