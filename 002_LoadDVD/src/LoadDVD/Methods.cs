/*
 * Helps a WinForms program keep rows in a '|'-separated text file, start files or web addresses
 * through the shell, and pull per-disc file paths and action texts out of free-form notes.
 * OpenNotesPath looks up a path in the notes through GetFilePath and FilePathCore, applies a drive
 * override, waits up to five seconds for the file to exist, and then hands it to OpenFile.
 * OpenFile falls back to XdgOpen on Unix when the shell start throws a Win32Exception.
 * FilePathCore and the GetAutomation methods turn tag-like notes markup into small XML documents
 * and query them, with escapexml escaping text placed into that markup. Callers pass disc as a
 * zero-based index, while the notes number discs from 1, and the only shared state is the static
 * runlog that the two open methods write failures to.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.Xml;
using System.Threading;
using System.Text;

namespace LoadDVD
{
    /// <summary>
    /// Every member is static, so nothing needs an instance; the only field is runlog.
    /// </summary>
    public class Methods
    {
        /// <summary>
        /// Logger shared by OpenNotesPath and OpenFilePath, created once with the type; it receives
        /// their 'Open File Error' and 'Can't Open / Play!' messages.
        /// </summary>
        private static RunLog runlog = new RunLog();
        /// <summary>
        /// Fills listView from a text file with one row per line and numi '|'-separated columns,
        /// inserting the rows in file order ahead of any items already present, then sorts the
        /// view. count ends one below the number of lines read, so a three-line file gives 2 and an
        /// empty file gives -1. After a read error it holds the rows added so far, without that
        /// adjustment. Errors are shown in a message box rather than thrown, and rows added before
        /// the error stay in the view unsorted.
        /// </summary>
        public static void GetListView(string FileName, ref System.Windows.Forms.ListView listView, int numi, out int count)
        {
            count = 0;
            try
            {
                throw new Exception();
            }
            catch { }

            StreamReader sr = null;
            try
            {
                FileStream fs = new FileStream(FileName, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(fs);

                sr.BaseStream.Seek(0, SeekOrigin.Begin);
                string[] columns = new string[numi];
                int lastindex = 0;
                int pos = 0;
                count = 0;

                string str = sr.ReadLine();
                while (str != null)
                {
                    // Each of the first numi-1 columns ends at the next '|'. On a line with too
                    // few separators IndexOf returns -1, the negative length makes Substring
                    // throw, and the catch below reports it.
                    for (int f = 0; f < numi - 1; f++)
                    {
                        pos = str.IndexOf("|", lastindex);
                        columns[f] = str.Substring(lastindex, pos - lastindex);
                        lastindex = pos + 1;
                    }
                    // The last column takes the rest of the line, extra separators included: with
                    // numi 3 the line 'a|b|c|d' gives 'a', 'b' and 'c|d'. numi must be at least 1,
                    // or this index is out of range.
                    columns[numi - 1] = str.Substring(lastindex);
                    ListViewItem it = new ListViewItem(columns);
                    if (count == 0)
                    {
                        it.Selected = true;
                    }

                    // Inserting at count puts each new row right after the previous one, so file
                    // order is kept and all new rows sit before any items that were already in the
                    // view.
                    listView.Items.Insert(count, it);
                    // lastindex carries the scan position within one line, so it must start again
                    // at 0 for the next line.
                    lastindex = 0;
                    str = sr.ReadLine();
                    count++;
                }
                count--;
                sr.Close();

                // Sorting happens only after every line has been read, using whatever sorter
                // settings the view already has.
                listView.Sort();
            }
            catch (Exception ex)
            {
                // Any failure, from a missing file to a short line, ends the read here, with the
                // file name in the caption.
                MessageBox.Show(ex.Message, "Error reading: " + FileName);
            }
            finally
            {
                // Closing in finally also releases the reader when the loop throws part way.
                if (sr != null) sr.Close();
            }
        }

        /// <summary>
        /// Writes every item of listView to FileName in the layout that GetListView reads: the
        /// first numi subitem texts of each row joined by '|', one row per line. Texts are written
        /// as they are, and GetListView splits at every '|' when reading them back, so cell texts
        /// are expected to hold none. Any error is shown in a message box and not thrown.
        /// </summary>
        public static void SaveListView(string FileName, ref System.Windows.Forms.ListView listView, int numi)
        {
            try
            {
                string x = "";
                // Sorting first makes the file hold the rows in the view's sorted order, because
                // the copy below takes the items as they then stand.
                listView.Sort();

                // FileMode.Create replaces an existing file, so its old contents are gone as soon
                // as it is opened, even if a later row fails.
                FileStream fs = new FileStream(FileName, FileMode.Create, FileAccess.ReadWrite);
                StreamWriter sw = new StreamWriter(fs);

                ListViewItem[] items = new ListViewItem[listView.Items.Count];
                listView.Items.CopyTo(items, 0);


                sw.Flush();
                sw.BaseStream.Seek(0, SeekOrigin.Begin);

                for (int row = 0; row < listView.Items.Count; row++)
                {
                    x = items[row].SubItems[0].Text;
                    // Each row needs at least numi subitems; a row with fewer makes SubItems[col]
                    // throw, which ends the save in the catch below.
                    for (int col = 1; col < numi; col++)
                    {
                        x = x + "|" + items[row].SubItems[col].Text;
                    }
                    sw.WriteLine(x);
                }

                sw.Flush();
                sw.Close();
            }
            catch (Exception er)
            {
                MessageBox.Show(er.Message, "Error writing: " + FileName);
            }

        }

        /// <summary>
        /// Starts filepath through the shell with the given verb and arguments, showing the window
        /// when showhide is 1 and hiding it otherwise. Returns 0 when protect is 1 and the path
        /// holds a blocked extension, and 2 with a message for an empty path. Otherwise it returns
        /// -1 after a successful start, or, after a failure, the native error code or -1, depending
        /// on how the code compares with c.CALL_SUCCESS. errmsg is left as it was on success and on
        /// a blocked extension. Exceptions other than Win32Exception are not caught here and reach
        /// the caller, which is what moves the callers' verb chains on.
        /// </summary>
        public static int OpenFile(string filepath, string verb, string parms, int showhide, int protect, ref string errmsg)
        {
            string fp;
            string ext;

            int result = 0;
            Process myprocess = new Process();
            // Each entry of badones.exts is matched as '.' plus the extension anywhere in the
            // lowered path, not only at its end: with an entry 'exe', both 'a.exe' and
            // 'C:\tools.exe\a.avi' are refused. With protect 1 the path must not be null, since it
            // is lowered before the empty check.
            if (protect == 1)
            {
                for (int t = 0; t < (badones.exts.GetLength(0)); t++)
                {
                    fp = filepath.ToLower();
                    ext = badones.exts[t].ToLower();
                    if (fp.IndexOf("." + ext) >= 0)
                    {
                        // The refusal leaves errmsg untouched, and the callers' result check only
                        // counts values above 0 as errors.
                        return 0;
                    }
                }
            }
            try
            {
                if (!string.IsNullOrEmpty(filepath))
                {
                    myprocess.StartInfo.FileName = filepath;
                    myprocess.StartInfo.Verb = verb;
                    myprocess.StartInfo.CreateNoWindow = true;
                    myprocess.StartInfo.WindowStyle = (showhide == 1 ? ProcessWindowStyle.Normal : ProcessWindowStyle.Hidden);
                    // The shell has to be used for Verb to take effect; without UseShellExecute
                    // the verb is ignored.
                    myprocess.StartInfo.UseShellExecute = true;
                    myprocess.StartInfo.Arguments = parms;

                    myprocess.Start();
                    // CALL_OK is above CALL_SUCCESS, so a successful start ends at the -1 return below.
                    result = c.CALL_OK;
                }
                else
                {
                    errmsg = "Filepath is empty.";
                    return 2;
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // The native code becomes the result unless XdgOpen manages to open the file; in
                // that case it is replaced by c.CALL_OK and the start counts as successful.
                result = ex.NativeErrorCode;

                // Off Unix, XdgOpen returns false at once, so this branch only changes the outcome
                // on Unix.
                if (XdgOpen(filepath, parms))
                {
                    result = c.CALL_OK;
                }
                else if (ex.NativeErrorCode == c.ERROR_FILE_NOT_FOUND)
                {
                    errmsg = ex.Message + ". Check the path.";
                }
                else if (ex.NativeErrorCode == c.SE_ERR_ACCESSDENIED)
                {
                    errmsg = ex.Message + ". You do not have permission to access this file.";
                }
                else
                {
                    errmsg = ex.Message;
                }
            }


            // Only results at or below c.CALL_SUCCESS reach this table. Any message set in the
            // catch above is replaced here, first by 'Unknown error' and then by the text for a
            // known code, so a code not listed returns with 'Unknown error'.
            if (result <= c.CALL_SUCCESS)
            {
                errmsg = "Unknown error";
                switch (result)
                {
                    case c.ERROR_FILE_NOT_FOUND:
                    case c.ERROR_PATH_NOT_FOUND:
                        errmsg = "The specified path was not found.";
                        break;
                    case c.ERROR_OUT_OF_MEMORY:
                        errmsg = "The operating system is out of memory or resources.";
                        break;
                    case c.ERROR_BAD_FORMAT:
                        errmsg = "The .exe file is invalid (non-Microsoft Win32 .exe or error in .exe image)";
                        break;
                    case c.SE_ERR_ACCESSDENIED:
                        errmsg = "The operating system denied access to the specified file.";
                        break;
                    case c.SE_ERR_ASSOCINCOMPLETE:
                        errmsg = "The file name association is incomplete or invalid.";
                        break;
                    case c.SE_ERR_DDEBUSY:
                        errmsg = "The Dynamic Data Exchange (DDE) transaction could not be completed because other DDE transactions were being processed.";
                        break;
                    case c.SE_ERR_DDEFAIL:
                        errmsg = "The DDE transaction failed.";
                        break;
                    case c.SE_ERR_DDETIMEOUT:
                        errmsg = "The DDE transaction could not be completed because the request timed out.";
                        break;
                    case c.SE_ERR_DLLNOTFOUND:
                        errmsg = "The specified DLL was not found.";
                        break;
                    case c.SE_ERR_NOASSOC:
                        errmsg = "There is no application associated with the given file name extension or file nor printable.";
                        break;
                    case c.SE_ERR_OOM:
                        errmsg = "There was not enough memory to complete the operation.";
                        break;
                    case c.SE_ERR_SHARE:
                        errmsg = "A sharing violation occurred.";
                        break;
                    default:
                        break;
                }
                if (errmsg == null)
                {
                    errmsg = "";
                }
                // The code itself is returned so callers can tell failures apart; a positive one
                // makes the callers log 'Can't Open / Play!'.
                return result;
            }
            else
            {
                // A native code above c.CALL_SUCCESS also ends here as -1, keeping the message the
                // catch block set.
                return -1;
            }
        }

        /// <summary>
        /// Mono finds xdg-open for a file that is no program, but does not start it (6.8), so on
        /// Unix it is started here, as the runtime means to: it opens the file or address with its
        /// default program. True when it did, or still runs after a few seconds (xdg-open waits on
        /// a program that it starts itself).
        /// </summary>
        static bool XdgOpen(string filepath, string parms)
        {
            // Outside Unix nothing is started, so OpenFile keeps the Win32 error it caught.
            if (Environment.OSVersion.Platform != PlatformID.Unix) return false;
            try
            {
                // MONO_IOMAP lets the code's paths keep their backslashes; xdg-open needs slashes.
                Process p = Process.Start(new ProcessStartInfo("xdg-open", "\"" + filepath.Replace('\\', '/') + "\" " + parms) { UseShellExecute = false });
                // WaitForExit(5000) returns false while xdg-open is still running after five
                // seconds, which counts as opened; if it has exited, exit code 0 means success.
                // parms follow the quoted path unquoted, so a null parms adds nothing after the
                // trailing space.
                return !p.WaitForExit(5000) || p.ExitCode == 0;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return false;
            }
        }

        public static void OpenNotesPath(ref string notes, ref int disc, string driveover)
        {
            string filepath = "";
            string errmsg = "";
            bool foundit = false;
            int result = 0;
            int nativeresult = 42;
            bool skip = false;

            try
            {
                throw new Exception();
            }
            catch { }

            if (notes.Length > 0)
            {

                // GetFilePath picks the side A entry for disc, or an empty string when nothing
                // fits.
                filepath = GetFilePath(ref disc, ref notes);

                //note string contains a file path and it's not partial.
                //so let's try the quick route
                //because we don't have to do any searching
                if (filepath != "")
                {
                    if (filepath.Trim().ToLower().IndexOf("http://") == 0)
                    {
                        // The browser is started with the address as its argument and protect 0,
                        // so the extension block is not applied to it.
                        string browserpath = "C:\\Program Files\\Internet Explorer\\iexplore.exe";
                        if (File.Exists(browserpath))
                        {
                            skip = false;
                            try
                            {
                                result = OpenFile(browserpath, "open", filepath, 1, 0, ref errmsg);
                                nativeresult = Marshal.GetLastWin32Error();
                            }
                            catch
                            {
                                skip = true;
                            }

                        }

                        // The method returns here whether or not the browser exists or started, so
                        // web addresses are never retried or logged.
                        return;
                    }
                }

                // The override also applies when filepath is empty, which leaves just driveover to
                // test.
                if (driveover != "")
                {
                    // A path with a drive, such as D:\movies\a.avi with driveover 'E:', only gets
                    // its first letter swapped, giving E:\movies\a.avi. A path with no ':\' after
                    // its first character is appended to driveover whole, so movies\a.avi with
                    // 'E:\' becomes E:\movies\a.avi.
                    if (filepath.IndexOf(@":\") > 0)
                    {
                        filepath = driveover.Substring(0, 1) + filepath.Substring(1);
                    }
                    else
                    {
                        filepath = driveover + filepath;
                    }
                }
                // Up to five checks, each followed by a one-second sleep, give the file time to
                // appear. The sleep also runs once after the file is found, so a success still
                // waits one second.
                for (int rip = 1; rip <= 5; rip++)
                {
                    errmsg = "File not found.";
                    // errmsg is reset to 'File not found.' before each check, so after five misses
                    // the final log carries that text.
                    foundit = File.Exists(filepath);
                    if (foundit)
                    {
                        errmsg = "";

                        try
                        {
                            // Each further verb is tried only when the call before threw. OpenFile
                            // catches Win32Exception itself and returns a code, so a shell start
                            // that fails with one verb does not move on to the next; only other
                            // exceptions do.
                            try
                            {
                                result = OpenFile(filepath, "open", null, 1, 1, ref errmsg);
                                nativeresult = Marshal.GetLastWin32Error();
                            }
                            catch
                            {
                                skip = true;
                            }
                            if (skip)
                            {
                                skip = false;
                                try
                                {
                                    result = OpenFile(filepath, "play", null, 1, 1, ref errmsg);
                                    nativeresult = Marshal.GetLastWin32Error();
                                }
                                catch
                                {
                                    skip = true;
                                }

                                if (skip)
                                {
                                    skip = false;
                                    try
                                    {
                                        result = OpenFile(filepath, "preview", null, 1, 1, ref errmsg);
                                        nativeresult = Marshal.GetLastWin32Error();
                                    }
                                    catch
                                    {
                                        skip = true;
                                    }
                                    if (skip)
                                    {
                                        skip = false;
                                        try
                                        {
                                            result = OpenFile(filepath, "NULL", null, 1, 1, ref errmsg);
                                            nativeresult = Marshal.GetLastWin32Error();
                                        }
                                        catch
                                        {
                                            skip = true;
                                        }
                                        if (skip)
                                        {
                                            try
                                            {
                                                skip = false;
                                                result = OpenFile(filepath, "openas", null, 1, 1, ref errmsg);
                                                nativeresult = Marshal.GetLastWin32Error();
                                            }
                                            catch
                                            {
                                                skip = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                            runlog.LogMsg("Open File Error: " + errmsg, true);
                            nativeresult = Marshal.GetLastWin32Error();
                        }
                        // Setting rip to 6 ends the loop after this one chain of attempts, however
                        // it went; the for step then makes it 7, past the limit of 5.
                        rip = 6;
                    }

                    System.Threading.Thread.Sleep(1000);
                }
                // & binds tighter than |, so this reads as !foundit | (foundit & skip) |
                // result > 0. It logs when the file was never found, when every verb attempt
                // threw, or when OpenFile returned an error code, with its message.
                if (!foundit | foundit & skip | result > 0)
                {
                    runlog.LogMsg("Can't Open / Play! " + errmsg, true);
                }
            }
        }

        /// <summary>
        /// Same flow as OpenNotesPath for a path given directly instead of one looked up in notes.
        /// Unlike there, an empty filepath does nothing at all, because the drive override is only
        /// applied inside the non-empty check. A null filepath passes that check and throws at
        /// Trim.
        /// </summary>
        public static void OpenFilePath(string filepath, string driveover)
        {
            string errmsg = "";
            bool foundit = false;
            int result = 0;
            int nativeresult = 42;
            bool skip = false;

            try
            {
                throw new Exception();
            }
            catch { }

            if (filepath != "")
            {
                if (filepath.Trim().ToLower().IndexOf("http://") == 0)
                {
                    string browserpath = "C:\\Program Files\\Internet Explorer\\iexplore.exe";
                    if (File.Exists(browserpath))
                    {
                        skip = false;
                        try
                        {
                            result = OpenFile(browserpath, "open", filepath, 1, 0, ref errmsg);
                            nativeresult = Marshal.GetLastWin32Error();
                        }
                        catch
                        {
                            skip = true;
                        }
                    }

                    // Web addresses end here as well, with no retries and no log entry, even when
                    // the browser file is missing.
                    return;
                }

                if (driveover != "")
                {
                    if (filepath.IndexOf(@":\") > 0)
                    {
                        filepath = driveover.Substring(0, 1) + filepath.Substring(1);
                    }
                    else
                    {
                        filepath = driveover + filepath;
                    }
                }
                for (int rip = 1; rip <= 5; rip++)
                {
                    errmsg = "File not found.";
                    foundit = File.Exists(filepath);
                    if (foundit)
                    {
                        errmsg = "";

                        try
                        {
                            try
                            {
                                result = OpenFile(filepath, "open", null, 1, 1, ref errmsg);
                                nativeresult = Marshal.GetLastWin32Error();
                            }
                            catch
                            {
                                skip = true;
                            }
                            if (skip)
                            {
                                skip = false;
                                try
                                {
                                    result = OpenFile(filepath, "play", null, 1, 1, ref errmsg);
                                    nativeresult = Marshal.GetLastWin32Error();
                                }
                                catch
                                {
                                    skip = true;
                                }

                                if (skip)
                                {
                                    skip = false;
                                    try
                                    {
                                        result = OpenFile(filepath, "preview", null, 1, 1, ref errmsg);
                                        nativeresult = Marshal.GetLastWin32Error();
                                    }
                                    catch
                                    {
                                        skip = true;
                                    }
                                    if (skip)
                                    {
                                        skip = false;
                                        try
                                        {
                                            result = OpenFile(filepath, "NULL", null, 1, 1, ref errmsg);
                                            nativeresult = Marshal.GetLastWin32Error();
                                        }
                                        catch
                                        {
                                            skip = true;
                                        }
                                        if (skip)
                                        {
                                            try
                                            {
                                                skip = false;
                                                result = OpenFile(filepath, "openas", null, 1, 1, ref errmsg);
                                                nativeresult = Marshal.GetLastWin32Error();
                                            }
                                            catch
                                            {
                                                skip = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                            runlog.LogMsg("Open File Error: " + errmsg, true);
                            nativeresult = Marshal.GetLastWin32Error();
                        }
                        rip = 6;
                    }

                    System.Threading.Thread.Sleep(1000);
                }
                if (!foundit | foundit & skip | result > 0)
                {
                    runlog.LogMsg("Can't Open / Play! " + errmsg, true);
                }
            }
        }

        /// <summary>
        /// Collects the side A path for each of the first discnum discs, indexes 0 to discnum-1,
        /// and skips discs that have no path. The list can therefore be shorter than discnum, and
        /// it is empty when discnum is 0 or less.
        /// </summary>
        public static ArrayList GetPlayList(string notes, int discnum)
        {
            ArrayList plist = new ArrayList();
            for (int t = 0; t < discnum; t++)
            {
                // A copy is passed because GetFilePath takes the disc by reference, so the loop
                // counter itself is never handed out.
                int j = t;
                // notes is this method's own parameter, so a null replaced by FilePathCore stays
                // local here.
                string playfile = GetFilePath(ref j, ref notes);
                if (playfile != "") plist.Add(playfile);
            }
            return plist;
        }

        /// <summary>
        /// Side A lookup through FilePathCore.
        /// </summary>
        public static string GetFilePath(ref int disc, ref string notes)
        {
            return FilePathCore(ref disc, ref notes, "A");
        }

        /// <summary>
        /// Side B lookup. Side B gets a path from an entry marked side="B" with the matching disc,
        /// or, for disc 0, from the first side B entry; the disc-only fallback gives side B
        /// nothing.
        /// </summary>
        public static string GetFilePathSideB(ref int disc, ref string notes)
        {
            return FilePathCore(ref disc, ref notes, "B");
        }

        /// <summary>
        /// Finds the path for a zero-based disc and a side, "A" or "B", in notes. It rewrites
        /// [filepath ...]...[/filepath] markup into &lt;filepath&gt; tags, quotes every disc=N
        /// value, and turns each &lt;filepath&gt; and &lt;a&gt; element into an &lt;a href=...&gt;
        /// line. It then parses all those lines as one XML document and falls through a chain of
        /// XPath lookups from strict to loose. Returns "" for null or empty notes or when no lookup
        /// fits, and a null notes is replaced by "" through the ref parameter.
        /// </summary>
        public static string FilePathCore(ref int disc, ref string notes, string Side)
        {
            if (notes == null) notes = "";

            string filepath = "";

            if (notes == "") return "";
            else
            {
                // Line breaks are dropped first so the markup regexes, whose '.' does not cross a
                // newline, can span what were several lines.
                string strg = notes.Replace("\n", "").Replace("\r", "");

                // Only these exact upper-case spellings are lowered, and the XPath queries test
                // the lower-case names disc and href; a mixed-case Disc= keeps its case and is not
                // found by @disc.
                strg = strg.Replace("HREF=", "href=").Replace("DISC=", "disc=").Replace("EPISODES=", "episodes=");

                if (strg != "")
                {
                    int pt1 = 0;
                    string write = "";

                    System.Text.RegularExpressions.Regex rgdisc = new System.Text.RegularExpressions.Regex(@"(disc=([0-9]+))", RegexOptions.IgnoreCase);


                    var rg2 = new Regex(@"(\x5B)filepath(\s.*)(\x5D)|(\x5B)filepath(\x5D)", RegexOptions.IgnoreCase);
                    // Each pass turns one opening [filepath ...] at or after pt1 into <filepath
                    // ...>, then the next [/filepath] into </filepath>, and moves pt1 past it.
                    // filepath stays empty throughout, so the loop ends when no opening bracket
                    // tag is left from pt1.
                    while (rg2.IsMatch(strg, pt1) & filepath == "")
                    {
                        Application.DoEvents();

                        rg2 = new Regex(@"(\x5B)filepath(\s.*)(\x5D)|(\x5B)filepath(\x5D)", RegexOptions.IgnoreCase);
                        if (rg2.IsMatch(strg, pt1))
                        {
                            int ini1 = rg2.Match(strg, pt1).Index;
                            // The 9 characters '[filepath' become the 9 characters '<filepath', so
                            // the text keeps its length and the indexes found stay valid; the
                            // first ']' after it then becomes '>'. Example: [filepath
                            // disc=2]D:\a.avi[/filepath] becomes <filepath
                            // disc=2>D:\a.avi</filepath>.
                            strg = strg.Substring(0, ini1) + "<filepath" + strg.Substring(ini1 + 9);
                            if (strg.IndexOf("]", ini1) > 0)
                            {
                                int ini3 = strg.IndexOf("]", ini1);
                                strg = strg.Substring(0, ini3) + ">" + strg.Substring(ini3 + 1);
                            }
                        }

                        rg2 = new Regex(@"(\x5B)/filepath(\x5D)", RegexOptions.IgnoreCase);
                        if (rg2.IsMatch(strg, pt1))
                        {
                            int ini4 = rg2.Match(strg, pt1).Index;
                            // '[/filepath]' and '</filepath>' are both 11 characters long, so this
                            // swap also keeps every index in place.
                            strg = strg.Substring(0, ini4) + "</filepath>" + strg.Substring(ini4 + 11);
                            pt1 = ini4 + 11;
                        }
                    }

                    // Quotes each unquoted value: disc=2 becomes disc="2", which the pattern no
                    // longer matches because a quote now follows the '=', so the loop ends once
                    // every value is quoted. Leading zeros stay, as in disc="02".
                    while (rgdisc.IsMatch(strg))
                    {
                        string insrg = strg.Substring(rgdisc.Match(strg).Groups[0].Index, rgdisc.Match(strg).Groups[0].Length);
                        int i1 = rgdisc.Match(strg).Groups[0].Index;
                        strg = strg.Substring(0, i1) + insrg.Replace("=", "=\"") + "\"" + strg.Substring(i1 + insrg.Length);
                    }
                    // Group 1 is '<filepath', group 2 is the rest of the opening tag up to and
                    // including '>', and group 6 is the text before '</filepath>', which must
                    // contain no '<'.
                    System.Text.RegularExpressions.Regex rg = new System.Text.RegularExpressions.Regex(@"(<filepath)((\s|)([^<])+(<space>)*>|>)([^<]+|)(<\/filepath>)", RegexOptions.IgnoreCase);

                    pt1 = 0;
                    //Replace with anchors for easier xmlizing
                    while (rg.IsMatch(strg.Substring(pt1)))
                    {
                        int ini = rg.Match(strg, pt1).Index;
                        int fi = rg.Match(strg, pt1).Length;

                        if (rg.Match(strg, pt1).Groups.Count == 8)
                        {
                            string filepathnote = rg.Match(strg, pt1).Groups[6].Value;
                            string trail = rg.Match(strg, pt1).Groups[2].Value;

                            // The element text moves into an escaped href, followed by the opening
                            // tag's own attributes, and is not kept as content. Example: <filepath
                            // disc="2">D:\a.avi</filepath> is written as <a href="D:\a.avi"
                            // disc="2"></a>.
                            write = write + rg.Match(strg, pt1).Groups[1].Value.ToLower().Replace("filepath", "a") + " href=\"" + escapexml(filepathnote) + "\" " + trail + "</a>\n\r";
                        }
                        // pt1 moves past this match so the next search starts after it.
                        pt1 = ini + fi;
                    }

                    // Second pass, over <a> elements already in the notes. Their lines come after
                    // all converted filepath entries, which decides which entry the first-entry
                    // fallback below sees.
                    rg = new System.Text.RegularExpressions.Regex(@"(<a)((\s|)([^<])+(<space>)*>|>)([^<]+|)(<\/a>)", RegexOptions.IgnoreCase);
                    pt1 = 0;
                    while (rg.IsMatch(strg.Substring(pt1)))
                    {
                        int ini = rg.Match(strg, pt1).Index;
                        int fi = rg.Match(strg, pt1).Length;
                        if (rg.Match(strg, pt1).Groups.Count == 8)
                        {
                            string filepathnote = rg.Match(strg, pt1).Groups[6].Value;
                            string trail = rg.Match(strg, pt1).Groups[2].Value;

                            // An opening tag that already mentions href is copied as it is and its
                            // text is dropped; otherwise the text becomes the href, as for
                            // filepath entries. The test is a plain substring check, so any 'href'
                            // inside the tag counts.
                            if (trail.ToLower().Contains("href"))
                            {
                                write = write + rg.Match(strg, pt1).Groups[1].Value.ToLower() + trail + "</a>\n\r";
                            }
                            else
                            {
                                write = write + rg.Match(strg, pt1).Groups[1].Value.ToLower() + " href=\"" + escapexml(filepathnote) + "\" " + trail + "</a>\n\r";
                            }
                        }
                        pt1 = ini + fi;
                    }


                    XmlDocument xml = new XmlDocument();

                    // All collected lines are wrapped in one Doc root. With nothing collected this
                    // is an empty Doc, and every lookup below finds nothing. Markup that is not
                    // well-formed, such as a tag repeating an attribute, makes LoadXml throw out
                    // of the method.
                    xml.LoadXml("<Doc>" + write + "</Doc>");
                    XmlNodeList nds = xml.FirstChild.ChildNodes;
                    XmlNode nd = null;
                    try
                    {
                        // The notes number discs from 1, hence 1 + disc, so disc 0 looks for
                        // disc="1". This first lookup needs both the disc and the side to match;
                        // an XPath error is swallowed and leaves nd null for the looser lookups.
                        nd = xml.SelectSingleNode("/Doc/a[@disc=\"" + (1 + disc) + "\" and @side=\"" + Side + "\"]");
                        if (nd == null)
                        {
                            // A single leading zero is also accepted, so disc 0 matches disc="01"
                            // as well; '001' is not tried.
                            nd = xml.SelectSingleNode("/Doc/a[@disc=\"0" + (1 + disc) + "\" and @side=\"" + Side + "\"]");
                        }
                    }
                    catch
                    {
                    }
                    if (nd != null)
                    {
                        // href wins over the element text. Every element built above carries
                        // either an href or no text at all, so the text branch gives an empty
                        // string.
                        if (nd.Attributes["href"] == null)
                        {
                            filepath = nd.InnerText;
                        }
                        else
                        {
                            filepath = nd.Attributes["href"].Value;
                        }
                    }
                    else
                    {
                        try
                        {
                            // Second lookup: the disc alone, with any side attribute ignored. Its
                            // result is used only for side A, so side B gets an empty string here
                            // even when an entry for the disc exists.
                            nd = xml.SelectSingleNode("/Doc/a[@disc=\"" + (1 + disc) + "\"]");
                            if (nd == null)
                            {
                                nd = xml.SelectSingleNode("/Doc/a[@disc=\"0" + (1 + disc) + "\"]");
                            }
                        }
                        catch
                        {
                        }
                        if (nd != null)
                        {
                            if (nd.Attributes["href"] == null)
                            {
                                if (Side == "A")
                                {
                                    filepath = nd.InnerText;
                                }
                                else
                                {
                                    filepath = "";
                                }
                            }
                            else
                            {
                                if (Side == "A")
                                {
                                    filepath = nd.Attributes["href"].Value;
                                }
                                else
                                {
                                    filepath = "";
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                // An entry with the side but no matching disc counts only for
                                // the first disc (0).
                                nd = xml.SelectSingleNode("/Doc/a[@side=\"" + Side + "\"]");
                            }
                            catch
                            {
                            }
                            if (nd != null)
                            {
                                if (nd.Attributes["href"] == null)
                                {
                                    if (disc == 0)
                                    {
                                        filepath = nd.InnerText;
                                    }
                                    else
                                    {
                                        filepath = "";
                                    }
                                }
                                else
                                {
                                    if (disc == 0)
                                    {
                                        filepath = nd.Attributes["href"].Value;
                                    }
                                    else
                                    {
                                        filepath = "";
                                    }
                                }
                            }
                            else
                            {
                                try
                                {
                                    // As a last resort the first entry is used. Its text is
                                    // returned when it has no href, but its href only for the
                                    // first disc (0) and side A.
                                    nd = xml.SelectSingleNode("/Doc/a");
                                }
                                catch
                                {
                                }
                                if (nd != null)
                                {
                                    if (nd.Attributes["href"] == null)
                                    {
                                        filepath = nd.InnerText;
                                    }
                                    else
                                    {
                                        if ((disc == 0 & Side == "A"))
                                        {
                                            filepath = nd.Attributes["href"].Value;
                                        }
                                        else
                                        {
                                            filepath = "";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The path comes back as stored in the attribute, with XML escapes already decoded
                // by the parser.
                return filepath;
            }
        }

        /// <summary>
        /// Variant of FilePathCore with the same rewriting steps. It does not lower HREF=, DISC= or
        /// EPISODES=, tries no zero-padded disc value, and in its side-only and first-entry
        /// fallbacks accepts disc 1 where FilePathCore accepts disc 0.
        /// </summary>
        public static string FilePathCoreOld(ref int disc, ref string notes, string Side)
        {
            if (notes == null) notes = "";

            string filepath = "";
            if (notes == "") return "";
            else
            {


                string strg = notes.Replace("\n", "").Replace("\r", "");

                if (notes != "")
                {
                    int pt1 = 0;
                    string write = "";

                    System.Text.RegularExpressions.Regex rgdisc = new System.Text.RegularExpressions.Regex(@"(disc=([0-9]+))", RegexOptions.IgnoreCase);


                    var rg2 = new Regex(@"(\x5B)filepath(\s.*)(\x5D)|(\x5B)filepath(\x5D)", RegexOptions.IgnoreCase);
                    while (rg2.IsMatch(strg, pt1) & filepath == "")
                    {
                        Application.DoEvents();

                        rg2 = new Regex(@"(\x5B)filepath(\s.*)(\x5D)|(\x5B)filepath(\x5D)", RegexOptions.IgnoreCase);
                        if (rg2.IsMatch(strg, pt1))
                        {
                            int ini1 = rg2.Match(strg, pt1).Index;
                            strg = strg.Substring(0, ini1) + "<filepath" + strg.Substring(ini1 + 9);
                            if (strg.IndexOf("]", ini1) > 0)
                            {
                                int ini3 = strg.IndexOf("]", ini1);
                                strg = strg.Substring(0, ini3) + ">" + strg.Substring(ini3 + 1);
                            }
                        }

                        rg2 = new Regex(@"(\x5B)/filepath(\x5D)", RegexOptions.IgnoreCase);
                        if (rg2.IsMatch(strg, pt1))
                        {
                            int ini4 = rg2.Match(strg, pt1).Index;
                            strg = strg.Substring(0, ini4) + "</filepath>" + strg.Substring(ini4 + 11);
                            pt1 = ini4 + 11;
                        }
                    }

                    while (rgdisc.IsMatch(strg))
                    {
                        string insrg = strg.Substring(rgdisc.Match(strg).Groups[0].Index, rgdisc.Match(strg).Groups[0].Length);
                        int i1 = rgdisc.Match(strg).Groups[0].Index;
                        strg = strg.Substring(0, i1) + insrg.Replace("=", "=\"") + "\"" + strg.Substring(i1 + insrg.Length);
                    }
                    System.Text.RegularExpressions.Regex rg = new System.Text.RegularExpressions.Regex(@"(<filepath)((\s|)([^<])+(<space>)*>|>)([^<]+|)(<\/filepath>)", RegexOptions.IgnoreCase);

                    pt1 = 0;
                    //Replace with anchors for easier xmlizing
                    while (rg.IsMatch(strg.Substring(pt1)))
                    {
                        int ini = rg.Match(strg, pt1).Index;
                        int fi = rg.Match(strg, pt1).Length;

                        if (rg.Match(strg, pt1).Groups.Count == 8)
                        {
                            string filepathnote = rg.Match(strg, pt1).Groups[6].Value;
                            string trail = rg.Match(strg, pt1).Groups[2].Value;

                            write = write + rg.Match(strg, pt1).Groups[1].Value.ToLower().Replace("filepath", "a") + " href=\"" + escapexml(filepathnote) + "\" " + trail + "</a>\n\r";
                        }
                        pt1 = ini + fi;
                    }

                    rg = new System.Text.RegularExpressions.Regex(@"(<a)((\s|)([^<])+(<space>)*>|>)([^<]+|)(<\/a>)", RegexOptions.IgnoreCase);
                    pt1 = 0;
                    while (rg.IsMatch(strg.Substring(pt1)))
                    {
                        int ini = rg.Match(strg, pt1).Index;
                        int fi = rg.Match(strg, pt1).Length;
                        if (rg.Match(strg, pt1).Groups.Count == 8)
                        {
                            string filepathnote = rg.Match(strg, pt1).Groups[6].Value;
                            string trail = rg.Match(strg, pt1).Groups[2].Value;

                            if (trail.ToLower().Contains("href"))
                            {
                                write = write + rg.Match(strg, pt1).Groups[1].Value.ToLower() + trail + "</a>\n\r";
                            }
                            else
                            {
                                write = write + rg.Match(strg, pt1).Groups[1].Value.ToLower() + " href=\"" + escapexml(filepathnote) + "\" " + trail + "</a>\n\r";
                            }
                        }
                        pt1 = ini + fi;
                    }


                    XmlDocument xml = new XmlDocument();

                    xml.LoadXml("<Doc>" + write + "</Doc>");
                    XmlNodeList nds = xml.FirstChild.ChildNodes;
                    XmlNode nd = null;
                    try
                    {
                        nd = xml.SelectSingleNode("/Doc/a[@disc=\"" + (1 + disc) + "\" and @side=\"" + Side + "\"]");

                    }
                    catch
                    {
                    }
                    if (nd != null)
                    {
                        if (nd.Attributes["href"] == null)
                        {
                            filepath = nd.InnerText;
                        }
                        else
                        {
                            filepath = nd.Attributes["href"].Value;
                        }
                    }
                    else
                    {
                        try
                        {
                            nd = xml.SelectSingleNode("/Doc/a[@disc=\"" + (1 + disc) + "\"]");
                        }
                        catch
                        {
                        }
                        if (nd != null)
                        {
                            if (nd.Attributes["href"] == null)
                            {
                                if (Side == "A")
                                {
                                    filepath = nd.InnerText;
                                }
                                else
                                {
                                    filepath = "";
                                }
                            }
                            else
                            {
                                if (Side == "A")
                                {
                                    filepath = nd.Attributes["href"].Value;
                                }
                                else
                                {
                                    filepath = "";
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                nd = xml.SelectSingleNode("/Doc/a[@side=\"" + Side + "\"]");
                            }
                            catch
                            {
                            }
                            if (nd != null)
                            {
                                if (nd.Attributes["href"] == null)
                                {
                                    // Here the side-only entry counts for disc index 1, that is
                                    // the second disc.
                                    if (disc == 1)
                                    {
                                        filepath = nd.InnerText;
                                    }
                                    else
                                    {
                                        filepath = "";
                                    }
                                }
                                else
                                {
                                    if (disc == 1)
                                    {
                                        filepath = nd.Attributes["href"].Value;
                                    }
                                    else
                                    {
                                        filepath = "";
                                    }
                                }
                            }
                            else
                            {
                                try
                                {
                                    nd = xml.SelectSingleNode("/Doc/a");
                                }
                                catch
                                {
                                }
                                if (nd != null)
                                {
                                    if (nd.Attributes["href"] == null)
                                    {
                                        filepath = nd.InnerText;
                                    }
                                    else
                                    {
                                        if ((disc == 1 & Side == "A"))
                                        {
                                            filepath = nd.Attributes["href"].Value;
                                        }
                                        else
                                        {
                                            filepath = "";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return filepath;
            }
        }

        /// <summary>
        /// Returns the text of the &lt;action&gt; element that fits a zero-based disc on side A, or
        /// an empty string. The notes are flattened to one line, and the span from the first
        /// '&lt;action' to the last '&lt;/action&gt;' is parsed as XML. Each disc=N is quoted one
        /// pass at a time until that parse succeeds. Actions are then tested in document order, and
        /// the first that decides ends the search.
        /// </summary>
        public static string GetAutomation(ref int disc, ref string notes)
        {
            if (notes == null) notes = "";
            string action = "";
            string strg = notes.Replace("\n", "").Replace("\r", "");
            // '.*' is greedy, so one match runs from the first '<action' to the last '</action>'
            // and covers every action between them, along with any text in between.
            System.Text.RegularExpressions.Regex rg = new System.Text.RegularExpressions.Regex(@"(<action).*(</action>)", RegexOptions.IgnoreCase);
            if (notes != "")
            {

                int pt1 = 0;
                // A successful parse moves pt1 past that whole span, so it ends the loop. A failed
                // parse leaves pt1 where it was and retries the same span.
                while (rg.IsMatch(strg, pt1) & action == "")
                {

                    XmlDocument doc = new XmlDocument();
                    System.Text.RegularExpressions.Regex rg2 = new System.Text.RegularExpressions.Regex(@"disc=[0-9]+", RegexOptions.IgnoreCase);
                    if (rg2.IsMatch(strg, pt1))
                    {
                        // Only the first disc=N in the notes is quoted per pass, and Replace
                        // quotes every copy of that text that no further digit follows.
                        string wn = strg.Substring(rg2.Match(strg).Index, rg2.Match(strg).Length);
                        // Example: with disc=1 and disc=12 in the notes, the first pass turns
                        // disc=1 into disc="1" and leaves disc=12 alone, because a digit follows
                        // it there.
                        strg = Regex.Replace(strg, wn + "(?![0-9])", wn.Replace("=", "=\"") + "\"");
                    }
                    try
                    {
                        Application.DoEvents();
                        // If another disc=N in the span is still unquoted, LoadXml throws and the
                        // catch decides whether another pass can help. Example: <action
                        // disc=1>a</action><action disc=2>b</action> needs two passes, one for
                        // each value, before it parses.
                        doc.LoadXml("<Doc>" + strg.Substring(rg.Match(strg, pt1).Index, rg.Match(strg, pt1).Length) + "</Doc>");
                        pt1 = rg.Match(strg, pt1).Index + rg.Match(strg, pt1).Length;
                        XmlNodeList n = doc.SelectNodes("/Doc/action");
                        foreach (XmlNode chn in n)
                        {
                            if ((chn != null))
                            {
                                string inner = chn.InnerText;
                                // An action with no attributes ends the search at once. It gives
                                // its text for disc 0 and an empty string for any other disc, even
                                // if a later action has that disc.
                                if (chn.Attributes.Count == 0)
                                {
                                    if (disc == 0) action = inner;
                                    return action;
                                }
                                else
                                {
                                    // The disc attribute is read as an integer, so '02' equals
                                    // disc index 1. A side other than A clears action, and the
                                    // name check and later actions are still tried.
                                    if (chn.Attributes["disc"] != null)
                                    {
                                        int discnumber = -1;
                                        if (Int32.TryParse(chn.Attributes["disc"].Value, out discnumber))
                                        {
                                            if (discnumber == disc + 1)
                                            {
                                                if (chn.Attributes["side"] != null)
                                                {
                                                    if (chn.Attributes["side"].Value == "A")
                                                    {
                                                        action = inner;
                                                        return action;
                                                    }
                                                    else
                                                    {
                                                        action = "";
                                                    }
                                                }
                                                else
                                                {
                                                    action = inner;
                                                    return action;
                                                }
                                            }
                                            else
                                            {
                                                action = "";
                                            }
                                        }
                                    }
                                    // A name attribute such as 'Disc2' is accepted too: it is
                                    // lowered, 'disc' is removed and the rest is parsed, giving 2,
                                    // which matches disc index 1.
                                    if (chn.Attributes["name"] != null)
                                    {
                                        int discnumber = -1;
                                        if (Int32.TryParse(chn.Attributes["name"].Value.ToLower().Replace("disc", ""), out discnumber))
                                        {
                                            if (discnumber == disc + 1)
                                            {
                                                if (chn.Attributes["side"] != null)
                                                {
                                                    if (chn.Attributes["side"].Value == "A")
                                                    {
                                                        action = inner;
                                                        return action;
                                                    }
                                                    else
                                                    {
                                                        action = "";
                                                    }
                                                }
                                                else
                                                {
                                                    action = inner;
                                                    return action;
                                                }
                                            }
                                            else
                                            {
                                                action = "";
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Another pass only helps while a disc=N is left to quote.
                        action = "";
                        if (!rg2.IsMatch(strg, pt1)) break;
                    }


                }
            }
            // Empty when nothing matched or the span never parsed.
            return action;
        }
        /// <summary>
        /// Side-B form of GetAutomation. The first action in the parsed span with a matching disc
        /// and side="B" is taken. Line breaks are kept, and a parse error stops the search with ""
        /// once no disc=N is left to quote.
        /// </summary>
        public static string GetAutomationSideB(ref int disc, ref string notes)
        {
            if (notes == null) notes = "";

            string action = "";
            string strg = notes;
            // Without RegexOptions.Singleline, '.' does not match a newline, and line breaks are
            // kept here. Each match therefore stays on one line, and a later pass can move on to
            // actions on a later line.
            System.Text.RegularExpressions.Regex rg = new System.Text.RegularExpressions.Regex(@"(<action).*(</action>)", RegexOptions.IgnoreCase);
            if (notes != "")
            {

                int pt1 = 0;
                while (rg.IsMatch(strg, pt1) & action == "")
                {


                    XmlDocument doc = new XmlDocument();
                    System.Text.RegularExpressions.Regex rg2 = new System.Text.RegularExpressions.Regex(@"disc=[0-9]+", RegexOptions.IgnoreCase);
                    // Unlike GetAutomation, this disc=N test looks at the whole notes, not only
                    // from pt1.
                    if (rg2.IsMatch(strg))
                    {
                        string wn = strg.Substring(rg2.Match(strg).Index, rg2.Match(strg).Length);
                        strg = Regex.Replace(strg, wn + "(?![0-9])", wn.Replace("=", "=\"") + "\"");
                    }
                    try
                    {
                        // pt1 advances only after a successful parse, so a span that fails is
                        // retried while quoting still changes the text.
                        doc.LoadXml("<Doc>" + strg.Substring(rg.Match(strg, pt1).Index, rg.Match(strg, pt1).Length) + "</Doc>");
                        pt1 = rg.Match(strg, pt1).Index + rg.Match(strg, pt1).Length;
                        // number() compares the disc value numerically, so disc="02" fits disc
                        // index 1. The lower-case element name is tried first and then ACTION,
                        // because XML names are case-sensitive while the span regex is not.
                        XmlNode n = doc.SelectSingleNode("/Doc/action[number(@disc)=" + (disc + 1) + " and @side='B']");
                        if (n == null) n = doc.SelectSingleNode("/Doc/ACTION[number(@disc)=" + (disc + 1) + " and @side='B']");
                        if (n != null)
                        {
                            if (n.Attributes.Count == 0)
                            {
                                continue;
                            }
                            // The text is trimmed. The checks below return it only when disc and
                            // side agree with the query; otherwise action is cleared and the next
                            // span is tried.
                            action = n.InnerText.Trim();
                            if (n.Attributes["disc"] != null)
                            {
                                int discnumber = -1;
                                if (Int32.TryParse(n.Attributes["disc"].Value, out discnumber))
                                {
                                    if (discnumber == disc + 1)
                                    {
                                        if (n.Attributes["side"] != null)
                                        {
                                            if (n.Attributes["side"].Value == "B")
                                            {
                                                return action;
                                            }
                                            else
                                            {
                                                action = "";
                                            }
                                        }
                                        else
                                        {
                                            action = "";
                                        }
                                    }
                                    else
                                    {
                                        action = "";
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Another pass only helps while a disc=N is left to quote.
                        action = "";
                        if (!rg2.IsMatch(strg)) break;
                    }

                }
            }
            return action;
        }

        /// <summary>
        /// Returns decoded escaped for XML and passed through the Windows-1252 code page.
        /// base64Alternate gets the Base64 of decoded's UTF-8 bytes when that pass changed
        /// anything, and null otherwise. Example: 'Café &amp; Co' gives 'Café &amp;amp; Co' and
        /// null, since é is in 1252; a Greek 'Ω' cannot be encoded and comes back changed, so the
        /// Base64 copy is set.
        /// </summary>
        public static string GetWindows1252Text(string decoded, out string base64Alternate)
        {
            base64Alternate = null;

            string ReturnText;
            string otext = escapexml(decoded);

            System.Text.Encoding enc = System.Text.Encoding.GetEncoding(1252);
            // Any character the code page cannot hold is replaced when encoding, so decoding the
            // bytes back shows whether anything was lost.
            ReturnText = enc.GetString(enc.GetBytes(otext));
            base64Alternate = null;

            // An ordinal comparison catches a change to any single character.
            if (!otext.Equals(ReturnText, StringComparison.Ordinal))
            {
                // The alternate is built from the unescaped input, not from otext.
                base64Alternate = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(decoded));
            }

            return ReturnText;
        }

        /// <summary>
        /// Escapes text for use inside XML by setting it as an element's text and reading the
        /// serialized form back, so '&amp;' becomes '&amp;amp;' and '&lt;' becomes '&amp;lt;'.
        /// Double quotes are not escaped in element text, so a value placed inside a double-quoted
        /// attribute keeps any quote it holds.
        /// </summary>
        public static string escapexml(string decoded)
        {
            XmlDocument doc = new XmlDocument();
            System.Xml.XmlNode wrap = doc.CreateElement("root");
            wrap.InnerText = decoded;
            return wrap.InnerXml;
        }
    }
}
