/*
 * Dispatches the host's numbered events to the plugin through HandleEvent, using the event number
 * to pick an action and casting EventData to whatever that event carries: a string, a menu id or a
 * profile ID. Menu-click events are first mapped to a local index, which runs a disc file attach,
 * a bulk flag, export or clear over flagged profiles, or falls through to HandleMenuClick. Event
 * 400 loads a profile, either the one named in EventData or the displayed one. It then either runs
 * the automation path and returns, or rebuilds the toolbar glyphs, the per-disc file path menus
 * and the play menus for that profile's disc count. The events share state through class fields
 * such as dvdid, disc, the disc side fields, the menu token strings and config, so a disc chosen
 * in one event is read by a later one.
 */
using System;
using System.Windows.Forms;
using System.Management;
using System.Security;
using System.Web;

using Valsafen.DVDProfilerPlugin;

using WMPLib;
using AxWMPLib;



namespace LoadDVD
{
    public partial class LoadDVD : IDVDProfilerPlugin, IDVDProfilerPluginInfo
    {
        #region Handle Events
        /// <summary>
        /// Handles events from the DVD Profiler 
        /// </summary>
        public void HandleEvent(int EventType, object EventData)
        {
            // Starts as an empty array so that, in the flagging branches, a helper that adds
            // nothing leaves a list the foreach loops simply skip.
            object[] profileIDs = new object[0];

            // Cleared on every event, so EventException holds text only while the most recent
            // event was type 0.
            EventException = "";
            switch (EventType)
            {
                case 0:
                    // Event 0 carries a string, which is stored as is; any other payload type
                    // would make this cast throw.
                    EventException = (string)EventData;
                    break;
                case 300:  // set from a view plugin
                    FromViewPlugins = true;
                    break;
                case 301:
                    FromViewPlugins = false;
                    break;
                // Events 200 and 206 share one path: reload the settings, take the current profile
                // as the one being edited, and rebuild the menus with true.
                case 200:
                case 206:
                    config.Reload();
                    dvdidEdit = dvdid;
                    RebuildMenu(true);
                    break;

                case 100: // registered menu item clicked
                    // All the standard and toolbar menu items are here

                    int index = -1;
  
                    // Only negative menu ids are mapped here. Non-negative ids, and negative ids
                    // that match none of the checks below, keep index -1 and end up in
                    // HandleMenuClick through the default case.
                    if ((int)EventData < 0) // this basically says main menu or context menu
                    {
                        // Negative ids at or above cAddPath are the disc file path items, so the
                        // test order matters: they must be caught before the cDelPath range below.
                        if (((int)EventData >= c.cAddPath))
                        {
                            index = 0; // main menu
                        }
                        else
                        {
                            // Ids in the half-open range from cDelPath up to cAddPath are the
                            // per-disc play items; anything below cDelPath is checked against the
                            // single command ids.
                            if ((int)EventData >= c.cDelPath && (int)EventData < c.cAddPath)
                                index = 1;  // context menu for toolbar items == disc menus
                            else
                                switch ((int)EventData)
                                {
                                    case c.cBulkImport:
                                        index = 2;  // Bulk My Links Import
                                        break;
                                    case c.cMyLinksImport:
                                        index = 3;  // Import My Links
                                        break;
                                    case c.cMyLinksFlag: // flag using My Links
                                        index = 4;
                                        break;
                                    case c.cOnlineFlag:
                                        index = 5;
                                        break;
                                    case c.cMyLinksExport:
                                        index = 6;
                                        break;
                                    case c.cOnlineExport:
                                        index = 7;
                                        break;
                                    case c.cMyLinksClear:
                                        index = 8;
                                        break;
                                    case c.cFilePathsCopy:
                                        index = 9;
                                        break;
                                    default:
                                        break;
                                }
                        }
                    }
                    switch (index)
                    {
                        case 0: // disc menu items: attach a file to the disc
                            // Begins with the displayed profile only to get its ID, then looks the
                            // profile up again by that ID so dvdid refers to the stored record.
                            dvdid = DVDProfilerAPI.GetDisplayedDVD();

                            DVDProfilerAPI.DVDByProfileID(out dvdid, dvdid.GetProfileID(), -1, -1);
                            // Turns the clicked item id into a zero-based disc index. The menu
                            // loop for event 400 registers disc c with id -1000 + c, so the offset
                            // from cAddPath is the disc's position.
                            disc = (int)EventData - c.cAddPath; // used by the new set disc code

                            // Reads every field of the chosen disc so they can all be written back
                            // unchanged at the save below, with only the location and slot
                            // replaced.
                            dvdid.GetDiscByIndex(disc, out DescriptionSideA, out DescriptionSideB, out LabelSideA, out LabelSideB, out DiscIDSideA, out DiscIDSideB, out DualLayeredSideA, out DualLayeredSideB, out Location, out Slot);
                            OpenFileDialog dlg = new OpenFileDialog();
                            dlg.FileName = "";
                            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                            dlg.Multiselect = false;
                            dlg.CheckFileExists = true;
                            DialogResult dr = dlg.ShowDialog();
                            if (dr == DialogResult.OK)
                            {
                                string filepath;
                                // The tag stores the disc number one-based while the index stays
                                // zero-based. For example, disc index 0 with a chosen file
                                // movie.mkv gives [filepath disc="1"]movie.mkv[/filepath], using
                                // the full path the dialog returns.
                                filepath = "[filepath disc=\"" + (1 + disc).ToString() + "\"]" + dlg.FileName + "[/filepath]";
                                // New tags go in front of any existing notes, each followed by a
                                // CRLF, so the newest path is always the first line.
                                if (dvdid.GetNotes() == null | dvdid.GetNotes() == "")
                                {
                                    dvdid.SetNotes(filepath + "\r\n");
                                }
                                else
                                {
                                    dvdid.SetNotes(filepath + "\r\n" + dvdid.GetNotes());
                                }
                                // Writes the disc back with location "file" and an empty slot. The
                                // other values are the ones read earlier, so only those two fields
                                // change.
                                dvdid.SetDiscByIndex(disc, DescriptionSideA, DescriptionSideB, LabelSideA, LabelSideB, DiscIDSideA, DiscIDSideB, DualLayeredSideA, DualLayeredSideB, "file", "");
                                // After saving, the current profile is reloaded and fetched again
                                // by ID, so the personalize view shows the saved notes and disc
                                // data, not the copy held before the save.
                                DVDProfilerAPI.SaveDVDToCollection(dvdid);
                                DVDProfilerAPI.ReloadCurrentDVD();
                                DVDProfilerAPI.DVDByProfileID(out dvdid, dvdid.GetProfileID(), -1, -1);
                                DVDProfilerAPI.DisplayDVDPersonalize(dvdid);
                            }
                            break;
                        case 1: // any other disc menu item from specific profile
                            // Only the disc number is stored here, counted from the -2001 base of
                            // these items. The automation branch of event 400 reads it to choose
                            // which disc to play, and falls back to disc 0 when it is past the
                            // disc count.
                            disc = (int)EventData - c.cDelPath; // used by the new set disc code
                            break;

                        // Bulk import and My Links import run entirely in their own methods;
                        // nothing here touches shared state for them.
                        case 2:  // Bulk MyLinks Import
                            ImportMedia();
                            break;
                        case 3:  // Import My Links
                            ImportMyLinks();
                            break;
                        case 4:
                            // Fills profileIDs with the profiles to flag; the loop below treats
                            // each entry as a string ID.
                            GetMyLinksPIDS(ref profileIDs);

                            #region create form to achieve the work
                            Bulk_Import selector = new Bulk_Import();
                            // The form's load handler is called by hand with dummy arguments
                            // before Show, so its setup runs before the progress values are set.
                            selector.Bulk_Import_Load(new object(), new EventArgs());
                            selector.Text = "Flag Profiles with My Links";
                            selector.progressBar1.Value = 0;
                            selector.progressBar1.Maximum = 100;
                            selector.Show();
                            int done = 1;

                            // Each profile is flagged before the cancel check, so cancelling stops
                            // after the current item and leaves the ones already flagged in place.
                            foreach (string pid in profileIDs)
                            {
                                DVDProfilerAPI.FlagDVDByProfileID(pid, true);
                                // done starts at 1, so the bar reaches 100 on the last item. For
                                // example, with 4 profiles the values are 25, 50, 75 and 100. An
                                // empty list never enters the loop, so the division by zero is
                                // never reached.
                                selector.progressBar1.Value = (100 * done) / profileIDs.Length;
                                selector.BringToFront();
                                done++;
                                // Pumps the message queue so the form repaints and a click on its
                                // cancel button can set the Tag to "cancel", which the test below
                                // reads.
                                Application.DoEvents();
                                if ((string)selector.cancel.Tag == "cancel")
                                {
                                    break;
                                }
                            }
                            // Forced to 100 after the loop, whether it ended normally, was
                            // cancelled or never ran.
                            selector.progressBar1.Value = 100;
                            if ((string)selector.cancel.Tag == "cancel")
                            {
                                DVDProfilerAPI.ShowNotification("Operation Cancelled by User.", "Stopped.");
                            }

                            // Runs the host's Sort By / Flagged First menu command once flagging
                            // ends, whether or not it was cancelled.
                            DVDProfilerAPI.TriggerMenuItem(0, 1, "Sort By", "Flagged First");
                            selector.Close();
                            #endregion

                            break;  // Flag Profiles with My Links
                        case 5:
                            // Asks the host to refresh its online profile list before the online
                            // profile IDs are collected for flagging.
                            DVDProfilerAPI.TriggerMenuItem(0, 0, "Online", "Refresh Online Profile List...");
                            GetOnlineLinksPIDS(ref profileIDs, true, false);

                            #region create form to achieve the work
                            // The same progress form and loop as the My Links flag branch above,
                            // only fed by the online ID list; the selector and done variables are
                            // reused.
                            selector = new Bulk_Import();
                            selector.Bulk_Import_Load(new object(), new EventArgs());
                            selector.Text = "Flag Profile with Online Links";
                            selector.progressBar1.Value = 0;
                            selector.progressBar1.Maximum = 100;
                            selector.Show();
                            done = 1;

                            foreach (string pid in profileIDs)
                            {
                                DVDProfilerAPI.FlagDVDByProfileID(pid, true);
                                selector.progressBar1.Value = (100 * done) / profileIDs.Length;
                                selector.BringToFront();
                                done++;
                                Application.DoEvents();
                                if ((string)selector.cancel.Tag == "cancel")
                                {
                                    break;
                                }
                            }
                            selector.progressBar1.Value = 100;
                            if ((string)selector.cancel.Tag == "cancel")
                            {
                                DVDProfilerAPI.ShowNotification("Operation Cancelled by User.", "Stopped.");
                            }

                            DVDProfilerAPI.TriggerMenuItem(0, 1, "Sort By", "Flagged First");
                            selector.Close();
                            #endregion
                            break;
                        case 6:
                            // Both exports take the current flagged set from the host; the two
                            // calls differ only in the boolean passed to ExportMyLinks.
                            profileIDs = (object[])DVDProfilerAPI.GetFlaggedProfileIDs();
                            ExportMyLinks(profileIDs, false);
                            break;
                        case 7:
                            profileIDs = (object[])DVDProfilerAPI.GetFlaggedProfileIDs();
                            ExportMyLinks(profileIDs, true);
                            break;
                        // Clearing needs the user to answer Yes; any other answer leaves every
                        // profile untouched.
                        case 8:
                            profileIDs = (object[])DVDProfilerAPI.GetFlaggedProfileIDs();
                            if (DialogResult.Yes == MessageBox.Show("Do you really want to clear 'My Links' from flagged profiles?", "Warning!", MessageBoxButtons.YesNo))
                            {
                                #region create form to achieve the work
                                selector = new Bulk_Import();
                                selector.Bulk_Import_Load(new object(), new EventArgs());
                                selector.Text = "Clear My Links from Flagged Profiles";
                                selector.progressBar1.Value = 0;
                                selector.progressBar1.Maximum = 100;
                                selector.Show();
                                done = 1;

                                foreach (string pid in profileIDs)
                                {
                                    IDVDInfo flaggedProfile;
                                    // Each flagged profile is loaded, its My Links XML set to
                                    // null, saved, and then unflagged. This is how the profile
                                    // drops out of the flagged set once handled.
                                    DVDProfilerAPI.DVDByProfileID(out flaggedProfile, pid, -1, -1);
                                    flaggedProfile.SetMyLinksXML(null);
                                    DVDProfilerAPI.SaveDVDToCollection(flaggedProfile);
                                    DVDProfilerAPI.FlagDVDByProfileID(pid, false);
                                    flaggedProfile.SetChangesMadeIndicator(true);
                                    selector.progressBar1.Value = (100 * done) / profileIDs.Length;
                                    selector.BringToFront();
                                    done++;
                                    // Here the cancel test comes before DoEvents, so a click
                                    // pumped during one item is seen at the start of the next
                                    // item's check, one item later than in the flag loops.
                                    if ((string)selector.cancel.Tag == "cancel")
                                    {
                                        break;
                                    }
                                    Application.DoEvents();
                                }
                                selector.progressBar1.Value = 100;
                                if ((string)selector.cancel.Tag == "cancel")
                                {
                                    DVDProfilerAPI.ShowNotification("Operation Cancelled by User.", "Stopped.");
                                }
                                // Requeries the database after the batch so the host shows the
                                // cleared and unflagged profiles.
                                DVDProfilerAPI.RequeryDatabase();
                                selector.Close();
                                #endregion
                            }
                            break;
                        case 9:
                            break;
                        // Takes every menu id the mapping above left at -1, which covers all
                        // non-negative ids and unmatched negative ones.
                        default:  // other items are handled from here
                            HandleMenuClick((int)EventData);
                            break;

                    }
                    break;

                case 101:  // config dialog showing
                    // Reads the options and reloads the config, then removes the playlist and
                    // Netflix toolbar items and blanks their tokens, so that later unregister
                    // calls do not act on stale tokens.
                    this.GetSetOptions();
                    config.Reload();
                    // make all "clean" and start new
                    UnregisterMenuItem(ref MenuPList);
                    MenuPList = "";
                    UnregisterMenuItem(ref MenuNetflix);
                    MenuNetflix = "";

                    // The playlist icons come back only when the player option is on; otherwise
                    // the items removed above stay gone.
                    if (config.UsePlayer)
                    {
                        // mylinks button
                        MakePlayListIcons();

                        config.checknetflix = false;
                        if (config.checknetflix)
                        {
                            MakeNetflixIcons();
                        }
                    }
                    // Rebuilds the menus with false, unlike events 200 and 206, which pass true.
                    RebuildMenu(false);
                    break;
                // Event 806 fully unloads the plugin and loads it again with the same API object,
                // then rebuilds the menus.
                case 806:
                    Unload();
                    Load(DVDProfilerAPI);
                    RebuildMenu(false);
                    break;
                case 400:
                    FromExternal = false;
                    // A non-empty string payload is a profile ID to load; an empty or null one
                    // means the currently displayed profile.
                    if (!string.IsNullOrEmpty((string)EventData))
                    {
                        DVDProfilerAPI.DVDByProfileID(out dvdid, (string)EventData, -1, -1);
                        // A lookup that produces no profile ID ends the event, which leaves
                        // dvdidEdit pointing at the earlier profile.
                        if (string.IsNullOrEmpty(dvdid.GetProfileID()))
                            return;
                        dvdidEdit = dvdid;
                    }
                    else
                    {
                        dvdid = DVDProfilerAPI.GetDisplayedDVD();
                        dvdidEdit = dvdid;
                    }
                    if (dvdid == null || string.IsNullOrEmpty(dvdid.GetProfileID()))
                        return;

                    config.Reload();

                    // Defaults to "DVD". When both flags are set, Blu-ray wins because it is
                    // checked last. The value is used only by the Netflix check further down.
                    string media = "DVD";
                    bool isDVD, isHDDVD, isBluray;
                    dvdid.GetMediaTypes(out isDVD, out isHDDVD, out isBluray);
                    if (isHDDVD) media = "HDDVD";
                    if (isBluray) media = "Blu-ray";

                    string customMediaType;
                    dvdid.GetCustomMediaType(out customMediaType);

                    #region automation profiles
                    // Profiles are sent down the automation path only when AutoOn is set and the
                    // custom media type is exactly "Automation", case included; that path always
                    // returns before the menu rebuild.
                    if (AutoOn & customMediaType == "Automation")
                    {
                        try
                        {
                            // A profile with no discs has its disc fields blanked so the string
                            // checks below see empty values instead of the previous profile's
                            // data.
                            if (dvdid.GetDiscCount() == 0)
                            {
                                disc = 0;
                                Slot = "";
                                Location = "";
                                DescriptionSideA = "";
                                DescriptionSideB = "";
                                LabelSideA = "";
                                LabelSideB = "";
                                DiscIDSideA = "";
                                DiscIDSideB = "";
                            }
                            else
                            {
                                // The disc stored by an earlier disc menu click is used only if it
                                // exists on this profile. For example, disc 3 on a two-disc
                                // profile resets both DiscIndex and disc to 0.
                                if (disc < dvdid.GetDiscCount())
                                    DiscIndex = disc;
                                else
                                    DiscIndex = disc = 0;
                                dvdid.GetDiscByIndex(DiscIndex, out DescriptionSideA, out DescriptionSideB, out LabelSideA, out LabelSideB, out DiscIDSideA, out DiscIDSideB, out DualLayeredSideA, out DualLayeredSideB, out Location, out Slot);
                            }
                        }
                        catch (Exception)
                        {
                            // no disc information available
                        }

                        profileid = dvdid.GetProfileID();

                        try
                        {
                            // Reading Length throws when the notes are null, and the catch turns
                            // that into an empty string; the same pattern follows for Slot and
                            // Location.
                            notes = dvdid.GetNotes();
                            int notesLength = notes.Length;
                        }
                        catch (Exception)
                        {
                            notes = "";
                        }

                        try
                        {
                            ec = Slot.Length;
                        }
                        catch (Exception)
                        {
                            Slot = "";
                        }

                        try
                        {
                            ec = Location.Length;
                            // The lower-cased, trimmed copy goes in location for the keyword test
                            // below, while Location keeps the original text for the bracket and
                            // action checks.
                            location = Location.Trim().ToLower();
                        }
                        catch (Exception)
                        {
                            location = "";
                            Location = "";
                        }

                        // When AutoSlot.device is set, an empty location falls back to the
                        // configured default changer in lower case; otherwise the location is only
                        // trimmed again.
                        if (AutoSlot.device == "")
                        {
                            if (location != "")
                                location = location.Trim().ToLower();
                        }
                        else
                        {
                            if (location == "")
                                location = config.DefaultChanger.ToLower();
                        }

                        string automation = "";
                        string buttonCodes = "";
                        avEngine.PluginMode = true;
                        avengine.dvdid = dvdid;
                        // A location that begins with "[" is taken directly as button codes and
                        // played without an action lookup.
                        if (Location.Trim().IndexOf("[") == 0)
                        {
                            avengine.ProcessButtonCodes(Location.Trim(), dvdid, disc, out buttonCodes);
                            PlayMedia(buttonCodes);
                        }
                        else if (location == "action")
                        {
                            automation = avEngine.GetAutomation(ref disc, ref notes);
                            if (automation != "")
                                avengine.ProcessButtonCodes(automation, dvdid, disc, out buttonCodes);
                            PlayMedia(buttonCodes);
                        }
                        else if (avengine.ProcessAction(Location, dvdid, disc, out automation))
                        {
                            if (automation != "")
                                avengine.ProcessButtonCodes(automation, dvdid, disc, out buttonCodes);
                            PlayMedia(buttonCodes);
                        }
                        else if (Location == "" & AutoSlot.defaultauto)
                        {
                            if (avengine.ProcessAction(config.DefaultChanger, dvdid, disc, out automation))
                            {
                                if (automation != "")
                                    avengine.ProcessButtonCodes(automation, dvdid, disc, out buttonCodes);
                            }
                            PlayMedia(buttonCodes);
                        }
                        return;
                    }
                    #endregion

                    #region disc switcher
                    // Skipped only for the pro version with mediaplayeronly set. In that case
                    // discs keeps whatever value it had from an earlier event.
                    if ((!config.mediaplayeronly & ProVersion) | (!ProVersion))
                    {
                        try
                        {
                            NoProfileOrDisc = false;
                            // dvdid is replaced here by the displayed profile, so from this point
                            // the code works on that profile even when EventData named another
                            // one.
                            dvdid = DVDProfilerAPI.GetDisplayedDVD();
                            discs = dvdid.GetDiscCount();
                            if (discs == 0) NoProfileOrDisc = true;
                            // are there any discs defined
                            if ((object)dvdid.GetProfileID() == null) return;
                            if (dvdid.GetProfileID() == "") return;
                        }
                        catch (Exception)
                        {
                            // Any failure while reading the profile counts as no profile or disc,
                            // sets the count to zero and ends the event with no menu rebuild.
                            NoProfileOrDisc = true;
                            discs = 0;
                            return;
                        }
                    }
                    #endregion

                    config.Reload();

                    #region MyLinks toolbar glyphs
                    // The MyLinks and Netflix toolbar items exist only in the pro version. With
                    // the player off, both tokens are unregistered and blanked so no stale button
                    // is left.
                    if (ProVersion)
                    {
                        if (config.UsePlayer)
                        {
                            #region create MyLinks glyph
                            // mylinks button
                            MakePlayListIcons();
                            #endregion

                            config.checknetflix = false;
                            if (config.checknetflix)
                            {
                                #region create Netflix glyph
                                DateTime dt;
                                dt = dvdid.GetDVDReleaseDate();
                                FlixAux.NetflixAvailable = FlixAux.CheckNetFlixAvailability(dvdid.GetTitle(), dvdid.GetEdition(), dvdid.GetProductionYear().ToString(), dt.Year.ToString(), media, out FlixAux.NetflixURL, out FlixAux.InstantAvailable);
                                MakeNetflixIcons();
                                #endregion
                            }
                            else
                            {
                                // remove any netflix button element
                                UnregisterMenuItem(ref MenuNetflix);
                                MenuNetflix = "";
                            }
                            // The player menus are reset after the icons are rebuilt for the new
                            // profile.
                            player.ResetMenus();
                        }
                        else
                        {
                            // remove any button elements
                            UnregisterMenuItem(ref MenuPList);
                            MenuPList = "";
                            UnregisterMenuItem(ref MenuNetflix);
                            MenuNetflix = "";
                        }
                    }
                    #endregion

                    #region per disc file path menus

                    // Clients of a shared setup get no per-disc file path menus. Otherwise the old
                    // entries are cleared and one Tools\FilePath\Add entry per disc is registered.
                    if (!clientofShared)
                    {
                        discMenuClear();
                        menusByDisc.Clear();
                        for (int c = 0; c < dvdid.GetDiscCount(); c++)
                        {
                            string menu = "";
                            // Only the first twelve discs are registered with the extended call
                            // and its extra arguments; disc 13 and later use the plain
                            // registration. Both use id -1000 + c, which the menu click path turns
                            // back into a disc index.
                            if (c < 12)
                                menu = DVDProfilerAPI.RegisterMenuItemA(0, 0, "Tools\\FilePath\\Add", "Disc" + (1 + c).ToString(), -1000 + c, "", 112 + c, 32768, false);
                            else
                                menu = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools\\FilePath\\Add", "Disc" + (1 + c).ToString(), -1000 + c);

                            // Maps each returned menu token to its id so discMenuClear can remove
                            // these entries on the next rebuild.
                            discMenu.Add(menu, -1000 + c);
                        }
                    }

                    #endregion

                    UnRegister(0); // removes disc links

                    if ((!config.mediaplayeronly & ProVersion) | (!ProVersion))
                    {
                        // The previous profile's play and multi-disc items are unregistered before
                        // new ones are built, so items do not pile up from one profile to the
                        // next.
                        UnregisterMenuItem(ref MenuMultiDisc);
                        UnregisterMenuItem(ref MenuTokenLoadPlayA);
                        UnregisterMenuItem(ref MenuTokenLoadPlayB);

                        #region new playbar data
                        // clear previous set

                        bool DVDMenu = true;

                        // The play menus always take their location and descriptions from the
                        // first disc; with no discs, these fields and both counters are blanked.
                        if (dvdid.GetDiscCount() == 0)
                        {
                            discs = 0;
                            disc = 0;
                            Slot = "";
                            Location = "";
                            DescriptionSideA = "";
                            DescriptionSideB = "";
                            LabelSideA = "";
                            LabelSideB = "";
                            DiscIDSideA = "";
                            DiscIDSideB = "";
                        }
                        else
                            dvdid.GetDiscByIndex(0, out DescriptionSideA, out DescriptionSideB, out LabelSideA, out LabelSideB, out DiscIDSideA, out DiscIDSideB, out DualLayeredSideA, out DualLayeredSideB, out Location, out Slot);

                        // A null location becomes empty so the trim cannot throw. Unlike the
                        // automation path, this copy is not lower-cased.
                        if (Location == null) Location = "";
                        location = Location.ToString().Trim();

                        // Uses discs as read above, not a fresh count. Zero, one and more discs
                        // each build their play menus in a different way.
                        switch (discs)
                        {
                            case 0:
                                #region single disc no disc defined
                                // single disc
                                if (config.DefaultChanger == "(none)")
                                {
                                    if (config.ContextMenu)
                                    {
                                        BuildContextMenu(DVDMenu, ref MenuTokenLoadPlayA, c.cMenuAIDPlay, "", "Play from default path.", 0);
                                    }
                                    else if (config.MainMenu)
                                    {
                                        BuildDVDMenu(DVDMenu, ref MenuTokenLoadPlayA, c.cMenuAIDPlay, "", "Play from default path.", 0);
                                    }
                                    else
                                    {
                                        BuildDVDMenu(DVDMenu, ref MenuTokenLoadPlayA, c.cMenuAIDPlay, "DVD", "Play from default path.", 0);
                                    }

                                    BuildGlyph(DVDMenu, MenuTokenLoadPlayA, DefaultLarge, DefaultSmall, config.ToolbarGlyph, "Play from default path.", "This profile has no discs defined.");
                                }

                                #endregion
                                break;
                            case 1:
                                #region single disc
                                // one disc is a hybrid between multi and single disc
                                notes = dvdid.GetNotes();
                                // The single-disc builder fills MenuTokenLoadDiscs. Entries 2 and
                                // 3 hold the side A and side B play tokens, and a glyph is added
                                // only for a side whose token is not empty.
                                CreateSingleDiscMenu(ref DVDMenu, ref MenuTokenLoadDiscs, 1, c.cMenuAIDPlay);
                                MenuTokenLoadPlayA = MenuTokenLoadDiscs[2];
                                MenuTokenLoadPlayB = MenuTokenLoadDiscs[3];

                                if (MenuTokenLoadPlayA != "")
                                    BuildGlyph(DVDMenu, MenuTokenLoadPlayA, PBLarge, PBSmall,
                                                                config.ToolbarGlyph, this.PlayBarHintTitle + "1A: " + DescriptionSideA, this.PlayBarHintContent);
                                if (MenuTokenLoadPlayB != "")
                                    BuildGlyph(DVDMenu, MenuTokenLoadPlayB, PBLarge, PBSmall,
                                                                config.ToolbarGlyph, this.PlayBarHintTitle + "1B: " + DescriptionSideB, this.PlayBarHintContent);
                                break;

                                #endregion
                            default:
                                #region multidisc
                                // multi disc
                                if (config.ToolbarGlyph)
                                {
                                    if (config.ContextMenu)
                                    {
                                        MenuMultiDisc = DVDProfilerAPI.RegisterMenuItemA(0, 1, "Play/Retieve Disc", "Select", c.cMultiDisc, "", 48, 16384, false);
                                        BuildGlyph(DVDMenu, MenuMultiDisc, MultiDiscLargeI, MultiDiscSmallI, true, "Multiple Discs", "Select Disc From Dropdown");
                                    }
                                    else if (config.MainMenu)
                                    {
                                        MenuMultiDisc = DVDProfilerAPI.RegisterMenuItem(0, 0, "Play/Retrieve Disc", "Select", c.cMultiDisc);
                                        BuildGlyph(DVDMenu, MenuMultiDisc, MultiDiscLargeI, MultiDiscSmallI, true, "Multiple Discs", "Select Disc From Dropdown");
                                    }
                                    else
                                    {
                                        MenuMultiDisc = DVDProfilerAPI.RegisterMenuItem(0, 0, "DVD\\Play/Retrieve Disc", "Select", c.cMultiDisc);
                                        BuildGlyph(DVDMenu, MenuMultiDisc, MultiDiscLargeI, MultiDiscSmallI, true, "Multiple Discs", "Select Disc From Dropdown");
                                    }
                                }
                                else
                                {

                                    notes = dvdid.GetNotes();
                                    // Disc numbers here run one-based, from 1 to the disc count,
                                    // and DoEvents keeps the host responsive while many discs are
                                    // registered.
                                    for (int c = 1; c <= dvdid.GetDiscCount(); c++)
                                    {
                                        CreateSingleDiscMenu(ref DVDMenu, ref MenuTokenLoadDiscs, c, 10);

                                        Application.DoEvents();
                                    }
                                }
                                #endregion
                                break;
                        }
                        #endregion
                    }

                    // The disc count and profile ID built for are saved in DefinedDiscs and
                    // pastprofile once the menus are rebuilt.
                    DefinedDiscs = discs;
                    pastprofile = dvdid.GetProfileID();
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
