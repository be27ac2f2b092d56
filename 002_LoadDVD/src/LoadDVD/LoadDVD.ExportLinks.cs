/*
 * Exports link data for chosen DVDProfiler profiles to a CSV file, finds displayed profiles that
 * do or do not have online links, and holds the plugin's shared static menu state and toolbar
 * images. ExportMyLinks walks the given profile IDs and builds a single CSV string in one of two
 * ways. It either reads each profile's stored link XML and formats rows through FormatLinkEntry,
 * or it loads a per-profile web page in a hidden WebBrowser, cuts the HTML into category sections
 * and emits rows through addlinks. The string is written to disk once, after the loop.
 * GetMyLinksPIDS and GetOnlineLinksPIDS return profile ID arrays: the first by swapping in a saved
 * filter set, the second by probing each displayed profile. The remaining members handle
 * background import work, Windows Firewall authorization of a server port, COM category
 * registration and a per-device settings holder.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using System.Collections;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Valsafen.DVDProfilerPlugin;
using static Valsafen.DVDProfilerPlugin.CategoryRegistrar;

namespace LoadDVD
{
    /// <summary>
    /// The LoadDVD Plugin for DVDProfiler
    /// </summary>
    public partial class LoadDVD : IDVDProfilerPlugin, IDVDProfilerPluginInfo
    {
        /// <summary>
        /// These fields are static, so their values are shared by every LoadDVD instance in the
        /// process rather than kept per object.
        /// </summary>
        internal static string menuPath      = "";
        internal static string menuCaption   = "";
        internal static int    menuID        = 0;
        internal static int    menuFormID    = 0;
        internal static ArrayList menusByDisc = new ArrayList();
        internal static ArrayList savelist = new ArrayList();
        internal static Player.playertype CurrentPlayer  = Player.playertype.wmp;
        internal static bool FromExternal  = false;
        internal static bool FromViewPlugins   = false;
        internal static bool clientofShared    = false;
        internal static bool ProVersion        = false;
        internal static avEngine avengine      = new avEngine();

        internal static bool  AutoOn                = true;
        internal static string MenuTokenLoadPlayA   = "";
        internal static string MenuTokenLoadPlayB   = "";
        internal static string MenuPlayer           = "";
        internal static string MenuFile             = "";
        internal static string MenuMgr              = "";
        internal static string MenuPList            = "";
        internal static string MenuNetflix          = "";
        internal static string MenuAuto             = "";
        internal static string MenuAutoOn           = "";
        internal static string MenuLoad             = "";
        internal static string MenuRunClipAction    = "";
        internal static string MenuAddPath          = "";
        internal static string MenuDelPath          = "";
        internal static string MenuMultiDisc        = "";
        internal static string MenuBulkImport       = "";
        internal static string MenuMyLinksFlag      = "";
        internal static string MenuOnlineFlag       = "";
        internal static string MenuMyLinksImport    = "";
        internal static string MenuMyLinksExport    = "";
        internal static string MenuOnlineExport     = "";
        internal static string MenuMyLinksClear     = "";
        internal static string MenuFilePathsCopy    = "";

        /// <summary>
        /// Fixed at 512 entries, so valid indexes run from 0 to 511 and any code indexing it by
        /// disc must stay in that range.
        /// </summary>
        internal static string[] MenuTokenLoadDiscs = new string[512];

        /// <summary>
        /// These two converters are used only by the initializers below. Static field initializers
        /// run in textual order, so the converters must stay declared above the byte-array fields
        /// that call them, or those initializers would see null.
        /// </summary>
        internal static System.Drawing.ImageConverter PlayBarLargeImage = new System.Drawing.ImageConverter();
        internal static System.Drawing.ImageConverter PlayBarSmallImage = new System.Drawing.ImageConverter();

        /// <summary>
        /// ConvertTo with typeof(byte[]) turns each embedded image resource into an encoded byte
        /// array once, when the class is first used. Each pair of fields holds a large and a small
        /// form of one icon.
        /// </summary>
        internal static byte[] NoteLarge = (byte[])PlayBarLargeImage.ConvertTo(LoadDVDResources.note32, typeof(byte[]));
        internal static byte[] NoteSmall = (byte[])PlayBarSmallImage.ConvertTo(LoadDVDResources.note16, typeof(byte[]));

        internal static byte[] PBLarge = (byte[])PlayBarLargeImage.ConvertTo(LoadDVDResources.playbar_Movies_32x32, typeof(byte[]));
        internal static byte[] PBSmall = (byte[])PlayBarSmallImage.ConvertTo(LoadDVDResources.playbar_Movies_16x16, typeof(byte[]));
        internal static byte[] DefaultLarge = (byte[])PlayBarLargeImage.ConvertTo(LoadDVDResources.playbarDefault_32x32, typeof(byte[]));
        internal static byte[] DefaultSmall = (byte[])PlayBarSmallImage.ConvertTo(LoadDVDResources.playbarDefault_16x16, typeof(byte[]));
        internal static byte[] NetflixLarge = (byte[])PlayBarLargeImage.ConvertTo(LoadDVDResources.Netflix_API2_32, typeof(byte[]));
        internal static byte[] NetflixSmall = (byte[])PlayBarSmallImage.ConvertTo(LoadDVDResources.Netflix_API2_16, typeof(byte[]));

        internal static byte[] NetflixLargeI = (byte[])PlayBarLargeImage.ConvertTo(LoadDVDResources.Netflix_API2_32I, typeof(byte[]));
        internal static byte[] NetflixSmallI = (byte[])PlayBarSmallImage.ConvertTo(LoadDVDResources.Netflix_API2_16I, typeof(byte[]));

        internal static byte[] MultiDiscLargeI = (byte[])PlayBarLargeImage.ConvertTo(LoadDVDResources.multidisc32, typeof(byte[]));
        internal static byte[] MultiDiscSmallI = (byte[])PlayBarSmallImage.ConvertTo(LoadDVDResources.multidisc16, typeof(byte[]));

        public static bool alton = false;

        /// <summary>
        /// Create a CSV file of links from the selected entries in the DVDProfiler
        /// </summary>
        internal void ExportMyLinks(object[] pids, bool online)
        {
            // An empty selection skips everything and only shows the nothing-to-do notification.
            if (pids.Length > 0)
            { 
                // The hidden browser is disposed and rebuilt so each export starts from a fresh
                // control. CreateControl forces its window handle to exist even though it is never
                // placed on a form, and suppressing script errors keeps page scripts from raising
                // dialogs.
                webrowser.Dispose();
                webrowser = new WebBrowser();
                webrowser.CreateControl();
                webrowser.ScriptErrorsSuppressed = true;

                SaveFileDialog dlg = new SaveFileDialog();
                dlg.FileName = "";
                dlg.Title    = "Select CSV File";
                dlg.Filter   = "csv files (*.csv)|*.csv|All files (*.*)|*.*";
                
                IDVDInfo     dvdinfo;

                // outfile starts as the header row. Every data row is appended to this one string,
                // which reaches disk only after the loop ends.
                string outfile = "upcean, title, linkURL, linkDesc, LinkCat, LinkUse \r\n";
                // Cancelling the save dialog ends the method with no file written and no
                // notification.
                if (DialogResult.OK == dlg.ShowDialog())
                {
                    // test for behind the firewall...
                    string nwPage = @"http://www.valsafen.com";

                    // Navigation exceptions are swallowed. Reachability is judged afterwards from
                    // IsOffline instead.
                    try
                    {
                        webrowser.Navigate(nwPage);
                    }
                    catch (Exception e1)
                    {
                    }
                    // Wait for page to load. 
                    while (webrowser.ReadyState != WebBrowserReadyState.Complete)
                    {
                        // DoEvents pumps the message loop while this thread spins, so the browser
                        // can finish loading and any queued UI events can be handled during the
                        // wait.
                        Application.DoEvents();
                    }

                    // Only this first probe abandons the whole export. Failures on individual
                    // profile pages later are reported and skipped.
                    if (webrowser.IsOffline)
                    {
                        DVDProfilerAPI.ShowNotification("Web Site Not Reachable.", "Oops!");
                    }
                    else
                    {
                        // Bulk_Import serves as a progress window. Its load handler is called
                        // directly, its title depends on the mode, and progressBar1 is driven as a
                        // 0 to 100 percentage.
                        Bulk_Import info = new Bulk_Import();
                        // One XmlDocument serves every profile. LoadXml replaces its whole content
                        // each time, so nothing carries over between profiles.
                        XmlDocument xdoc = new XmlDocument();

                        info.Bulk_Import_Load(new object(), new EventArgs());
                        info.Text = ( online ? "Export of flagged Online Links to CSV" : "Export of flagged My Links to CSV");
                        info.progressBar1.Value = 0;
                        info.progressBar1.Maximum = 100;
                        // Show is non-modal, so this method keeps running and keeps the window
                        // alive by calling DoEvents itself.
                        info.Show();

                        // cnt starts at 1, so the percentage computed after the first profile is
                        // already above zero.
                        int cnt = 1;
                        bool anyLinks = false;
                        MyLinksCategories mylinksCats = new MyLinksCategories();
                        foreach (string pid in pids)
                        {
                            DVDProfilerAPI.DVDByProfileID(out dvdinfo, pid, -1, -1);
                            // A new category table is built for each profile, so heading positions
                            // found on the previous page cannot leak into this one.
                            mylinksCats = new MyLinksCategories();

                            // A profile that cannot be found ends the whole loop instead of moving
                            // to the next ID. Rows gathered so far are still written.
                            if (dvdinfo == null || string.IsNullOrEmpty(dvdinfo.GetProfileID()))
                            {
                                break;
                            }
                            else
                            {
                                if (online)
                                {
                                    // Each profile's page is addressed by appending its profile ID
                                    // as the id query value.
                                    nwPage = @"http://www.valsafen.com/ProfileLinks.aspx?id=" + dvdinfo.GetProfileID();
                                    try
                                    {
                                        webrowser.Navigate(nwPage);
                                    }
                                    catch (Exception e1)
                                    {
                                    }

                                    try
                                    {
                                        while (webrowser.ReadyState != WebBrowserReadyState.Complete)
                                        {
                                            Application.DoEvents();
                                        }

                                        // A page with no body yields no rows for this profile, and
                                        // the loop goes on.
                                        if (webrowser.Document.Body != null)
                                        {
                                            String pg = webrowser.Document.Body.InnerHtml;
                                            // Group 4 captures the text between the last '>' and
                                            // the closing tag. For example, '<td
                                            // class=h>Reviews</td>' gives 'Reviews', which the
                                            // switch below compares with the known headings. Since
                                            // '.' does not match line breaks, a cell spread over
                                            // several lines does not match.
                                            Regex tdrx = new Regex(@"(<td)(.*)(>)(.*)(</td>)", RegexOptions.IgnoreCase);

                                            // locate the start of each link category on the page
                                            int from    = 0;
                                            int tdStart = 0;
                                            int tdEnd   = 0;
                                            bool more   = true;
                                            while (more)
                                            {
                                                // Searching a lower-cased copy finds tags in any
                                                // letter case, and the positions found are then used
                                                // directly on pg.
                                                tdStart = pg.ToLower().IndexOf("<td", from);
                                                if (tdStart >= 0)
                                                {
                                                    // tdEnd points at the '/' of the closing tag, so the
                                                    // slice takes 4 more characters. For example,
                                                    // tdStart 10 and tdEnd 30 give a length of 24 that
                                                    // ends with '/td>'.
                                                    tdEnd = pg.ToLower().IndexOf("/td>", tdStart);
                                                    if (tdEnd > tdStart)
                                                    {
                                                        string td = pg.Substring(tdStart, tdEnd - tdStart + 4);
                                                        if (tdrx.IsMatch(td))
                                                        {
                                                            // When cells are nested, the slice starts at the
                                                            // outer '<td' but ends at the first closing tag.
                                                            // Cutting from the last '<td' leaves only the
                                                            // innermost cell, whose text is the heading.
                                                            if (td.ToLower().IndexOf("<td") != td.ToLower().LastIndexOf("<td"))
                                                            {
                                                                td = td.Substring(td.ToLower().LastIndexOf("<td"));
                                                            }

                                                            // Each recognized heading stores its page position
                                                            // together with the category and use codes for the
                                                            // links under it, and any other cell text is
                                                            // ignored. Reviews, rating guidelines, general
                                                            // information and games default their use code to N,
                                                            // while the rest default to T.
                                                            switch (tdrx.Replace(td, "$4").ToLower())
                                                            {
                                                                case "official websites":
                                                                    mylinksCats.cats[mylinksCats.Official].linkCat = "Of";
                                                                    mylinksCats.cats[mylinksCats.Official].linkUse = "T";
                                                                    mylinksCats.cats[mylinksCats.Official].index   = tdStart;
                                                                    break;
                                                                case "fan sites":
                                                                    mylinksCats.cats[mylinksCats.FanSite].linkCat = "F";
                                                                    mylinksCats.cats[mylinksCats.FanSite].linkUse = "T";
                                                                    mylinksCats.cats[mylinksCats.FanSite].index   = tdStart;
                                                                    break;
                                                                case "trailers and clips":
                                                                    mylinksCats.cats[mylinksCats.Trailers].linkCat = "T";
                                                                    mylinksCats.cats[mylinksCats.Trailers].linkUse = "T";
                                                                    mylinksCats.cats[mylinksCats.Trailers].index   = tdStart;
                                                                    break;
                                                                case "reviews":
                                                                    mylinksCats.cats[mylinksCats.Reviews].linkCat = "Re";
                                                                    mylinksCats.cats[mylinksCats.Reviews].index   = tdStart;
                                                                    mylinksCats.cats[mylinksCats.Reviews].linkUse = "N";
                                                                    break;
                                                                case "rating guidelines":
                                                                    mylinksCats.cats[mylinksCats.Rating].linkCat = "Ra";
                                                                    mylinksCats.cats[mylinksCats.Rating].linkUse = "N";
                                                                    mylinksCats.cats[mylinksCats.Rating].index   = tdStart;
                                                                    break;
                                                                case "general information":
                                                                    mylinksCats.cats[mylinksCats.GeneralInfo].linkCat = "Ge";
                                                                    mylinksCats.cats[mylinksCats.GeneralInfo].linkUse = "N";
                                                                    mylinksCats.cats[mylinksCats.GeneralInfo].index   = tdStart;
                                                                    break;
                                                                case "games and other":
                                                                    mylinksCats.cats[mylinksCats.Games].linkCat = "Ga";
                                                                    mylinksCats.cats[mylinksCats.Games].linkUse = "N";
                                                                    mylinksCats.cats[mylinksCats.Games].index   = tdStart;
                                                                    break;
                                                            }
                                                        }
                                                    }
                                                    else more = false;
                                                }
                                                else more = false;

                                                // tdEnd + 3 is the '>' of the closing tag, so the
                                                // next search starts just after the current cell.
                                                if (tdEnd >= 0) from = tdEnd + 3;
                                                else more = false;
                                            }

                                            // The EndOfFile entry records the last page position,
                                            // so a section found last still has a later position
                                            // to cut at.
                                            mylinksCats.cats[mylinksCats.EndOfFile].index = pg.Length - 1;

                                            string linkcat  = "";
                                            string linkuse  = "";
                                            string linkdesc = "";
                                            string url      = "";

                                            // An index of 0 means the heading was not found. Each
                                            // found category's section runs up to the next found
                                            // entry in table order, not page order. For example,
                                            // Official at 100, FanSite not found and Trailers at
                                            // 900 give the Official section pg[100..900).
                                            for (int c = 0; c < mylinksCats.cats.Length - 1; c++)
                                            {
                                                if (mylinksCats.cats[c].index > 0)
                                                {
                                                    for (int n = c + 1; n < mylinksCats.cats.Length; n++)
                                                    {
                                                        if (mylinksCats.cats[n].index > 0)
                                                        {
                                                            String section = pg.Substring(mylinksCats.cats[c].index, mylinksCats.cats[n].index - mylinksCats.cats[c].index);

                                                            HtmlElement ntd;

                                                            ArrayList stags = new ArrayList();
                                                            // Splitting on '<' leaves each piece starting with a
                                                            // tag name. Piece 0 is the text before the first
                                                            // tag, so the scan starts at 1.
                                                            stags.AddRange(section.Split('<'));

                                                            for (int j = 1; j < stags.Count; j++)
                                                            {
                                                                // Only pieces that begin an anchor with a target or
                                                                // href attribute are parsed.
                                                                if (stags[j].ToString().ToLower().IndexOf(@"a target") == 0 | stags[j].ToString().ToLower().IndexOf(@"a href") == 0 )
                                                                {
                                                                    // The '<' is restored, and the browser parses the
                                                                    // piece as the content of a scratch TD element so
                                                                    // its attributes and text can be read through the
                                                                    // DOM.
                                                                    ntd            = webrowser.Document.CreateElement("TD");
                                                                    ntd.InnerHtml  = @"<" + stags[j];

                                                                    if(!string.IsNullOrEmpty(ntd.InnerHtml))
                                                                    {
                                                                        // FirstChild is the element the browser built from
                                                                        // the fragment.
                                                                        ntd = ntd.FirstChild;

                                                                        switch (ntd.TagName)
                                                                        {
                                                                            case "A":
                                                                                try
                                                                                {
                                                                                    linkuse  = mylinksCats.cats[c].linkUse;
                                                                                    linkcat  = mylinksCats.cats[c].linkCat;
                                                                                    linkdesc = ntd.InnerText;

                                                                                    // A link is kept only under a recognized category.
                                                                                    // The href is partly unescaped (%3c and %20) so that
                                                                                    // an embedded iframe reference can be detected.
                                                                                    if (ntd.GetAttribute("href") != null & linkcat != "")
                                                                                    {
                                                                                        url = ntd.GetAttribute("href").Replace(@"%3c", "<").Replace(@"%20", " ");
                                                                                        // pickup actual http page reference
                                                                                        if (url.ToLower().Contains("http://<iframe "))
                                                                                        {
                                                                                            // For an iframe reference, the src attribute becomes
                                                                                            // both the URL and the description.
                                                                                            url = ntd.GetAttribute("src");
                                                                                            linkdesc = url;

                                                                                            Regex rex = new Regex(@"(<iframe)(.*)(</iframe>)",
                                                                                                RegexOptions.IgnoreCase);
                                                                                            if (rex.IsMatch(ntd.InnerHtml))
                                                                                            {
                                                                                                url = ntd.GetAttribute("src");
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                                catch (Exception)
                                                                                {
                                                                                }
                                                                                break;
                                                                            // continue here applies to the enclosing for loop,
                                                                            // so a non-anchor element skips straight to the next
                                                                            // piece without any URL handling.
                                                                            default:
                                                                                continue;
                                                                        }

                                                                        if (!string.IsNullOrEmpty(url))
                                                                        {
                                                                            // Links whose URL contains the page's own site host
                                                                            // are dropped, leaving only external links.
                                                                            if (!url.ToLower().Contains("www.valsafen.com"))
                                                                            {
                                                                                // A URL containing one of these three substrings
                                                                                // overrides the section's use code with I, R or M.
                                                                                // Any other URL keeps the section's code.
                                                                                if (url.ToLower().Contains("imdb"))
                                                                                {
                                                                                    linkuse = "I";
                                                                                }
                                                                                else if (url.ToLower().Contains("rotten"))
                                                                                {
                                                                                    linkuse = "R";
                                                                                }
                                                                                else if (url.ToLower().Contains("metacritic"))
                                                                                {
                                                                                    linkuse = "M";
                                                                                }

                                                                                if (!string.IsNullOrEmpty(url))
                                                                                {
                                                                                    if ((linkdesc??"").ToLower().IndexOf("http://") == 0)
                                                                                    {
                                                                                        linkdesc = linkdesc.Substring(7);
                                                                                    }
                                                                                    // outfile is passed by ref so the row is appended to
                                                                                    // the same export string.
                                                                                    addlinks(pid, ref outfile, ref dvdinfo, url, linkdesc, linkcat, linkuse);
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            // After one section is processed, the inner search
                                                            // stops at the first found entry that follows it.
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception e2)
                                    {
                                        // Any failure while loading or parsing one profile's page
                                        // is shown as a notification, and the export moves on to
                                        // the next profile.
                                        DVDProfilerAPI.ShowNotification("Continuing ...", "Web Error: " + e2.Message);
                                    }
                                }
                                else
                                {
                                    // In My Links mode the profile's stored link XML is used
                                    // instead, and each L element under CustomLinks becomes one
                                    // row.
                                    anyLinks = (!string.IsNullOrEmpty(dvdinfo.GetMyLinksXML()));
                                    if (anyLinks)
                                    {
                                        xdoc.LoadXml(dvdinfo.GetMyLinksXML());
                                        XmlNodeList nodes = xdoc.SelectNodes("/CustomLinks/L");
                                        foreach (XmlNode node in nodes)
                                        {
                                            FormatLinkEntry(pid, node, ref outfile, ref dvdinfo);
                                        }
                                    }
                                }
                            }

                            // Integer percentage: with 3 IDs the bar shows 33, then 66, then 100.
                            info.progressBar1.Value = (100 * cnt) / pids.Length;
                            info.BringToFront();
                            info.progressBar1.BringToFront();
                            cnt++;
                            Application.DoEvents();

                            // The cancel button's Tag is polled after each profile, so a cancel
                            // takes effect only between profiles.
                            if ((string)info.cancel.Tag == "cancel") 
                            {
                                break;
                            }
                        }

                        // A cancelled run still writes every row gathered before the cancel.
                        if ((string)info.cancel.Tag == "cancel")
                        {
                            DVDProfilerAPI.ShowNotification("Operation Cancelled by User.", "Stopped.");
                        }

                        // WriteAllText replaces any existing content of the chosen file.
                        File.WriteAllText(dlg.FileName, outfile);

                        info.progressBar1.Value = 100;
                        Application.DoEvents();
                        info.Close();

                        DVDProfilerAPI.ShowNotification("Export Complete.", "Finished");
                    }
                }
            }
            else
            {
                DVDProfilerAPI.ShowNotification("Finished", "Nothing To Do.");
            }
        }

        /// <summary>
        /// Add a set of Links Information to output string
        /// </summary>
        internal void addlinks( string pid, ref string outfile, ref IDVDInfo exdvd,  string linkURL, string linkDesc, string linkCat, string linkUse )
        {
            
            // Fields are wrapped in quotes, and quotes inside the title, URL or description are
            // doubled, so such a value stays inside its CSV field.
            outfile  += "\"" + pid + "\",\"" + (exdvd.GetTitle() ?? "").Replace("\"", "\"\"") + "\"";
            // Category and use codes are short tokens and are written unquoted. Example: pid P1,
            // title A "B", URL u, description d, codes Of and T produce "P1","A
            // ""B""","u","d",Of,T, which matches the six header columns.
            outfile  += ",\"" + linkURL.Replace("\"", "\"\"") + "\",\"" + (linkDesc ?? "").Replace("\"", "\"\"") + "\"," + linkCat + "," + linkUse ;
            outfile  += "\r\n";
        }

        /// <summary>
        /// Add a set of Links Information to output string
        /// </summary>
        internal void FormatLinkEntry( string pid, XmlNode link, ref string outfile, ref IDVDInfo dvdid)
        {
            // Produces the same six-column layout as addlinks from one stored link element. A
            // missing URL or D attribute becomes an empty quoted field.
            outfile += "\"" + pid + "\",\"" + (dvdid.GetTitle() ?? "").Replace("\"", "\"\"") + "\"";
            outfile += (link.Attributes["URL"] != null ? ",\"" + link.Attributes["URL"].Value.Replace("\"", "\"\"") + "\"" : ",\"\"");
            outfile += (link.Attributes["D"] != null ? ",\"" + link.Attributes["D"].Value.Replace("\"", "\"\"") + "\"" : ",\"\"");

            // C values 0 to 8 map to category codes, any other value falls back to T, and a
            // missing attribute gives an empty quoted field. These codes are upper-case (OF, RE,
            // RA, GE, GA), while the online export writes Of, Re, Ra, Ge and Ga.
            if (link.Attributes["C"] != null)
            {
                string S = link.Attributes["C"].Value;
                switch (S)
                {
                    case "0": outfile += ",N"; break;
                    case "1": outfile += ",OF"; break;
                    case "2": outfile += ",F"; break;
                    case "3": outfile += ",T"; break;
                    case "4": outfile += ",RE"; break;
                    case "5": outfile += ",RA"; break;
                    case "6": outfile += ",GE"; break;
                    case "7": outfile += ",GA"; break;
                    case "8": outfile += ",OT"; break;
                    default : outfile += ",T"; break;
                }
            }
            else
            {
                outfile += ",\"\"";
            }

            // U values map to use codes in the same way, with T for unknown values. For example,
            // C="4" and U="2" append ",RE,I".
            if (link.Attributes["U"] != null)
            {
                string S = link.Attributes["U"].Value;
                switch (S)
                {
                    case "0": outfile += ",N"; break;
                    case "1": outfile += ",T"; break;
                    case "2": outfile += ",I"; break;
                    case "3": outfile += ",R"; break;
                    case "4": outfile += ",M"; break;
                    default:  outfile += ",T"; break;
                }
            }
            else
            {
                outfile += ",\"\"";
            }

            outfile += "\r\n";
        }

        /// <summary>
        /// Create a list of PIDs for all the movies with links
        /// </summary>
        /// <param name="pids">array of PIDs</param>

        internal void GetMyLinksPIDS(ref object[] pids)
        {
            // pids is replaced at once, so if a later call throws, the caller is left holding an
            // empty array.
            pids = new object[0];
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            // The user's current filter set is saved as a string so it can be restored after the
            // query.
            string savedState = DVDProfilerAPI.GetFilterSetAsString(true);
            // A filter set stored as a resource is decoded as ASCII and applied. The host's
            // displayed list then shows only the profiles it selects.
            DVDProfilerAPI.LoadFilterSetFromString(encoding.GetString(LoadDVDResources.MyLinks), false);

            // The result is whatever the host displays under the temporary filter.
            pids = (object[])DVDProfilerAPI.GetDisplayedProfileIDs(0);

            // Restores the user's own filter so the displayed list returns to its earlier state.
            DVDProfilerAPI.LoadFilterSetFromString(savedState, false);
        } 

        /// <summary>
        /// Create a list of PIDs for all the movies with(out) links
        /// </summary>
        /// <param name="pids">array of PIDs</param>
        /// <param name="not">true to select missing links</param>

        internal void GetOnlineLinksPIDS(ref object[] pids, bool not, bool safe)
        {
            IDVDInfo dvdid;
            object[] displayedPids = new object[0];
            ArrayList collect = new ArrayList();
            ArrayList elemlist = new ArrayList();

            // Only the profiles currently displayed by the host are examined.
            displayedPids = (object[])DVDProfilerAPI.GetDisplayedProfileIDs(0);

            // test for behind the firewall...
            string nwPage = @"http://www.valsafen.com";
            webrowser.Navigate(nwPage);

            // Wait for page to load. 

            while (webrowser.ReadyState != WebBrowserReadyState.Complete)
            {
                Application.DoEvents();
            }

            // When the probe reports offline, pids is never assigned, so the caller's array stays
            // unchanged.
            if (webrowser.IsOffline)
            {
                DVDProfilerAPI.ShowNotification("Web Site Not Reachable.", "Oops!");
            }
            else
            {
                Bulk_Import info = new Bulk_Import();
                info.CreateControl();
                if (not)
                {
                    info.Text = "Find Missing Online Links";
                }
                else
                {
                    info.Text = "Find Online Links";
                }
                info.Show();

                int cnt = 1;

                foreach (String pid in displayedPids)
                {
                    // Safe mode never loads pages itself. It selects each profile in the host,
                    // runs the host's Copy Online Links menu command and judges the result by the
                    // clipboard.
                    if (safe)
                    {
                        DVDProfilerAPI.SelectDVDByProfileID(pid);
                        // Pending messages are pumped after the selection and before the menu
                        // command is triggered.
                        Application.DoEvents();
                        // The clipboard and EventException are both cleared first, so text or an
                        // error left from an earlier profile cannot be mistaken for this one's
                        // result.
                        Clipboard.Clear();
                        EventException = "";
                        try
                        {
                            DVDProfilerAPI.TriggerMenuItem(0, 0, "Online\\Online Profile Links", "Copy Online Links");
                            if(EventException != "Menu item is disabled")
                            {
                                // When the menu is enabled, a title without links on the clipboard
                                // is collected for not, and one with links otherwise.
                                if (Clipboard.ContainsText() != not) collect.Add(pid);
                            }
                        }
                        catch(Exception e1)
                        {
                        }
                    }
                    else
                    {
                        // In web mode a lost connection stops the scan, but the profiles collected
                        // so far are still returned.
                        if (webrowser.IsOffline)
                        {
                            DVDProfilerAPI.ShowNotification("Web Site Not Reachable.", "Oops!");
                            break;
                        }

                        DVDProfilerAPI.DVDByProfileID(out dvdid, pid, -1, -1);

                        // Each profile's page is found by appending its profile ID as the id query
                        // value.
                        nwPage = @"http://www.valsafen.com/ProfileLinks.aspx?id=" + dvdid.GetProfileID();

                        webrowser.Navigate(nwPage);
                        try
                        {
                            // Wait for page to load. 
                            while (webrowser.ReadyState != WebBrowserReadyState.Complete)
                            {
                                Application.DoEvents();
                            }

                            // Examine elements on the page, if links are present then save the
                            // PID into the list to be returned. 

                            elemlist = new ArrayList();

                            for (int jj = 0; jj < webrowser.Document.Links.Count; jj++)
                            {
                                // A link counts as content unless its text is one of the site's
                                // fixed navigation captions or equals the profile's own title,
                                // compared after lower-casing and trimming.
                                String sTitle = dvdid.GetTitle().ToLower();
                                switch ((webrowser.Document.Links[jj].InnerText ?? "").ToLower())
                                {
                                    case "edit and rate these links":
                                    case "contact us":
                                    case "privacy policy":
                                    case "faq":
                                    case "account settings":
                                        break;
                                    default:
                                        if (sTitle != (webrowser.Document.Links[jj].InnerText ?? "").ToLower().Trim())
                                        {
                                            elemlist.Add(webrowser.Document.Links[jj]);
                                        }
                                        break;
                                }
                            }
                            if (elemlist != null)
                            {
                                // With not set, a profile is collected when no content link was
                                // counted. Otherwise it is collected when at least one was.
                                if (not)
                                {
                                    if (elemlist.Count == 0)
                                    {
                                        collect.Add(pid);
                                    }
                                }
                                else
                                {
                                    // add it to the list
                                    if (elemlist.Count > 0) collect.Add(pid);
                                }
                            }
                        }
                        catch (Exception ew)
                        {
                            DVDProfilerAPI.ShowNotification("Continuing ...", "Web Error.");
                        }
                    }

                    // Same integer percentage as the export. With 4 displayed IDs the bar shows
                    // 25, 50, 75 and 100.
                    info.progressBar1.Value = (100 * cnt) / displayedPids.Length;
                    info.BringToFront();
                    Application.DoEvents();
                    cnt++;
                    if ((string)info.cancel.Tag == "cancel") 
                    {
                        break;
                    }
 
                }

                if ((string)info.cancel.Tag == "cancel")
                 {
                     DVDProfilerAPI.ShowNotification("Operation Cancelled by User.","Stopped.");
                 }
                else
                 {
                     DVDProfilerAPI.ShowNotification("Finished", "Scan Complete.");
                 }
  
                // The caller's array is replaced only after the scan, including after a cancel. It
                // holds the collected IDs in display order.
                pids = new Object[collect.Count];
                if (collect.Count > 0) collect.CopyTo(pids);

                info.progressBar1.Value = 100;
                info.Close();
            }
        }
        /// <summary>
        /// Handler for page load event of the offscreen WebBrowser.  
        /// This creates a list of links extracted from the page.
        /// </summary>
        private void webrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // HElems stays null unless the page URL contains the site's host, and then urllist
            // ends up empty.
            System.Windows.Forms.HtmlElementCollection HElems = null;
 
            // A page with no text or an empty body returns early and leaves urllist as it was.
            if (webrowser.DocumentText == "") return;
 
            if ( webrowser.Document.Body.FirstChild == null ) return;

            urllist.Clear();

            if (webrowser.Url.AbsoluteUri.ToLower().IndexOf("http://www.valsafen.com") >= 0)

                HElems = webrowser.Document.Links;

            if (HElems != null && HElems.Count > 0)
            {
                foreach (HtmlElement Elem in HElems)
                {
                    if (Elem.OuterHtml.ToLower().IndexOf("http://") > 0)
                    {
                        if (Elem.TagName.ToUpper() == "A")
                        {
                            if (Elem.OuterHtml.ToLower().IndexOf("doubleclick") < 0)
                            {
                                if (Elem.OuterHtml.ToLower().IndexOf("onmouseover") < 0)
                                {
                                    if (Elem.InnerText != null && Elem.InnerText.IndexOf(".") >= 0)
                                    {
                                        urllist.Add("http://" + Elem.InnerText);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        internal void importworker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Once the worker finishes, cancellation is requested if it is not already pending.
            // CancelAsync throws InvalidOperationException when WorkerSupportsCancellation is
            // false.
            System.ComponentModel.BackgroundWorker bw = (System.ComponentModel.BackgroundWorker)sender;

            if (!(bw.CancellationPending))
                bw.CancelAsync();
        }

        private void importworker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
        }

         private void importworker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
         {
             // The using block disposes the worker when the work returns.
             using (System.ComponentModel.BackgroundWorker bw = (System.ComponentModel.BackgroundWorker)sender)
             {
                 // A cancel requested before the work starts sets e.Cancel and skips the import.
                 if (bw.CancellationPending)
                 {
                     e.Cancel = true;
                     return;
                 }
                 // e.Argument must be an object array of at least 8 items, and slot 0 is not read
                 // here. The unboxing casts need exact types, so a boxed int in the long slot
                 // throws InvalidCastException.
                 int idisc                      = (int)    ((object[])e.Argument)[1];
                 string upcean                  = (string) ((object[])e.Argument)[2];
                 string verb                    = (string) ((object[])e.Argument)[3];
                 string notes                   = (string) ((object[])e.Argument)[4];
                 string slot                    = (string) ((object[])e.Argument)[5];
                 int MovieProfileTypeCode       = (int)    ((object[])e.Argument)[6];
                 long EntityCode                = (long)   ((object[])e.Argument)[7];
                 // The notes and the slot go to ImportWork in the
                 // reverse order of the argument array slots.
                 ImportWork(idisc, upcean, verb, slot, notes);
             }
         }


         public static NetFwTypeLib.INetFwMgr WinFirewallManager()
         {
             // Activates the COM class with this fixed CLSID and returns it as INetFwMgr. The
             // as-cast yields null if the object does not implement that interface.
             System.Type ProgType = System.Type.GetTypeFromCLSID(new Guid("{304CE942-6E39-40D8-943A-B913C40C9CD4}"));
             return System.Activator.CreateInstance(ProgType) as NetFwTypeLib.INetFwMgr;
         }

         public bool Win7AuthorizeProgram(string title, string path, int sPort, NetFwTypeLib.NET_FW_SCOPE_ scope, NetFwTypeLib.NET_FW_IP_VERSION_ ipver)
         {
             // Builds an enabled authorized-application entry from the HNetCfg ProgID for the
             // given image path and scope.
             Type type = Type.GetTypeFromProgID("HNetCfg.FwAuthorizedApplication");
             NetFwTypeLib.INetFwAuthorizedApplication item = (NetFwTypeLib.INetFwAuthorizedApplication)Activator.CreateInstance(type);
             NetFwTypeLib.INetFwOpenPorts ports = null;

             item.Name = title;
             item.ProcessImageFileName = path;
             item.Scope = scope;
             item.Enabled = true;

             NetFwTypeLib.INetFwMgr mgr = WinFirewallManager();
             // The current firewall profile's globally open ports are scanned. A TCP entry is
             // added only when no open port already has that number, so repeated calls do not
             // duplicate it.
             ports = mgr.LocalPolicy.CurrentProfile.GloballyOpenPorts;

            bool add = true;

            foreach (NetFwTypeLib.INetFwOpenPort  port in ports)
            {
                if (port.Port ==  sPort)
                {
                    add = false;
                }
            }

            if (add == true)
            {
                NetFwTypeLib.INetFwOpenPort p = (NetFwTypeLib.INetFwOpenPort)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("{0CA545C6-37AD-4A6C-BF92-9F7610067EF5}")));
                p.Port = sPort;
                p.Protocol = NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
                p.Name = "LoadDVD Pro Server";
                ports.Add(p);
            }
            
            // Only the application add is guarded, and a failure there returns false. Failures
            // earlier in the method reach the caller, and a port added above stays added.
            try
             {
                 mgr.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(item);
             }
             catch (Exception e)
             {
                 return false;
             }

             return true;
         }

         public bool WinXPAuthorizeProgram(string title, string path, int sPort, NetFwTypeLib.NET_FW_SCOPE_ scope, NetFwTypeLib.NET_FW_IP_VERSION_ ipver)
         {
             // The application and TCP port are added only when IsWindowsFirewallOn reports the
             // firewall as on. The returned value is that on/off status, not whether the additions
             // succeeded.
             WinXPSP2FireWall myfw = new WinXPSP2FireWall();
             myfw.Initialize();
             Boolean status = false;
             myfw.IsWindowsFirewallOn(ref status);
             if(status)
             {
                myfw.AddApplication(path, title);
                myfw.AddPort(sPort, NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, title);
             }

             return status;
         }


        /// <summary>
        /// Register the component as a DVDProfiler Plugin.
        /// </summary>
        [ComRegisterFunction()]
        public static void RegisterServer(Type t) 
        {
            // On COM registration, records that the class identified by the first GUID implements
            // the one category in the array, with the count argument matching that array's length
            // of 1. UnregisterServer must use identical GUIDs to remove the same pairing.
            ICatRegister icr = (ICatRegister)new StdComponentCategoriesMgr();
            Guid catid = new Guid("2C35B077-35C2-4441-A071-344AA65A6761");
            Guid table = new Guid("833F4274-5632-41DB-8FC5-BF3041CEA3F1");
            icr.RegisterClassImplCategories(ref catid,1, new Guid[] { table });
        } 
       
        [ComUnregisterFunction()]
        public static void UnregisterServer(Type t) 
        {
            ICatRegister icr = (ICatRegister)new StdComponentCategoriesMgr();
            Guid catid = new Guid("2C35B077-35C2-4441-A071-344AA65A6761");
            Guid table = new Guid("833F4274-5632-41DB-8FC5-BF3041CEA3F1");
            icr.UnRegisterClassImplCategories(ref catid,1, new Guid[] { table });
        }     

        /// <summary>
        /// Per-device settings holder: a device string, two limits defaulting to 150 and 127, and
        /// boolean flags that all start false.
        /// </summary>
        internal class Autoslot
        {
            internal string device;
            internal int maxslot = 150;
            internal int maxchgr = 127;
            internal bool vaio = false;
            internal bool dacal = false;
            internal bool cx875p = false;
            internal bool cx995v = false;
            internal bool cx985 = false;
            internal bool CX850d = false;
            internal bool CX860 = false;
            internal bool cx777es = false;
            internal bool cx960bdp = false;
            internal bool cx7000es = false;
            internal bool melvoVan = false;
            internal bool cx777escom = false;
            internal bool defaultauto = false;
        }    
    }
}
