/*
 * Holds the shared constants and small state types for the plugin: per-run disc counters with a
 * reset method, numeric command and menu codes, the tag strings that mark file paths and actions
 * in text, player-type keys, Win32 window and result codes, shell verbs and a list of blocked file
 * extensions. Apart from the reset method and the path built when the class is first used,
 * everything here is a constant or field that other code reads.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace LoadDVD
{
    internal class v
    {
        internal int DefinedDiscs;
        internal int PriorDefinedDiscs;
        internal string profileid;
        internal int DiscIndex;
        internal int discs;

        /// <summary>
        /// Restores the starting values: one disc defined now and before, no discs counted, an
        /// empty profile id and disc index zero.
        /// </summary>
        internal void SetUp()
        {
            DefinedDiscs=1;
            PriorDefinedDiscs = 1;
            discs=0;
            profileid = "";
            DiscIndex = 0;
        }
    }
    internal class pl
    {
        /// <summary>
        /// The seven codes are distinct values from 1 to 7, so each one selects a single case; a
        /// new code needs a value not already taken.
        /// </summary>
        internal const int clear = 1;
        internal const int next = 2;
        internal const int prev = 3;
        internal const int create = 4;
        internal const int setcurrent = 5;
        internal const int getcurrent = 6;
        internal const int useURL = 7;
    }

    internal class c
    {
        internal const string MyComputer = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}"; // File system root

        /// <summary>
        /// Built once, when the class is first used, from the folder of the running executable; the
        /// trailing backslash lets a file name be appended directly.
        /// </summary>
        internal static string mcpath = Path.GetDirectoryName(Application.ExecutablePath) + @"\Plugins\LoadDVD\";

        /// <summary>
        /// Menu and action ids share one int space, so every id must differ from every other one
        /// here, the negative ones below included.
        /// </summary>
        internal const int cMenuAIDPlay = 10;
        internal const int cPlayerAid = 1;
        internal const int cFileAid = 2;
        internal const int cMgrAid = 3;
        internal const int cPListAid = 4;
        internal const int cNetflixAid = 5;
        internal const int cAutoAid = 6;
        internal const int cAutoOnAid = 7;
        internal const int cLoadAid = 8;
        internal const int cRunClipAid = 9;
        internal const int cMultiDisc = 10000;
        internal const int cDropDown = 11000;

        /// <summary>
        /// The negative codes cannot clash with the positive action ids above.
        /// </summary>
        internal const int cAddPath = -1000;
        internal const int cDelPath = -2001;
        internal const int cBulkImport = -3000;
        internal const int cMyLinksFlag = -4000;
        internal const int cOnlineFlag = -4001;
        internal const int cMyLinksImport = -4002;
        internal const int cMyLinksExport = -4003;
        internal const int cOnlineExport = -4004;
        internal const int cMyLinksClear = -4005;
        internal const int cFilePathsCopy = -4006;

        /// <summary>
        /// The plain opening and closing markers form a pair around a path, as in
        /// [filepath]path[/filepath].
        /// </summary>
        internal const string lbr = "[filepath]";
        internal const string rbr = "[/filepath]";
        /// <summary>
        /// Only the start of an opening marker: a disc number and the closing bracket must follow,
        /// giving [filepath disc=2] for disc 2.
        /// </summary>
        internal const string dlbr = "[filepath disc=";
        internal const string albr = "<action>";
        internal const string arbr = "</action>";
        internal const string adlbrn = "<action name=\"disc";
        internal const string adlbr = "<action disc=";
        internal const string htmllbr = "<a href=\"";
        internal const string htmlrbr = "\">";
        /// <summary>
        /// Joined around a disc number, the two parts give &lt;a disc=2 href=" for disc 2, and
        /// htmlrbr then closes the attribute and the tag.
        /// </summary>
        internal const string htmldlbr1 = "<a disc=";
        internal const string htmldlbr2 = " href=\"";

        internal const string playfile = "file";
        internal const string series = "series";
        internal const string usbirt = "usbirt";
        internal const string rs232 = "rs232";
        internal const string dacal = "dacal";
        internal const string cx995v = "cx995v";
        internal const string cx985v = "cx985v";
        internal const string cx850d = "cx850";
        internal const string cx860 = "cx860";
        internal const string cx875p = "cx875p";
        internal const string cx960bdp = "cx960bdp";
        internal const string cx777es = "cx777es";
        internal const string cx7000es = "cx7000es";
        internal const string cx7Kcom = "cx7kcom";
        internal const string cx777com = "cx777com";
        internal const string vaio = "vaio";
        internal const string playfromdisk = "play";
        internal const string playcmd = "PlayFromDisk";
        internal const string defaultauto = "defaultauto";
        internal const string changer = "changer";

        /// <summary>
        /// Win32 show-window values: 0 hides a window and 1 shows it.
        /// </summary>
        internal const int SW_HIDE = 0;
        internal const int SW_SHOW = 1;

        /// <summary>
        /// Several values coincide: SE_ERR_DLLNOTFOUND equals CALL_SUCCESS at 32, SE_ERR_FNF equals
        /// ERROR_FILE_NOT_FOUND at 2 and SE_ERR_PNF equals ERROR_PATH_NOT_FOUND at 3, so a result
        /// cannot be told apart among these by value.
        /// </summary>
        internal const int CALL_SUCCESS = 32;
        internal const int CALL_OK = 42;
        internal const int ERROR_OUT_OF_MEMORY = 0;
        internal const int ERROR_FILE_NOT_FOUND = 2;
        internal const int ERROR_PATH_NOT_FOUND = 3;
        internal const int ERROR_BAD_FORMAT = 11;
        internal const int SE_ERR_ACCESSDENIED = 5;
        internal const int SE_ERR_ASSOCINCOMPLETE = 27;
        internal const int SE_ERR_DDEBUSY = 30;
        internal const int SE_ERR_DDEFAIL = 29;
        internal const int SE_ERR_DDETIMEOUT = 28;
        internal const int SE_ERR_DLLNOTFOUND = 32;
        internal const int SE_ERR_FNF = 2;
        internal const int SE_ERR_NOASSOC = 31;
        internal const int SE_ERR_OOM = 8;
        internal const int SE_ERR_PNF = 3;
        internal const int SE_ERR_SHARE = 26;
        internal const int ERROR_NO_ASSOCIATION = 1155;

    }

    internal class msverb
    {
        /// <summary>
        /// Verb names as passed to the Windows shell to choose which registered action runs on a
        /// file.
        /// </summary>
        internal const string open = "open";
        internal const string opennew = "opennew";
        internal const string openas = "openas";
        internal const string edit = "edit";
        internal const string play = "play";
        internal const string print = "print";
        internal const string preview = "preview";
        internal const string printto = "printto";
        internal const string runas = "runas";
        /// <summary>
        /// The literal four-letter text NULL, not a null reference.
        /// </summary>
        internal const string nullverb = "NULL";
    }

    /// <summary>
    /// Extensions, without the dot, of files that are never opened from notes or added from links.
    /// </summary>
    internal class badones
    {
        /// <summary>
        /// Entries are lowercase and have no leading dot.
        /// </summary>
        internal static string[] exts = { "exe", "bat", "cmd", "pif", "scr", "vbs", "vbe", "wsf", "wsh", "msi", "reg", "hta", "cpl", "ps1" };
    }
}
