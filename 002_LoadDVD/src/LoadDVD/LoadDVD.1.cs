using System;
using Valsafen.DVDProfilerPlugin;

namespace LoadDVD
{
    public partial class LoadDVD : IDVDProfilerPlugin, IDVDProfilerPluginInfo
    {
        /// <summary>
        /// One wait object per changer model and unit, used between the IR keys sent to it.
        /// </summary>
        internal ChangerDelay CX995V1 = new ChangerDelay(), CX995V2 = new ChangerDelay(), CX995V3 = new ChangerDelay();
        internal ChangerDelay CX777ES1 = new ChangerDelay(), CX777ES2 = new ChangerDelay(), CX777ES3 = new ChangerDelay();
        internal ChangerDelay CX960BDP1 = new ChangerDelay(), CX960BDP2 = new ChangerDelay(), CX960BDP3 = new ChangerDelay();

        // Placeholders until playing from changers (P8) lands.
        /// <summary>
        /// Plays a path for the disc in this.disc: in the hosted player when it is on (Pro), else
        /// with its default program, through the "open" verb and then "play". Returns "" when it
        /// plays, else the error text; a path that is given and can't be played is also notified.
        /// </summary>
        internal string PlayMedia(string filepath)
        {
            string errmsg = "";
            try
            {
                if (config.UsePlayer & ProVersion)
                {
                    if (System.IO.File.Exists(filepath))
                    {
                        // A file for the media player replaces the player list before it is shown.
                        if (player.WhichPlayer(filepath) == 0)
                        {
                            player.clearListToolStripMenuItem_Click(new object(), new EventArgs());
                            player.AddUniqueItemToList(false, 0, filepath);
                        }
                        ShowPlayerFile(true, savelist, filepath);
                    }
                    else
                    {
                        switch (player.WhichPlayer(filepath))
                        {
                            // Addresses for the web players open the player on the disc.
                            case Player.playertype.youtube:
                            case Player.playertype.vevo:
                            case Player.playertype.hulu:
                            case Player.playertype.web:
                            case Player.playertype.Flash:
                                ShowPlayer(true, savelist, dvdid, disc);
                                break;
                            default:
                                DVDProfilerAPI.ShowNotification(filepath, "Error Playing File.");
                                break;
                        }
                    }
                }
                else if (filepath == "")
                {
                    // Refused quietly: the automation paths hand on "" when their codes hold no path.
                    errmsg = "Filepath is empty.";
                }
                else
                {
                    Methods.OpenFile(filepath.Trim(), "open", "", 1, 1, ref errmsg);
                    if (errmsg != "")
                    {
                        errmsg = "";
                        Methods.OpenFile(filepath.Trim(), "play", "", 1, 1, ref errmsg);
                    }
                    if (errmsg != "") DVDProfilerAPI.ShowNotification(filepath, "Error Playing File.");
                }
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("Error playing file: check your configuration");
            }
            return errmsg;
        }
        internal int PlayDigit(int digit, int chgr) { throw new NotImplementedException(); }
        internal int PlayCX850DDisc(int slot) { throw new NotImplementedException(); }
        internal int PlayCX860Disc(int slot) { throw new NotImplementedException(); }
        internal int PlayCX875PDisc(int slot, int chgr) { throw new NotImplementedException(); }
    }
}
