/*
 * Turns the selected profile's disc into a playback action. It reads the disc entry and the text
 * chosen by config.Play5Value through dvdid, then normalizes Location and Slot. An enabled
 * automation engine gets the first chance to act. Otherwise a chain of lower-case prefix tests on
 * location picks one handler: a disc changer, a serial port, the usbirt script, file or series
 * playback, or the default program. The class members set early here (Location, Slot, location,
 * notes, profileid, and the changer and slot numbers) are read by every later branch and passed
 * into the helpers, so their normalization has to come first.
 */
using System;
using System.IO;
using Valsafen.DVDProfilerPlugin;
using System.Windows.Forms;
using System.Xml.Xsl;
using System.Management;
using MelvoVan;
using Microsoft.VisualBasic;
using System.Threading;


namespace LoadDVD
{
    public partial class LoadDVD : IDVDProfilerPlugin, IDVDProfilerPluginInfo
    {
        /// <summary>
        /// Plays one disc of the current profile. disc goes unchanged to GetDiscByIndex and the
        /// handlers, while the usbirt script receives disc + 1. discSide "A" selects side A and any
        /// other value selects side B. The method returns nothing: problems are shown in message
        /// boxes or notifications, or are left unreported when no branch matches.
        /// </summary>
        internal void Play(int disc, string discSide)
        {
            string mcName = "";
            string strslot = "";
            string strfilePath = "";
            string strtitle = "";
            string scriptPath = "";
            string strpath = "";
            // action holds button-code text named by the automation engine or read from the notes.
            // It is only filled on the AutoOn path.
            string errmsg = "", action;
            // result receives the remainder from each Math.DivRem slot computation.
            int result = -1;
            // mountedSlot starts at -1 and is filled by GetDriveStatus in the changer branch. The
            // disc is mounted only when that value differs from the wanted slot.
            int mountedSlot = -1;
            // lenLocation stays 0 for the PlayAV script call, so that call passes the whole
            // Location as its last argument. The usbirt branch raises it to skip its own prefix.
            int lenLocation = 0;
            int intslot = 0, intcollnum;
            int i;
            // halt is only a by-reference target for GetDriveStatus.
            bool halt = false;
            try
            {
                // When there is no profile or disc, the disc index, Slot and Location are cleared
                // and the name becomes "blank". The later prefix tests then see an empty location
                // unless AutoSlot supplies a device.
                if (NoProfileOrDisc)
                {
                    disc = 0;
                    Slot = "";
                    Location = "";
                    mcName = "blank";
                }
                else
                {
                    // DiscIndex is set before the lookup so that it matches the disc whose fields
                    // are filled next.
                    DiscIndex = disc;
                    // Fills the description, label, disc ID and dual-layer fields for both sides,
                    // plus the stored Location and Slot. Location and Slot may still come back
                    // null; that case is dealt with by the Length checks further down.
                    dvdid.GetDiscByIndex(DiscIndex, out DescriptionSideA, out DescriptionSideB, out LabelSideA, out LabelSideB, out DiscIDSideA, out DiscIDSideB, out DualLayeredSideA, out DualLayeredSideB, out Location, out Slot);
                    // Side A takes DescriptionSideA and any other side takes DescriptionSideB. A
                    // null description becomes "" so that StripQuotes and the argument strings
                    // never see null.
                    mcName = (discSide == "A") ? DescriptionSideA ?? "" : DescriptionSideB ?? "";
                }
            }
            catch (Exception)
            {
                // Any failure while reading the disc entry leaves the name as "blank" and
                // continues. Location and Slot may then be null, which the later try blocks turn
                // into "".
                mcName = "blank";
            }
            try
            {
                // Picks the disc label for the configured side. If reading the setting throws, the
                // main title is used instead. When Play5Value names none of the label or ID
                // options, strtitle stays "" unless a later test matches.
                if (config.Play5Value == "Disc Label - SideA") strtitle = LabelSideA ?? "";
                if (config.Play5Value == "Disc Label - SideB") strtitle = LabelSideB ?? "";
            }
            catch (Exception)
            {
                strtitle = dvdid.GetTitle();
            }
            try
            {
                // The disc ID options are tested separately from the label options. Only one of
                // the tests in this section can match a given Play5Value.
                if (config.Play5Value == "Disc ID - SideA") strtitle = DiscIDSideA ?? "";
                if (config.Play5Value == "Disc ID - SideB") strtitle = DiscIDSideB ?? "";
            }
            catch (Exception)
            {
                strtitle = dvdid.GetTitle();
            }
            // Sort Title and Title come straight from dvdid. Play5Value holds one value, so at
            // most one of these assignments changes strtitle.
            if (config.Play5Value == "Sort Title")
            {
                strtitle = dvdid.GetSortTitle();
            }
            else
            {
                if (config.Play5Value == "Title")
                {
                    strtitle = dvdid.GetTitle();
                }
            }
            // profileid is a class member. It goes to the script, serial and disk handlers below.
            profileid = dvdid.GetProfileID();
            try
            {
                // Reading notes.Length throws when GetNotes returned null, and the catch then sets
                // notes to "". Every later user of notes can therefore assume a non-null string.
                notes = dvdid.GetNotes();
                i = notes.Length;
            }
            catch (Exception)
            {
                notes = "";
            }
            try
            {
                // Reading Slot.Length throws when Slot is null, and the catch replaces it with "".
                // The slot parsing below relies on a non-null Slot.
                ec = Slot.Length;
            }
            catch (Exception)
            {
                Slot = "";
            }
            try
            {
                // Same null check for Location. location then holds a trimmed, lower-case copy
                // that every prefix test uses, while Location keeps the stored text for argument
                // passing and case-sensitive checks.
                ec = Location.Length;
                location = Location.Trim().ToLower();
            }
            catch (Exception)
            {
                location = "";
                Location = "";
            }

            // showhide defaults to 0. It becomes 1 in the PlayAV block and for "usbirt/s", and it
            // is passed to OpenFile and to the rs232 and PlayFromDisk helpers.
            int showhide = 0;
            // An empty AutoSlot.device means only the stored Location can select a handler. A
            // non-empty device can stand in for a missing location.
            if (AutoSlot.device == "")
            {
                if (location != "")
                {
                    location = location.Trim().ToLower();
                }
            }
            else
            {
                // With an AutoSlot device and no stored location, the default changer's device name
                // becomes the location, so that it lines up with the prefix tests, for example
                // "changer" for "SonyVGPXL1B". Location itself stays "", and each changer branch
                // reads that as the signal to compute the slot from the collection number.
                if (location == "")
                {
                    // Default to Sony specific Technology
                    location = AutoSlot.device;
                }
            }
            try
            {
                // The collection number as an integer, or 0 when it is missing or not numeric. It
                // replaces Slot in the rs232, play and changer-play branches when config.PlayValue
                // is false.
                intcollnum = int.Parse(dvdid.GetCollectionNumber());
            }
            catch
            {
                intcollnum = 0;
            }
            string mediatype = "";
            bool bMedia, hdMedia, blrayMedia;
            dvdid.GetMediaTypes(out bMedia, out hdMedia, out blrayMedia);
            // Blu-ray wins over HD, and HD wins over DVD. A profile flagged for several media
            // types therefore reports the first match in that order.
            if (blrayMedia)
            {
                mediatype = "BluRay";
            }
            else if (hdMedia)
            {
                mediatype = "HD";
            }
            else
            {
                mediatype = "DVD";
            }

            // With automation on, the engine is tried before any prefix handler. Each branch that
            // succeeds here returns, so the changer chain runs only when nothing in this block
            // handled the disc.
            if (AutoOn)
            {
                strpath = "";
                strfilePath = "";
                // The engine is put into plugin mode and given the current dvdid before any
                // ProcessAction or ProcessButtonCodes call, so that those calls work on this
                // profile.
                avEngine.PluginMode = true;
                avengine.dvdid = dvdid;
                // Need to trim the location first
                string loc = Location.Trim();
                // A Location that starts with "[" is itself a button-code sequence. It is sent to
                // ProcessButtonCodes as is, and the file path that comes back is played.
                if (Location.Trim().IndexOf("[") == 0)
                {
                    avengine.ProcessButtonCodes(Location.Trim(), dvdid, disc, out strfilePath);
                    PlayMedia(strfilePath);
                    return;
                }
                // The location "action" means the codes come from the disc's notes. GetAutomation
                // or GetAutomationSideB is picked by side, and ProcessButtonCodes is skipped when
                // that text is empty. PlayMedia is called either way.
                if (location == "action")
                {
                    action = (discSide == "A") ? Methods.GetAutomation(ref disc, ref notes).Trim() : Methods.GetAutomationSideB(ref disc, ref notes).Trim();
                    if (action != "") avengine.ProcessButtonCodes(action, dvdid, disc, out strfilePath);
                    PlayMedia(strfilePath);
                    return;
                }
                else
                {
                    // The first space-separated word of the trimmed Location is used as an action
                    // name. For example, "den extra" looks up "den". An empty Location gives "".
                    // When the engine recognizes the name, its codes run and the method returns.
                    if (avengine.ProcessAction(loc.Split(new char[] { ' ' })[0], dvdid, disc, out action))
                    {
                        if (action != "") avengine.ProcessButtonCodes(action, dvdid, disc, out strfilePath);
                        // Here PlayMedia is called only when the codes produced a path. The "["
                        // and "action" branches call it even with an empty path.
                        if (strfilePath != "") PlayMedia(strfilePath);
                        return;
                    }
                    else
                    {
                        // With no stored Location and defaultauto set, the configured default
                        // changer is tried as an action name. This branch returns whether or not
                        // it was found, so nothing below runs for that case.
                        if ((Location == "") && AutoSlot.defaultauto)
                        {
                            if (avengine.ProcessAction(config.DefaultChanger, dvdid, disc, out action))
                            {
                                if (action != "") avengine.ProcessButtonCodes(action, dvdid, disc, out strfilePath);
                            }
                            PlayMedia(strfilePath);
                            return;
                        }
                    }
                }
            }

            // This test is true whenever the trimmed location does not begin with "usbirt",
            // including when the text is absent. With PlayAV set, the usbirt script therefore runs
            // alongside whichever handler below matches, and the usbirt branch itself is left to
            // handle "usbirt" locations.
            ifile = location.Trim().IndexOf("usbirt");
            if (ifile != 0)
            {
                if (config.PlayAV == true)
                {
                    // The script window setting is forced to 1 here. The value stays 1 for the
                    // handlers that are called after this block.
                    showhide = 1;
                    // The "0" prefix lets an empty Slot parse as 0, and converting back drops
                    // leading zeros. For example, " 07" becomes "007", which parses to 7 and is
                    // written back as "7". A Slot with non-digit characters makes ToInt32 throw.
                    intslot = System.Convert.ToInt32("0" + Slot.Trim());
                    Slot = System.Convert.ToString(intslot);
                    // The file path is read from the notes for the chosen side and then run
                    // through SubstVars before it goes into the argument string.
                    strfilePath = (discSide == "A") ? Methods.GetFilePath(ref disc, ref notes) : Methods.GetFilePathSideB(ref disc, ref notes);
                    SubstVars(ref strfilePath, dvdid, 0, 1, 0);
                    scriptPath = c.mcpath + "usbirt.bat";
                    // Argument order for usbirt.bat: quoted name, profile id, disc + 1, slot,
                    // quoted title, quoted file path, quoted media type, then the rest of
                    // Location. StripQuotes removes embedded double quotes so that each quoted
                    // argument stays one argument.
                    strpath = "\"" + StripQuotes(mcName) + "\" " + profileid.ToString() + " " + (disc + 1).ToString() + " " + Slot + " \"" + StripQuotes(strtitle) + "\" \"" + StripQuotes(strfilePath) + "\" \"" + mediatype + "\" " + Location.Substring(lenLocation);
                    ec = Methods.OpenFile(scriptPath, "open", strpath, showhide, 0, ref errmsg);
                }
            }

            // Each changer family below uses the same pattern. With its AutoSlot flag set and no
            // stored Location, the changer and slot come from the collection number. Otherwise
            // they are parsed from the Location text and Slot. Both are then range-checked before
            // the play call.
            ifile = location.IndexOf("cx995v");
            if (ifile == 0)
            {
                // This is the automatic slot path. It is only taken when the AutoSlot flag for
                // this family is set and Location is empty, which normally means AutoSlot.device
                // supplied the prefix.
                if (AutoSlot.cx995v && (Location == ""))
                {
                    try
                    {
                        icoll = int.Parse(dvdid.GetCollectionNumber());
                    }
                    catch (Exception)
                    {
                        // A missing or non-numeric collection number counts as 1, so that disc
                        // maps to the first slot of the first changer.
                        icoll = 1;
                    }
                    // Spreads collection numbers over changers of AutoSlot.maxslot slots each, so
                    // maxslot must not be zero. With maxslot 400, number 400 gives quotient 1 and
                    // remainder 0, which means changer 1, slot 400. Number 401 gives 1 remainder
                    // 1, which means changer 2, slot 1. Number 0 gives changer 0, which fails the
                    // range check below.
                    intslot = Math.DivRem(icoll, AutoSlot.maxslot, out result);
                    if (result == 0)
                    {
                        ichgrnum = intslot;
                        iSlot = AutoSlot.maxslot;
                    }
                    else
                    {
                        iSlot = result;
                        ichgrnum = intslot + 1;
                    }
                }
                else
                {
                    // Manual path. The changer number is whatever follows the prefix in the stored
                    // Location, for example "cx995v2" for changer 2.
                    location = Location.ToLower();
                    chgrnum = location.Substring("cx995v".Length);
                    // Text after the first space is dropped. For example, "2 den" leaves "2". A
                    // space at position 0 does not count, because the test needs an index greater
                    // than 0.
                    if (chgrnum.IndexOf(" ") > 0)
                    {
                        chgrnum = chgrnum.Substring(0, chgrnum.IndexOf(" "));
                    }
                    // The "0" prefix turns an empty remainder into 0. A failed TryParse also
                    // leaves 0. Either way the result falls into the changer-number message
                    // instead of throwing.
                    int.TryParse("0" + chgrnum, out ichgrnum);
                    // Slot must be numeric here. An empty Slot makes int.Parse throw, and nothing
                    // in this method catches it.
                    iSlot = int.Parse(Slot);
                }
                // The changer number is accepted from 1 to 3 and the slot from 1 to 400. The inner
                // test repeats the changer check, so only the slot can make it fail.
                if ((ichgrnum > 0) && (ichgrnum < 4))
                {
                    if (((iSlot < 401) && (iSlot > 0)) && ((ichgrnum > 0) && (ichgrnum < 4)))
                    {
                        PlayCX995VDisc(iSlot, ichgrnum);
                    }
                    else
                    {
                        MessageBox.Show("CX995V slot must be between 1 and 400.");
                    }
                }
                else
                {
                    MessageBox.Show("Changer# must be between 1 and 3.");
                }
            }
            else
            {
                // The cx850 family has a single changer, so the manual path fixes the changer
                // number at 1 and only Slot is parsed.
                ifile = location.IndexOf("cx850");
                if (ifile == 0)
                {
                    if (AutoSlot.CX850d && (Location == ""))
                    {
                        try
                        {
                            icoll = int.Parse(dvdid.GetCollectionNumber());
                        }
                        catch (Exception)
                        {
                            icoll = 1;
                        }
                        // The same DivRem spread as above. Any collection number above maxslot
                        // yields changer 2 or more, which the single-changer check below rejects.
                        intslot = Math.DivRem(icoll, AutoSlot.maxslot, out result);
                        if (result == 0)
                        {
                            ichgrnum = intslot;
                            iSlot = AutoSlot.maxslot;
                        }
                        else
                        {
                            iSlot = result;
                            ichgrnum = intslot + 1;
                        }
                    }
                    else
                    {
                        location = Location.ToLower();
                        ichgrnum = 1;
                        chgrnum = "1";
                        iSlot = int.Parse(Slot);
                    }
                    // Only changer 1 passes here. Slots run from 1 to 300.
                    if ((ichgrnum > 0) && (ichgrnum < 2))
                    {
                        if (((iSlot < 301) && (iSlot > 0)) && ((ichgrnum > 0) && (ichgrnum < 4)))
                        {
                            PlayCX850DDisc(iSlot);
                        }
                        else
                        {
                            MessageBox.Show("CX850D slot must be between 1 and 300.");
                        }
                    }
                    else
                    {
                        MessageBox.Show("Changer# must be 1.");
                    }
                }
                else
                {
                    // The cx860 branch works like cx850: one changer, slots 1 to 300, and a play
                    // call that takes only the slot.
                    ifile = location.IndexOf("cx860");
                    if (ifile == 0)
                    {
                        if (AutoSlot.CX860 && (Location == ""))
                        {
                            try
                            {
                                icoll = int.Parse(dvdid.GetCollectionNumber());
                            }
                            catch (Exception)
                            {
                                icoll = 1;
                            }
                            intslot = Math.DivRem(icoll, AutoSlot.maxslot, out result);
                            if (result == 0)
                            {
                                ichgrnum = intslot;
                                iSlot = AutoSlot.maxslot;
                            }
                            else
                            {
                                iSlot = result;
                                ichgrnum = intslot + 1;
                            }
                        }
                        else
                        {
                            location = Location.ToLower();
                            ichgrnum = 1;
                            chgrnum = "1";
                            iSlot = int.Parse(Slot);
                        }
                        if ((ichgrnum > 0) && (ichgrnum < 2))
                        {
                            if (((iSlot < 301) && (iSlot > 0)) && ((ichgrnum > 0) && (ichgrnum < 4)))
                            {
                                PlayCX860Disc(iSlot);
                            }
                            else
                            {
                                MessageBox.Show("CX860 slot must be between 1 and 300.");
                            }
                        }
                        else
                        {
                            MessageBox.Show("Changer# must be 1.");
                        }
                    }
                    else
                    {
                        ifile = location.IndexOf("cx875p");
                        if (ifile == 0)
                        {
                            // The automatic path again divides the collection number by
                            // AutoSlot.maxslot. A remainder of 0 puts the disc in the last slot of
                            // the previous changer.
                            if (AutoSlot.cx875p && (Location == ""))
                            {
                                try
                                {
                                    icoll = int.Parse(dvdid.GetCollectionNumber());
                                }
                                catch (Exception)
                                {
                                    icoll = 1;
                                }
                                intslot = Math.DivRem(icoll, AutoSlot.maxslot, out result);
                                if (result == 0)
                                {
                                    ichgrnum = intslot;
                                    iSlot = AutoSlot.maxslot;
                                }
                                else
                                {
                                    iSlot = result;
                                    ichgrnum = intslot + 1;
                                }
                            }
                            else
                            {
                                // Unlike cx995v, nothing after the prefix is cut off. The whole
                                // remainder must be digits, for example "cx875p3", or int.Parse
                                // throws. A bare "cx875p" gives "0" and so changer 0.
                                location = Location.ToLower();
                                chgrnum = location.Substring("cx875p".Length);
                                ichgrnum = int.Parse("0" + chgrnum);
                                iSlot = int.Parse(Slot);
                            }
                            // Changers 1 to 3, slots 1 to 300. The changer number is passed on so
                            // the play call can address the right unit.
                            if ((ichgrnum > 0) && (ichgrnum < 4))
                            {
                                if (((iSlot < 301) && (iSlot > 0)) && ((ichgrnum > 0) && (ichgrnum < 4)))
                                {
                                    PlayCX875PDisc(iSlot, ichgrnum);
                                }
                                else
                                {
                                    MessageBox.Show("CX875P slot must be between 1 and 300.");
                                }
                            }
                            else
                            {
                                MessageBox.Show("Changer# must be between 1 and 3");
                            }
                        }
                        else
                        {
                            // The full prefix "cx777es" is tested, so a "cx777com" location never
                            // enters this branch even though both start with "cx777".
                            ifile = location.IndexOf("cx777es");
                            if (ifile == 0)
                            {
                                if (AutoSlot.cx777es && (Location == ""))
                                {
                                    try
                                    {
                                        icoll = int.Parse(dvdid.GetCollectionNumber());
                                    }
                                    catch (Exception)
                                    {
                                        icoll = 1;
                                    }
                                    intslot = Math.DivRem(icoll, AutoSlot.maxslot, out result);
                                    if (result == 0)
                                    {
                                        ichgrnum = intslot;
                                        iSlot = AutoSlot.maxslot;
                                    }
                                    else
                                    {
                                        iSlot = result;
                                        ichgrnum = intslot + 1;
                                    }
                                }
                                else
                                {
                                    // Same parsing as cx875p: the whole remainder after "cx777es"
                                    // must be a number, and an empty remainder means changer 0.
                                    location = Location.ToLower();
                                    chgrnum = location.Substring("cx777es".Length);
                                    ichgrnum = int.Parse("0" + chgrnum);
                                    iSlot = int.Parse(Slot);
                                }
                                // Changers 1 to 3, slots 1 to 400.
                                if ((ichgrnum > 0) && (ichgrnum < 4))
                                {
                                    if (((iSlot < 401) && (iSlot > 0)) && ((ichgrnum > 0) && (ichgrnum < 4)))
                                    {
                                        PlayCX777ESDisc(iSlot, ichgrnum);
                                    }
                                    else
                                    {
                                        MessageBox.Show("CX777ES slot must be between 1 and 400.");
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("Changer# must be between 1 and 3.");
                                }
                            }
                            else
                            {
                                // Parsed like cx995v, with text after the first space dropped and
                                // a tolerant TryParse. Changers 1 to 3, slots 1 to 400, played
                                // through PlayBDPChgr.
                                ifile = location.IndexOf("cx960bdp");
                                if (ifile == 0)
                                {
                                    if (AutoSlot.cx960bdp && (Location == ""))
                                    {
                                        try
                                        {
                                            icoll = int.Parse(dvdid.GetCollectionNumber());
                                        }
                                        catch (Exception)
                                        {
                                            icoll = 1;
                                        }
                                        intslot = Math.DivRem(icoll, AutoSlot.maxslot, out result);
                                        if (result == 0)
                                        {
                                            ichgrnum = intslot;
                                            iSlot = AutoSlot.maxslot;
                                        }
                                        else
                                        {
                                            iSlot = result;
                                            ichgrnum = intslot + 1;
                                        }
                                    }
                                    else
                                    {
                                        location = Location.ToLower();
                                        chgrnum = location.Substring("cx960bdp".Length);
                                        if (chgrnum.IndexOf(" ") > 0)
                                        {
                                            chgrnum = chgrnum.Substring(0, chgrnum.IndexOf(" "));
                                        }
                                        int.TryParse("0" + chgrnum, out ichgrnum);
                                        iSlot = int.Parse(Slot);
                                    }
                                    if ((ichgrnum > 0) && (ichgrnum < 4))
                                    {
                                        if (((iSlot < 401) && (iSlot > 0)) && ((ichgrnum > 0) && (ichgrnum < 4)))
                                        {
                                            PlayBDPChgr(iSlot, ichgrnum);
                                        }
                                        else
                                        {
                                            MessageBox.Show("BDP Changer slot must be between 1 and 400.");
                                        }
                                    }
                                    else
                                    {
                                        MessageBox.Show("Changer# must be between 1 and 3.");
                                    }
                                }
                                else
                                {
                                    // Serial-port variant of cx777es. The location carries a
                                    // changer digit right after the prefix and a COM port name
                                    // later in the text, for example "cx777com1 com3".
                                    ifile = location.IndexOf("cx777com");
                                    if (ifile == 0)
                                    {
                                        if (AutoSlot.cx777escom && (Location == ""))
                                        {
                                            try
                                            {
                                                icoll = int.Parse(dvdid.GetCollectionNumber());
                                            }
                                            catch (Exception)
                                            {
                                                icoll = 1;
                                            }
                                            intslot = Math.DivRem(icoll, AutoSlot.maxslot, out result);
                                            if (result == 0)
                                            {
                                                ichgrnum = intslot;
                                                iSlot = AutoSlot.maxslot;
                                            }
                                            else
                                            {
                                                iSlot = result;
                                                ichgrnum = intslot + 1;
                                            }
                                        }
                                        else
                                        {
                                            location = Location.ToLower();
                                            // Only the single character after the prefix is the
                                            // changer number. Substring with length 1 throws if
                                            // Location ends right at the prefix.
                                            chgrnum = location.Substring("cx777com".Length, 1);
                                            ichgrnum = int.Parse("0" + chgrnum);
                                            // An empty, null or non-numeric Slot becomes 0 instead
                                            // of throwing. That value then fails the slot range
                                            // check with a message.
                                            if ((Slot == "") || (Slot == null))
                                            {
                                                iSlot = 0;
                                            }
                                            else
                                            {
                                                if (int.TryParse(Slot, out iSlot) == false) iSlot = 0;
                                            }
                                        }
                                        if ((ichgrnum > 0) && (ichgrnum < 4))
                                        {
                                            if (((iSlot < 401) && (iSlot > 0)) && ((ichgrnum > 0) && (ichgrnum < 4)))
                                            {
                                                // Picks the first system port whose lower-case name
                                                // appears in the location after the prefix. If no
                                                // listed port matches, nothing is played and no
                                                // message is shown.
                                                string[] ports = System.IO.Ports.SerialPort.GetPortNames();
                                                string portname = "COM1";
                                                foreach (string port in ports)
                                                {
                                                    // The match must start beyond the prefix length of
                                                    // 8, because the prefix itself contains "com". In
                                                    // "cx777com1 com3", "com3" is found at 10 and
                                                    // accepted. A match inside the prefix, at 5, is
                                                    // skipped.
                                                    if (location.IndexOf(port.ToLower()) > "cx777com".Length)
                                                    {
                                                        RS232Comm comm = new RS232Comm();
                                                        portname = port;
                                                        // The port found replaces the initial "COM1" value
                                                        // before the call, and the loop stops after the
                                                        // first play.
                                                        PlaySerialChgr(iSlot, comm.devCX777, portname);
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                MessageBox.Show("CX777ES slot must be between 1 and 400.");
                                            }
                                        }
                                        else
                                        {
                                            MessageBox.Show("Changer# must be between 1 and 3.");
                                        }
                                    }
                                    else
                                    {
                                        // Serial variant for the cx7kcom family. It parses like
                                        // cx777com, using the single digit after the 7-character
                                        // prefix as changer 1 to 3.
                                        ifile = location.IndexOf("cx7kcom");
                                        if (ifile == 0)
                                        {
                                            if (AutoSlot.melvoVan && (Location == ""))
                                            {
                                                try
                                                {
                                                    icoll = int.Parse(dvdid.GetCollectionNumber());
                                                }
                                                catch (Exception)
                                                {
                                                    icoll = 1;
                                                }
                                                intslot = Math.DivRem(icoll, AutoSlot.maxslot, out result);
                                                if (result == 0)
                                                {
                                                    ichgrnum = intslot;
                                                    iSlot = AutoSlot.maxslot;
                                                }
                                                else
                                                {
                                                    iSlot = result;
                                                    ichgrnum = intslot + 1;
                                                }
                                            }
                                            else
                                            {
                                                location = Location.ToLower();
                                                // Single-character changer number. For example,
                                                // "cx7kcom2 com4" gives "2".
                                                chgrnum = location.Substring("cx7kcom".Length, 1);
                                                ichgrnum = int.Parse("0" + chgrnum);
                                                if ((Slot == "") || (Slot == null))
                                                {
                                                    iSlot = 0;
                                                }
                                                else
                                                {
                                                    if (int.TryParse(Slot, out iSlot) == false) iSlot = 0;
                                                }
                                            }
                                            if ((ichgrnum > 0) && (ichgrnum < 4))
                                            {
                                                if (((iSlot < 401) && (iSlot > 0)) && ((ichgrnum > 0) && (ichgrnum < 4)))
                                                {
                                                    string[] ports = System.IO.Ports.SerialPort.GetPortNames();
                                                    string portname = "COM1";
                                                    foreach (string port in ports)
                                                    {
                                                        // Prefix length 7. In "cx7kcom2 com4", "com4" is
                                                        // found at 9 and accepted, while the "com" inside
                                                        // the prefix sits at 4.
                                                        if (location.IndexOf(port.ToLower()) > "cx7kcom".Length)
                                                        {
                                                            RS232Comm comm = new RS232Comm();
                                                            portname = port;
                                                            // Each changer number has its own device constant in
                                                            // RS232Comm. The range check above limits the value
                                                            // to 1 to 3, so one of the three cases always runs.
                                                            switch (ichgrnum)
                                                            {
                                                                case 1:
                                                                    PlaySerialChgr(iSlot, comm.devCX7000BD1, portname);
                                                                    break;
                                                                case 2:
                                                                    PlaySerialChgr(iSlot, comm.devCX7000BD2, portname);
                                                                    break;
                                                                case 3:
                                                                    PlaySerialChgr(iSlot, comm.devCX7000BD3, portname);
                                                                    break;
                                                            }
                                                            break;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    MessageBox.Show("CX7000ES slot must be between 1 and 400.");
                                                }
                                            }
                                            else
                                            {
                                                MessageBox.Show("Changer# must be between 1 and 3.");
                                            }
                                        }
                                        else
                                        {
                                            // Everything in the dacal branch runs inside this try.
                                            // Any exception, including parse errors or a library
                                            // that fails to load, shows the carousel message and
                                            // then falls through to the remaining prefix tests.
                                            try
                                            {
                                                ifile = location.IndexOf("dacal");
                                                if (ifile == 0)
                                                {
                                                    if (AutoSlot.dacal && (Location == ""))
                                                    {
                                                        try
                                                        {
                                                            icoll = int.Parse(dvdid.GetCollectionNumber());
                                                        }
                                                        catch (Exception)
                                                        {
                                                            icoll = 1;
                                                        }
                                                        // The same automatic spread by AutoSlot.maxslot is
                                                        // used here. Dacal unit numbers are then checked
                                                        // from 1 to 127.
                                                        intslot = Math.DivRem(icoll, AutoSlot.maxslot, out result);
                                                        if (result == 0)
                                                        {
                                                            ichgrnum = intslot;
                                                            iSlot = AutoSlot.maxslot;
                                                        }
                                                        else
                                                        {
                                                            iSlot = result;
                                                            ichgrnum = intslot + 1;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        location = Location.ToLower();
                                                        // With an empty location the changer and slot are
                                                        // not parsed. The values already held in these class
                                                        // members from earlier code are then used as they
                                                        // are.
                                                        if (location != "")
                                                        {
                                                            chgrnum = location.Substring("dacal".Length);
                                                            ichgrnum = int.Parse("0" + chgrnum);
                                                            iSlot = int.Parse(Slot);
                                                        }
                                                    }
                                                    // Dacal unit numbers run from 1 to 127, but the
                                                    // library is addressed with a zero-based index,
                                                    // hence ichgrnum - 1.
                                                    if ((ichgrnum > 0) && (ichgrnum < 128))
                                                    {
                                                        ec = usbcdio.InitializeDacal(ichgrnum - 1);
                                                        // Initialization counts as failed when it returns
                                                        // zero or less, or when DevStat is non-zero
                                                        // afterwards. Both cases show the status and close
                                                        // the library before returning.
                                                        if (ec <= 0)
                                                        {
                                                            usbcdio.ShowStatus(usbcdio.DevStat);
                                                            UsbcdIO.CloseUSBCDLibrary();
                                                            return;
                                                        }
                                                        if (usbcdio.DevStat != 0)
                                                        {
                                                            usbcdio.ShowStatus(usbcdio.DevStat);
                                                            UsbcdIO.CloseUSBCDLibrary();
                                                            return;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        MessageBox.Show("Changer# must be between 1 and 127.");
                                                        UsbcdIO.CloseUSBCDLibrary();
                                                        return;
                                                    }
                                                    // Slots 1 to 150. The slot number is passed
                                                    // unchanged, while the unit index is zero-based.
                                                    if (((iSlot < 151) && (iSlot > 0)) && ((ichgrnum > 0) && (ichgrnum < 128)))
                                                    {
                                                        // Success and failure both close the library and
                                                        // return. Every path through a matched dacal
                                                        // location ends here or earlier, so the later prefix
                                                        // tests only run for it after an exception.
                                                        usbcdio.EjectDisc(ichgrnum - 1, iSlot);
                                                        if (usbcdio.DevStat != 0)
                                                        {
                                                            MessageBox.Show("Disc eject failed.");
                                                            UsbcdIO.CloseUSBCDLibrary();
                                                            return;
                                                        }
                                                        else
                                                        {
                                                            UsbcdIO.CloseUSBCDLibrary();
                                                            return;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        MessageBox.Show("Dacal slot must be between 1 and 150.");
                                                        UsbcdIO.CloseUSBCDLibrary();
                                                        return;
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                                MessageBox.Show("Caraousel support not loaded or not functional.");
                                            }
                                            // The rs232 handler gets the whole lower-case location
                                            // and the stored Location text, along with the disc
                                            // data gathered above.
                                            ifile = location.IndexOf("rs232");
                                            if (ifile == 0)
                                            {
                                                strslot = Slot;
                                                // With config.PlayValue false, the collection number
                                                // is sent instead of the stored slot. The same
                                                // substitution is made in the play branches.
                                                if (config.PlayValue == false) strslot = intcollnum.ToString();
                                                rs232(location, dvdid, disc, notes, mcName, profileid, strtitle, Location, strslot, showhide);
                                            }
                                            else
                                            {
                                                // lenLocation is set before the test so that
                                                // Location.Substring below skips the prefix. "/s"
                                                // directly after the prefix also skips those two
                                                // characters and shows the script window.
                                                lenLocation = "usbirt".Length;
                                                ifile = location.IndexOf("usbirt");
                                                if (ifile == 0)
                                                {
                                                    // "/s" counts only when it sits right after the
                                                    // prefix, at index 6. For "usbirt/s den" the script
                                                    // gets " den" as its last argument and showhide
                                                    // becomes 1. Plain "usbirt den" gets " den" with
                                                    // showhide 0.
                                                    if (location.IndexOf("/s") == "usbirt".Length)
                                                    {
                                                        showhide = 1;
                                                        lenLocation = "usbirt".Length + 2;
                                                    }
                                                    // Same slot normalization as the PlayAV block: an
                                                    // empty Slot becomes "0" and leading zeros are
                                                    // dropped.
                                                    intslot = System.Convert.ToInt32("0" + Slot.Trim());
                                                    Slot = System.Convert.ToString(intslot);
                                                    strfilePath = (discSide == "A") ? Methods.GetFilePath(ref disc, ref notes) : Methods.GetFilePathSideB(ref disc, ref notes);
                                                    SubstVars(ref strfilePath, dvdid, 0, 1, 0);
                                                    scriptPath = c.mcpath + "usbirt.bat";
                                                    // Same argument layout as the PlayAV call, except
                                                    // that the trailing text starts after the prefix and
                                                    // any "/s".
                                                    strpath = "\"" + StripQuotes(mcName) + "\" " + profileid.ToString() + " " + (disc + 1).ToString() + " " + Slot + " \"" + StripQuotes(strtitle) + "\" \"" + StripQuotes(strfilePath) + "\" \"" + mediatype + "\" " + Location.Substring(lenLocation);
                                                    ec = Methods.OpenFile(scriptPath, "open", strpath, showhide, 0, ref errmsg);
                                                }
                                                else
                                                {
                                                    // The play handler gets the side, both forms of the
                                                    // location, the disc data and a slot value that
                                                    // follows config.PlayValue.
                                                    ifile = location.IndexOf("play");
                                                    if (ifile == 0)
                                                    {
                                                        strslot = Slot;
                                                        if (config.PlayValue == false) strslot = intcollnum.ToString();
                                                        PlayFromDisk(discSide, location, dvdid, disc, notes, mcName, profileid, strtitle, Location, strslot, showhide);
                                                    }
                                                    else
                                                    {
                                                        // Series playback only acts when subDisc is 0 or
                                                        // more. The file and episode number at that index
                                                        // are taken from what IfSeriesInNotes finds for this
                                                        // disc.
                                                        ifile = location.IndexOf("series");
                                                        if (ifile == 0)
                                                        {
                                                            int season = 0;
                                                            if (subDisc >= 0)
                                                            {
                                                                // The settings are reloaded before reading the
                                                                // series entries, so values saved since the last
                                                                // load are used.
                                                                config.Reload();
                                                                System.Collections.ArrayList files = new System.Collections.ArrayList();
                                                                System.Collections.ArrayList epinums = new System.Collections.ArrayList();
                                                                // Fallback extensions, tried in this order when the
                                                                // named file does not exist. The first one found is
                                                                // used.
                                                                string[] extArray = new string[] { ".wmv", ".avi", ".mpeg", ".mpg", ".mov", ".mp4", ".mkv", ".ts", ".tp", ".iso", ".img", ".dvd", ".mp3", ".wma" };
                                                                System.Collections.ArrayList extArrayL = new System.Collections.ArrayList(extArray);
                                                                // When the notes hold no series entry, nothing is
                                                                // played and no message is shown. subDisc must be a
                                                                // valid index into both returned lists.
                                                                if (IfSeriesInNotes(disc, out files, out epinums, out season))
                                                                {
                                                                    string movieFile = (string)files[subDisc];
                                                                    // Need to see if the file we are trying to play has an extension or not
                                                                    SubstVars(ref movieFile, dvdid, disc, season, epinums[subDisc]);
                                                                    // Double quotes are removed after substitution, so a
                                                                    // quoted path in the notes can still be tested with
                                                                    // File.Exists.
                                                                    movieFile = movieFile.Replace("\"", "");
                                                                    if (movieFile != "")
                                                                    {
                                                                        // The file is not found, need to see if it exists with any of our allowed extensions.
                                                                        if (!File.Exists(movieFile))
                                                                        {
                                                                            // Keeps the directory and base name and swaps only
                                                                            // the extension. For example, if "D:\Shows\e01.avi"
                                                                            // is missing and "D:\Shows\e01.mkv" exists, the list
                                                                            // is tried from ".wmv" onward and stops at ".mkv".
                                                                            foreach (string fileExt in extArrayL)
                                                                            {
                                                                                if (File.Exists(Path.GetDirectoryName(movieFile) + @"\" + Path.GetFileNameWithoutExtension(movieFile) + fileExt))
                                                                                {
                                                                                    movieFile = Path.GetDirectoryName(movieFile) + @"\" + Path.GetFileNameWithoutExtension(movieFile) + fileExt;
                                                                                    break;
                                                                                }
                                                                            }
                                                                        }
                                                                        // This test covers both the name as written and any
                                                                        // substituted extension. A name that still does not
                                                                        // exist is reported with its full path.
                                                                        if (File.Exists(movieFile))
                                                                        {
                                                                            errmsg = "";
                                                                            PlayFromSeriesFile(movieFile, disc, ref errmsg);
                                                                            // PlayFromSeriesFile reports a failure by leaving a
                                                                            // non-empty text in errmsg, which is shown as a
                                                                            // notification.
                                                                            if (errmsg != "") DVDProfilerAPI.ShowNotification(errmsg, "Error Playing File.");
                                                                        }
                                                                        else
                                                                        {
                                                                            DVDProfilerAPI.ShowNotification(movieFile, "File Not Found.");
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // File playback reloads the settings and then reads
                                                            // the path for the chosen side from the notes. The
                                                            // path goes through SubstVars with the disc number,
                                                            // then is lower-cased and stripped of quotes before
                                                            // being played.
                                                            ifile = location.IndexOf("file");
                                                            if (ifile == 0)
                                                            {
                                                                config.Reload();
                                                                strfilePath = (discSide == "A") ? Methods.GetFilePath(ref disc, ref notes) : Methods.GetFilePathSideB(ref disc, ref notes);
                                                                SubstVars(ref strfilePath, dvdid, disc, 1, 1);
                                                                strfilePath = strfilePath.ToLower().Replace("\"", "");
                                                                PlayFromFileD(strfilePath, disc);
                                                            }
                                                            else
                                                            {
                                                                // Changer handler using VAIOChanger.VAIOChgr. Unlike
                                                                // the families above, its changer and slot numbers
                                                                // are zero-based.
                                                                ifile = location.IndexOf("changer");
                                                                if (ifile == 0)
                                                                {
                                                                    // The automatic path only applies when AutoSlot.vaio
                                                                    // is set and no Location is stored.
                                                                    if (AutoSlot.vaio && (Location == ""))
                                                                    {
                                                                        try
                                                                        {
                                                                            icoll = int.Parse(dvdid.GetCollectionNumber());
                                                                        }
                                                                        catch (Exception)
                                                                        {
                                                                            icoll = 1;
                                                                        }
                                                                        intslot = Math.DivRem(icoll, AutoSlot.maxslot, out result);
                                                                        if (result == 0)
                                                                        {
                                                                            ichgrnum = intslot;
                                                                            iSlot = AutoSlot.maxslot;
                                                                        }
                                                                        else
                                                                        {
                                                                            iSlot = result;
                                                                            ichgrnum = intslot + 1;
                                                                        }
                                                                        // The one-based results of the spread are made
                                                                        // zero-based. With maxslot 200, collection number
                                                                        // 201 gives changer 2, slot 1, which becomes changer
                                                                        // 1, slot 0. Slot and chgrnum are rewritten so that
                                                                        // the error message shows the same numbers.
                                                                        iSlot--;
                                                                        ichgrnum--;
                                                                        Slot = iSlot.ToString();
                                                                        chgrnum = ichgrnum.ToString();
                                                                    }
                                                                    else
                                                                    {
                                                                        // The manual path reads one digit right after
                                                                        // "changer" from the stored Location and uses Slot
                                                                        // directly. Both are taken as zero-based, and
                                                                        // int.Parse throws on non-digit text.
                                                                        chgrnum = Location.Substring("changer".Length, 1);
                                                                        ichgrnum = int.Parse(chgrnum);
                                                                        iSlot = int.Parse(Slot);
                                                                    }
                                                                    // Accepts slots 0 to 199 and changers 0 to 4.
                                                                    if (((iSlot < 200) && (iSlot >= 0)) && ((ichgrnum >= 0) && (ichgrnum < 5)))
                                                                    {
                                                                        // The disc is mounted only when the status reports a
                                                                        // different slot. If the right disc is already
                                                                        // mounted, the status call's return value is what
                                                                        // gets tested next.
                                                                        ec = VAIOChanger.VAIOChgr.GetDriveStatus(ichgrnum, 0, ref halt, ref mountedSlot);
                                                                        if (mountedSlot != iSlot) ec = VAIOChanger.VAIOChgr.MountDisc(ichgrnum, 0, iSlot);
                                                                        // A return value of 0 means the disc is in place.
                                                                        // After that, the Location text decides whether a
                                                                        // file on it or the disk itself is played.
                                                                        if (ec == 0)
                                                                        {
                                                                            // This case-sensitive test is made on the stored
                                                                            // Location, not the lower-case copy. "file" must
                                                                            // appear after the 7-character prefix, as in
                                                                            // "changer1 file".
                                                                            ifile = Location.IndexOf("file");
                                                                            if (ifile > "changer".Length)
                                                                            {
                                                                                strpath = "";
                                                                                // The drive path is read from the third column of
                                                                                // the VAIOlist row for this changer. If the list has
                                                                                // too few rows, it is left empty.
                                                                                if (VAIOlist.Items.Count > ichgrnum)
                                                                                {
                                                                                    strpath = VAIOlist.Items[ichgrnum].SubItems[2].Text;
                                                                                }
                                                                                // The file path for the chosen side is taken from
                                                                                // the notes and lower-cased. Unlike the plain file
                                                                                // branch, it is not passed through SubstVars.
                                                                                strfilePath = ((discSide == "A") ? Methods.GetFilePath(ref disc, ref notes) : Methods.GetFilePathSideB(ref disc, ref notes)).ToLower();
                                                                                DriveInfo d_info = (strpath == "") ? null : new DriveInfo(strpath);
                                                                                i = 0;
                                                                                // Waits for the file to appear after mounting by
                                                                                // checking every 500 ms. The loop stops once the
                                                                                // waited time passes 60000 ms, which is after 121
                                                                                // checks (60.5 s), and blocks the calling thread
                                                                                // meanwhile.
                                                                                while (!File.Exists(strfilePath))
                                                                                {
                                                                                    System.Threading.Thread.Sleep(500);
                                                                                    i += 500;
                                                                                    if (i > 60000)
                                                                                    {
                                                                                        break;
                                                                                    }
                                                                                }
                                                                                // Playback is started whether or not the file
                                                                                // appeared during the wait.
                                                                                PlayFromFileD(strfilePath, disc);
                                                                            }
                                                                            else
                                                                            {
                                                                                // "play" after the prefix hands the mounted disc to
                                                                                // PlayFromDisk, with the same slot choice as the
                                                                                // plain play branch. With neither "file" nor "play",
                                                                                // the disc is only mounted.
                                                                                ifile = Location.IndexOf("play");
                                                                                if (ifile > "changer".Length)
                                                                                {
                                                                                    strslot = Slot;
                                                                                    if (config.PlayValue == false) strslot = intcollnum.ToString();
                                                                                    PlayFromDisk(discSide, location, dvdid, disc, notes, mcName, profileid, strtitle, Location, strslot, showhide);
                                                                                }
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // The failed-mount message shows the stored
                                                                            // Location, the changer text and the Slot text. In
                                                                            // the automatic path these are the zero-based
                                                                            // values.
                                                                            MessageBox.Show("Error loading: " + Location + ", changer: " + chgrnum + ", Slot: " + Slot);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        MessageBox.Show("Error loading: " + Location + ", changer: " + chgrnum + ", Slot: " + Slot);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Default handler. It runs only when no Location, no
                                                                    // Slot and no AutoSlot device are set, so every
                                                                    // empty setup ends here and any unmatched non-empty
                                                                    // location does nothing.
                                                                    if ((Location == "") && (Slot == "") && (AutoSlot.device == ""))
                                                                    {
                                                                        strtitle = "";
                                                                        // The title is chosen again with all six Play5Value
                                                                        // options and no null replacement. StripQuotes turns
                                                                        // a null label or ID into "".
                                                                        if (config.Play5Value == "Sort Title")
                                                                        {
                                                                            strtitle = dvdid.GetSortTitle();
                                                                        }
                                                                        else
                                                                        {
                                                                            if (config.Play5Value == "Title")
                                                                            {
                                                                                strtitle = dvdid.GetTitle();
                                                                            }
                                                                            else
                                                                            {
                                                                                if (config.Play5Value == "Disc Label - SideA")
                                                                                {
                                                                                    strtitle = LabelSideA;
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (config.Play5Value == "Disc ID - SideA")
                                                                                    {
                                                                                        strtitle = DiscIDSideA;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (config.Play5Value == "Disc Label - SideB")
                                                                                        {
                                                                                            strtitle = LabelSideB;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (config.Play5Value == "Disc ID - SideB")
                                                                                            {
                                                                                                strtitle = DiscIDSideB;
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }

                                                                        }
                                                                        // Profile id, notes and file path are read again. A
                                                                        // missing notes value leaves the file path empty,
                                                                        // and the file path is read with GetFilePath only
                                                                        // when the notes are non-empty.
                                                                        profileid = dvdid.GetProfileID();
                                                                        strfilePath = "";
                                                                        notes = "";
                                                                        try
                                                                        {
                                                                            notes = dvdid.GetNotes();
                                                                            if (notes != "") strfilePath = Methods.GetFilePath(ref disc, ref notes);
                                                                        }
                                                                        catch
                                                                        {
                                                                            strfilePath = "";
                                                                        }

                                                                        // The program to start comes from config.DefaultPath
                                                                        // after variable substitution. Quotes are removed so
                                                                        // that the path can be passed as the file to open.
                                                                        strpath = config.DefaultPath;

                                                                        SubstVars(ref strpath, dvdid, 0, 1, 0);

                                                                        strpath = strpath.Replace("\"", "");
                                                                        // Arguments here differ from the usbirt script's:
                                                                        // the disc number is passed without adding 1, the
                                                                        // collection number takes the place of the slot, and
                                                                        // every value is quoted. The window setting is fixed
                                                                        // at 1.
                                                                        ec = Methods.OpenFile(strpath, "open", "\"" + StripQuotes(mcName) + "\" \"" + StripQuotes(profileid) + "\" \"" + disc + "\" \"" + StripQuotes(dvdid.GetCollectionNumber()) + "\" \"" + StripQuotes(strtitle) + "\" \"" + StripQuotes(strfilePath) + "\" \"" + mediatype + "\"", 1, 0, ref errmsg);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the value with every double quote removed, and "" for null. For example, 'The
        /// "Big" One' becomes 'The Big One', which keeps each argument that the command strings
        /// wrap in quotes as a single argument.
        /// </summary>
        private static string StripQuotes(string value)
        {
            return (value ?? "").Replace("\"", "");
        }
    }



}
