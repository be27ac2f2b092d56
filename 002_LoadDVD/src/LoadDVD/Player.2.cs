using System;
using System.Collections;
using System.Windows.Forms;

namespace LoadDVD
{
    public partial class Player : Form
    {
        // Placeholders until the hosted player's playlist jobs (P27-P30) land.
        internal void PlaylistMgr(ref ArrayList playlist, int command, ref int currentitem, int disc, string notes) { throw new NotImplementedException(); }
        internal void PlaylistFile(ref ArrayList playlist, int command, ref int currentitem, string filepath) { throw new NotImplementedException(); }
        internal void ReorganizePlaylist(bool p) { throw new NotImplementedException(); }
        internal void SwitchPlayer(object[] newmedia) { throw new NotImplementedException(); }
        internal void listView1_MouseDoubleClick(object sender, MouseEventArgs e) { throw new NotImplementedException(); }
    }
}
