using System;
using System.Collections;
using System.Windows.Forms;

namespace LoadDVD
{
    public partial class Player : Form
    {
        /// <summary>
        /// Runs a pl command on the list: create rebuilds the player's playlist from the rows after a
        /// load, setcurrent plays the row currentitem names (the first past either end), and useURL
        /// adds the notes' link for the zero-based disc and plays it. The rows keep playlist, the
        /// saved list, through AddUniqueItemToList.
        /// </summary>
        internal void PlaylistMgr(ref ArrayList playlist, int command, ref int currentitem, int disc, string notes)
        {
            switch (command)
            {
                case pl.create:
                    ReorganizePlaylist(false);
                    break;
                case pl.setcurrent:
                    if (listView1.Items.Count == 0) return;
                    if (currentitem < 0 || currentitem >= listView1.Items.Count) currentitem = 0;
                    ReorganizePlaylist(false);
                    ListViewItem row = listView1.Items[currentitem];
                    row.Selected = true;
                    PlayPendingMedia(new object[] { currentitem, row.Tag, row.Text });
                    break;
                case pl.useURL:
                    string url = Methods.GetFilePath(ref disc, ref notes);
                    if (url != "") PlaylistFile(ref playlist, pl.useURL, ref currentitem, url);
                    break;
            }
        }

        /// <summary>
        /// The same for one file: useURL adds it to the list, and then its row (else the current
        /// one) is played.
        /// </summary>
        internal void PlaylistFile(ref ArrayList playlist, int command, ref int currentitem, string filepath)
        {
            if (command == pl.useURL)
            {
                AddUniqueItemToList(false, 0, filepath);
                SavePlayList();
            }
            ListViewItem row = listView1.FindItemWithText(filepath, false, 0, false);
            if (row != null) currentitem = row.Index;
            PlaylistMgr(ref playlist, pl.setcurrent, ref currentitem, 0, "");
        }

        /// <summary>
        /// Rebuilds the player's playlist in the rows' order, each item knowing its row by its
        /// "PlayListIndex" info. The flag is not used: every caller passes false.
        /// </summary>
        internal void ReorganizePlaylist(bool p)
        {
            bypasschange = true;
            axWindowsMediaPlayer1.currentPlaylist.clear();
            foreach (ListViewItem item in listView1.Items)
            {
                WMPLib.IWMPMedia media = item.Tag as WMPLib.IWMPMedia ?? axWindowsMediaPlayer1.newMedia(item.Text);
                media.setItemInfo("PlayListIndex", item.Index.ToString());
                item.Tag = media;
                axWindowsMediaPlayer1.currentPlaylist.appendItem(media);
            }
            bypasschange = false;
        }

        /// <summary>
        /// Brings the surface that LoadDVD.CurrentPlayer names to the front and starts newmedia
        /// ({row, media, url}) there: the media player for files, the browser for web pages and
        /// embeds (watched for their end by mytimer), the DVD player for mounted disc images.
        /// </summary>
        internal void SwitchPlayer(object[] newmedia)
        {
            string url = (string)newmedia[2];
            playertype surface = LoadDVD.CurrentPlayer;
            HideStopAllPlayersExcept(surface);
            switch (surface)
            {
                case playertype.wmp:
                    WMPLib.IWMPMedia media = newmedia[1] as WMPLib.IWMPMedia;
                    if (media == null || media.sourceURL == "")
                    {
                        TranslateUrl(ref url, surface);
                        media = axWindowsMediaPlayer1.newMedia(url);
                    }
                    bypasschange = true;
                    axWindowsMediaPlayer1.Ctlcontrols.playItem(media);
                    break;
                case playertype.DVD:
                    MountIfISO(ref url);
                    TranslateUrl(ref url, surface);
                    axWindowsMediaPlayer2.URL = url;
                    break;
                case playertype.web:
                    webBrowser1.Navigate(url);
                    break;
                default:
                    TranslateUrl(ref url, surface);
                    webBrowser1.DocumentText = url;
                    mytimer.Start();
                    break;
            }
            AdjustSizes();
        }

        /// <summary>
        /// Plays the selected row, or the current one when none is selected.
        /// </summary>
        internal void listView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (listView1.SelectedIndices.Count > 0) currentitem = listView1.SelectedIndices[0];
            PlaylistMgr(ref LoadDVD.savelist, pl.setcurrent, ref currentitem, 0, "");
        }
    }
}
