using System;
using System.Windows.Forms;

namespace LoadDVD
{
    /// <summary>
    /// The plug-in's options dialog (job P20); a placeholder until that job lands.
    /// </summary>
    public class SetOptions : Form
    {
        internal ListView listView1 = new ListView();

        internal void Options() { throw new NotImplementedException(); }
    }
}
