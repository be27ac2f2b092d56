/*
 * Handles every menu command the plugin registers with DVD Profiler, and builds the per-disc play
 * menus. HandleMenuClick reloads settings and the displayed profile, and copies the configured
 * changer's limits into static AutoSlot fields. It then works out a zero-based disc index from the
 * event ID and dispatches on that ID: player reset, switching between the hosted player and file
 * associations, playlist loading, Netflix, automation toggling, and playing a disc or showing a
 * multi-disc popup. CreateSingleDiscMenu registers the side A and side B entries for one disc in
 * MenuTokenLoadDiscs slots 2*i and 2*i+1. UnRegister and discMenuClear release registered tokens.
 * The instance fields dvdid, notes, discs, Location and location are written here and read by
 * later clicks, so a plain play click depends on the values the last menu build left behind.
 */
using System;
using System.Collections.Generic;
using Valsafen.DVDProfilerPlugin;
using Microsoft.Win32;
using System.Data.OleDb;
using System.ComponentModel;
using Microsoft.VisualBasic;
using System.IO;
using System.Collections;


using System.Windows.Forms;
using System.Drawing;
using AxWMPLib;
using WMPLib;
using System.Management;




namespace LoadDVD
{
    public partial class LoadDVD : IDVDProfilerPlugin, IDVDProfilerPluginInfo
    {
        #region Main Entry Function
         /// <summary>
         /// Single entry point for clicks on this plugin's menu items and popup entries.
         /// MenuEventID is compared against the c constants that the RegisterMenuItem calls in this
         /// file pass as event IDs. Any ID that no case names falls to the default branch, which
         /// plays a disc or builds the multi-disc popup.
         /// </summary>
         internal void HandleMenuClick(int MenuEventID)
        {
            int index = 0;
            SaveEvent = MenuEventID;
            // Settings are reloaded on every click, so the changer and player choices below use
            // the stored values rather than ones cached at startup.
            config.Reload();
            dvdid = DVDProfilerAPI.GetDisplayedDVD();
             // When the displayed profile has no ID, the database is requeried and the profile is
             // fetched once more. There is no further retry, so dvdid may still lack an ID
             // afterwards.
             if (dvdid.GetProfileID() == null)
             {
                 DVDProfilerAPI.RequeryDatabase();
                 dvdid = DVDProfilerAPI.GetDisplayedDVD();
             }
            // The capacity starts from DefaultCapacity and is kept only when the changer name
            // below is not recognised. int.Parse throws on text that is not a whole number, and
            // nothing in this method catches that.
            AutoSlot.maxslot = int.Parse(config.DefaultCapacity);
            // Every changer flag is cleared first. The chain below then sets at most one of them,
            // so exactly one flag is true for a recognised name and none is true otherwise.
            AutoSlot.dacal = false;
            AutoSlot.cx995v = false;
            AutoSlot.cx985 = false;
            AutoSlot.cx875p = false;
            AutoSlot.CX860 = false;
            AutoSlot.CX850d = false;
            AutoSlot.cx777es = false;
            AutoSlot.vaio = false;
            AutoSlot.cx7000es = false;
            AutoSlot.cx960bdp = false;
            AutoSlot.cx777escom = false;
            AutoSlot.melvoVan = false;
            AutoSlot.defaultauto = false;

            // The changer name is matched exactly and case-sensitively. Each branch overrides slot
            // capacity, device key and maxchgr, and sets its own flag. For example, "SonyCX995V"
            // gives maxslot 400, device "cx995v", maxchgr 3 and cx995v true.
            if (config.DefaultChanger == "Dacal/Ziotek")
            {
                AutoSlot.maxslot = 150; // 150 Max
                AutoSlot.device = "dacal";
                AutoSlot.maxchgr = 127;  
                AutoSlot.dacal = true;
            }
            else if (config.DefaultChanger == "DefaultAuto")
            {
                // DefaultAuto zeroes both the slot capacity and the changer count.
                AutoSlot.maxslot = 0;
                AutoSlot.device = "defaultauto";
                AutoSlot.maxchgr = 0;
                AutoSlot.defaultauto = true;
            }
            else if (config.DefaultChanger == "SonyVGPXL1B")
            {
                AutoSlot.maxslot = 200; // 200 Max
                AutoSlot.device = "changer";
                AutoSlot.maxchgr = 5;
                AutoSlot.vaio = true;
            }
            else if (config.DefaultChanger == "SonyCX995V")
            {
                AutoSlot.maxslot = 400; // 400 Max
                AutoSlot.device = "cx995v";
                AutoSlot.maxchgr = 3;
                AutoSlot.cx995v = true;
            }
            else if (config.DefaultChanger == "SonyCX985")
            {
                AutoSlot.maxslot = 400; // 400 Max
                AutoSlot.device = "cx985v";
                AutoSlot.maxchgr = 3;
                AutoSlot.cx985 = true;
            }
            else if (config.DefaultChanger == "SonyCX850D")
            {
                AutoSlot.maxslot = 300; // 300 Max
                AutoSlot.device = "cx850";
                AutoSlot.maxchgr = 1;
                AutoSlot.CX850d = true;
            }
            else if (config.DefaultChanger == "SonyCX875P")
            {
                AutoSlot.maxslot = 300; // 300 Max
                AutoSlot.device = "cx875p";
                AutoSlot.maxchgr = 1;
                AutoSlot.cx875p = true;
            }
            else if (config.DefaultChanger == "SonyCX860")
            {
                AutoSlot.maxslot = 300; // 300 Max
                AutoSlot.device = "cx860";
                AutoSlot.maxchgr = 1;
                AutoSlot.CX860 = true;
            }
            else if (config.DefaultChanger == "SonyCX960")
            {
                AutoSlot.maxslot = 400; // 400 Max
                AutoSlot.device = "cx960bdp";
                AutoSlot.maxchgr = 1;
                AutoSlot.cx960bdp = true;
            }
            else if (config.DefaultChanger == "SonyCX7000ES")
            {
                AutoSlot.maxslot = 400; // 400 Max
                AutoSlot.device = "cx7000es";
                AutoSlot.maxchgr = 1;
                AutoSlot.cx7000es = true;
            }
            else if (config.DefaultChanger == "SonyCX777COM")
            {
                AutoSlot.maxslot = 400; // 400 Max
                AutoSlot.device = "cx777com";
                AutoSlot.maxchgr = 1;
                AutoSlot.cx777escom = true;
            }
            else if (config.DefaultChanger == "SonyCX7KCOM")
            {
                AutoSlot.maxslot = 400; // 400 Max
                AutoSlot.device = "cx7kcom";
                AutoSlot.maxchgr = 1;
                AutoSlot.melvoVan = true;
            }

            else 
            {
                // For an unrecognised changer name, maxslot keeps the DefaultCapacity value parsed
                // above, the device key is empty and no changer flag is set.
                AutoSlot.device = "";
                AutoSlot.maxchgr = 0; 

            }

            // Turns the event ID into a zero-based disc index. The index is used by ShowPlayer in
            // the player cases and recomputed in the default branch.
            if ((MenuEventID)==c.cMenuAIDPlay)
            {
                index = 0;
            }
            else if ((MenuEventID) < c.cMultiDisc)
            {
                // Disc events sit two per disc above cMenuAIDPlay. An offset of 6 gives 6/2-1 = 2,
                // the third disc. An offset of 7 gives 7/2-1 = 2 by integer division, so both
                // sides of a disc share an index. This branch also catches IDs below cMenuAIDPlay.
                index = ((MenuEventID -c.cMenuAIDPlay)/2)-1;
            }
            else
            {
                 // IDs at or above cMultiDisc use the plain offset minus one, with no halving.
                 index = MenuEventID - c.cMenuAIDPlay - 1;
            }

            switch (MenuEventID)
            {               
                // Reset Player runs only when the hosted player is enabled and the Pro flag is
                // set. It rebuilds the player from an empty list with the profile notes, stops
                // every player but the first, and clears the play list.
                case c.cMgrAid:
                    if ((config.UsePlayer & ProVersion))
                    {
                        notes = dvdid.GetNotes();                       
                        // The index computed from the event ID is discarded here, and the rebuild
                        // always uses the load position 0.
                        index = 0; // LOAD EVENT
                        
                        BuildPlayer(new ArrayList(), false, index, notes);
                        player.HideStopAllPlayersExcept(0);
                        player.clearListToolStripMenuItem_Click(new object(), new EventArgs());
                    }
                    break;

                // Switching to file associations tears down the hosted player. It stops the
                // browser and both media players, empties the list, and swaps the menu for a
                // single "Play using hosted player" item. Then it hides the windows and persists
                // UsePlayer as false.
                case c.cFileAid:
                    config.Reload();
                    if ((config.UsePlayer & ProVersion))
                    {
                        player.webBrowser1.Stop();
                        player.RebuildBrowser();
                        player.webBrowser1.DocumentText = "";
                        player.listView1.Items.Clear();

                        player.axWindowsMediaPlayer1.Ctlcontrols.stop();
                        // Each stopped player is given a fresh empty playlist, so nothing queued
                        // before the switch stays attached.
                        player.axWindowsMediaPlayer1.currentPlaylist = player.axWindowsMediaPlayer1.newPlaylist("", ""); 
                        player.axWindowsMediaPlayer2.Ctlcontrols.stop();
                        player.axWindowsMediaPlayer2.currentPlaylist = player.axWindowsMediaPlayer1.newPlaylist("", ""); 

                        // All four player-related menu tokens are released and blanked before one
                        // item is re-registered. After this case only the hosted-player item
                        // remains under Tools.
                        UnregisterMenuItem(ref MenuPlayer); MenuPlayer = "";
                        UnregisterMenuItem(ref MenuFile); MenuFile = "";
                        UnregisterMenuItem(ref MenuMgr); MenuMgr = "";
                        UnregisterMenuItem(ref MenuPList); MenuPList = "";
                        MenuPlayer = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools", "Play using hosted player", c.cPlayerAid);
                        // The saved playlist and savelist are both emptied, so a later switch back
                        // to the hosted player starts with nothing from this session.
                        savedplaylist = player.axWindowsMediaPlayer1.newPlaylist("", ""); 
                        player.Hide();
                        HostWin.HideWindow();
                        config.UsePlayer = false;
                        savelist.Clear();
                        config.Save();
                    }
                    break;

                // Switching to the hosted player reverses the file-association case. It registers
                // Reset Player and Play Using File Associations with glyphs, persists UsePlayer as
                // true, builds the playlist icons and shows the player for savelist at the
                // computed index.
                case c.cPlayerAid:
                    if (ProVersion)
                    {
                        config.Reload();

                        UnregisterMenuItem(ref MenuPlayer); MenuPlayer = "";
                        UnregisterMenuItem(ref MenuFile); MenuFile = "";
                        UnregisterMenuItem(ref MenuMgr); MenuMgr = "";
                        UnregisterMenuItem(ref MenuPList); MenuPList = "";
                        MenuMgr = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools", "Reset Player", c.cMgrAid);
                        DVDProfilerAPI.SetMenuGlyph(MenuMgr, PBLarge, PBSmall, "Refresh Player", "Stop Player and reset hang condition.");
                        MenuFile = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools", "Play Using File Associations", c.cFileAid);
                        DVDProfilerAPI.SetMenuGlyph(MenuFile, PBLarge, PBSmall, "Use Windows File Assocuation", "Stop Using Player to render media.");

                        // The setting is saved before the player is shown, so the hosted-player
                        // choice persists even if showing the player fails.
                        config.UsePlayer = true;
                        config.Save();
                        MakePlayListIcons();
                        player.HideStopAllPlayersExcept(0);
                        ShowPlayer(false, savelist, dvdid, index);

                    }

                    break;

                // Shows the hosted player and makes sure something is selected to play. Either it
                // resumes the current item when the list is in step with the first player's
                // playlist, or it loads a default playlist file when the list is empty.
                case c.cPListAid:
                    if ((config.UsePlayer & ProVersion))
                    {
                        config.Reload();
                        player.HideStopAllPlayersExcept(0);
                        ShowPlayer(false, savelist, dvdid, index);
                        // The list view and the first player's playlist count as in step only when
                        // both have the same nonzero item count. A partly filled list matches
                        // neither branch and is left as it is.
                        if (player.listView1.Items.Count > 0 & player.axWindowsMediaPlayer1.currentPlaylist.count == player.listView1.Items.Count)
                        {
                            // A selected row takes priority. A stored position past the end falls
                            // back to 0: with 5 items, a currentitem of 7 becomes 0.
                            if (player.listView1.SelectedIndices.Count > 0) Player.currentitem = player.listView1.SelectedIndices[0];
                            Player.currentitem = Player.currentitem < player.listView1.Items.Count ? Player.currentitem : 0;
                            CurrentPlayer = player.WhichPlayer(player.listView1.Items[Player.currentitem].Text);
                        }
                        else if (player.listView1.Items.Count == 0)
                        {
                            // The default playlist path is built from the substituted scene-photos
                            // folder, the profile ID and "DefaultPlayList". The .m3u, .wpl and
                            // .html extensions are tried in that order, and only the first one
                            // found is loaded.
                            string playlistBase = player.substituteVars(config.scenephotos) + "\\" + dvdid.GetProfileID() + "\\DefaultPlayList";
                            if (File.Exists(playlistBase + ".m3u"))
                            {
                                player.AddLoadedItems(playlistBase + ".m3u");
                            }
                            else if (File.Exists(playlistBase + ".wpl"))
                            {
                                player.AddLoadedItems(playlistBase + ".wpl");
                            }
                            else if (File.Exists(playlistBase + ".html"))
                            {
                                player.AddLoadedItems(playlistBase + ".html");
                            }
                            // When loading produced items, the first one is selected and a left
                            // double-click is simulated so playback starts at once.
                            if (player.listView1.Items.Count > 0)
                            {
                                Player.currentitem = 0;
                                player.listView1.Items[0].Selected = true;
                                CurrentPlayer = player.WhichPlayer(player.listView1.Items[Player.currentitem].Text);
                                player.listView1_MouseDoubleClick(new object(), new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                            }
                        }
                    }
                    break;

                // Picks the first non-empty Netflix source in a fixed order: instant-watch URL,
                // then trailer, then title page URL. If all are empty, it queues the Netflix home
                // page. The FlixAux fields are filled by checkflix_ProgressChanged.
                case c.cNetflixAid:
                    if (FlixAux.InstantURL != "")
                    {
                        player.watchInstantlyToolStripMenuItem_Click(new object(), new EventArgs());
                    }
                    else if (FlixAux.NetflixTrailer != "")
                    {
                        player.playTrailerToolStripMenuItem_Click(new object(), new EventArgs());
                    }
                    else if (FlixAux.NetflixURL != "")
                    {
                        // The list is cleared before the URL is added, so the single new entry
                        // sits at index 0 and is the one selected and double-clicked.
                        player.clearListToolStripMenuItem_Click(new object(), new EventArgs());
                        player.addURLToPlaylistToolStripMenuItem_Click(new object(), new EventArgs());
                        player.listView1.Items[0].Selected = true;
                        player.listView1_MouseDoubleClick(new object(), new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
                    }
                    else
                    {
                        player.clearListToolStripMenuItem_Click(new object(), new EventArgs());
                        player.AddListViewItemsToPlayerPlayList(false, 0, "http://www.netflix.com");
                        player.listView1.Items[0].Selected = true;
                        player.listView1_MouseDoubleClick(new object(), new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
                    }
                    break;

                // Clipboard text is run as button codes only while automation is on. Plugin mode
                // and the engine's profile are set before processing.
                case c.cRunClipAid: //clipload
                    {
                        if (AutoOn)
                        {


                            if (Clipboard.ContainsText())
                            {
                                String s = Clipboard.GetText();
                                String error;
                                avEngine.PluginMode = true;
                                avengine.dvdid = dvdid;
                                avengine.ProcessButtonCodes(s, dvdid, 0, out error); 
                            }

                        }
                    }
                    break;

                // The editor opens modally, so this call blocks until the user closes it.
                case c.cAutoAid: //Start Editor
                    {
                        avEngine.editauto.ShowDialog();
                    }
     
                    break;
                case c.cLoadAid:
                    {
                        // Loading an automation file reuses the editor's own menu handler, called
                        // with a placeholder sender and empty event arguments.
                        avEngine.editauto.loadAutomationFileToolStripMenuItem_Click(new object(), new EventArgs());
                    }

                    break;
 
                // Automation toggle. All four automation items are removed first, then
                // re-registered so the label shows the action the next click will take.
                case c.cAutoOnAid:

                { // automation toggle
                    UnregisterMenuItem(ref MenuAutoOn);
                    UnregisterMenuItem(ref MenuRunClipAction);
                    UnregisterMenuItem(ref MenuAuto);
                    UnregisterMenuItem(ref MenuLoad);

                    // Flips AutoOn. Turning it off leaves only the "Turn Automation On" item,
                    // because all four items were removed above. Turning it on also adds "Run
                    // Clipboard Action", plus either the editor (Pro) or the file loader
                    // (otherwise).
                    if (AutoOn)
                    {
                        AutoOn = false;
                        MenuAutoOn = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools\\Automation", "Turn Automation On", c.cAutoOnAid);
                    }
                    else
                    {
                        AutoOn = true;
                        MenuAutoOn = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools\\Automation", "Turn Automation Off", c.cAutoOnAid);
                        MenuRunClipAction = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools\\Automation", "Run Clipboard Action", c.cRunClipAid);
                    }
                    if (AutoOn)
                    {
                        if (ProVersion)
                        {
                            MenuAuto = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools\\Automation", "Automation Editor", c.cAutoAid);
                        }
                        else
                        {
                            MenuLoad = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools\\Automation", "Load Automation File", c.cLoadAid);
                        } 

                    }
                    // The new state is written to the automation settings and saved, so the toggle
                    // persists.
                    avconfig.AutoOn = AutoOn;
                    avconfig.Save();
                } break;
                

                // Plays side A of disc 0 only when the discs and location fields left by the last
                // menu build describe a single-disc series. Otherwise the event does nothing.
                case c.cDropDown:
                    if ((discs == 1 & location == "series")) //Player Only Event
                    {
                        Play(0, "A"); 
                    }
                    break;
                // Handles disc play events. cMultiDisc builds a popup of every disc and side. IDs
                // from cMenuAIDPlay upward either play a disc side or, for a single-disc series,
                // show its episode menu.
                default: //Play.DVDLoad Event

                ToolStripMenuItem[] menu = new ToolStripMenuItem[] { };
                ToolStripMenuItem ti = new ToolStripMenuItem();

                if (MenuEventID == c.cMultiDisc)
                {
                    try
                    {
                            // The popup is shown at the cursor first and then cleared and
                            // refilled, so its contents are rebuilt on every multi-disc click.
                            player.contextMenuStrip1.Show(System.Windows.Forms.Cursor.Position);
                            player.contextMenuStrip1.Items.Clear();                        

                            // When the cached disc count differs from the profile's count, the
                            // database is requeried and the profile is reloaded by its ID before
                            // discs is refreshed. This keeps the loop from reading disc indexes
                            // that no longer exist.
                            if (discs != dvdid.GetDiscCount())
                            {
                                DVDProfilerAPI.RequeryDatabase();
                                DVDProfilerAPI.DVDByProfileID(out dvdid, dvdid.GetProfileID(), -1, -1);  
                                discs = dvdid.GetDiscCount();
                            }

                            // If the profile still has no ID, the displayed profile is used
                            // instead.
                            if (dvdid.GetProfileID() == null) dvdid = DVDProfilerAPI.GetDisplayedDVD();
                            // Discs are numbered from 1 for labels and tags, while GetDiscByIndex
                            // and the file lookups take i-1. index and notes are passed by ref and
                            // may be changed by the lookup, so index is reset from i on each pass.
                            for (int i = 1; i <= discs; i++)
                            {
                                ti = new ToolStripMenuItem();
                                dvdid.GetDiscByIndex(i - 1, out DescriptionSideA, out DescriptionSideB, out LabelSideA, out LabelSideB, out DiscIDSideA, out DiscIDSideB, out DualLayeredSideA, out DualLayeredSideB, out Location, out Slot);
                                notes = dvdid.GetNotes();
                                string filepath = "";
                                index = i - 1;

                                if (Location == null) Location = "";
                                location = Location.Trim().ToLower();
                                // The file path comes from the notes through GetFilePath when the
                                // location starts with "file", "usbirt" or "rs232", or for any
                                // location when PlayAV is on. Otherwise a location starting with
                                // "[ply]" carries the path itself: "[ply] d:\media\film.iso" gives
                                // "d:\media\film.iso", lower-cased like location.
                                if (Location.Trim().ToLower().IndexOf("file") == 0)
                                {
                                    filepath = Methods.GetFilePath(ref index, ref notes);
                                }

                                else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                                {
                                    filepath = Methods.GetFilePath(ref index, ref notes);
                                }

                                else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                                {
                                    filepath = Methods.GetFilePath(ref index, ref notes);
                                }
                                else if (config.PlayAV)
                                { filepath = Methods.GetFilePath(ref index, ref notes); }
                                else
                                {

                                    if (location.IndexOf("[ply]") == 0)
                                    {
                                        filepath = location.Replace("[ply]", "").Trim();
                                    }

                                }
                                // After variable substitution, quotes are stripped and each & is
                                // doubled, because a single & in ToolStripMenuItem text marks a
                                // mnemonic and would not be displayed.
                                SubstVars(ref filepath, dvdid, (i - 1), 0, 0);
                                filepath = filepath.Replace("\"", "").Replace("&", "&&");

                                // A series disc gets its episode submenu attached to the item. If
                                // IfEpisodeSubMenu returns false, the exception thrown here is
                                // caught below. Its message is then shown as a notification, and
                                // no further discs are added to the popup.
                                bool isseries = location.IndexOf("series") == 0;
                                if (isseries)
                                {
                                    if (IfEpisodeSubMenu(i-1, out menu))
                                    {
                                        ti.DropDown.Items.AddRange(menu);
                                    }
                                    else
                                    {
                                        ti.MouseDown -= new MouseEventHandler(ti_MouseDown);
                                        ti.MouseDown += new MouseEventHandler(ti_MouseDown);
                                        throw new Exception("Unexpected Exception");
                                    }
                                }
                                // A non-empty side B description means a two-sided disc, so two
                                // entries are added. Side A is tagged 2*i and side B 2*i+1. For
                                // disc 3 that gives tags 6 and 7, with labels "3:(A) ..." and
                                // "3:(B) ...".
                                if ((DescriptionSideB ?? "") != "")
                                {
                                    DescriptionSideA = DescriptionSideA.Replace("\"", "").Replace("&", "&&");
                                    ti.Text = i.ToString() + ":(A) " + DescriptionSideA + (filepath == "" ? "" : ": " + System.IO.Path.GetFileName(filepath));
                                    ti.Tag = 2 * i; //ID
                                    ti.Image = LoadDVDResources.playbar_Movies_16x16;
                                    // Removing the handler before adding it guarantees one
                                    // subscription. On a newly created item the removal has no
                                    // effect.
                                    ti.MouseDown -= new MouseEventHandler(ti_MouseDown);
                                    ti.MouseDown += new MouseEventHandler(ti_MouseDown);
                                    player.contextMenuStrip1.Items.Add(ti);

                                    // Side B gets its own item and a path from GetFilePathSideB.
                                    // When no branch below assigns a new value, filepath keeps the
                                    // side A value computed earlier.
                                    ti = new ToolStripMenuItem();

                                    if (Location.Trim().ToLower().IndexOf("file") == 0)
                                    {
                                        filepath = Methods.GetFilePathSideB(ref index, ref notes);
                                    }
                                    else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                                    {
                                        filepath = Methods.GetFilePathSideB(ref index, ref notes);
                                    }
                                    else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                                    {
                                        filepath = Methods.GetFilePathSideB(ref index, ref notes);
                                    }

                                    else if (config.PlayAV)
                                    { filepath = Methods.GetFilePathSideB(ref index, ref notes); }
                                    else
                                    {
                                        if (location.IndexOf("[ply]") == 0)
                                        {
                                            filepath = location.Replace("[ply]", "").Trim();
                                        }
                                    }
                                    SubstVars(ref filepath, dvdid, (i - 1), 0, 0);
                                    filepath = filepath.Replace("\"", "").Replace("&", "&&");
                                    DescriptionSideB = DescriptionSideB.Replace("\"", "").Replace("&", "&&");
                                    ti.Text = i.ToString() + ":(B) " + DescriptionSideB+ (filepath == "" ? "" : ": " + System.IO.Path.GetFileName(filepath));
                                    ti.Tag = 1 + 2 * i;  //ID
                                    ti.Image = LoadDVDResources.playbar_Movies_16x16;
                                    ti.MouseDown -= new MouseEventHandler(ti_MouseDown);
                                    ti.MouseDown += new MouseEventHandler(ti_MouseDown);
                                    player.contextMenuStrip1.Items.Add(ti);
                                }
                                else
                                {
                                    // A single-sided disc gets one entry, labelled "i:
                                    // description" without a side marker and tagged 2*i.
                                    DescriptionSideA = DescriptionSideA.Replace("\"", "").Replace("&", "&&");
                                    ti.Text = i.ToString() + ": " + DescriptionSideA + (filepath == "" ? "" : ": " + System.IO.Path.GetFileName(filepath));
                                    ti.Tag = 2 * i;  //ID
                                    ti.Image = LoadDVDResources.playbar_Movies_16x16;
                                    ti.MouseDown -= new MouseEventHandler(ti_MouseDown);
                                    ti.MouseDown += new MouseEventHandler(ti_MouseDown);
                                    player.contextMenuStrip1.Items.Add(ti);
                                }
                            }
                        }
                    catch (Exception ex)
                    {
                        // Any failure while building the popup, including the series exception
                        // above, ends up here. The entries added so far stay in the menu.
                        DVDProfilerAPI.ShowNotification(ex.Message, "Error");
                    }
                }
                else if (MenuEventID >= c.cMenuAIDPlay)
                {
                    // For a single-disc series at index 0, the episode menu is shown at the cursor
                    // instead of playing. When IfEpisodeSubMenu returns false, the click does
                    // nothing. discs and location come from the last menu build, not from this
                    // call.
                    if ((discs == 1 & index == 0 & location == "series")) //Player Only Event
                    {
                        ToolStripMenuItem[] menus; 
                        if (IfEpisodeSubMenu(index, out menus))
                        {
                            player.contextMenuStrip1.Show(System.Windows.Forms.Cursor.Position);
                            player.contextMenuStrip1.Items.Clear();                            
 
                            player.contextMenuStrip1.Items.AddRange(menus);
                        }
                    }
                    else
                    {
                        // Recomputes the disc index with the same halving as above, and takes the
                        // side from the parity of the raw event ID: an even ID plays side A and an
                        // odd ID plays side B. cMenuAIDPlay itself always plays disc 0 side A.
                        int iSide = 0;
                        if (MenuEventID == c.cMenuAIDPlay) { index = 0; }
                        else
                        {
                            index = ((MenuEventID - c.cMenuAIDPlay) / 2) - 1;
                            Math.DivRem(MenuEventID, 2, out iSide); //iSide 0=Side A 1=Side B
                        }
                        if (iSide == 0)
                            { Play(index, "A"); }
                        else
                            { Play(index, "B"); }
                    }

                }
                break;
            }          
        }

        #endregion

        #region other main functions     
  

        /// <summary>
        /// DoWork only forwards its arguments through ReportProgress, so the availability check
        /// itself runs in this handler rather than in DoWork. UserState must hold at least five
        /// strings. The check also fills NetflixURL and InstantAvailable through its out
        /// parameters.
        /// </summary>
        void checkflix_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            string[] dataValues = (string[])e.UserState;
            FlixAux.NetflixAvailable = FlixAux.CheckNetFlixAvailability(dataValues[0], dataValues[1], dataValues[2], dataValues[3], dataValues[4], out FlixAux.NetflixURL, out FlixAux.InstantAvailable);
            FlixAux.NetflixAvailable = false; 
        }

        void checkflix_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            
        }

        /// <summary>
        /// e.Argument is expected to be a DoWorkEventArgs whose own Argument is the string array,
        /// so callers must wrap the array that way. Any other argument type makes the cast throw.
        /// The work reports 100 percent once and sets the result to true.
        /// </summary>
        void checkflix_DoWork(object sender, DoWorkEventArgs e)
        {
            string[] dataValues = (string[])((DoWorkEventArgs)e.Argument).Argument;
            BackgroundWorker b = (BackgroundWorker)sender;
            b.ReportProgress(100, dataValues);
            e.Result = true;            
        }


        /// <summary>
        /// Releases every disc menu token from slot start to the end of the array. Each released
        /// slot is blanked, so a later call skips it. Empty and null slots are left alone.
        /// </summary>
        private void UnRegister(int start)
        {
            for (int i = start; i < LoadDVD.MenuTokenLoadDiscs.Length; i++)
            {
                if ((LoadDVD.MenuTokenLoadDiscs[i]) != "" & !(LoadDVD.MenuTokenLoadDiscs[i] == null))
                {
                    UnregisterMenuItem(ref LoadDVD.MenuTokenLoadDiscs[i]);
                    LoadDVD.MenuTokenLoadDiscs[i] = "";
                }
            }
        }

        /// <summary>
        /// The keys of discMenu are menu tokens. Each non-empty key is unregistered with DVD
        /// Profiler, and then the collection is emptied so no stale token remains.
        /// </summary>
        private void discMenuClear()
        {
            foreach (Object s in discMenu.Keys)
            {
                if ("" != ((string)s)) DVDProfilerAPI.UnregisterMenuItem((string)s);
            }
            discMenu.Clear();
        }

        /// <summary>
        /// Registers the menu entries for disc i, counted from 1. Side A uses slot 2*i and event ID
        /// tokenID+2*i, and side B uses slot 2*i+1 and event ID tokenID+1+2*i. With i = 2 that
        /// means slots 4 and 5 and IDs tokenID+4 and tokenID+5. The side B slot is used only when a
        /// side B description exists.
        /// </summary>
        private void CreateSingleDiscMenu(ref Boolean blankmenuid, ref string[] MenuTokenLoadDiscs, int i, int tokenID)
        {
            int index = i - 1;
            string filepath = "";
            // blankmenuid records whether the side A slot was empty before it is cleared below.
            // The value is handed to every builder call.
            blankmenuid = LoadDVD.MenuTokenLoadDiscs[2*i] == "";
            // Both old tokens are unregistered through the ref parameter, while the static field
            // is what gets blanked and passed to the builders. These are the same slots only when
            // the caller passes LoadDVD.MenuTokenLoadDiscs.
            DVDProfilerAPI.UnregisterMenuItem(MenuTokenLoadDiscs[2 * i]);
            DVDProfilerAPI.UnregisterMenuItem(MenuTokenLoadDiscs[1+2 * i]);
            
            if (LoadDVD.MenuTokenLoadDiscs[2*i] != "") LoadDVD.MenuTokenLoadDiscs[2*i] = ""; 
            if (LoadDVD.MenuTokenLoadDiscs[1+2*i] != "") LoadDVD.MenuTokenLoadDiscs[1+2*i] = ""; 
            dvdid.GetDiscByIndex(index, out DescriptionSideA, out DescriptionSideB, out LabelSideA,
                out LabelSideB, out DiscIDSideA, out DiscIDSideB, out DualLayeredSideA,
                out DualLayeredSideB, out Location, out Slot);

            // Null location and slot values are normalised to empty strings, so the prefix tests
            // below cannot fail on null.
            if (Location == null) Location = "";
            if (Slot == null) Slot = "";
            filepath = "";
            location = Location.Trim().ToLower();
            // A location that starts with "series" marks a series disc. Its entries point the user
            // to a series file instead of showing a file name.
            bool isseries = location.IndexOf("series") == 0;
            // The side A path follows the same rules as the popup: a notes lookup for "file",
            // "usbirt" and "rs232" locations or when PlayAV is on, and otherwise the text after a
            // "[ply]" prefix.
            if (Location.Trim().ToLower().IndexOf("file") == 0)
            {
                filepath = Methods.GetFilePath(ref index, ref notes);
            }
            else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
            {
                filepath = Methods.GetFilePath(ref index, ref notes);
            }
            else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
            {
                filepath = Methods.GetFilePath(ref index, ref notes);
            }
            else if (config.PlayAV)
            {
                filepath = Methods.GetFilePath(ref index, ref notes);
            }
            else
            {
                if (location.IndexOf("[ply]") == 0)
                {
                    filepath = location.Replace("[ply]", "").Trim();
                }
            }

           // Menu placement follows the settings. ContextMenu builds context-menu entries under
           // "Play/Retrieve Disc". Otherwise MainMenu builds DVD menu entries under the same
           // label. Otherwise the entries go under "DVD\&Play/Retrieve Disc".
           if (config.ContextMenu)
           {
               if ((DescriptionSideB ?? "") != "")
               {
                   // Series entries on a two-sided disc end with "Select Series File" for both
                   // sides instead of a file name.
                   if (isseries)
                   {
                       BuildContextMenu(blankmenuid, ref LoadDVD.MenuTokenLoadDiscs[2 * i],
                           (tokenID + 2 * i), "Play/Retrieve Disc",
                           i.ToString() + ":(A) " + DescriptionSideA + ": Select Series File", i);
                       if (Location.Trim().ToLower().IndexOf("file") == 0)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }
                       else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }
                       else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }
                       else if (config.PlayAV)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }
                       BuildContextMenu(blankmenuid, ref LoadDVD.MenuTokenLoadDiscs[1 + 2 * i],
                           (tokenID + 1) + 2 * i, "Play/Retrieve Disc",
                           i.ToString() + ":(B) " + DescriptionSideB + ": Select Series File", i);
                   }
                   else
                   {
                       // The side A label is built before filepath is replaced with the side B
                       // lookup, so each label shows its own side's file name.
                       BuildContextMenu(blankmenuid, ref LoadDVD.MenuTokenLoadDiscs[2 * i],
                       (tokenID + 2 * i), "Play/Retrieve Disc",
                       i.ToString() + ":(A) " + DescriptionSideA +
                       (filepath == "" ? "" : ": " + System.IO.Path.GetFileName(filepath)), i);

                       if (Location.Trim().ToLower().IndexOf("file") == 0)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }

                       else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }

                       else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }
                       else if (config.PlayAV)
                       { filepath = Methods.GetFilePathSideB(ref index, ref notes); }
                       else
                       {

                           // With a "[ply]" location, both sides resolve to the same path, because
                           // the prefix text belongs to the disc rather than to a side.
                           if (location.IndexOf("[ply]") == 0)
                           {
                               filepath = location.Replace("[ply]", "").Trim();
                           }

                       }
                       BuildContextMenu(blankmenuid, ref LoadDVD.MenuTokenLoadDiscs[1 + 2 * i],
                       (tokenID + 1) + 2 * i, "Play/Retrieve Disc",
                       i.ToString() + ":(B) " + DescriptionSideB + (filepath == "" ? "" : ": " + System.IO.Path.GetFileName(filepath)), i);
                   }
               }
               else
               {
                   // A single-sided disc registers only the side A slot. The side B slot stays
                   // blank after the clearing above.
                   if (isseries)
                   {
                       BuildContextMenu(blankmenuid, ref LoadDVD.MenuTokenLoadDiscs[2 * i],
                       (tokenID + 2 * i), "Play/Retrieve Disc",
                       i.ToString() + ": " + DescriptionSideA, i);
                   }
                   else
                   {
                       BuildContextMenu(blankmenuid, ref LoadDVD.MenuTokenLoadDiscs[2 * i],
                       (tokenID + 2 * i), "Play/Retrieve Disc",
                       i.ToString() + ": " + DescriptionSideA +
                       (filepath == "" ? "" : ": " + System.IO.Path.GetFileName(filepath)), i);
                   }
               }
           }
           else if (config.MainMenu)
           {
               // Same side and series rules as the context-menu branch, but the entries are
               // registered through BuildDVDMenu.
               if ((DescriptionSideB ?? "") != "")
               {
                   if (isseries)
                   {
                       BuildDVDMenu(blankmenuid, ref LoadDVD.MenuTokenLoadDiscs[2 * i],
                           (tokenID + 2 * i), "Play/Retrieve Disc",
                           i.ToString() + ":(A) " + DescriptionSideA + ": Select Series File", i);
                       if (Location.Trim().ToLower().IndexOf("file") == 0)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }
                       else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }
                       else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }
                       else if (config.PlayAV)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }
                       BuildDVDMenu(blankmenuid, ref LoadDVD.MenuTokenLoadDiscs[1 + 2 * i],
                           (tokenID + 1) + 2 * i, "Play/Retrieve Disc",
                           i.ToString() + ":(B) " + DescriptionSideB + ": Select Series File", i);
                   }
                   else
                   {
                       BuildDVDMenu(blankmenuid, ref LoadDVD.MenuTokenLoadDiscs[2 * i],
                           (tokenID + 2 * i), "Play/Retrieve Disc",
                           i.ToString() + ":(A) " + DescriptionSideA +
                           (filepath == "" ? "" : ": " + System.IO.Path.GetFileName(filepath)), i);
                       if (Location.Trim().ToLower().IndexOf("file") == 0)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }
                       else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }

                       else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }
                       else if (config.PlayAV)
                       { filepath = Methods.GetFilePathSideB(ref index, ref notes); }
                       else
                       {

                           if (location.IndexOf("[ply]") == 0)
                           {
                               filepath = location.Replace("[ply]", "").Trim();
                           }

                       }
                       BuildDVDMenu(blankmenuid, ref LoadDVD.MenuTokenLoadDiscs[1 + 2 * i],
                           (tokenID + 1) + 2 * i, "Play/Retrieve Disc",
                           i.ToString() + ":(B) " + DescriptionSideB + (filepath == "" ? "" : ": " + System.IO.Path.GetFileName(filepath)), i);
                   }
               }
               else
               {
                   if (isseries)
                   {
                       BuildDVDMenu(blankmenuid, ref LoadDVD.MenuTokenLoadDiscs[2 * i],
                       (tokenID + 2 * i), "Play/Retrieve Disc",
                       i.ToString() + ": " + DescriptionSideA, i);
                   }
                   else
                   {
                       BuildDVDMenu(blankmenuid, ref LoadDVD.MenuTokenLoadDiscs[2 * i],
                       (tokenID + 2 * i), "Play/Retrieve Disc",
                       i.ToString() + ": " + DescriptionSideA +
                       (filepath == "" ? "" : ": " + System.IO.Path.GetFileName(filepath)), i);
                   }
               }
           }
           else
           {
               // The fallback placement registers the same entries under a "DVD" parent path. It
               // is used when neither the context menu nor the main menu option is set.
               if ((DescriptionSideB ?? "") != "")
               {
                   if (isseries)
                   {
                       BuildDVDMenu(blankmenuid, ref LoadDVD.MenuTokenLoadDiscs[2 * i],
                           (tokenID + 2 * i), "DVD\\&Play/Retrieve Disc",
                           i.ToString() + ":(A) " + DescriptionSideA + ": Select Series File", i);
                       if (Location.Trim().ToLower().IndexOf("file") == 0)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }
                       else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }
                       else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }
                       else if (config.PlayAV)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }
                       BuildDVDMenu(blankmenuid, ref LoadDVD.MenuTokenLoadDiscs[1 + 2 * i],
                           (tokenID + 1) + 2 * i, "DVD\\&Play/Retrieve Disc",
                           i.ToString() + ":(B) " + DescriptionSideB + ": Select Series File", i);
                   }
                   else
                   {
                       BuildDVDMenu(blankmenuid, ref LoadDVD.MenuTokenLoadDiscs[2 * i],
                           (tokenID + 2 * i), "DVD\\&Play/Retrieve Disc",
                           i.ToString() + ":(A) " + DescriptionSideA +
                           (filepath == "" ? "" : ": " + System.IO.Path.GetFileName(filepath)), i);

                       if (Location.Trim().ToLower().IndexOf("file") == 0)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }
                       else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }

                       else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                       {
                           filepath = Methods.GetFilePathSideB(ref index, ref notes);
                       }
                       else if (config.PlayAV)
                       { filepath = Methods.GetFilePathSideB(ref index, ref notes); }
                       else
                       {

                           if (location.IndexOf("[ply]") == 0)
                           {
                               filepath = location.Replace("[ply]", "").Trim();
                           }

                       }
                       BuildDVDMenu(blankmenuid, ref LoadDVD.MenuTokenLoadDiscs[1 + 2 * i],
                           (tokenID + 1) + 2 * i, "DVD\\&Play/Retrieve Disc",
                           i.ToString() + ":(B) " + DescriptionSideB + (filepath == "" ? "" : ": " + System.IO.Path.GetFileName(filepath)), i);
                   }
               }
               else
               {
                   if (isseries)
                   {
                       // In this fallback branch a single-sided series entry also carries the
                       // "Select Series File" suffix.
                       BuildDVDMenu(blankmenuid, ref LoadDVD.MenuTokenLoadDiscs[2 * i],
                       (tokenID + 2 * i), "DVD\\&Play/Retrieve Disc",
                       i.ToString() + ": " + DescriptionSideA + ": Select Series File", i);
                   }
                   else
                   {
                       BuildDVDMenu(blankmenuid, ref LoadDVD.MenuTokenLoadDiscs[2 * i],
                       (tokenID + 2 * i), "DVD\\&Play/Retrieve Disc",
                       i.ToString() + ": " + DescriptionSideA +
                       (filepath == "" ? "" : ": " + System.IO.Path.GetFileName(filepath)), i);
                   }
               }
           }

        }
        #endregion
    }
}
