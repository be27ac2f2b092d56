/*
 * Builds the per-disc Play/Retrieve menu items for a DVDProfiler profile, registers the playlist
 * and Netflix toolbar items, and routes play requests to the media player. The disc-menu creators
 * read one disc's two sides from dvdid and look up file paths through Methods. They then pass a
 * path and caption to BuildDVDMenu or BuildContextMenu, which register the item with
 * DVDProfilerAPI and write the returned token into the caller's token array. Disc number i uses
 * token slots 2*i and 2*i+1 and action IDs offset from tokenID by the same amounts. The build
 * methods also overwrite the shared menuPath, menuCaption, menuID and menuFormID fields and append
 * to menusByDisc, so those fields describe the last item built.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Valsafen.DVDProfilerPlugin;
using Microsoft.Win32;

namespace LoadDVD
{
    /// <summary>
    /// The class that implements the DVDProfiler Plugin interfaces that DVDProfiler requires.
    /// </summary>
    public partial class LoadDVD : IDVDProfilerPlugin, IDVDProfilerPluginInfo
    {
        /// <summary>
        /// Rebuilds the menu entries for disc number i, which starts at 1. It unregisters and
        /// clears the disc's two token slots, reads both sides from dvdid, and registers an item
        /// for side A, plus a second for side B when side B has a description. ContextMenu is
        /// checked before MainMenu, and when neither is set the items go under a DVD path. Series
        /// locations get a "Select Series File" caption, while other locations show the file name
        /// found for that side. Example: i = 3 uses slots 6 and 7 and action IDs tokenID + 6 and
        /// tokenID + 7.
        /// </summary>
        private void CreateSingleDiscMenuOld2(ref bool blankmenuid, ref string[] MenuTokenLoadDiscs, int i, int tokenID)
        {
            // dvdid counts discs from zero while i starts at 1, so disc 1 is read from index 0. ri
            // is also what the path lookups below receive by ref.
            int ri = i - 1;
            string szFile = "";

            // The old tokens are unregistered before the slots are blanked; blanking first would
            // lose the tokens needed to remove the previous items.
            DVDProfilerAPI.UnregisterMenuItem(MenuTokenLoadDiscs[2 * i]);
            DVDProfilerAPI.UnregisterMenuItem(MenuTokenLoadDiscs[1 + 2 * i]);
            if (MenuTokenLoadDiscs[2 * i] != "")
                MenuTokenLoadDiscs[2 * i] = "";

            if (MenuTokenLoadDiscs[1 + 2 * i] != "")
                MenuTokenLoadDiscs[1 + 2 * i] = "";
            // This is captured once the slots are cleared, so the items are registered again on
            // every rebuild; the flag is passed back through ref to the caller.
            blankmenuid = (MenuTokenLoadDiscs[2 * i] == "");


            // Fills the shared side fields (descriptions, labels, disc IDs, dual-layer flags,
            // Location and Slot) for this disc, and the rest of the method reads those fields
            // rather than locals.
            dvdid.GetDiscByIndex(ri,
                out DescriptionSideA, out DescriptionSideB,
                out LabelSideA, out LabelSideB,
                out DiscIDSideA, out DiscIDSideB,
                out DualLayeredSideA, out DualLayeredSideB,
                out Location, out Slot);
            // Location is forced to an empty string so the Trim and ToLower calls below cannot
            // throw for a disc with no location; Slot is normalised the same way.
            if (Location == null) Location = "";
            if (Slot == null) Slot = "";

            szFile = "";
            // The trimmed, lowered location is kept in the shared location field. For example, "
            // Series Box " becomes "series box", which starts with "series", so side A is treated
            // as a series disc.
            location = Location.Trim().ToLower();
            bool isSeriesA = (location.IndexOf("series") == 0);

            // Side A's path is looked up only for locations that start with file, usbirt or rs232,
            // or when PlayAV is set; all four branches make the same call. Otherwise szFile stays
            // empty and the captions carry no file name.
            if (Location.Trim().ToLower().IndexOf("file") == 0)
            {
                szFile = Methods.GetFilePath(ref ri, ref notes);

            }
            else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
            {
                szFile = Methods.GetFilePath(ref ri, ref notes);

            }
            else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
            {
                szFile = Methods.GetFilePath(ref ri, ref notes);

            }
            else if (config.PlayAV)
            {

                szFile = Methods.GetFilePath(ref ri, ref notes);

            }

            // When ContextMenu is set, MainMenu is not consulted at all.
            if (config.ContextMenu)
            {
                // A non-empty side B description is what makes a disc two-sided here, and a null
                // description counts as empty.
                if ((DescriptionSideB ?? "") != "")
                {
                    if (isSeriesA)
                    {
                        // Series discs get the fixed "Select Series File" suffix on both sides
                        // instead of a file name.
                        this.BuildContextMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, "Play/Retrieve Disc",
                            Convert.ToString(i) + ":(A) " + DescriptionSideA + ": Select Series File", i);

                        // szFile is recomputed for side B here, but the series caption below does
                        // not include it.
                        if (Location.Trim().ToLower().IndexOf("file") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (config.PlayAV)
                        {

                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }

                        this.BuildContextMenu(blankmenuid, ref MenuTokenLoadDiscs[1 + 2 * i], tokenID + 1 + 2 * i, "Play/Retrieve Disc",
                            Convert.ToString(i) + ":(B) " + DescriptionSideB + ": Select Series File", i);

                    }
                    else
                    {
                        // With i = 2, DescriptionSideA "Feature" and szFile
                        // "D:\media\feature.mkv", the caption is "2:(A) Feature: feature.mkv",
                        // because Path.GetFileName drops the folder. An empty szFile leaves just
                        // "2:(A) Feature".
                        this.BuildContextMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, "Play/Retrieve Disc",
                            Convert.ToString(i) + ":(A) " + DescriptionSideA + ((szFile == "") ? "" : ": " + System.IO.Path.GetFileName(szFile)), i);

                        // Side A's item must be built before szFile is reused for side B. These
                        // conditions match the side A lookup, so szFile either gets side B's path
                        // or is already empty.
                        if (Location.Trim().ToLower().IndexOf("file") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (config.PlayAV)
                        {

                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);
                        }

                        this.BuildContextMenu(blankmenuid, ref MenuTokenLoadDiscs[1 + 2 * i], tokenID + 1 + 2 * i, "Play/Retrieve Disc",
                            Convert.ToString(i) + ":(B) " + DescriptionSideB + ((szFile == "") ? "" : ": " + System.IO.Path.GetFileName(szFile)), i);
                    }
                }
                else
                {
                    if (isSeriesA)
                    {
                        this.BuildContextMenu(blankmenuid, ref MenuTokenLoadPlayA, tokenID + 2 * i, "Play/Retrieve Disc",
                            Convert.ToString(i) + ": " + DescriptionSideA, i);

                    }
                    else
                    {
                        // A one-sided disc omits the (A) marker, for example "2: Feature:
                        // feature.mkv".
                        this.BuildContextMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, "Play/Retrieve Disc",
                            Convert.ToString(i) + ": " + DescriptionSideA + ((szFile == "") ? "" : ": " + System.IO.Path.GetFileName(szFile)), i);
                    }
                }

            }
            else if (config.MainMenu)
            {
                // Main-menu items use the same captions as the context-menu branch but register
                // through BuildDVDMenu under the plain "Play/Retrieve Disc" path.
                if ((DescriptionSideB ?? "") != "")
                {
                    if (isSeriesA)
                    {
                        this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, "Play/Retrieve Disc",
                            Convert.ToString(i) + ":(A) " + DescriptionSideA + ": Select Series File", i);

                        if (Location.Trim().ToLower().IndexOf("file") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (config.PlayAV)
                        {

                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }

                        this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[1 + 2 * i], tokenID + 1 + 2 * i, "Play/Retrieve Disc",
                            Convert.ToString(i) + ":(B) " + DescriptionSideB + ": Select Series File", i);

                    }
                    else
                    {
                        this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, "Play/Retrieve Disc",
                            Convert.ToString(i) + ":(A) " + DescriptionSideA + ((szFile == "") ? "" : ": " + System.IO.Path.GetFileName(szFile)), i);

                        if (Location.Trim().ToLower().IndexOf("file") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (config.PlayAV)
                        {

                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }

                        this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[1 + 2 * i], tokenID + 1 + 2 * i, "Play/Retrieve Disc",
                            Convert.ToString(i) + ":(B) " + DescriptionSideB + ((szFile == "") ? "" : ": " + System.IO.Path.GetFileName(szFile)), i);
                    }
                }
                else
                {
                    if (isSeriesA)
                    {
                        this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, "Play/Retrieve Disc",
                            Convert.ToString(i) + ": " + DescriptionSideA, i);

                    }
                    else
                    {
                        this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, "Play/Retrieve Disc",
                            Convert.ToString(i) + ": " + DescriptionSideA + ((szFile == "") ? "" : ": " + System.IO.Path.GetFileName(szFile)), i);
                    }
                }

            }
            else
            {
                // With neither menu option set, items go under "DVD\&Play/Retrieve Disc". The &
                // there still marks a mnemonic because only captions are escaped. Each case in
                // this branch ends with a return instead of nesting else blocks.
                if ((DescriptionSideB ?? "") != "")
                {
                    if (isSeriesA)
                    {
                        this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, @"DVD\&Play/Retrieve Disc",
                            Convert.ToString(i) + ":(A) " + DescriptionSideA + ": Select Series File", i);

                        if (Location.Trim().ToLower().IndexOf("file") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (config.PlayAV)
                        {

                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }

                        this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[1 + 2 * i], tokenID + 1 + 2 * i, @"DVD\&Play/Retrieve Disc",
                            Convert.ToString(i) + ":(B) " + DescriptionSideB + ": Select Series File", i);

                        // Returning here stops the non-series two-sided code below from
                        // registering the same two slots again with different captions.
                        return;
                    }

                    // A two-sided non-series disc gets the same captions as in the menu branches,
                    // for example "2:(B) Extras: extras.mkv" for side B.
                    this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, @"DVD\&Play/Retrieve Disc",
                        Convert.ToString(i) + ":(A) " + DescriptionSideA + ((szFile == "") ? "" : ": " + System.IO.Path.GetFileName(szFile)), i);

                    if (Location.Trim().ToLower().IndexOf("file") == 0)
                    {
                        szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                    }
                    else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                    {
                        szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                    }
                    else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                    {
                        szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                    }
                    else if (config.PlayAV)
                    {

                        szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                    }

                    this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[1 + 2 * i], tokenID + 1 + 2 * i, @"DVD\&Play/Retrieve Disc",
                        Convert.ToString(i) + ":(B) " + DescriptionSideB + ((szFile == "") ? "" : ": " + System.IO.Path.GetFileName(szFile)), i);

                    // This return skips the one-sided registration below for a two-sided disc.
                    return;
                }

                // One-sided series discs in this branch keep the "Select Series File" suffix,
                // whereas the context-menu and main-menu branches show only the number and
                // description.
                if (isSeriesA)
                {
                    this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, @"DVD\&Play/Retrieve Disc",
                        Convert.ToString(i) + ": " + DescriptionSideA + ": Select Series File", i);

                    return;
                }

                this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, @"DVD\&Play/Retrieve Disc",
                    Convert.ToString(i) + ": " + DescriptionSideA + ((szFile == "") ? "" : ": " + System.IO.Path.GetFileName(szFile)), i);
            }
        }

        /// <summary>
        /// Follows the same steps, slot layout and menu precedence as CreateSingleDiscMenuOld2. The
        /// difference lies in how series discs are shown. Their items use a "Play Series File" menu
        /// path and a caption of number, side marker and description with no file name, while other
        /// discs use "Play/Retrieve Disc" with the file name.
        /// </summary>
        private void CreateSingleDiscMenuOld1(ref bool blankmenuid, ref string[] MenuTokenLoadDiscs, int i, int tokenID)
        {
            int ri = i - 1;
            string szFile = "";

            DVDProfilerAPI.UnregisterMenuItem(MenuTokenLoadDiscs[2 * i]);
            DVDProfilerAPI.UnregisterMenuItem(MenuTokenLoadDiscs[1 + 2 * i]);
            if (MenuTokenLoadDiscs[2 * i] != "")
                MenuTokenLoadDiscs[2 * i] = "";

            if (MenuTokenLoadDiscs[1 + 2 * i] != "")
                MenuTokenLoadDiscs[1 + 2 * i] = "";
            // BuildDVDMenu and BuildContextMenu register only when this flag is true, and it is
            // true here because both slots were just blanked.
            blankmenuid = (MenuTokenLoadDiscs[2 * i] == "");


            dvdid.GetDiscByIndex(ri,
                out DescriptionSideA, out DescriptionSideB,
                out LabelSideA, out LabelSideB,
                out DiscIDSideA, out DiscIDSideB,
                out DualLayeredSideA, out DualLayeredSideB,
                out Location, out Slot);
            if (Location == null) Location = "";
            if (Slot == null) Slot = "";

            szFile = "";
            location = Location.Trim().ToLower();
            bool isSeriesA = (location.IndexOf("series") == 0);

            if (Location.Trim().ToLower().IndexOf("file") == 0)
            {
                szFile = Methods.GetFilePath(ref ri, ref notes);

            }
            else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
            {
                szFile = Methods.GetFilePath(ref ri, ref notes);

            }
            else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
            {
                szFile = Methods.GetFilePath(ref ri, ref notes);

            }
            else if (config.PlayAV)
            {

                szFile = Methods.GetFilePath(ref ri, ref notes);

            }

            // The precedence is the same as in the other creator: ContextMenu first, then
            // MainMenu, then the DVD path.
            if (config.ContextMenu)
            {
                if ((DescriptionSideB ?? "") != "")
                {
                    if (isSeriesA)
                    {
                        // For i = 4 and side A "Season One", this registers the caption "4:(A)
                        // Season One" under "Play Series File".
                        this.BuildContextMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, "Play Series File",
                            Convert.ToString(i) + ":(A) " + DescriptionSideA, i);

                        // Side B's path is fetched even though the series caption below does not
                        // use it.
                        if (Location.Trim().ToLower().IndexOf("file") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (config.PlayAV)
                        {

                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }

                        this.BuildContextMenu(blankmenuid, ref MenuTokenLoadDiscs[1 + 2 * i], tokenID + 1 + 2 * i, "Play Series File",
                            Convert.ToString(i) + ":(B) " + DescriptionSideB, i);

                    }
                    else
                    {
                        this.BuildContextMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, "Play/Retrieve Disc",
                            Convert.ToString(i) + ":(A) " + DescriptionSideA + ((szFile == "") ? "" : ": " + System.IO.Path.GetFileName(szFile)), i);

                        // Side A's item is registered before this point because szFile is
                        // overwritten here with side B's path.
                        if (Location.Trim().ToLower().IndexOf("file") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (config.PlayAV)
                        {

                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);
                        }

                        this.BuildContextMenu(blankmenuid, ref MenuTokenLoadDiscs[1 + 2 * i], tokenID + 1 + 2 * i, "Play/Retrieve Disc",
                            Convert.ToString(i) + ":(B) " + DescriptionSideB + ((szFile == "") ? "" : ": " + System.IO.Path.GetFileName(szFile)), i);
                    }
                }
                else
                {
                    if (isSeriesA)
                    {
                        this.BuildContextMenu(blankmenuid, ref MenuTokenLoadPlayA, tokenID + 2 * i, "Play Series File",
                            Convert.ToString(i) + ": " +DescriptionSideA, i);

                    }
                    else
                    {
                        this.BuildContextMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, "Play/Retrieve Disc",
                            Convert.ToString(i) + ": " + DescriptionSideA + ((szFile == "") ? "" : ": " + System.IO.Path.GetFileName(szFile)), i);
                    }
                }

            }
            else if (config.MainMenu)
            {
                if ((DescriptionSideB ?? "") != "")
                {
                    if (isSeriesA)
                    {
                        this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, "Play Series File",
                            Convert.ToString(i) + ":(A) " + DescriptionSideA, i);

                        if (Location.Trim().ToLower().IndexOf("file") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (config.PlayAV)
                        {

                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }

                        this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[1 + 2 * i], tokenID + 1 + 2 * i, "Play Series File",
                            Convert.ToString(i) + ":(B) " + DescriptionSideB, i);

                    }
                    else
                    {
                        this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, "Play/Retrieve Disc",
                            Convert.ToString(i) + ":(A) " + DescriptionSideA + ((szFile == "") ? "" : ": " + System.IO.Path.GetFileName(szFile)), i);

                        if (Location.Trim().ToLower().IndexOf("file") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (config.PlayAV)
                        {

                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }

                        this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[1 + 2 * i], tokenID + 1 + 2 * i, "Play/Retrieve Disc",
                            Convert.ToString(i) + ":(B) " + DescriptionSideB + ((szFile == "") ? "" : ": " + System.IO.Path.GetFileName(szFile)), i);
                    }
                }
                else
                {
                    if (isSeriesA)
                    {
                        this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, "Play Series File",
                            Convert.ToString(i) + ": " + DescriptionSideA, i);

                    }
                    else
                    {
                        this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, "Play/Retrieve Disc",
                            Convert.ToString(i) + ": " + DescriptionSideA + ((szFile == "") ? "" : ": " + System.IO.Path.GetFileName(szFile)), i);
                    }
                }

            }
            else
            {
                // Without ContextMenu or MainMenu, items go under "DVD\&Play Series File" or
                // "DVD\&Play/Retrieve Disc", and each case returns early.
                if ((DescriptionSideB ?? "") != "")
                {
                    if (isSeriesA)
                    {
                        this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, @"DVD\&Play Series File",
                            Convert.ToString(i) + ":(A) " + DescriptionSideA, i);

                        if (Location.Trim().ToLower().IndexOf("file") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                        {
                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }
                        else if (config.PlayAV)
                        {

                            szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                        }

                        this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[1 + 2 * i], tokenID + 1 + 2 * i, @"DVD\&Play Series File",
                            Convert.ToString(i) + ":(B) " + DescriptionSideB, i);

                        // Without this return, control would reach the non-series two-sided code,
                        // which would register the same slots again with other captions.
                        return;
                    }

                    this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, @"DVD\&Play/Retrieve Disc",
                        Convert.ToString(i) + ":(A) " + DescriptionSideA + ((szFile == "") ? "" : ": " + System.IO.Path.GetFileName(szFile)), i);

                    if (Location.Trim().ToLower().IndexOf("file") == 0)
                    {
                        szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                    }
                    else if (Location.Trim().ToLower().IndexOf("usbirt") == 0)
                    {
                        szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                    }
                    else if (Location.Trim().ToLower().IndexOf("rs232") == 0)
                    {
                        szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                    }
                    else if (config.PlayAV)
                    {

                        szFile = Methods.GetFilePathSideB(ref ri, ref notes);

                    }
                    
                    this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[1 + 2 * i], tokenID + 1 + 2 * i, @"DVD\&Play/Retrieve Disc",
                        Convert.ToString(i) + ":(B) " + DescriptionSideB + ((szFile == "") ? "" : ": " + System.IO.Path.GetFileName(szFile)), i);

                    return;
                }

                if (isSeriesA)
                {
                    // A one-sided series disc gets just its number and description, for example
                    // "5: Box Set".
                    this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, @"DVD\&Play Series File",
                        Convert.ToString(i) + ": " + DescriptionSideA, i);

                    return;
                }

                this.BuildDVDMenu(blankmenuid, ref MenuTokenLoadDiscs[2 * i], tokenID + 2 * i, @"DVD\&Play/Retrieve Disc",
                    Convert.ToString(i) + ": " + DescriptionSideA + ((szFile == "") ? "" : ": " + System.IO.Path.GetFileName(szFile)), i);
            }
        }


        /// <summary>
        /// Records one main-menu item and, when blankmenuid is true, registers it with second
        /// argument 0, storing the returned token in menuid. On every call it overwrites menuPath,
        /// menuCaption, menuID and menuFormID and appends a {path, caption} pair to menusByDisc,
        /// whether or not anything is registered.
        /// </summary>
        private void BuildDVDMenu(bool blankmenuid, ref string menuid, int menuaid, string path, string caption, int disc)
        {
            // Doubling & makes the menu show a literal ampersand instead of underlining the next
            // letter, so "Rock & Roll" appears as written. The path argument is not escaped, so an
            // & in the path still marks a mnemonic.
            caption = caption.Replace("&", "&&");

            menuPath = path;
            menuCaption = caption;

            // Sets menuID to 0 for this main-menu item; BuildContextMenu sets 1 instead.
            menuID = 0;
            menuFormID = 0;

            // This pair is added before the blankmenuid check.
            menusByDisc.Add(new string[] { path, caption });


            int shortcutkey = 0;
            int shortcutshift = 0;

            int remainder = 0;
            int keynum = 0;
            // keynum is (menuaid - 10) / 2 rounded up for non-negative input. For example, menuaid
            // 14 gives 4 / 2 = 2 with remainder 0, so keynum = 2. Menuaid 15 gives 5 / 2 = 2 with
            // remainder 1, so keynum = 3.
            System.Math.DivRem((menuaid - c.cMenuAIDPlay), 2, out remainder);
            keynum = (menuaid - c.cMenuAIDPlay) / 2;
            keynum = keynum + remainder;

            // shortcutkey is taken as a character code. Values 0 to 9 map to '0' through '9' (48
            // plus keynum). For example, keynum = 3 gives 51, which is '3'.
            if (keynum < 10)
            {
                shortcutkey = 48 + keynum;
                shortcutshift = 0x4000;
            }
            else if (keynum < 36)
            {
                // Values 10 to 35 map to 'A' through 'Z'. For example, keynum = 10 gives 65, which
                // is 'A'.
                shortcutkey = 65 + (keynum - 10);
                shortcutshift = 0x4000;
            }
            else if (menuaid < c.cMultiDisc)
            {
                // From keynum = 36 onward the code continues from 112, as long as menuaid is below
                // 10000. For example, keynum = 36 gives 112.
                shortcutkey = 112 + (keynum - 36);
                shortcutshift = 0x4000;
            }
            else
            {
                // When keynum is 36 or more and menuaid is at or above the multi-disc limit, the
                // code falls back to 48, the same code that keynum 0 gets.
                shortcutkey = 48;
                shortcutshift = 0x4000;
            }

            // When the flag is false, nothing is registered and menuid keeps its previous value,
            // although the shared fields and menusByDisc were still updated above.
            if (blankmenuid)
            {
                // A negative disc number registers the item through the plain call, which takes no
                // Tools path or shortcutkey/shortcutshift values.
                if (disc < 0)
                {
                    menuid = DVDProfilerAPI.RegisterMenuItem(0, 0, path, caption, menuaid);
                }
                else
                {
                    // Main-menu items pass "Tools" here, while BuildContextMenu passes "&Tools".
                    menuid = DVDProfilerAPI.RegisterMenuItemA(0, 0, path, caption, menuaid, "Tools", shortcutkey, shortcutshift, false);
                }
               
            }
        }

        /// <summary>
        /// Mirrors BuildDVDMenu but registers on the context menu (second argument 1) and sets
        /// menuID to 1. The shortcutkey calculation is identical. For example, menuaid 15 gives
        /// keynum = 3 and shortcutkey = 51.
        /// </summary>
        private void BuildContextMenu(bool blankmenuid, ref string menuid, int menuaid, string path, string caption, int disc)
        {
            caption = caption.Replace("&", "&&");

            menuPath = path;
            menuCaption = caption;

            menuID = 1;
            menuFormID = 0;

            // As in BuildDVDMenu, the pair is recorded before the registration check, so it is
            // added even when blankmenuid blocks registration.
            menusByDisc.Add(new string[] { path, caption });

            int shortcutkey = 0;
            int shortcutshift = 0;

            int remainder = 0;
            int keynum = 0;
            System.Math.DivRem((menuaid - c.cMenuAIDPlay), 2, out remainder);
            keynum = (menuaid - c.cMenuAIDPlay) / 2;
            keynum = keynum + remainder;

            if (keynum < 10)
            {
                shortcutkey = 48 + keynum;
                shortcutshift = 0x4000;
            }
            else if (keynum < 36)
            {
                shortcutkey = 65 + (keynum - 10);
                shortcutshift = 0x4000;
            }
            else if (menuaid < c.cMultiDisc)
            {
                shortcutkey = 112 + (keynum - 36);
                shortcutshift = 0x4000;
            }
            else
            {
                shortcutkey = 48;
                shortcutshift = 0x4000;
            }

            if (blankmenuid)
            {
                if (disc < 0)
                {
                    menuid = DVDProfilerAPI.RegisterMenuItem(0, 1, path, caption, menuaid);
                }
                else
                {
                    // The context-menu registration passes "&Tools", whereas the main-menu version
                    // passes "Tools".
                    menuid = DVDProfilerAPI.RegisterMenuItemA(0, 1, path, caption, menuaid, "&Tools", shortcutkey, shortcutshift, false);
                }

            }
        }

        /// <summary>
        /// Gives a newly registered item its icons and places it on the LoadDVD toolbar. When
        /// blankmenuid is false nothing happens, so an existing item keeps its earlier glyph and
        /// toolbar entry. When ifglyph is false, the toolbar entry is added without setting icons.
        /// </summary>
        private void BuildGlyph(bool blankmenuid, string menuid, byte[] largeglyph, byte[] smallglyph, bool ifglyph, string menu, string tooltip)
        {
            if (blankmenuid)
            {
                if (ifglyph) DVDProfilerAPI.SetMenuGlyph(menuid, largeglyph, smallglyph, menu, tooltip);
                DVDProfilerAPI.AssignMenuItemToToolbar(menuid, "LoadDVD", true);
            }
        }

        /// <summary>
        /// Registers the playlist item only while MenuPList is empty, and a non-empty token leaves
        /// it alone. With either menu option set, the item goes on the context menu (second
        /// argument 1) under MediaPlayer; otherwise it goes on the main menu under DVD. blankmenuid
        /// is read before registration, so BuildGlyph adds the glyph and toolbar entry only on the
        /// call that registered the item.
        /// </summary>
        private void MakePlayListIcons()
        {
            bool blankmenuid = (MenuPList == "");

            // The non-short-circuit | reads both flags, but the result is the same as with ||.
            if (config.ContextMenu | config.MainMenu)
            {
                if (blankmenuid)
                {
                    MenuPList = DVDProfilerAPI.RegisterMenuItem(0, 1, "MediaPlayer", "Play Files From Playlist", c.cPListAid);
                }
            }
            else
            {
                if (blankmenuid)
                {
                    MenuPList = DVDProfilerAPI.RegisterMenuItem(0, 0, "DVD", "Play Files From Playlist", c.cPListAid);
                }
            }
            BuildGlyph(blankmenuid, MenuPList, NoteLarge, NoteSmall, true, "Playlist","Play items from loaded playlist.");
        }

        /// <summary>
        /// Keeps the Netflix item in step with FlixAux availability. When Netflix is available, the
        /// item is registered only while its token is empty, and its glyph is set on every call, so
        /// the icon and tooltip switch between the instant and trailer images as InstantAvailable
        /// changes. The toolbar entry is added only on the call that registered the item. When
        /// Netflix is unavailable, the item is unregistered and its token cleared, so a later
        /// available call registers it again.
        /// </summary>
        private void MakeNetflixIcons()
        {
            bool blankmenuid = (MenuNetflix == "");

            if (FlixAux.NetflixAvailable)
            {
                if (config.ContextMenu | config.MainMenu)
                {
                    if (blankmenuid)
                    {
                        MenuNetflix = DVDProfilerAPI.RegisterMenuItem(0, 1, "MediaPlayer", "Netflix", c.cNetflixAid);
                    }
                }
                else
                {
                    if (blankmenuid)
                    {
                        MenuNetflix = DVDProfilerAPI.RegisterMenuItem(0, 0, "DVD", "Netflix", c.cNetflixAid);
                    }
                }

                if (FlixAux.InstantAvailable)
                {
                    DVDProfilerAPI.SetMenuGlyph(MenuNetflix, NetflixLargeI, NetflixSmallI, "Netflix", "Netflix Instant Movie");
                }
                else
                {
                    DVDProfilerAPI.SetMenuGlyph(MenuNetflix, NetflixLarge, NetflixSmall, "Netflix", "Netflix Trailer");
                }
                if (blankmenuid)
                    DVDProfilerAPI.AssignMenuItemToToolbar(MenuNetflix, "LoadDVD", true);
            }
            else
            {
                UnregisterMenuItem(ref MenuNetflix);
                MenuNetflix = "";
            }
            // Called on both paths, after the token has been set or cleared.
            player.ResetMenus();
        }




        /// <summary>
        /// Stores the disc number in the shared disc field before calling PlayMedia, so anything
        /// that reads this.disc during that call sees this request's disc.
        /// </summary>
        private void PlayFromFileD(string filepath, int disc)
        {
            this.disc = disc;
            PlayMedia(filepath);
        }
        /// <summary>
        /// Plays one file for a disc. With UsePlayer and ProVersion both true it drives the
        /// built-in player; otherwise it reports an empty path with a notification and passes any
        /// other path to PlayMedia. Any exception on either route ends in a configuration message
        /// box, so it never reaches the caller.
        /// </summary>
        private void PlayFromFileDOld(string filepath, int disc)
        {

            try
            {
                // & on two bools evaluates both operands but gives the same result as &&.
                if (config.UsePlayer & ProVersion)
                {
                    
                    if (System.IO.File.Exists(filepath))
                    {

                        // In this variant, a WhichPlayer result of wmp for an existing file replaces
                        // the player list with that single file before the player is shown.
                        if (player.WhichPlayer(filepath) == Player.playertype.wmp)
                        {
                            player.clearListToolStripMenuItem_Click(new object(), new EventArgs());
                            player.AddUniqueItemToList(false, 0, filepath);
                        }
                        // Existing files open through ShowPlayerFile with the path itself, whether
                        // or not the list was replaced above.
                        ShowPlayerFile(true, savelist, filepath);
                    }
                    else
                    {
                         // For a path that is not an existing file, the youtube, vevo, hulu, web and
                         // Flash results open the player for the disc. Any other result only raises a
                         // notification.
                         if (player.WhichPlayer(filepath) == Player.playertype.youtube)
                         {
                              ShowPlayer(true, savelist, dvdid, disc);
                         }
                        else if (player.WhichPlayer(filepath) == Player.playertype.vevo)
                        {
                           ShowPlayer(true, savelist, dvdid, disc);
                        }
                        else if (player.WhichPlayer(filepath) == Player.playertype.web)
                        {
                            ShowPlayer(true, savelist, dvdid, disc);
                        }
                        else if (player.WhichPlayer(filepath) == Player.playertype.hulu)
                        {
                            ShowPlayer(true, savelist, dvdid, disc);
                        }
                        else if (player.WhichPlayer(filepath) == Player.playertype.Flash)
                        {
                            ShowPlayer(true, savelist, dvdid, disc);
                        }
                        else
                        {
                            // This point is reached only when none of the five checks above
                            // matched. Each check calls WhichPlayer again, so the path can be
                            // classified up to five times.
                            DVDProfilerAPI.ShowNotification(filepath, "Error Playing File.");
                        }
                    }
                    
                }
                else 
                { 
                    // An empty path is reported here instead of being passed on to PlayMedia.
                    if (filepath == "")
                    {
                        DVDProfilerAPI.ShowNotification("Filepath is empty.", "Nothing To Do");
                    }
                    else
                    {
                        PlayMedia(filepath);
                    }
                }
               

                

            }
            catch
            {
                // The exception is discarded after the message, and the method returns normally.
                System.Windows.Forms.MessageBox.Show("Error playing file: check your configuration");

            }
        }

        /// <summary>
        /// Works like PlayFromFileD but hands PlayMedia's result back through errmsg, replacing
        /// whatever value the caller passed in.
        /// </summary>
        private void PlayFromSeriesFile(string filepath, int disc, ref string errmsg)
        {
            this.disc = disc;
            errmsg = PlayMedia(filepath);
        }
        /// <summary>
        /// Series counterpart of PlayFromFileDOld. In player mode, an existing file opens the
        /// player for the disc through ShowPlayer rather than ShowPlayerFile, and errmsg is left
        /// untouched. Outside player mode, the trimmed path goes to Methods.OpenFile, first with
        /// the open verb and then, if that left an error message, with the play verb.
        /// </summary>
        private void PlayFromSeriesFileOld(string filepath, int disc, ref string errmsg)
        {
            try
            {
                if (config.UsePlayer & ProVersion)
                {
                    if (System.IO.File.Exists(filepath))
                    {
                        // For a wmp file, the player list is emptied and the file added before
                        // ShowPlayer, so the list then holds only this file.
                        if (player.WhichPlayer(filepath) == Player.playertype.wmp)
                        {
                            player.clearListToolStripMenuItem_Click(new object(), new EventArgs());
                            player.AddUniqueItemToList(false, 0, filepath);
                        }
                        
                        ShowPlayer(true, savelist, dvdid, disc);
                    }
                    else
                    {                        
                         // Streaming results (youtube, vevo, web, hulu and Flash) open the player
                         // for the disc, and any other result only raises a notification.
                         if (player.WhichPlayer(filepath) == Player.playertype.youtube)
                         {
                              ShowPlayer(true, savelist, dvdid, disc);
                         }
                        else if (player.WhichPlayer(filepath) == Player.playertype.vevo)
                        {
                           ShowPlayer(true, savelist, dvdid, disc);
                        }
                        else if (player.WhichPlayer(filepath) == Player.playertype.web)
                        {
                            ShowPlayer(true, savelist, dvdid, disc);
                        }
                        else if (player.WhichPlayer(filepath) == Player.playertype.hulu)
                        {
                            ShowPlayer(true, savelist, dvdid, disc);
                        }
                        else if (player.WhichPlayer(filepath) == Player.playertype.Flash)
                        {
                            ShowPlayer(true, savelist, dvdid, disc);
                        }
                        else
                        {
                            DVDProfilerAPI.ShowNotification(filepath, "Error Playing File.");
                        }
                        
                        
                    }
                    
                }
                else
                {
                    // errmsg is reset before each OpenFile call because a non-empty value
                    // afterwards is the only failure signal checked. When the open attempt fails,
                    // errmsg ends up holding whatever the play attempt left in it.
                    errmsg = "";                    
                    Methods.OpenFile(filepath.Trim(), "open", "", 1, 1, ref errmsg);
                    if (errmsg != "")
                    {                        
                        errmsg = "";
                        Methods.OpenFile(filepath.Trim(), "play", "", 1, 1, ref errmsg);
                    }
                    
                }

            }
            catch
            {
                // Exceptions from either route end here, and errmsg keeps whatever value it had
                // when the exception was thrown.
                System.Windows.Forms.MessageBox.Show("Error playing file: check your configuration");
                
            }
        }

    }
}
