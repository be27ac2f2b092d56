using System;
using System.Windows.Forms;

namespace LoadDVD
{
    /// <summary>
    /// The player's mount command options (job P33); a placeholder until that job lands.
    /// </summary>
    public class PlayerOptions : Form
    {
        internal TextBox mountCmd = new TextBox(), mountDrive = new TextBox(), unmountCmd = new TextBox();

        public PlayerOptions() { throw new NotImplementedException(); }
    }
}
