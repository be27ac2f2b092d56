/*
 * Runs automation scripts made of bracketed segments such as [DEV], [KEY], [IRC] or [MCH].
 * ProcessButtonCodes splits the text on '[' and dispatches each segment by its four-character tag,
 * turning it into infrared sends, serial or network commands to disc changers, TCP messages,
 * spoken text, dialogs, program launches or player actions; unknown tags are looked up as named
 * actions whose command text runs through a nested call. Static fields carry the current device,
 * serial, slot, track, chapter, server and IR code from one segment to the next and between calls,
 * and SubstituteVars and rSubstituteVars expand %name% placeholders from them and from the disc
 * profile. InitAutomation must run first to load the lookup grids and build the sorted tag table,
 * and much of the changer and network work is handed to delegates run on pool threads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MelvoVan;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using System.Runtime.InteropServices;
using System.IO;
using SpeechLib;
using System.Diagnostics;
using UsbUirt;
using VAIOChanger;
using Microsoft.Win32;
using Valsafen.DVDProfilerPlugin;
using System.Net.NetworkInformation;

namespace LoadDVD
{
    public class avEngine
    {
        /// <summary>
        /// Win32 Beep from kernel32; the call blocks the calling thread for the given duration in
        /// milliseconds, so a [TON] segment pauses the script for 500 ms.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "Beep")]
        public static extern bool Beep(int BeepFreq, int BeepDuration);

        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        internal bool LearnErase = true;
        internal bool ShowLearnErase = true;
        internal bool ShowLearnApp = true;
        internal bool AllowActionAdd = true;
        internal bool AllowIRAdd = true;
        internal bool IRCPrefix = true;
        internal bool ShowButtName = true;
        internal bool ShowNextPrev = true;
        internal bool UseAltIR = false;

        /// <summary>
        /// Profile and zero-based disc index of the script being run; the plugin expansion shows
        /// disc + 1 as the %disc% number, and a nested call from NUM] or an action sets them again
        /// to the same values it was given.
        /// </summary>
        internal IDVDInfo dvdid;
        private int disc = 0;
        internal string NextPrev = "";
        /// <summary>
        /// Static profile API used by RCF] and rcf_DoWork; it has to be set before an RCF] segment
        /// runs in plugin mode, since both the run and the not-found notification go through it.
        /// </summary>
        internal static IDVDProfilerAPI DVDPAPI;

        /// <summary>
        /// Zone prefix put in front of every IR code sent through the Controller; ZON] sets it to
        /// "", "Z1", "Z2" or "Z3", and being static the choice outlasts the script that made it.
        /// </summary>
        internal static string usbZone = "";
        /// <summary>
        /// Command line of the alternate IR program, reloaded from config at each
        /// ProcessButtonCodes call (Pro build only, otherwise cleared) and replaced by ALT] text
        /// other than on or off; when it is empty, IRC] and KEY] fall back to config.alternateIR.
        /// </summary>
        internal static string altIRPath = "";
        /// <summary>
        /// Cleared at the start of every ProcessButtonCodes call and set by SYS] frommytools; while
        /// it is set, PLY] still waits for its file but leaves playmedia empty.
        /// </summary>
        internal static bool FromMyTools = false;
        /// <summary>
        /// Chooses the plugin branch of SubstituteVars (profile and disc placeholders) and enables
        /// DVD], PLY] and RCF]; with it false those three segments do nothing.
        /// </summary>
        internal static bool PluginMode = false;
        /// <summary>
        /// When true, ProcessButtonCodes hands the whole unparsed script to RunSend for ipAddress
        /// and savedPort and runs none of it locally.
        /// </summary>
        internal static bool GlobalRemote = false;
        /// <summary>
        /// SVSFlagsAsync makes Speak return at once, so SAY] does not hold up the next segment
        /// while the text is spoken.
        /// </summary>
        internal static SpeechLib.SpeechVoiceSpeakFlags SpFlags = SpeechLib.SpeechVoiceSpeakFlags.SVSFlagsAsync;
        internal static SpeechLib.SpVoice Voice = new SpeechLib.SpVoice();
        /// <summary>
        /// Shared instance whose grids (actions, devices, devicelist, changerlist, serverlist,
        /// safelist) are the lookup tables for every command; InitAutomation loads it, and all
        /// instances of this class read the same copy.
        /// </summary>
        internal static ediAuto editauto = new ediAuto();
        /// <summary>
        /// Set by SHW] and kept on the instance across scripts; PRG] uses it for the started
        /// process, and SendToAltIR maps Hidden to show flag 0 and anything else to 1.
        /// </summary>
        internal ProcessWindowStyle WindowStyle = ProcessWindowStyle.Normal;

        /// <summary>
        /// Delegate types used only for BeginInvoke, which queues the call on a thread-pool thread;
        /// delegate BeginInvoke is supported only on .NET Framework. Each callback casts AsyncState
        /// back to the delegate to call EndInvoke.
        /// </summary>
        private delegate void SendDel(string remotecodes, string server, int savedPort);
        private delegate string SendRecDel(string remotecodes, string server, int savedPort);

        private delegate void VGPDel(int chx, int codeix, string[] sendcodes, string slotnumber);
        private delegate void MCHDel(byte chgrType, string slotnumber, int track, int chapter, string portname, int codeix, string[] sendcodes);
        /// <summary>
        /// Script state shared by every instance and by the background delegates: DEV] and MCH] set
        /// device, connect and devserial; DSC] and the plugin disc lookup set slotnumber; SRV] sets
        /// server, ipAddress and savedPort; IRC], KEY] and IRX] set ircCodes. Values persist from
        /// one ProcessButtonCodes call to the next unless a command clears them.
        /// </summary>
        private static string device = "";
        private static string slotnumber = "0";
        private static string ipAddress = "";
        private static string devserial = "";
        private static string connect = "";
        private static string ircCodes = "";
        /// <summary>
        /// Starts as the local host name, so GLC], IPS] and ROF] go to this machine on savedPort
        /// until an SRV] changes it.
        /// </summary>
        private static string server = Dns.GetHostName();
        private static int track = 0;
        private static int chapter = 0;
        /// <summary>
        /// Port for every TCP send; SRV] replaces it from host:port text or from a serverlist row,
        /// using 4444 when that row's port text does not parse.
        /// </summary>
        private static int savedPort = 4747;
        private static Settings config = new Settings();
        /// <summary>
        /// Last reply from SendRec through GLC], IPS] or ROF]; later segments read it as
        /// %ipresponse% or %ripresponse%.
        /// </summary>
        private static string ipresponse = "";

        public class ChngerIndex
        {
            public int Slot = -1;
            public string DiscType = "";
            public string Title = "";
            public string AlbumGenre = "";
            public string GraceNoteID = "";
        }

        /// <summary>
        /// ProcessButtonCodes reads this object's devCX777 and devCX7000BD* values to pick a
        /// changer type; RunMCHCommand and RunMCHCommandIP open their own connection objects and
        /// compare against its devCX777.
        /// </summary>
        private MelvoVan.RS232Comm rs232com = new MelvoVan.RS232Comm();
        private avdConfig avconfig = new avdConfig();
        /// <summary>
        /// Notification dialog used by MSG]; RunVGPCommand replaces it with a new one for info, and
        /// nbtimer_Tick closes whichever instance the field holds when its timer fires.
        /// </summary>
        private notify showmsg = new notify();
        private RunLog runlog = new RunLog();
        /// <summary>
        /// Sorted copy of scmds searched by BinarySearch in ProcessButtonCodes; it stays empty
        /// until InitAutomation fills it.
        /// </summary>
        private ArrayList codelist = new ArrayList();
        private string ResourcePath = Application.StartupPath;
        /// <summary>
        /// Holds a Controller created lazily by IRC] and KEY] and anew by USB]; set back to null
        /// after a failed transmit or a failed GLC]/IPS] exchange, so the next IR send builds a
        /// fresh Controller.
        /// </summary>
        private UsbUirt.Controller mc;
        /// <summary>
        /// Single TCP connection shared by Send, SendRec, SendRecOld and SendRecGLC; each opens it
        /// when null or disconnected and closes it when done, so sends started from background
        /// delegates work on the same object.
        /// </summary>
        private static TcpClient client = null;

        /// <summary>
        /// Tags as they appear after the '[' split, each four characters including the closing
        /// bracket. The list must stay in the same alphabetical order as cmds, because the
        /// BinarySearch index of a tag in the sorted codelist is cast straight to cmds; a tag added
        /// out of order, or to only one of the two, would send segments to the wrong case.
        /// </summary>
        private string[] scmds = new string[] {
            "ALT]","CHP]","DEV]","DLY]","DSC]","DVD]","GLC]",
            "IPS]","IRC]","IRX]","KEY]","MCH]","MSG]","NUM]",
            "PLY]","PRG]","RCF]","REM]","ROF]","RON]","RPT]","SAY]",
            "SHW]","SRV]","SYS]","TON]","TRK]","USB]","VGP]",
            "WFF]","XML]","ZIO]","ZON]"};

        /// <summary>
        /// Values 0 to 32 in the order of scmds; for example "IRC]" sits at sorted index 8, and
        /// (cmds)8 is IRC.
        /// </summary>
        private enum cmds
        {
            ALT,CHP,DEV,DLY,DSC,DVD,GLC,IPS,IRC,IRX,KEY,MCH,MSG,NUM,
            PLY,PRG,RCF,REM,ROF,RON,RPT,SAY,SHW,SRV,SYS,TON,TRK,USB,VGP,
            WFF,XML,ZIO,ZON
        }

        /// <summary>
        /// Button name lists; InitAutomation uppercases both in place, the same form RunMCHCommand
        /// uses for its case labels.
        /// </summary>
        private ArrayList cx777cmds = new ArrayList() { "0","1","2","3","4","5","6",
            "7","8","9","Angle","Audio","Clear","Disc-","Disc+","Display","Down","Enter",
            "Folder","InstantReplay","InstantSearch","Left","Menu","Next","Open","Pause",
            "Picture Memory","PictureNavi","Play","Power","Prev","Repeat","Return",
            "Right","SACD","SACD/CD","Scan-","Scan+","Step-","Step+","Stop","Subtitle",
            "Sur","Time/Text","TopMenu","Up","Video Control"};

        private ArrayList cx7000cmds = new ArrayList() { "NUMERIC 0","NUMERIC 1","NUMERIC 2",
            "NUMERIC 3","NUMERIC 4","NUMERIC 5","NUMERIC 6","NUMERIC 7",
            "NUMERIC 8","NUMERIC 9","ALL DISCS","ANGLE","AUDIO","BLUE","CLEAR",
            "CURSOR DOWN","CURSOR ENTER","CURSOR LEFT","CURSOR RIGHT","CURSOR UP",
            "DIMMER","DISC NEXT","DISC PREVIOUS","DISPLAY",
            "ENTER","FUNCTION","GREEN","HOME","INSTANT ADVANCE",
            "INSTANT REPLAY","LOAD","NEXT TRACK","OPEN / CLOSE","OPTIONS",
            "PAUSE","PLAY MODE","PLAY","POP UP MENU","POWER OFF",
            "POWER ON / OFF","POWER ON","PREV TRACK","RED",
            "RENTAL SLOT","REPEAT","RETURN","SCAN FORWARD","SCAN REVERSE",
            "SHUFFLE","SLOW STEP FORWARD","SLOW STEP REVERSE","SOUND MODE",
            "STOP","SUB TITLE","TIME","TOP MENU","VIDEO FORMAT","YELLOW" };

        private static string irCode = "0000 0071 0000 0032 0080 0040 0010 0010 0010 0030 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0030 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0030 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0030 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0030 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0010 0030 0010 0aad";
        /// <summary>
        /// Format passed with every Controller.Transmit call in IRC] and KEY]; the text in ircCodes
        /// is sent in that format after the zone prefix.
        /// </summary>
        private static CodeFormat transmitFormat = CodeFormat.Pronto;
        private static LearnCompletedEventArgs learnCompletedEventArgs = null;

        /// <summary>
        /// Must run once before ProcessButtonCodes, because it loads the lookup grids and builds
        /// codelist. Without it, BinarySearch on the empty list returns -1 for every tag, so each
        /// segment falls to the default case and is looked up as an action; a second call appends
        /// scmds again, leaving duplicates whose indices no longer line up with cmds.
        /// </summary>
        internal void InitAutomation()
        {
            editauto.ediAuto_Load(new Object(), new EventArgs());
            codelist.AddRange(scmds);
            // Sorting is what lets BinarySearch work; because scmds is already in order, each
            // sorted index equals the matching cmds value.
            codelist.Sort();

            // Alternate IR settings are read only in the Pro build; otherwise they are cleared so
            // IRC] and KEY] always transmit through the Controller.
            config.Reload();
            if (LoadDVD.ProVersion)
            {
                altIRPath = config.alternateIR;
                UseAltIR = config.UseAltIR;
            }
            else
            {
                altIRPath = "";
                UseAltIR = false;
            }
            for (int ix = 0; ix < cx7000cmds.Count; ix++)
            { cx7000cmds[ix] = cx7000cmds[ix].ToString().ToUpper(); }
            for (int ix = 0; ix < cx777cmds.Count; ix++)
            { cx777cmds[ix] = cx777cmds[ix].ToString().ToUpper(); }
        }

        /// <summary>
        /// Resolves a serverlist entry from a freshly loaded ediAuto rather than the shared
        /// editauto. With whichone "ip", an address equal to a row's server name (case-insensitive)
        /// is replaced by that row's ipaddress and the port updated if it parses; with "port", an
        /// address equal to a row's ipaddress (exact case) only updates the port. Rows are not left
        /// early, so the last matching row wins, and any other whichone changes nothing.
        /// </summary>
        internal void FindServer(ref string address, ref int savedPort, string whichone)
        {
            string serverstr = "";
            string ipaddressstr = "";
            string portstr = "";

            ediAuto auto = new ediAuto();
            auto.ediAuto_Load(new Object(), new EventArgs());

            foreach (DataGridViewRow row in auto.serverlist.Rows)
            {
                // Rows whose server cell is null are skipped.
                if (row.Cells["server"].Value != null)
                {
                    serverstr = (string)row.Cells["server"].Value;
                    ipaddressstr = (string)row.Cells["ipaddress"].Value;
                    portstr = (string)row.Cells["port"].Value;

                    if (whichone == "ip")
                    {
                        if (address.ToLower() == serverstr.ToLower())
                        {
                            int port;
                            // A port that is empty or not numeric leaves savedPort as it was,
                            // while the address is still replaced.
                            if (Int32.TryParse(portstr, out port))
                                savedPort = port;
                            address = ipaddressstr;
                        }
                    }
                    else if (whichone == "port")
                    {
                        if (address == ipaddressstr)
                        {
                            int port;
                            if (Int32.TryParse(portstr, out port))
                                savedPort = port;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lets a DEV] or MCH] segment be followed by SR#] segments that override the serial; the
        /// text after the tag is trimmed and expanded, and since codeix moves onto each one taken,
        /// the main loop later skips them. slotnumber is accepted as a parameter but not written
        /// here.
        /// </summary>
        private void GetDevSerial(ref string devserial, ref string slotnumber, string[] sendcodes, ref int codeix)
        {
            // Only the segments right after codeix count; codeix ends on the last one taken.
            for (int ix = codeix; ix < sendcodes.Length && ix <= codeix + 1; ix++)
            {
                if (sendcodes[ix].ToUpper().IndexOf("SR#]") == 0)
                {
                    devserial = sendcodes[ix].Substring(4).Trim();
                    SubstituteVars(ref devserial, dvdid, disc, PluginMode);
                    codeix++;
                }
            } //for loop
        }

        /// <summary>
        /// Reads the parameter segments that may follow MCH], VGP] or ZIO]: SR#] sets devserial,
        /// DSC] slotnumber, TRK] track, CHP] chapter, and CMD] is taken without reading. MCH] and
        /// VGP] then test sendcodes[codeix] for CMD], so CMD] has to be the last parameter:
        /// [MCH][SR#]x[DSC]5[CMD]mount ends with codeix on the CMD] segment, while a CMD] placed
        /// before DSC] leaves codeix on the DSC] segment and no command runs.
        /// </summary>
        private void GetChgrParms(ref string devserial, ref string slotnumber, string[] sendcodes, ref int codeix)
        {
            // Only the segments right after codeix count; codeix ends on the last one taken.
            for (int ix = codeix; ix < sendcodes.Length && ix <= codeix + 1; ix++)
            {
                if (sendcodes[ix].ToUpper().IndexOf("SR#]") == 0)
                {
                    devserial = sendcodes[ix].Substring(4).Trim();
                    SubstituteVars(ref devserial, dvdid, disc, PluginMode);
                    codeix++;
                }
                else if (sendcodes[ix].ToUpper().IndexOf("DSC]") == 0)
                {
                    // Expanded apart, as the [DSC] command does: SubstituteVars sets slotnumber itself.
                    string adsc = sendcodes[ix].Substring(4).Trim();
                    SubstituteVars(ref adsc, dvdid, disc, PluginMode);
                    int dsc;
                    // A DSC] value that is not a whole number becomes slot "0" here, whereas the
                    // standalone DSC] command keeps the earlier slot.
                    if (!Int32.TryParse(adsc, out dsc))
                    {
                        slotnumber = "0";
                    }
                    else
                        slotnumber = dsc.ToString();
                    codeix++;
                }
                else if (sendcodes[ix].ToUpper().IndexOf("TRK]") == 0)
                {
                    string trk = sendcodes[ix].Substring(4).Trim();
                    SubstituteVars(ref trk, dvdid, disc, PluginMode);
                    // TryParse already leaves 0 on failure, so a bad TRK] or CHP] parameter resets
                    // the shared value to 0, while the standalone TRK] and CHP] commands keep the
                    // previous one.
                    if (!Int32.TryParse(trk, out track))
                    {
                        track = 0;
                    }
                    codeix++;
                }
                else if (sendcodes[ix].ToUpper().IndexOf("CHP]") == 0)
                {
                    string chp = sendcodes[ix].Substring(4).Trim();
                    SubstituteVars(ref chp, dvdid, disc, PluginMode);
                    if (!Int32.TryParse(chp, out chapter))
                    {
                        chapter = 0;
                    }
                    codeix++;
                }
                else if (sendcodes[ix].ToUpper().IndexOf("CMD]") == 0)
                {
                    // CMD] is consumed without reading it, so that codeix rests on it and the
                    // caller can read the command text from sendcodes[codeix].
                    codeix++;
                }
            } //for loop
        }

        /// <summary>
        /// Looks up an action by name, case-insensitively, in the shared actions grid and returns
        /// its command text in actbuttons. The first matching row wins; it returns false, with
        /// actbuttons empty, for an empty name, no match, or a match whose commands cell is null or
        /// empty. dvdid and disc are not used here.
        /// </summary>
        internal bool ProcessAction(string action, IDVDInfo dvdid, int disc, out string actbuttons)
        {
            bool rsts = false;

            string butts = "";
            actbuttons = "";
            if (action == "") return rsts;
            //retrieve button codes from action sheet
            foreach (DataGridViewRow row in editauto.actions.Rows)
            {
                if (row.Cells["actionname"].Value != null)
                {
                    if ((((string)row.Cells["actionname"].Value).ToLower() == action.ToLower()))
                    {
                        butts = (string)row.Cells["commands"].Value ?? "";
                        break;
                    }
                }
                // Keeps the UI message loop running while a long grid is scanned, which also lets
                // other UI events run in the middle of the lookup.
                Application.DoEvents();
            }
            if (butts != "")
            {
                actbuttons = butts;
                rsts = true;
            }
            return rsts;
        }
        /// <summary>
        /// Runs one script and returns true when the GlobalRemote dispatch throws or when the last
        /// segment that fell to the default case named no known action, false otherwise. playmedia
        /// carries a file path from PLY] or profile XML from XML] back to the caller. Segments run
        /// in order on the calling thread with DoEvents between them; DLY], WFF] and PLY] sleep
        /// that thread, while ROF] waits with DoEvents.
        /// </summary>
        internal bool ProcessButtonCodes(string buttcodes, IDVDInfo dvdid, int disc, out string playmedia)
        {
            // GetDevSerial, GetChgrParms and SendToAltIR expand variables from these fields.
            this.dvdid = dvdid;
            this.disc = disc;
            bool errorflag = false;
            playmedia = "";
            FromMyTools = false;
            int ix = 0;
            bool gatherxml = false;
            string xmlcode = "";

            string[] sendcodes;

            // Line breaks are removed before splitting, so a script may span several lines. '[' is
            // the only separator, so a script starting with '[' yields an empty first segment,
            // which the loop passes over, and a '[' inside parameter text would start a new
            // segment.
            string dispbutts = buttcodes.Replace("\r", "").Replace("\n", "");

            sendcodes = dispbutts.Split(new Char[] { '[' });

            // Repeat count handed to Controller.Transmit; it starts at 3 for every call, nested
            // ones included, and RPT] changes it for the rest of this call only.
            int repeatcount = 3;

            string action = "";
            string ircode = "";

            int altirresult = 0;
            // Re-read on every call, nested calls included, so an ALT] setting lasts only until
            // the next call reloads config.
            config.Reload();
            if (LoadDVD.ProVersion)
            {
                altIRPath = config.alternateIR;
                UseAltIR = config.UseAltIR;
            }
            else
            {
                altIRPath = "";
                UseAltIR = false;
            }
            // The raw script, line breaks and all, goes out asynchronously and the method returns
            // false at once; errors raised inside RunSend are not seen by this method.
            if (GlobalRemote)
            {
                try
                {
                    avEngine.SendDel svd = new SendDel(RunSend);
                    AsyncCallback cb = new AsyncCallback(this.SendCallback);
                    svd.BeginInvoke(buttcodes, ipAddress, savedPort, cb, svd);

                    errorflag = false;
                }
                catch (Exception ex)
                {
                    runlog.LogMsg("Global Remote failed. " + ex.Message, true);
                    errorflag = true;
                }
                return errorflag;
            }
            // seg counts every segment, while ix advances for each processed segment plus those
            // taken as parameters by GetDevSerial or GetChgrParms; at the top of each processed
            // iteration ix equals seg, which is why cases read sendcodes[ix] as the current
            // segment. Example: [MCH][SR#]a[CMD]play splits into segments 0 to 3; MCH] at ix 1
            // consumes up to ix 3, ix++ makes 4, and segments 2 and 3 pass through continue
            // without touching ix.
            int seg = -1;
            foreach (string acmd in sendcodes)
            {
                // Segments that a command took as its parameters (ix moved past them) are skipped.
                if (++seg < ix) continue;
                Application.DoEvents();
                // Between RON] and ROF], every non-empty segment is put back together with its '['
                // and collected unexecuted, known tags included; only a segment starting with ROF]
                // after trimming ends the collection. This test comes before the Pro/external gate
                // below, so gathered text is not filtered by it.
                if (gatherxml && !(acmd.Trim().IndexOf("ROF]") == 0))
                {
                    if (acmd != "")
                    {
                        xmlcode = xmlcode + "[" + acmd;
                    }
                }
                else if (acmd != "")
                {
                    // Looks up the four-character tag; a miss gives a negative number, which
                    // matches no cmds value and so reaches the default case. The tag is taken
                    // without trimming, so "[ DEV]" with a leading space is not recognised as
                    // DEV].
                    int match = codelist.BinarySearch(acmd.Substring(0, 4));

                    // Non-Pro runs started externally accept only DVD], RCF], PLY] and XML]; the
                    // first other segment stops the whole script, not just itself. The test is a
                    // substring check of the space-trimmed tag against the list text.
                    if (!("DVD] RCF] PLY] XML]".Contains(acmd.Substring(0,4).Trim())) &&
                        (!LoadDVD.ProVersion && LoadDVD.FromExternal))
                        break;

                    switch ((cmds)match)
                    {
                        // Pro only: "off" turns the alternate IR program off, "on" turns it on
                        // with the current path, and any other text turns it on and becomes the
                        // path; empty text changes nothing.
                        case cmds.ALT:
                            if (LoadDVD.ProVersion)
                            {
                                string alt = acmd.Substring(4).Trim();
                                if (alt.ToLower() == "off")
                                {
                                    UseAltIR = false;
                                }
                                else if (alt != "")
                                {
                                    UseAltIR = true;
                                    if (alt.ToLower() != "on")
                                        altIRPath = alt;
                                }
                            }
                            break;

                        // Sets the shared chapter used by MCH] mount and %chapter%; text that does
                        // not parse after expansion leaves the old value.
                        case cmds.CHP:
                            string achp = acmd.Substring(4).Trim();
                            SubstituteVars(ref achp, dvdid, disc, PluginMode);
                            int cp = 0;
                            if (Int32.TryParse(achp, out cp))
                            {
                                chapter = cp;
                            }
                            break;

                        // Selects the current device for KEY], NUM], VGP] and ZIO]. device,
                        // devserial and connect are cleared first, so an unknown name leaves all
                        // three empty. A name found in devicelist (exact, then uppercased) also
                        // takes connect and the serial from a changerlist row of the same name; a
                        // name found only in changerlist takes connect but no serial. Either way a
                        // following SR#] segment can set the serial.
                        case cmds.DEV:
                            device = "";
                            devserial = "";
                            connect = "";
                            string dev = acmd.Substring(4).Trim();
                            SubstituteVars(ref dev, dvdid, disc, PluginMode);
                            int i = editauto.devicelist.Items.IndexOf(dev);
                            if (i < 0) i = editauto.devicelist.Items.IndexOf(dev.ToUpper());
                            if (i >= 0)
                            {
                                device = (string)editauto.devicelist.Items[i];
                                foreach (DataGridViewRow row in editauto.changerlist.Rows)
                                {
                                    if (row.Cells["servername"].Value != null)
                                    {
                                        if ((((string)row.Cells["servername"].Value).ToLower() == device.ToLower()))
                                        {
                                            // The serial read from the row is lowercased, while
                                            // one given by SR#] keeps its case.
                                            connect = ((string)row.Cells["connect"].Value).ToLower();
                                            devserial = ((string)row.Cells["serial"].Value).ToLower();
                                            GetDevSerial(ref devserial, ref slotnumber, sendcodes, ref ix);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (DataGridViewRow row in editauto.changerlist.Rows)
                                {
                                    if (row.Cells["servername"].Value != null)
                                    {
                                        if ((((string)row.Cells["servername"].Value).ToLower() == dev.ToLower()))
                                        {
                                            device = dev;
                                            connect = ((string)row.Cells["connect"].Value).ToLower();
                                            GetDevSerial(ref devserial, ref slotnumber, sendcodes, ref ix);
                                        }
                                    }
                                }
                            }
                            break;

                        // Pauses for the given number of milliseconds with Thread.Sleep, which
                        // also stops the UI from repainting meanwhile; non-numeric text means no
                        // pause.
                        case cmds.DLY:
                            int delayval = 0;
                            if (Int32.TryParse(acmd.Substring(4).Trim(), out delayval))
                            {
                                System.Threading.Thread.Sleep(delayval);
                            }
                            break;

                        // Sets the shared slot for MCH], VGP] and %slot%. The value is parsed and
                        // written back, so " 07" becomes "7"; text that does not parse leaves the
                        // slot unchanged.
                        case cmds.DSC:
                            string adsc = acmd.Substring(4).Trim(); ;
                            SubstituteVars(ref adsc, dvdid, disc, PluginMode);
                            int dsc;
                            if (Int32.TryParse(adsc, out dsc))
                            {
                                slotnumber = dsc.ToString();
                            }
                            break;

                        // Plugin mode only: the text is a profile ID, and the matching profile is
                        // selected through the profile API; an empty or unknown ID does nothing.
                        case cmds.DVD:
                            action = acmd.Substring(4).Trim();
                            if (PluginMode)
                            {
                                IDVDInfo dvd;
                                if (action != "")
                                {
                                    LoadDVD.DVDProfilerAPI.DVDByProfileID(out dvd, action, -1, -1);
                                    if (dvd != null)
                                    {
                                        LoadDVD.DVDProfilerAPI.SelectDVDByProfileID(dvd.GetProfileID());
                                    }
                                }
                            }
                            break;

                        // Pro only: expands the text, stores it in ircCodes so %irc% sees it, and
                        // sends it with SendRec to server and savedPort, keeping the reply in
                        // ipresponse. SendRec catches its own network errors, so this catch mainly
                        // sees expansion failures; it also drops the Controller held in mc.
                        case cmds.GLC:
                            if (LoadDVD.ProVersion)
                            {
                                if (sendcodes[ix].Substring(4).Trim() != "")
                                {
                                    try
                                    {
                                        ircode = sendcodes[ix].Trim().Substring(4).Trim();
                                        SubstituteVars(ref ircode, dvdid, disc, PluginMode);
                                        ircCodes = ircode;
                                        ipresponse = SendRec(ircCodes, server, savedPort);
                                    }
                                    catch
                                    {
                                        runlog.LogMsg("Can't connect to server", true);
                                        mc = null;
                                    }
                                }
                            }
                            break;

                        // Same exchange as GLC]: expanded text into ircCodes, SendRec to server
                        // and savedPort, reply into ipresponse, and a logged failure that clears
                        // mc.
                        case cmds.IPS:
                            if (LoadDVD.ProVersion)
                            {
                                if (acmd.Substring(4).Trim() != "")
                                {
                                    ircode = sendcodes[ix].Trim().Substring(4).Trim();
                                    try
                                    {
                                        SubstituteVars(ref ircode, dvdid, disc, PluginMode);
                                        ircCodes = ircode;
                                        ipresponse = SendRec(ircCodes, server, savedPort);
                                    }
                                    catch
                                    {
                                        runlog.LogMsg("Can't connect to server", true);
                                        mc = null;
                                    }
                                }
                            }
                            break;

                        // An IRC] with text expands it into ircCodes; with no text, the file and
                        // the alternate IR program get the code left from earlier. The code is
                        // written to ldvdIRC.txt under Plugins\LoadDVD, then sent either by the
                        // alternate IR program or by the Controller.
                        case cmds.IRC:
                            if (acmd.Substring(4).Trim() != "")
                            {
                                ircode = acmd.Substring(4).Trim();
                                SubstituteVars(ref ircode, dvdid, disc, PluginMode);
                                ircCodes = ircode;
                            }
                            string irccodepath = Application.StartupPath + @"\Plugins\LoadDVD\ldvdIRC.txt";
                            try
                            {
                                // Write errors are ignored. The file is rewritten by every IRC],
                                // IRX] and KEY], so it holds the most recent code; SendToAltIR
                                // itself gets the code only through %irc% in its command line.
                                File.WriteAllText(irccodepath, ircCodes);
                            }
                            catch { }

                            // Uses altIRPath when set, else config.alternateIR; SendToAltIR
                            // reports its own checks through errmsg, which is logged here.
                            if (UseAltIR)
                            {
                                string errmsg = "";
                                var defcmd = String.IsNullOrEmpty(altIRPath) ? config.alternateIR : altIRPath;
                                SendToAltIR(ref altirresult, defcmd, ref errmsg);
                                if (errmsg != "") runlog.LogMsg(errmsg, true);
                            }
                            else
                            {
                                try
                                {
                                    if (mc == null)
                                    {
                                        mc = new UsbUirt.Controller();
                                    }
                                    ircode = acmd.Substring(4).Trim();

                                    SubstituteVars(ref ircode, dvdid, disc, PluginMode);
                                    ircCodes = ircode;

                                    // The zone prefix goes directly in front of the code text, so
                                    // zone "Z1" and code "AB CD" send "Z1AB CD"; repeatcount comes
                                    // from RPT] or stays 3.
                                    mc.Transmit(usbZone + ircCodes, transmitFormat, repeatcount, TimeSpan.Zero);
                                }
                                catch
                                {
                                    // Any failure, including creating the Controller, is logged
                                    // with the unit name, and mc is cleared so the next send
                                    // builds a new Controller.
                                    runlog.LogMsg("Can't connect to " + UsbUirt.Controller.unitname, true);
                                    mc = null;
                                }
                            }

                            break;

                        // Only stores and writes the code; nothing is transmitted. An empty IRX]
                        // leaves both ircCodes and the file as they were. When it follows a PRG],
                        // that command has already read it as a parameter, and it is still
                        // processed here as a segment of its own.
                        case cmds.IRX:
                            if (acmd.Substring(4).Trim() != "")
                            {
                                ircode = acmd.Substring(4).Trim();
                                SubstituteVars(ref ircode, dvdid, disc, PluginMode);
                                ircCodes = ircode;
                                irccodepath = Application.StartupPath + @"\Plugins\LoadDVD\ldvdIRC.txt";
                                try
                                {
                                    File.WriteAllText(irccodepath, ircCodes);
                                }
                                catch { }
                            }
                            break;

                        // Finds the devices row whose devicename equals the current device from
                        // DEV] and whose caption equals the key name, both case-insensitive; when
                        // several rows match, the last one wins.
                        case cmds.KEY:
                            if (acmd.Substring(4).Trim() != "")
                            {
                                foreach (DataGridViewRow row in editauto.devices.Rows)
                                {
                                    if (row.Cells["devicename"].Value != null)
                                    {
                                        if ((((string)row.Cells["devicename"].Value).ToLower() == device.ToLower())
                                            & (((string)row.Cells["caption"].Value).ToLower() == acmd.Substring(4).Trim().ToLower()))
                                        {
                                            // The stored codes are lowercased and stripped of '[',
                                            // ']', "irc" and line breaks, so "[IRC] AB CD" becomes
                                            // " ab cd" before the trim below.
                                            ircode = ((string)row.Cells["ircodes"].Value).ToLower().Replace("[", "").Replace("]", "").Replace("irc", "");
                                            ircode = ircode.Replace("\r", "").Replace("\n", "");
                                        }
                                    }
                                }

                                if (ircode != "")
                                {
                                    ircode = ircode.Trim();
                                    SubstituteVars(ref ircode, dvdid, disc, PluginMode);
                                    ircCodes = ircode;
                                    irccodepath = Application.StartupPath + @"\Plugins\LoadDVD\ldvdIRC.txt";
                                    try
                                    {
                                        File.WriteAllText(irccodepath, ircCodes);
                                    }
                                    catch { }
                                    // Sending follows the IRC] path: the alternate IR program when
                                    // it is on, otherwise the Controller with the zone prefix and
                                    // repeatcount.
                                    if (UseAltIR)
                                    {
                                        string errmsg = "";
                                        var defcmd = String.IsNullOrEmpty(altIRPath) ? config.alternateIR : altIRPath;
                                        SendToAltIR(ref altirresult, defcmd, ref errmsg);
                                        if (errmsg != "") runlog.LogMsg(errmsg, true);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            if (mc == null)
                                            {
                                                mc = new UsbUirt.Controller();
                                            }

                                            mc.Transmit(usbZone + ircCodes, transmitFormat, repeatcount, System.TimeSpan.Zero);
                                        }
                                        catch (Exception)
                                        {
                                            runlog.LogMsg("Can't connect to " + UsbUirt.Controller.unitname, true);
                                            mc = null;
                                        }
                                    }
                                }
                            }
                            break;

                        // Sends a command to a cx7k changer over serial (device name starting
                        // cx7kcom) or network (starting cx7kip). Unlike VGP] and ZIO], devserial
                        // is not cleared first, so without an SR#] parameter the serial left by an
                        // earlier DEV] or changer command is used as the device name.
                        case cmds.MCH:
                            if (ix < sendcodes.Length)
                            {
                                GetChgrParms(ref devserial, ref slotnumber, sendcodes, ref ix);

                                if (!String.IsNullOrEmpty(devserial))
                                {
                                    // The serial named by SR#] doubles as the changer's server
                                    // name; a matching changerlist row supplies connect, which is
                                    // passed to the command as its port name.
                                    device = devserial;
                                    foreach (DataGridViewRow row in editauto.changerlist.Rows)
                                    {
                                        if (row.Cells["servername"].Value != null)
                                        {
                                            if ((((string)row.Cells["servername"].Value).ToLower() == device.ToLower()))
                                            {
                                                connect = ((string)row.Cells["connect"].Value).ToLower();
                                                GetDevSerial(ref devserial, ref slotnumber, sendcodes, ref ix);
                                            }
                                        }
                                    }
                                    if (device != "")
                                    {
                                        // Default type; for cx7kcom and cx7kip names the digit
                                        // after com or ip picks the variant, e.g. "cx7kcom3" has
                                        // "com3" at index 4 and gets devCX7000BD3, while a name
                                        // with no such digit gets devCX7000BD1.
                                        byte cxdev = rs232com.devCX777;

                                        if (device.ToLower().IndexOf("cx7kcom") == 0)
                                        {
                                            if (device.ToLower().IndexOf("com3") > 0)
                                            { cxdev = rs232com.devCX7000BD3; }
                                            else if (device.ToLower().IndexOf("com2") > 0)
                                            { cxdev = rs232com.devCX7000BD2; }
                                            else
                                            { cxdev = rs232com.devCX7000BD1; }
                                            // Runs only when the last parameter was CMD]. A
                                            // command whose text, with spaces removed, starts with
                                            // DIR runs synchronously, so later segments wait for
                                            // it; any other runs on a pool thread with slot, track
                                            // and chapter captured as arguments at this moment, so
                                            // later DSC], TRK] or CHP] segments do not affect it.
                                            if (sendcodes[ix].ToUpper().IndexOf("CMD]") == 0)
                                            {
                                                if (sendcodes[ix].ToUpper().Replace(" ", "").Contains("CMD]DIR"))
                                                {
                                                    RunMCHCommand(cxdev, slotnumber, track, chapter, connect, ix, sendcodes);
                                                }
                                                else
                                                {
                                                    avEngine.MCHDel mch = new MCHDel(RunMCHCommand);
                                                    AsyncCallback cb = new AsyncCallback(this.MCHCallBack);
                                                    mch.BeginInvoke(cxdev, slotnumber, track, chapter, connect, ix, sendcodes, cb, mch);
                                                }
                                            }
                                        }
                                        else if (device.ToLower().IndexOf("cx7kip") == 0)
                                        {
                                            if (device.ToLower().IndexOf("ip3") > 0)
                                            { cxdev = rs232com.devCX7000BD3; }
                                            else if (device.ToLower().IndexOf("ip2") > 0)
                                            { cxdev = rs232com.devCX7000BD2; }
                                            else
                                            { cxdev = rs232com.devCX7000BD1; }
                                            if (sendcodes[ix].ToUpper().IndexOf("CMD]") == 0)
                                            {
                                                if (sendcodes[ix].ToUpper().Replace(" ", "").Contains("CMD]DIR"))
                                                {
                                                    RunMCHCommandIP(cxdev, slotnumber, track, chapter, connect, ix, sendcodes);
                                                }
                                                else
                                                {
                                                    avEngine.MCHDel mch = new MCHDel(RunMCHCommandIP);
                                                    AsyncCallback cb = new AsyncCallback(this.MCHCallBack);
                                                    mch.BeginInvoke(cxdev, slotnumber, track, chapter, connect, ix, sendcodes, cb, mch);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        // Shows the expanded text in the shared notify dialog for up to 5 seconds:
                        // the timer's Tick arrives through the modal dialog's message loop and
                        // nbtimer_Tick closes the dialog. ShowDialog blocks the script until then.
                        case cmds.MSG:
                            string amsg = acmd.Substring(4).Trim();
                            SubstituteVars(ref amsg, dvdid, disc, PluginMode);
                            if (amsg != "")
                            {
                                try
                                {
                                    showmsg.notification.Text = amsg;
                                    System.Windows.Forms.Timer msgtimer = new System.Windows.Forms.Timer();
                                    msgtimer.Tick += new EventHandler(nbtimer_Tick);
                                    msgtimer.Interval = 5000;
                                    msgtimer.Start();
                                    showmsg.ShowDialog();
                                }
                                catch (Exception ex)
                                {
                                    runlog.LogMsg(ex.Message.ToString() + "::" + ex.StackTrace.ToString(), true);
                                }
                            }
                            break;

                        // Turns a number into one KEY] per digit for the current device and runs
                        // them through a nested call, e.g. [NUM] 42 with device TV builds "[DEV]
                        // TV[KEY] 4[KEY] 2". The nested call resets FromMyTools and repeatcount,
                        // reloads the alternate IR settings on Pro, and starts by emptying
                        // playmedia, so a value set earlier in this script is lost; its result
                        // flag is ignored.
                        case cmds.NUM:
                            int number = 0;
                            if (Int32.TryParse(acmd.Substring(4).Trim(), out number))
                            {
                                string numcodes = "[DEV] " + device;
                                string digits = number.ToString();
                                for (int ixnum = 0; ixnum < digits.Length; ixnum++)
                                {
                                    numcodes = numcodes + "[KEY] " + digits.Substring(ixnum, 1);
                                }
                                ProcessButtonCodes(numcodes, dvdid, disc, out playmedia);
                            }
                            break;

                        // Plugin mode only. A bare number uses the older syntax and gets side A,
                        // so "3" becomes "3A"; a number with a side letter, or empty text, selects
                        // a menu entry, and anything else is treated as a media file path.
                        case cmds.PLY:
                            int ply = 0;
                            action = acmd.Substring(4).Trim();
                            if (!String.IsNullOrEmpty(action))
                                if (Int32.TryParse(action, out number)) action += "A";    //handle old syntax
                            if (PluginMode)
                            {
                                // Appending '?' and removing "A?" or "B?" strips only a trailing
                                // side letter: "12B" parses as 12 on side B, while "A12" does not
                                // parse and goes on as a path. Empty text plays entry 1 of side A.
                                if (Int32.TryParse((action + "?").Replace("A?", "").Replace("B?", ""), out number) |
                                    action == "") //no action - play menu first item
                                {
                                    var side = "A";
                                    if (action == "")
                                    { number = 1; }
                                    else
                                    {
                                        if (action.Substring(action.Length - 1, 1) == "B") side = "B";
                                    }
                                    // Each menusByDisc entry holds a menu node and a description;
                                    // the first whose description contains "3:(B)" for 3B, or on
                                    // side A begins with "3: ", is triggered. The break after the
                                    // loop leaves the PLY] case whether or not an entry matched.
                                    for (int im = 0; im < LoadDVD.menusByDisc.Count; im++)
                                    {
                                        var mNode = ((string[])LoadDVD.menusByDisc[im])[0];
                                        var mDesc = ((string[])LoadDVD.menusByDisc[im])[1];
                                        if (mDesc.Contains(number + ":(" + side + ")") | (side == "A" & mDesc.StartsWith(number + ": ", StringComparison.Ordinal)))
                                        {
                                           LoadDVD.DVDProfilerAPI.TriggerMenuItem(LoadDVD.menuFormID, 
                                           LoadDVD.menuID, mNode, mDesc);
                                            break;
                                        }
                                    }
                                    break;
                                }
                                // Otherwise the expanded, unquoted path is polled every 500 ms
                                // until it exists, giving up after 31 waits (15.5 s) once ply
                                // passes 15000; playmedia is set even when the file never appears.
                                SubstituteVars(ref action, dvdid, disc, PluginMode);
                                action = action.Replace("\"", "");
                                while (!File.Exists(action))
                                {
                                    Thread.Sleep(500);
                                    ply += 500;
                                    if (ply > 15000)
                                    {
                                        break;
                                    }
                                }

                                if (PluginMode & !FromMyTools)
                                {
                                    playmedia = action;
                                }
                            }
                            break;

                        // Starts a program only if it is a .bat or .wsf named rs232, playfromdisk
                        // or usbirt, or if it matches a safelist row by name or by program path
                        // (case-insensitive), in which case the row's program path is used. A name
                        // that does not exist as given is tried under c.mcpath in plugin mode or
                        // under the application folder otherwise; nothing starts unless the file
                        // exists.
                        case cmds.PRG:
                            string prog = acmd.Substring(4).Trim();
                            string arg = "";
                            if (prog != "")
                            {
                                bool acceptprog = false;

                                String prognonpath = Path.GetFileNameWithoutExtension(prog).ToLower();
                                String ext = Path.GetExtension(prog).ToLower();

                                if ((ext == ".bat" | ext == ".wsf") &
                                    ((prognonpath == "rs232") |
                                     (prognonpath == "playfromdisk") |
                                     (prognonpath == "usbirt")))
                                {
                                    acceptprog = true;
                                }

                                if (!acceptprog)
                                {
                                    foreach (DataGridViewRow row in editauto.safelist.Rows)
                                    {
                                        if (row.Cells[0].Value != null & row.Cells[1].Value != null)
                                        {
                                            if (((string)row.Cells["name"].Value).ToLower().Trim() == prog.ToLower())
                                            {
                                                prog = (string)row.Cells["program"].Value;
                                                acceptprog = true;
                                                break;
                                            }
                                            else if (((string)row.Cells["program"].Value).ToLower().Trim() == prog.ToLower())
                                            {
                                                prog = (string)row.Cells["program"].Value;
                                                acceptprog = true;
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (acceptprog)
                                {
                                    if (!File.Exists(prog))
                                    {
                                        if (PluginMode) prog = c.mcpath + prog;
                                        else prog = ResourcePath + @"\" + prog;
                                    }
                                    if (File.Exists(prog))
                                    {
                                        // Variables are expanded only after the existence checks,
                                        // so a path containing placeholders is checked in its
                                        // unexpanded form.
                                        SubstituteVars(ref prog, dvdid, disc, PluginMode);
                                        Process p = new Process();
                                        p.StartInfo.WindowStyle = WindowStyle;
                                        p.StartInfo.Verb = "open";
                                        p.StartInfo.UseShellExecute = true;
                                        p.StartInfo.FileName = prog;
                                        p.StartInfo.Arguments = "";
                                        // The next one or two segments may carry ARG]
                                        // (command-line arguments, the later one replacing the
                                        // earlier) or IRX] (sets ircCodes before the start, so
                                        // %irc% in a later ARG] sees it). These segments are not
                                        // consumed here and are processed again as ordinary
                                        // segments afterwards.
                                        if (ix + 1 < sendcodes.Length)
                                        {
                                            if (sendcodes[ix + 1].ToUpper().IndexOf("ARG]") == 0)
                                            {
                                                arg = sendcodes[ix + 1].Substring(4).Trim();
                                                SubstituteVars(ref arg, dvdid, disc, PluginMode);
                                                p.StartInfo.Arguments = arg;
                                            }
                                            else if (sendcodes[ix + 1].ToUpper().IndexOf("IRX]") == 0)
                                            {
                                                if (sendcodes[ix + 1].Substring(4).Trim() != "")
                                                {
                                                    ircode = sendcodes[ix + 1].Trim().Substring(4).Trim();
                                                    SubstituteVars(ref ircode, dvdid, disc, PluginMode);
                                                    ircCodes = ircode;
                                                }
                                            }
                                        }
                                        //check for a second argument
                                        if (ix + 2 < sendcodes.Length)
                                        {
                                            if (sendcodes[ix + 2].ToUpper().IndexOf("ARG]") == 0)
                                            {
                                                arg = sendcodes[ix + 2].Substring(4).Trim();
                                                SubstituteVars(ref arg, dvdid, disc, PluginMode);
                                                p.StartInfo.Arguments = arg;
                                            }
                                            else if (sendcodes[ix + 2].ToUpper().IndexOf("IRX]") == 0)
                                            {
                                                if (sendcodes[ix + 2].Substring(4).Trim() != "")
                                                {
                                                    ircode = sendcodes[ix + 2].Trim().Substring(4).Trim();
                                                    SubstituteVars(ref ircode, dvdid, disc, PluginMode);
                                                    ircCodes = ircode;
                                                }
                                            }
                                        }
                                        // Starts through the shell with the open verb, so .bat and
                                        // .wsf files run through their file associations; the
                                        // script does not wait for the program to finish.
                                        p.Start();
                                    }
                                }
                            }
                            break;

                        // Plugin mode only: runs the expanded, unquoted command file through
                        // DVDPAPI.RunCommandFile on a BackgroundWorker, so the script goes on
                        // without waiting; a missing file shows a notification instead.
                        case cmds.RCF:
                            string commfile = acmd.Substring(4).Trim();
                            if (commfile == "") break;
                            if (PluginMode)
                            {
                                SubstituteVars(ref commfile, dvdid, disc, PluginMode);
                                commfile = commfile.Replace("\"", "");
                                if (File.Exists(commfile))
                                {
                                    System.ComponentModel.BackgroundWorker bw = new System.ComponentModel.BackgroundWorker();
                                    bw.DoWork += new System.ComponentModel.DoWorkEventHandler(rcf_DoWork);
                                    bw.RunWorkerAsync(commfile);
                                }
                                else
                                {
                                    DVDPAPI.ShowNotification("Command file not found.","Warning!");
                                }
                            }
                            break;

                        // Comment segment; its text is ignored.
                        case cmds.REM:
                            break;

                        // Ends the collection. The gathered text gets its %r-prefixed placeholders
                        // expanded, while plain %name% ones pass through untouched, and SendRec
                        // runs on a pool thread; DoEvents keeps the UI alive while waiting, and
                        // EndInvoke then yields the reply for ipresponse. A ROF] with nothing
                        // gathered sends nothing.
                        case cmds.ROF:
                            gatherxml = false;
                            if (xmlcode != "")
                            {
                                rSubstituteVars(ref xmlcode, dvdid, disc, PluginMode);
                                avEngine.SendRecDel sdvd = new SendRecDel(SendRec);
                                AsyncCallback rofcb = new AsyncCallback(this.SendRecCallback);
                                var rofresult = sdvd.BeginInvoke(xmlcode, server, savedPort, rofcb, sdvd);
                                while (!rofresult.IsCompleted)
                                {
                                    Application.DoEvents();
                                }
                                ipresponse = sdvd.EndInvoke(rofresult);
                            }
                            xmlcode = "";
                            break;

                        // Starts a collection and drops any earlier gathered text; text after RON]
                        // is a server, handled by jumping to the SRV] case with this same segment.
                        case cmds.RON:
                            xmlcode = "";
                            gatherxml = true;
                            if (acmd.Substring(4).Trim() != "")
                                goto case cmds.SRV;
                            break;

                        // Sets server, ipAddress and savedPort from "host", "host:port" or
                        // "ip:port". When the part before ':' parses as an IP address, ipAddress
                        // takes it and the host-name steps below are skipped; a numeric port after
                        // ':' also sets savedPort, and the server name comes from a reverse
                        // lookup, or "unknown" when that fails.
                        case cmds.SRV:
                            string newserver = acmd.Substring(4).Trim();
                            bool haveipaddr = false;
                            if (newserver != "")
                            {
                                if (newserver.IndexOf(":") > 0)
                                {
                                    IPAddress newip;
                                    int ix2 = newserver.IndexOf(":");
                                    if (IPAddress.TryParse(newserver.Substring(0, ix2), out newip))
                                    {
                                        ipAddress = newip.ToString();
                                        haveipaddr = true;
                                    }
                                    else
                                    {
                                        server = newserver.Substring(0, ix2);
                                        haveipaddr = false;
                                    }
                                    int newport;
                                    if (Int32.TryParse(newserver.Substring(ix2 + 1), out newport))
                                    {
                                        try
                                        {
                                            try
                                            {
                                                IPHostEntry hostname = Dns.GetHostEntry(newip.ToString());
                                                server = hostname.HostName;
                                            }
                                            catch
                                            {
                                                server = "unknown";
                                            }
                                            savedPort = newport;


                                        }
                                        catch
                                        {
                                            haveipaddr = false;
                                        }
                                    }
                                    // The port is taken; a host name is looked up below without it.
                                    newserver = newserver.Substring(0, ix2);
                                }
                            }
                            // Host-name path: if the name resolves, server takes it; if not,
                            // server becomes the local host name and adrname keeps the local
                            // host's entry. ipAddress then becomes an address of that entry
                            // sharing its first three bytes with some interface's gateway, e.g.
                            // gateway a.b.c.1 picks a.b.c.20 over d.e.f.5; the break ends only the
                            // innermost loop, so a later gateway match can replace it, and with no
                            // match ipAddress keeps its earlier value.
                            if (!haveipaddr)
                            {
                                IPHostEntry adrname;
                                IPGlobalProperties GI = IPGlobalProperties.GetIPGlobalProperties();

                                adrname = Dns.GetHostEntry(Dns.GetHostName());

                                try
                                {
                                    adrname = Dns.GetHostEntry(newserver);
                                    haveipaddr = true;
                                    server = newserver;
                                }
                                catch
                                {
                                    haveipaddr = false;
                                    server = Dns.GetHostName();
                                }
                                foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
                                {
                                    foreach (GatewayIPAddressInformation d in n.GetIPProperties().GatewayAddresses)
                                    {
                                        byte[] ip = (d.Address.GetAddressBytes());
                                        foreach (IPAddress dd in adrname.AddressList)
                                        {
                                            byte[] ip2 = (dd.GetAddressBytes());
                                            if (ip[0] == ip2[0] & ip[1] == ip2[1] & ip[2] == ip2[2])
                                            {
                                                ipAddress = dd.ToString();
                                                break;
                                            }
                                        }
                                    }
                                }
                                // A serverlist row with the same name (case-insensitive) has the
                                // last word: its ipaddress, lowercased, and its port override the
                                // values above. A missing ipaddress cell uses the local host's
                                // first address only when resolution failed, and a port cell that
                                // does not parse gives 4444, because TryParse has already set
                                // savedPort to 0.
                                foreach (DataGridViewRow row in editauto.serverlist.Rows)
                                {
                                    if (row.Cells["server"].Value != null)
                                    {
                                        if ((((string)row.Cells["server"].Value).ToLower() == newserver.ToLower()))
                                        {
                                            server = newserver;
                                            if (row.Cells["ipaddress"].Value != null)
                                            {
                                                ipAddress = ((string)row.Cells["ipaddress"].Value).ToLower();
                                            }
                                            else
                                            {
                                                if (!haveipaddr)
                                                {
                                                    ipAddress = Dns.GetHostAddresses(Dns.GetHostName())[0].ToString();
                                                }
                                            }
                                            if (row.Cells["port"].Value != null)
                                            {
                                                if (!Int32.TryParse((string)row.Cells["port"].Value, out savedPort))
                                                {
                                                    savedPort = 4444;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        // Affects only IRC] and KEY] sends made through the Controller later in
                        // this same call; the alternate IR program does not receive it.
                        case cmds.RPT:
                            int rpt = 0;
                            if (Int32.TryParse(acmd.Substring(4).Trim(), out rpt))
                            {
                                repeatcount = rpt;
                            }
                            break;

                        // Speaks the expanded text with the first installed voice, chosen again on
                        // every call; failures are logged and the script goes on.
                        case cmds.SAY:
                            string tts = acmd.Substring(4).Trim();
                            SubstituteVars(ref tts, dvdid, disc, PluginMode);
                            if (tts != "")
                            {
                                try
                                {
                                    Voice.Voice = Voice.GetVoices("", "").Item(0);
                                    Voice.Speak(tts, SpFlags);
                                }
                                catch (Exception txts)
                                { runlog.LogMsg("Text To Speech failed: " + txts.Message, true); }
                            }
                            break;

                        // Accepts hidden, maximized, minimized or normal in any case; other text
                        // leaves WindowStyle unchanged.
                        case cmds.SHW:
                            string amode = acmd.Substring(4).Trim().ToLower();
                            if (amode == "hidden")
                                WindowStyle = ProcessWindowStyle.Hidden;
                            else if (amode == "maximized")
                                WindowStyle = ProcessWindowStyle.Maximized;
                            else if (amode == "minimized")
                                WindowStyle = ProcessWindowStyle.Minimized;
                            else if (amode == "normal")
                                WindowStyle = ProcessWindowStyle.Normal;
                            break;

                        // Only "frommytools" is recognised; it lasts until the next
                        // ProcessButtonCodes call, a nested one from NUM] or an action included,
                        // clears it.
                        case cmds.SYS:
                            string sysarg = acmd.Substring(4).Trim().ToLower();
                            if (sysarg == "frommytools") FromMyTools = true;
                            break;

                        // Beeps at the given frequency in hertz for 500 ms; text that does not
                        // parse gives no beep.
                        case cmds.TON:
                            int toneval = 0;
                            if (Int32.TryParse(acmd.Substring(4).Trim(), out toneval))
                            {
                                Beep(toneval, 500);
                            }
                            break;

                        // Sets the shared track used by MCH] mount and %track%; text that does not
                        // parse keeps the old value.
                        case cmds.TRK:
                            string atrk = acmd.Substring(4).Trim();
                            SubstituteVars(ref atrk, dvdid, disc, PluginMode);
                            int trk = 0;
                            if (Int32.TryParse(atrk, out trk))
                            {
                                track = trk;
                            }
                            break;

                        // Names the unit for all later Controllers, since Controller.unitname is
                        // static, and builds a new Controller at once; the name is uppercased and
                        // also appears as %unitname%.
                        case cmds.USB:
                            string usbrst = acmd.Substring(4).Trim().ToUpper();
                            if (!String.IsNullOrEmpty(usbrst))
                            {
                                Controller.unitname = usbrst;
                                mc = new Controller();
                            }
                            break;

                        // Clears serial and slot, reads the SR#], DSC] and CMD] parameters, and
                        // falls back to the changerlist serial of the current device. With a
                        // trailing CMD], every changer reported by GetChangerInfo whose serial
                        // matches, case-insensitively, gets RunVGPCommand on a pool thread with
                        // the slot as text, e.g. [VGP][DSC]12[CMD]mount.
                        case cmds.VGP:
                            devserial = "";
                            slotnumber = "0";
                            if (ix < sendcodes.Length)
                            {
                                GetChgrParms(ref devserial, ref slotnumber, sendcodes, ref ix);

                                if (devserial == "" & device != "")
                                {
									foreach (DataGridViewRow row in editauto.changerlist.Rows)
				                    {
						                if (row.Cells["servername"].Value != null)
						                {
                                            if ((((string)row.Cells["servername"].Value).ToLower() == device.ToLower()))
                                            {
                                                devserial = (string)row.Cells["serial"].Value;
                                            }
                                        }
                                    }
                                }
                                if (devserial != "")
                                {
									if (sendcodes[ix].ToUpper().IndexOf("CMD]") == 0)
			                        {
					                   VAIOChanger.VAIOChgr.ChangerInfo vgpinfo = new VAIOChanger.VAIOChgr.ChangerInfo();
				                       try
				                       {
					                       // When reading changer info fails, the error is only
					                       // logged and the loop below works with whatever vgpinfo
					                       // then holds.
					                       VAIOChanger.VAIOChgr.GetChangerInfo(out vgpinfo);
				                       }
				                       catch
				                       {
					                       runlog.LogMsg("Error getting VGP Info.", false);
				                       }
				                       for (int ixch = 0; ixch < vgpinfo.numberofchangers; ixch++)
				                       {
				                 	        if (vgpinfo.details[ixch].serial.ToLower() == devserial.ToLower())
					                        {
						                       avEngine.VGPDel vgp = new VGPDel(RunVGPCommand);
						                       AsyncCallback cb = new AsyncCallback(this.VGPCallBack);
						                       vgp.BeginInvoke(ixch, ix, sendcodes, slotnumber, cb, vgp);
					                        }
				                       } 
			                        }
                                }
                            }
                            break;

                        // Waits for the expanded, unquoted path to exist, polling every 500 ms and
                        // giving up after 121 waits (60.5 s); the script continues either way, and
                        // the sleeps keep the UI from repainting meanwhile.
                        case cmds.WFF:
                            string waitforfile = acmd.Substring(4).Trim();
                            SubstituteVars(ref waitforfile, dvdid, disc, PluginMode);
                            int wffwait = 0;
                            while (!File.Exists(waitforfile.Replace("\"", "")))
                            {
                                Thread.Sleep(500);
                                wffwait += 500;
                                if (wffwait > 60000)
                                {
                                    break;
                                }
                            }
                            break;

                        // Returns the profile XML through playmedia; it needs a profile in dvdid.
                        case cmds.XML:
                            playmedia = dvdid.GetXML(true);
                            break;

                        // Ejects a slot from a UsbcdIO changer: the slot starts at 1, SR#] and
                        // DSC] parameters may follow, and the serial falls back to the current
                        // device's changerlist entry. The first initialise call fills DevIDs so
                        // the serial can be matched to a device index, the last match winning; no
                        // CMD] segment is needed.
                        case cmds.ZIO:
                            UsbcdIO usbcdio = new UsbcdIO();
                            devserial = "";
                            slotnumber = "1";
                            GetChgrParms(ref devserial, ref slotnumber, sendcodes, ref ix);
                            int deviceZ = -1;
                            //Dacal / Ziotek
                            int cmdslot;
                            // A DSC] value that is not numeric has already become "0", which gives
                            // cmdslot 0 and is rejected by the range check below.
                            Int32.TryParse(slotnumber, out cmdslot);
                            if (devserial == "" & device != "")
                            {
								foreach (DataGridViewRow row in editauto.changerlist.Rows)
                                {
                                    if (row.Cells["servername"].Value != null)
                                    {
                                        if ((((string)row.Cells["servername"].Value).ToLower() == device.ToLower()))
                                        {
                                            devserial = (string)row.Cells["serial"].Value;
                                        }
                                    }
                                }
                            }
                            if (devserial != "")
                            {
                                usbcdio.InitializeDacal(0);
                                for (int ixdz = 0; ixdz < usbcdio.DevIDs.Length; ixdz++)
                                {
                                    if (usbcdio.DevIDs[ixdz].ToString() == devserial.ToLower())
                                    {
                                        deviceZ = ixdz;
                                    }
                                }
                            }
                            // The eject runs only for slots 1 to 150 and device indexes 0 to 127.
                            // Each step is checked: a non-positive handle or a DevStat other than
                            // DEVICE_COMMANDOK logs the failure and closes the library, and the
                            // library is closed after a successful eject as well.
                            if (cmdslot < 151 & cmdslot > 0 & deviceZ >= 0 & deviceZ < 128)
                            {
                                int dacalid = usbcdio.InitializeDacal(deviceZ);
                                if (!(dacalid > 0))
                                {
                                    runlog.LogMsg("Dacal / Ziotek Disc Eject Failed.", true);
                                    UsbcdIO.CloseUSBCDLibrary();
                                }
                                else
                                {
                                    if (usbcdio.DevStat != UsbcdIO.DEVICE_COMMANDOK)
                                    {
                                        runlog.LogMsg("Dacal / Ziotek Disc Eject Failed.", true);
                                        UsbcdIO.CloseUSBCDLibrary();
                                    }
                                    else
                                    {
                                        usbcdio.EjectDisc(deviceZ, cmdslot);
                                        if (usbcdio.DevStat != UsbcdIO.DEVICE_COMMANDOK)
                                        {
                                            runlog.LogMsg("Dacal / Ziotek Disc Eject Failed.", true);
                                            UsbcdIO.CloseUSBCDLibrary();
                                        }
                                        else
                                        {
                                            UsbcdIO.CloseUSBCDLibrary();
                                        }
                                    }
                                }
                            }
                            break;

                        // ALL clears the prefix, and 1 to 3 set Z1 to Z3; any other text leaves
                        // the current zone.
                        case cmds.ZON:
                            string az = acmd.Substring(4).Trim().ToUpper();
                            switch (az)
                            {
                                case ("ALL"):
                                    usbZone = "";
                                    break;
                                case ("1"):
                                    usbZone = "Z1";
                                    break;
                                case ("2"):
                                    usbZone = "Z2";
                                    break;
                                case ("3"):
                                    usbZone = "Z3";
                                    break;
                            }
                            break;

                        // Not a known tag: the segment minus its last character, normally the ']',
                        // is taken as an action name, so "[Lights Off]" runs the commands of
                        // action "Lights Off" through a nested call. Every such segment sets
                        // errorflag, so the last one decides what the method returns, and the
                        // nested call starts by emptying playmedia.
                        default:

                            string actcodes = "";
                            if (ProcessAction(acmd.Substring(0, acmd.Length - 1), dvdid, disc, out actcodes))
                            {
                                ProcessButtonCodes(actcodes, dvdid, disc, out playmedia);
                                errorflag = false;
                            }
                            else
                            {
                                errorflag = true;
                            }
                            break;
                    }
                }
                Application.DoEvents();
                ix++;
            }
            return errorflag;
        }

        /// <summary>
        /// Splits the alternate IR command at the first three-letter extension followed by a space
        /// or the end, e.g. "ir.exe %irc% 3" gives program "ir.exe" and arguments "%irc% 3". Only
        /// the arguments are expanded, with plugin variables, before Methods.OpenFile runs the
        /// program; an empty command or one without such an extension only sets errmsg, and ec
        /// receives the OpenFile result.
        /// </summary>
        private void SendToAltIR(ref int ec, String defcmd, ref string errmsg)
        {
            if (String.IsNullOrEmpty(defcmd))
            {
                errmsg = "Empty Alternate IR Path.";
                return;
            }

            // Exactly three word characters must follow the dot, so a two-letter extension such as
            // .js, or a four-letter one such as .html, is not found and the command is rejected.
            var ext = System.Text.RegularExpressions.Regex.Match(defcmd, @"\.\w{3}(\s|$)");
            int extpos = ext.Success ? ext.Index : -1;
            if (extpos < 0)
            {
                errmsg = "Invalid IR Driver Executable File Name";
                return;
            }

            var cmdArgs = defcmd.Substring(extpos + 4).Trim();
            defcmd = defcmd.Substring(0, extpos + 4);

            SubstituteVars(ref cmdArgs, dvdid, disc, true);

            if (WindowStyle == ProcessWindowStyle.Hidden)
                ec = Methods.OpenFile(defcmd, "open", cmdArgs.Trim(), 0, 0, ref errmsg);
            else
                ec = Methods.OpenFile(defcmd, "open", cmdArgs.Trim(), 1, 0, ref errmsg);
        }

        /// <summary>
        /// Runs on the BackgroundWorker's thread; the command file name arrives as the argument
        /// given to RunWorkerAsync.
        /// </summary>
        private void rcf_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            string commfile = (string)e.Argument;
            DVDPAPI.RunCommandFile(commfile);
        }

        /// <summary>
        /// Completion callback for the GlobalRemote send; EndInvoke finishes the asynchronous call
        /// and rethrows, on this pool thread, any exception RunSend raised.
        /// </summary>
        private void SendCallback(IAsyncResult ar)
        {
            avEngine.SendDel svd = (avEngine.SendDel)ar.AsyncState;
            svd.EndInvoke(ar);
        }

        /// <summary>
        /// ROF] calls EndInvoke itself after polling IsCompleted, so this callback only recovers
        /// the delegate.
        /// </summary>
        private void SendRecCallback(IAsyncResult ar)
        {
            avEngine.SendRecDel svd = (avEngine.SendRecDel)ar.AsyncState;
        }

        /// <summary>
        /// Body of the GlobalRemote delegate: forwards the raw script, server and port unchanged to
        /// avDashBoard.IP.Send.
        /// </summary>
        private void RunSend(string remotecodes, string server, int savedPort)
        {
            avDashBoard.IP.Send(remotecodes, server, savedPort);
        }

        /// <summary>
        /// Writes one line to server and port over the shared client without reading a reply. A
        /// failed first connect is logged and returns; a client that exists but is not connected is
        /// replaced. Closing the writer closes the network stream, and the client is closed at the
        /// end whether or not the write worked.
        /// </summary>
        internal void Send(String message, string server, int port)
        {
            try
            { //Open a TCP connection
                if (client == null)
                {
                    try
                    {
                        client = new System.Net.Sockets.TcpClient(server, port);
                    }
                    catch (Exception e1)
                    {
                        runlog.LogMsg("Server not found.", true);
                        if (client != null) client.Close();
                        return;
                    }
                }

                // Check if the connection is connected
                if (!client.Connected)
                { // Not connected, probably because of a severed network connection
                    client.Close();
                    client = new System.Net.Sockets.TcpClient(server, port);
                }

                try
                { //Get a stream object for writing.
                    System.IO.Stream str = client.GetStream();
                    //Insert a text delimiter between messages
                    System.IO.StreamWriter writer = new System.IO.StreamWriter(str);
                    writer.AutoFlush = true;
                    writer.WriteLine(message);
                    writer.Close();
                    str.Close();
                    runlog.LogMsg("To: " + server + ":" + port.ToString() + " - " + message, false);
                }
                catch (Exception e2)
                {
                    runlog.LogMsg("Can't connect: " + e2.Message, true);
                }

                if (client != null) client.Close();
            }
            catch (Exception e)
            {
                runlog.LogMsg("Send error: " + e.Message, true);
                if (client != null) client.Close();
            }
        }

        /// <summary>
        /// Writes one line and returns the reply text, "" when the connect fails, or "ERR: Timeout"
        /// when reading throws. After writing it waits 500 ms, then calls Peek up to 50 times; if
        /// data is there it reads every character Peek reports, otherwise ReadLine waits for a line
        /// until the receive timeout ends it (1000 ms on a new client, 100 ms on a reconnected
        /// one).
        /// </summary>
        internal String SendRec(String message, string server, int port)
        {
            String returnData = "";

            try
            { //Open a TCP connection
                if (client == null)
                {
                    try
                    {
                        client = new System.Net.Sockets.TcpClient(server, port);
                        client.ReceiveTimeout = 1000;
                    }
                    catch (Exception e1)
                    {
                        runlog.LogMsg("Server not found.", true);
                        if (client != null) client.Close();
                        return returnData;
                    }
                }

                // Check if the connection is connected
                if (!client.Connected)
                { // Not connected, probably because of a severed network connection
                    client.Close();
                    client = new System.Net.Sockets.TcpClient(server, port);
                    client.ReceiveTimeout = 100;
                }

                try
                { //Get a stream object for writing.
                    System.IO.StreamWriter writer = new System.IO.StreamWriter(client.GetStream());
                    System.IO.StreamReader reader = new System.IO.StreamReader(client.GetStream());

                    //Insert a text delimiter between messages
                    writer.AutoFlush = true;
                    writer.WriteLine(message);
                    Thread.Sleep(500);

                    runlog.LogMsg("To: " + server + ":" + port.ToString() + " - " + message, false);
                    try
                    {
                        // timetorcv counts passes, 10 per pass up to 500, including passes where
                        // Peek throws; there is no sleep between passes.
                        int timetorcv = 0;
                        while (timetorcv < 500)
                        {
                            try
                            {
                                if (reader.Peek() >= 0)
                                    break;
                                timetorcv += 10;
                            }
                            catch
                            {
                                timetorcv += 10;
                            }
                        }
                        if (reader.Peek() >= 0)
                        {
                            StringBuilder sb = new StringBuilder();
                            while (reader.Peek() >= 0)
                            {
                                sb.Append((char)reader.Read());
                            }
                            returnData = sb.ToString();
                        }
                        else
                            returnData = reader.ReadLine();

                        // Closing the writer and reader closes the underlying network stream; the
                        // client itself is closed further down.
                        writer.Close();
                        reader.Close();
                    }
                    catch
                    {
                        returnData = "ERR: Timeout";
                        runlog.LogMsg("Timeout: no response. Please check firewall settings.", false);
                    }
                }
                catch (Exception e2)
                {
                    runlog.LogMsg("Can't connect: " + e2.Message, true);
                }
                if (client != null) client.Close();
            }
            catch (Exception e)
            {
                runlog.LogMsg("Send error: " + e.Message, true);
                if (client != null) client.Close();
            }
            return returnData;
        }

        /// <summary>
        /// Variant that reads the reply with ReadToEnd, which returns only when the server closes
        /// the connection or the 1500 ms receive timeout ends the read; on timeout the error is
        /// logged and "" is returned, otherwise the whole reply text.
        /// </summary>
        internal String SendRecOld(String message, string server, int port)
        {
            String returnData = "";

            try
            { //Open a TCP connection
                if (client == null)
                {
                    try
                    {
                        client = new System.Net.Sockets.TcpClient(server, port);
                    }
                    catch (Exception e1)
                    {
                        runlog.LogMsg("Server not found.", true);
                        if (client != null) client.Close();
                        return returnData;
                    }
                }

                // Check if the connection is connected
                if (!client.Connected)
                { // Not connected, probably because of a severed network connection
                    client.Close();
                    client = new System.Net.Sockets.TcpClient(server, port);
                }

                try
                { //Get a stream object for writing.
                    System.IO.Stream str = client.GetStream();
                    System.IO.Stream str2 = client.GetStream();
                    System.IO.StreamWriter writer = new System.IO.StreamWriter(str);
                    System.IO.StreamReader reader = new System.IO.StreamReader(str2);

                    //Insert a text delimiter between messages
                    writer.AutoFlush = true;
                    writer.WriteLine(message);
                    Thread.Sleep(500);

                    client.ReceiveTimeout = 1500;
                    try
                    {
                        returnData = reader.ReadToEnd();
                    }
                    catch
                    {
                        runlog.LogMsg("Timeout: no response. Please check firewall settings.", true);
                    }
                    writer.Close();
                    reader.Close();
                    str.Close();
                    runlog.LogMsg("To: " + server + ":" + port.ToString() + " - " + message, false);
                }
                catch (Exception e2)
                {
                    runlog.LogMsg("Can't connect: " + e2.Message, true);
                }

                if (client != null) client.Close();
            }
            catch (Exception e)
            {
                runlog.LogMsg("Send error: " + e.Message, true);
                if (client != null) client.Close();
            }
            return returnData;
        }
        /// <summary>
        /// Variant that waits a fixed 500 ms and then collects characters while Peek reports more,
        /// with no ReadLine fallback: a reply that has not arrived by then gives "", and a read
        /// that throws gives "ERR: Timeout". A failed first connect is logged through a new RunLog
        /// rather than the runlog field.
        /// </summary>
        internal String SendRecGLC(String message, string server, int port)
        {
            String returnData = "";

            try
            { //Open a TCP connection
                if (client == null)
                {
                    try
                    {
                        client = new System.Net.Sockets.TcpClient(server, port);
                        client.ReceiveTimeout = 1500;
                    }
                    catch (Exception e1)
                    {
                        RunLog errlog = new RunLog();
                        errlog.LogMsg("Server not found.", true);
                        if (client != null) client.Close();
                        return returnData;
                    }
                }

                // Check if the connection is connected
                if (!client.Connected)
                { // Not connected, probably because of a severed network connection
                    client.Close();
                    client = new System.Net.Sockets.TcpClient(server, port);
                    client.ReceiveTimeout = 1500;
                }

                try
                { //Get a stream object for writing.
                    System.IO.StreamWriter writer = new System.IO.StreamWriter(client.GetStream());
                    System.IO.StreamReader reader = new System.IO.StreamReader(client.GetStream());

                    //Insert a text delimiter between messages
                    writer.AutoFlush = true;
                    writer.WriteLine(message);

                    runlog.LogMsg("To: " + server + ":" + port.ToString() + " - " + message, false);

                    Thread.Sleep(500);
                    try
                    {
                        StringBuilder sb = new StringBuilder();
                        while (reader.Peek() >= 0)
                        {
                            sb.Append((char)reader.Read());
                        }
                        returnData = sb.ToString();

                        writer.Close();
                        reader.Close();
                    }
                    catch
                    {
                        returnData = "ERR: Timeout";
                        runlog.LogMsg("Timeout: no response. Please check firewall settings.", false);
                    }

                }
                catch (Exception e2)
                {
                    runlog.LogMsg("Can't connect: " + e2.Message, true);
                }
                if (client != null) client.Close();
            }
            catch (Exception e)
            {
                runlog.LogMsg("Send error: " + e.Message, true);
                if (client != null) client.Close();
            }
            return returnData;
        }

        /// <summary>
        /// EndInvoke ends the RunVGPCommand call; RunVGPCommand catches its own exceptions, so its
        /// failures are already logged by then.
        /// </summary>
        private void VGPCallBack(IAsyncResult ar)
        {
            avEngine.VGPDel vgp = (avEngine.VGPDel)ar.AsyncState;
            vgp.EndInvoke(ar);
        }

        /// <summary>
        /// Runs on a pool thread for changer index chx, drive 0. It first reads drive status; the
        /// info message treats isitin as whether a disc is mounted and fnd as its number. The
        /// command is the text after CMD], lowercased; unknown commands do nothing, and any
        /// failure, including a slot that is not a whole number, is logged.
        /// </summary>
        private void RunVGPCommand(int chx, int codeix, string[] sendcodes, string slotnumber)
        {
            int fnd = -1;
            bool isitin = false;
            int zst = 0;
            try
            {
                zst = VAIOChanger.VAIOChgr.GetDriveStatus(chx, 0, ref isitin, ref fnd);
                string cmd = sendcodes[codeix].ToLower().Substring(4).Trim();
                if (cmd == ("mount"))
				{
					// mount skips the call when the reported disc already equals the requested
					// slot.
					if (!(fnd == int.Parse(slotnumber))) zst = VAIOChanger.VAIOChgr.MountDisc(chx, 0, int.Parse(slotnumber));
				}
                else if (cmd == ("unmount"))
				{
					zst = VAIOChanger.VAIOChgr.UnmountDisc(chx, 0);
                }
                else if (cmd == ("next"))
                { 
					// next and prev step from the slot passed in, not from fnd: with slot "5" and
					// a disc present, next mounts 6 and prev mounts 4. next runs only while the
					// slot is below 199 and prev only while it is above 0.
					zst = VAIOChanger.VAIOChgr.GetDriveStatus(chx, 0, ref isitin, ref fnd);
					if (isitin & int.Parse(slotnumber) < 199)
					{
						zst = VAIOChanger.VAIOChgr.MountDisc(chx, 0, int.Parse(slotnumber) + 1);
					}
                }
                else if (cmd == ("prev"))
				{
					zst = VAIOChanger.VAIOChgr.GetDriveStatus(chx, 0, ref isitin, ref fnd);
					if (isitin & int.Parse(slotnumber) > 0)
					{
						zst = VAIOChanger.VAIOChgr.MountDisc(chx, 0, int.Parse(slotnumber) - 1);
					}
				}
				else if (cmd == ("load"))
				{
					// load, unload and eject pass the slot straight to the changer, without a
					// drive index.
					zst = VAIOChanger.VAIOChgr.LoadDisc(chx, int.Parse(slotnumber));
				}
                else if (cmd == ("unload") | cmd == ("eject"))
				{
					zst = VAIOChanger.VAIOChgr.EjectDisc(chx, int.Parse(slotnumber));
				}
                else if (cmd == ("info"))
                {
                    // info puts a new notify dialog into showmsg and shows it modally on this pool
                    // thread; the 5-second timer closes it through nbtimer_Tick. devserial is read
                    // when this runs, so the message shows the shared serial current at that
                    // moment.
                    showmsg = new notify();
                    showmsg.notification.Text = "Changer " + devserial + ": disc mounted = " + (isitin ? fnd.ToString() : "(none)");
                    System.Windows.Forms.Timer infotimer = new System.Windows.Forms.Timer();
                    infotimer.Tick += new EventHandler(nbtimer_Tick);
                    infotimer.Interval = 5000;
                    infotimer.Start();
                    showmsg.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                runlog.LogMsg("VGP Access Failed: " + ex.Message, true);
            }
        }

        /// <summary>
        /// EndInvoke ends the RunMCHCommand or RunMCHCommandIP call; both catch and log their own
        /// exceptions.
        /// </summary>
        private void MCHCallBack(IAsyncResult ar)
        {
            avEngine.MCHDel mch = (avEngine.MCHDel)ar.AsyncState;
            mch.EndInvoke(ar);
        }

        /// <summary>
        /// Opens a serial connection of type chgrType on portname, the changer's connect value, and
        /// sends one command named by the text after CMD]. Named buttons map to dedicated send
        /// methods or to send_Generic with a one-byte code; MOUNT sends a direct disc, track and
        /// chapter selection from the captured arguments, UNMOUNT stops and UNLOAD or EJECT opens.
        /// A few extra names work only when chgrType equals devCX777, and a failed initialisation
        /// is raised as an exception and logged.
        /// </summary>
        private void RunMCHCommand(byte chgrType, string slotnumber, int track, int chapter, string portname, int codeix, string[] sendcodes)
        {
            byte[] ir_blue = { 0x34 };
            byte[] ir_red = { 0x32 };
            byte[] ir_yellow = { 0x35 };
            byte[] ir_green = { 0x33 };
            byte[] ir_dimmer = { 0x2E };
            byte[] ir_display = { 0x23 };
            byte[] ir_home = { 0x30 };
            byte[] ir_load = { 0x2F };
            byte[] ir_option = { 0x31 };
            byte[] ir_repeat = { 0x33 };
            byte[] ir_shuffle = { 0x29 };
            byte[] ir_time = { 0x1D };
            byte[] ir_instantplay = { 0x26 };
            byte[] ir_instantskip = { 0x27 };
            byte[] ir_currentpicture = { 0x28 };
            byte[] ir_instantreplay = { 0x24 };
            byte[] ir_instantadvance = { 0x25 };

            MelvoVan.RS232Comm rs232com = new MelvoVan.RS232Comm();
            rs232com.changerDev = chgrType;
            rs232com.portname = portname;
            try
            {
                if (rs232com.init_sony())
                {
                    // The case labels are uppercase, so the command text matches in any case, e.g.
                    // "CMD] pop up menu" selects POP UP MENU.
                    string mchcmd = sendcodes[codeix].ToUpper().Substring(4).Trim();
                    switch (mchcmd)
                    {
                        case "NUMERIC 0":
                            rs232com.send_NUMERIC_KEY_0();
                            break;
                        case "NUMERIC 1":
                            rs232com.send_NUMERIC_KEY_1();
                            break;
                        case "NUMERIC 2":
                            rs232com.send_NUMERIC_KEY_2();
                            break;
                        case "NUMERIC 3":
                            rs232com.send_NUMERIC_KEY_3();
                            break;
                        case "NUMERIC 4":
                            rs232com.send_NUMERIC_KEY_4();
                            break;
                        case "NUMERIC 5":
                            rs232com.send_NUMERIC_KEY_5();
                            break;
                        case "NUMERIC 6":
                            rs232com.send_NUMERIC_KEY_6();
                            break;
                        case "NUMERIC 7":
                            rs232com.send_NUMERIC_KEY_7();
                            break;
                        case "NUMERIC 8":
                            rs232com.send_NUMERIC_KEY_8();
                            break;
                        case "NUMERIC 9":
                            rs232com.send_NUMERIC_KEY_9();
                            break;
                        case "ALL DISCS":
                            rs232com.send_ONE_ALL_DISCS();
                            break;
                        case "ANGLE":
                            rs232com.send_ANGLE();
                            break;
                        case "AUDIO":
                            rs232com.send_AUDIO();
                            break;
                        case "BLUE":
                            rs232com.send_Generic(ir_blue[0]);
                            break;
                        case "CLEAR":
                            rs232com.send_CLEAR();
                            break;
                        case "CURSOR DOWN":
                            rs232com.send_CURSOR_DOWN();
                            break;
                        case "CURSOR ENTER":
                            rs232com.send_ENTER();
                            break;
                        case "CURSOR LEFT":
                            rs232com.send_CURSOR_LEFT();
                            break;
                        case "CURSOR RIGHT":
                            rs232com.send_CURSOR_RIGHT();
                            break;
                        case "CURSOR UP":
                            rs232com.send_CURSOR_UP();
                            break;
                        case "DIMMER":
                            rs232com.send_Generic(ir_dimmer[0]);
                            break;
                        case "DISC NEXT":
                            rs232com.send_DISK_PLUS();
                            break;
                        case "DISC PREVIOUS":
                            rs232com.send_DISK_MINUS();
                            break;
                        case "SKIP+":
                            rs232com.send_DISK_PLUS();
                            break;
                        case "SKIP-":
                            rs232com.send_DISK_MINUS();
                            break;
                        case "DISPLAY":
                            rs232com.send_Generic(ir_display[0]);
                            break;
                        case "ENTER":
                            rs232com.send_ENTER();
                            break;
                        case "GREEN":
                            rs232com.send_Generic(ir_green[0]);
                            break;
                        case "HOME":
                            rs232com.send_Generic(ir_home[0]);
                            break;
                        case "LOAD":
                            rs232com.send_Generic(ir_load[0]);
                            break;
                        case "NEXT TRACK":
                            rs232com.send_NEXT();
                            break;
                        case "OPEN":
                            rs232com.send_OPEN_SET(0);
                            break;
                        case "CLOSE":
                            rs232com.send_OPEN_SET(1);
                            break;
                        case "OPTION":
                            rs232com.send_Generic(ir_option[0]);
                            break;
                        case "PAUSE":
                            rs232com.send_PAUSE();
                            break;
                        case "PLAY":
                            rs232com.send_PLAY();
                            break;
                        case "POP UP MENU":
                            rs232com.send_TOP_MENU();
                            break;
                        case "POWER OFF":
                            rs232com.send_POWER_SET(0);
                            break;
                        case "POWER ON / OFF":
                            rs232com.send_POWER_SET(1);
                            break;
                        case "POWER ON":
                            rs232com.send_POWER_SET(1);
                            break;
                        case "PREV TRACK":
                            rs232com.send_PREVIOUS();
                            break;
                        case "RED":
                            rs232com.send_Generic(ir_red[0]);
                            break;
                        case "REPEAT":
                            rs232com.send_Generic(ir_repeat[0]);
                            break;
                        case "RETURN":
                            rs232com.send_RETURN();
                            break;
                        case "SCAN FORWARD":
                            rs232com.send_FWD_SCAN_SLOW();
                            break;
                        case "SCAN REVERSE":
                            rs232com.send_REV_SCAN_SLOW();
                            break;
                        case "SHUFFLE":
                            rs232com.send_Generic(ir_shuffle[0]);
                            break;
                        case "SUBTITLE":
                            rs232com.send_SUBTITLE();
                            break;
                        case "SLOW STEP FORWARD":
                            rs232com.send_Generic(ir_instantplay[0]);
                            break;
                        case "SLOW STEP REVERSE":
                            rs232com.send_Generic(ir_instantskip[0]);
                            break;
                        case "STOP":
                            rs232com.send_STOP();
                            break;
                        case "SUB TITLE":
                            rs232com.send_SUBTITLE();
                            break;
                        case "TEST":
                            rs232com.send_TEST();
                            break;
                        case "TIME":
                            rs232com.send_Generic(ir_time[0]);
                            break;
                        case "TOP MENU":
                            rs232com.send_TOP_MENU();
                            break;
                        case "YELLOW":
                            rs232com.send_Generic(ir_yellow[0]);
                            break;
                        default:
                            if (mchcmd == ("MOUNT"))
                            {
                                // Int32.Parse throws on a slot that is not a whole number; that
                                // lands in the catch below and is logged.
                                rs232com.send_DISC_DIRECT_SET(Int32.Parse(slotnumber), track, chapter, 0);
                            }
                            else if (mchcmd == ("UNMOUNT"))
                            {
                                rs232com.send_STOP();
                            }
                            else if (mchcmd == ("UNLOAD") | mchcmd == ("EJECT"))
                            {
                                rs232com.send_OPEN_SET(2);
                            }
                            else if (chgrType == this.rs232com.devCX777)
                            {
                                // These names apply only when chgrType equals devCX777, read from
                                // the class's own rs232com field because the local object of the
                                // same name hides it.
                                switch (mchcmd)
                                {
                                    case "TIME / TEXT":
                                        rs232com.send_Generic(ir_yellow[0]);
                                        break;
                                    case "INSTANT REPLAY":
                                        rs232com.send_Generic(ir_instantreplay[0]);
                                        break;
                                    case "INSTANT ADVANCE":
                                        rs232com.send_Generic(ir_instantadvance[0]);
                                        break;
                                    case "FOLDER":
                                        rs232com.send_FOLDER();
                                        break;
                                    case "PICTURE NAVI":
                                        rs232com.send_Generic(ir_currentpicture[0]);
                                        break;
                                }
                            }
                            break;
                    }
                }
                else
                {
                    throw new Exception("Cannot Open Port.");
                }
            }
            catch (Exception ex)
            {
                runlog.LogMsg("MCH Access Failed: " + ex.Message, true);
            }
        }

        /// <summary>
        /// Same command table as RunMCHCommand, sent through a CISIP object instead of the serial
        /// class; it serves devices whose names start with cx7kip, and portname carries their
        /// changerlist connect value.
        /// </summary>
        private void RunMCHCommandIP(byte chgrType, string slotnumber, int track, int chapter, string portname, int codeix, string[] sendcodes)
        {
            byte[] ir_blue = { 0x34 };
            byte[] ir_red = { 0x32 };
            byte[] ir_yellow = { 0x35 };
            byte[] ir_green = { 0x33 };
            byte[] ir_dimmer = { 0x2E };
            byte[] ir_display = { 0x23 };
            byte[] ir_home = { 0x30 };
            byte[] ir_load = { 0x2F };
            byte[] ir_option = { 0x31 };
            byte[] ir_repeat = { 0x33 };
            byte[] ir_shuffle = { 0x29 };
            byte[] ir_time = { 0x1D };
            byte[] ir_instantplay = { 0x26 };
            byte[] ir_instantskip = { 0x27 };
            byte[] ir_currentpicture = { 0x28 };
            byte[] ir_instantreplay = { 0x24 };
            byte[] ir_instantadvance = { 0x25 };

            CISIP rs232com = new CISIP();
            rs232com.changerDev = chgrType;
            rs232com.portname = portname;
            try
            {
                if (rs232com.init_sony())
                {
                    string mchcmd = sendcodes[codeix].ToUpper().Substring(4).Trim();
                    switch (mchcmd)
                    {
                        case "NUMERIC 0":
                            rs232com.send_NUMERIC_KEY_0();
                            break;
                        case "NUMERIC 1":
                            rs232com.send_NUMERIC_KEY_1();
                            break;
                        case "NUMERIC 2":
                            rs232com.send_NUMERIC_KEY_2();
                            break;
                        case "NUMERIC 3":
                            rs232com.send_NUMERIC_KEY_3();
                            break;
                        case "NUMERIC 4":
                            rs232com.send_NUMERIC_KEY_4();
                            break;
                        case "NUMERIC 5":
                            rs232com.send_NUMERIC_KEY_5();
                            break;
                        case "NUMERIC 6":
                            rs232com.send_NUMERIC_KEY_6();
                            break;
                        case "NUMERIC 7":
                            rs232com.send_NUMERIC_KEY_7();
                            break;
                        case "NUMERIC 8":
                            rs232com.send_NUMERIC_KEY_8();
                            break;
                        case "NUMERIC 9":
                            rs232com.send_NUMERIC_KEY_9();
                            break;
                        case "ALL DISCS":
                            rs232com.send_ONE_ALL_DISCS();
                            break;
                        case "ANGLE":
                            rs232com.send_ANGLE();
                            break;
                        case "AUDIO":
                            rs232com.send_AUDIO();
                            break;
                        case "BLUE":
                            rs232com.send_Generic(ir_blue[0]);
                            break;
                        case "CLEAR":
                            rs232com.send_CLEAR();
                            break;
                        case "CURSOR DOWN":
                            rs232com.send_CURSOR_DOWN();
                            break;
                        case "CURSOR ENTER":
                            rs232com.send_ENTER();
                            break;
                        case "CURSOR LEFT":
                            rs232com.send_CURSOR_LEFT();
                            break;
                        case "CURSOR RIGHT":
                            rs232com.send_CURSOR_RIGHT();
                            break;
                        case "CURSOR UP":
                            rs232com.send_CURSOR_UP();
                            break;
                        case "DIMMER":
                            rs232com.send_Generic(ir_dimmer[0]);
                            break;
                        case "DISC NEXT":
                            rs232com.send_DISK_PLUS();
                            break;
                        case "DISC PREVIOUS":
                            rs232com.send_DISK_MINUS();
                            break;
                        case "SKIP+":
                            rs232com.send_DISK_PLUS();
                            break;
                        case "SKIP-":
                            rs232com.send_DISK_MINUS();
                            break;
                        case "DISPLAY":
                            rs232com.send_Generic(ir_display[0]);
                            break;
                        case "ENTER":
                            rs232com.send_ENTER();
                            break;
                        case "GREEN":
                            rs232com.send_Generic(ir_green[0]);
                            break;
                        case "HOME":
                            rs232com.send_Generic(ir_home[0]);
                            break;
                        case "LOAD":
                            rs232com.send_Generic(ir_load[0]);
                            break;
                        case "NEXT TRACK":
                            rs232com.send_NEXT();
                            break;
                        case "OPEN":
                            rs232com.send_OPEN_SET(0);
                            break;
                        case "CLOSE":
                            rs232com.send_OPEN_SET(1);
                            break;
                        case "OPTION":
                            rs232com.send_Generic(ir_option[0]);
                            break;
                        case "PAUSE":
                            rs232com.send_PAUSE();
                            break;
                        case "PLAY":
                            rs232com.send_PLAY();
                            break;
                        case "POP UP MENU":
                            rs232com.send_TOP_MENU();
                            break;
                        case "POWER OFF":
                            rs232com.send_POWER_SET(0);
                            break;
                        case "POWER ON / OFF":
                            rs232com.send_POWER_SET(1);
                            break;
                        case "POWER ON":
                            rs232com.send_POWER_SET(1);
                            break;
                        case "PREV TRACK":
                            rs232com.send_PREVIOUS();
                            break;
                        case "RED":
                            rs232com.send_Generic(ir_red[0]);
                            break;
                        case "REPEAT":
                            rs232com.send_Generic(ir_repeat[0]);
                            break;
                        case "RETURN":
                            rs232com.send_RETURN();
                            break;
                        case "SCAN FORWARD":
                            rs232com.send_FWD_SCAN_SLOW();
                            break;
                        case "SCAN REVERSE":
                            rs232com.send_REV_SCAN_SLOW();
                            break;
                        case "SHUFFLE":
                            rs232com.send_Generic(ir_shuffle[0]);
                            break;
                        case "SUBTITLE":
                            rs232com.send_SUBTITLE();
                            break;
                        case "SLOW STEP FORWARD":
                            rs232com.send_Generic(ir_instantplay[0]);
                            break;
                        case "SLOW STEP REVERSE":
                            rs232com.send_Generic(ir_instantskip[0]);
                            break;
                        case "STOP":
                            rs232com.send_STOP();
                            break;
                        case "SUB TITLE":
                            rs232com.send_SUBTITLE();
                            break;
                        case "TEST":
                            rs232com.send_TEST();
                            break;
                        case "TIME":
                            rs232com.send_Generic(ir_time[0]);
                            break;
                        case "TOP MENU":
                            rs232com.send_TOP_MENU();
                            break;
                        case "YELLOW":
                            rs232com.send_Generic(ir_yellow[0]);
                            break;
                        default:
                            if (mchcmd == ("MOUNT"))
                            {
                                rs232com.send_DISC_DIRECT_SET(Int32.Parse(slotnumber), track, chapter, 0);
                            }
                            else if (mchcmd == ("UNMOUNT"))
                            {
                                rs232com.send_STOP();
                            }
                            else if (mchcmd == ("UNLOAD") | mchcmd == ("EJECT"))
                            {
                                rs232com.send_OPEN_SET(2);
                            }
                            else if (chgrType == this.rs232com.devCX777)
                            {
                                switch (mchcmd)
                                {
                                    case "TIME / TEXT":
                                        rs232com.send_Generic(ir_yellow[0]);
                                        break;
                                    case "INSTANT REPLAY":
                                        rs232com.send_Generic(ir_instantreplay[0]);
                                        break;
                                    case "INSTANT ADVANCE":
                                        rs232com.send_Generic(ir_instantadvance[0]);
                                        break;
                                    case "FOLDER":
                                        rs232com.send_FOLDER();
                                        break;
                                    case "PICTURE NAVI":
                                        rs232com.send_Generic(ir_currentpicture[0]);
                                        break;
                                }
                            }
                            break;
                    }
                }
                else
                {
                    throw new Exception("Cannot Open Port.");
                }
            }
            catch (Exception ex)
            {
                runlog.LogMsg("MCH Access Failed: " + ex.Message, true);
            }
        }

        private void RunMCHCommandOld(byte chgrType, string portname, int codeix, string[] sendcodes)
        {
            MelvoVan.RS232Comm rs232com = new MelvoVan.RS232Comm();
            rs232com.changerDev = chgrType;
            rs232com.portname = portname;
            try
            {
                if (this.rs232com.init_sony())
                {
                    switch (sendcodes[codeix].ToUpper().Substring(4).Trim())
                    {
                        case "NUMERIC 0":
                            break;
                        case "NUMERIC 1":
                            break;
                        case "NUMERIC 2":
                            break;
                        case "NUMERIC 3":
                            break;
                        case "NUMERIC 4":
                            break;
                        case "NUMERIC 5":
                            break;
                        case "NUMERIC 6":
                            break;
                        case "NUMERIC 7":
                            break;
                        case "NUMERIC 8":
                            break;
                        case "NUMERIC 9":
                            break;
                        case "ALL DISCS":
                            break;
                        case "ANGLE":
                            break;
                        case "AUDIO":
                            break;
                        case "BLUE":
                            break;
                        case "CLEAR":
                            break;
                        case "CURSOR DOWN":
                            break;
                        case "CURSOR ENTER":
                            break;
                        case "CURSOR LEFT":
                            break;
                        case "CURSOR RIGHT":
                            break;
                        case "CURSOR UP":
                            break;
                        case "DIMMER":
                            break;
                        case "DISC NEXT":
                            break;
                        case "DISC PREVIOUS":
                            break;
                        case "DISPLAY":
                            break;
                        case "ENTER":
                            break;
                        case "FUNCTION":
                            break;
                        case "GREEN":
                            break;
                        case "HOME":
                            break;
                        case "INSTANT ADVANCE":
                            break;
                        case "INSTANT REPLAY":
                            break;
                        case "LOAD":
                            break;
                        case "NEXT TRACK":
                            break;
                        case "OPEN / CLOSE":
                            break;
                        case "OPTIONS":
                            break;
                        case "PAUSE":
                            break;
                        case "PLAY MODE":
                            break;
                        case "PLAY":
                            break;
                        case "POP UP MENU":
                            break;
                        case "POWER OFF":
                            break;
                        case "POWER ON / OFF":
                            break;
                        case "POWER ON":
                            break;
                        case "PREV TRACK":
                            break;
                        case "RED":
                            break;
                        case "RENTAL SLOT":
                            break;
                        case "REPEAT":
                            break;
                        case "RETURN":
                            break;
                        case "SCAN FORWARD":
                            break;
                        case "SCAN REVERSE":
                            break;
                        case "SHUFFLE":
                            break;
                        case "SLOW STEP FORWARD":
                            break;
                        case "SLOW STEP REVERSE":
                            break;
                        case "SOUND MODE":
                            break;
                        case "STOP":
                            break;
                        case "SUB TITLE":
                            break;
                        case "TIME":
                            break;
                        case "TOP MENU":
                            break;
                        case "VIDEO FORMAT":
                            break;
                        case "YELLOW":
                            break;
                        default:
                            if (sendcodes[codeix].ToLower().Substring(4).Trim() == ("mount"))
                            {
                            }
                            else if (sendcodes[codeix].ToLower().Substring(4).Trim() == ("unmount"))
                            {
                            }
                            else if (sendcodes[codeix].ToLower().Substring(4).Trim() == ("unload") | sendcodes[codeix].ToLower().Substring(4).Trim() == ("eject"))
                            {
                            }
                            else if (chgrType == this.rs232com.devCX777)
                            {
                                switch (sendcodes[codeix].ToLower().Substring(4).Trim())
                                {
                                    case "SACD":
                                        break;
                                    case "SACD/CD":
                                        break;
                                    case "Video Control":
                                        break;
                                    case "Time/Text":
                                        break;
                                    case "InstantReplay":
                                        break;
                                    case "InstantSearch":
                                        break;
                                    case "Picture Memory":
                                        break;
                                    case "PictureNavi":
                                        break;
                                }
                            }
                            break;
                    }
                }
                else
                {
                    throw new Exception("Cannot Open Port.");
                }
            }
            catch (Exception ex)
            {
                runlog.LogMsg("MCH Access Failed: " + ex.Message, true);
            }
        }

        /// <summary>
        /// Replaces %name% placeholders in str, case-sensitively, so %Title% is left alone. The
        /// shared state (unit name, alternate IR path, zone, last reply, device, serial, connect,
        /// track, chapter, server, IR code, server IP and port) is always available; in plugin mode
        /// the profile in dvdid and the disc at zero-based index disc add title, media, disc,
        /// notes, overview, edition and file-path values, most wrapped in double quotes.
        /// Placeholders with no value in the current mode stay as written.
        /// </summary>
        private static void SubstituteVars(ref string str, IDVDInfo dvdid, int disc, bool PluginMode)
        {
            str = str.Replace("%unitname%", Controller.unitname);
            str = str.Replace("%altirpath%", altIRPath);
            str = str.Replace("%usbzone%", usbZone);
            str = str.Replace("%ipresponse%", ipresponse);
            str = str.Replace("%device%", device).Replace("%serial%", devserial).Replace("%connect%", connect);
            str = str.Replace("%track%", track.ToString()).Replace("%chapter%", chapter.ToString());
            str = str.Replace("%server%", server).Replace("%irc%", ircCodes);
            str = str.Replace("%serverip%", ipAddress).Replace("%serverport%", savedPort.ToString());
            // Outside plugin mode %slot% comes from the shared slotnumber; inside it, the value
            // comes from the disc record instead.
            if (!PluginMode)
            {
                str = str.Replace("%slot%", slotnumber);
            }
            else
            {
                String descSideA = "", descSideB = "", labelSideA = "", labelSideB = "", discIDA = "", discIDB = "";
                bool isA = false, isB = false;
                String location = "", slot = "";

                bool isHDDVD = false;
                bool isBluray = false;
                bool isDVD = false;
                string customMediaType = "";
                string strmediaType = "";
                dvdid.GetCustomMediaType(out customMediaType);
                dvdid.GetMediaTypes(out isDVD, out isHDDVD, out isBluray);
                // Media type name from the format flags, tested in this order: isDVD with isHDDVD
                // gives HDCombo, isDVD with isBluray BDCombo, then DVD, BluRay and HDDVD alone; no
                // flag leaves it empty.
                if (isDVD & isHDDVD)
                { strmediaType = "HDCombo"; }
                else if (isDVD & isBluray)
                { strmediaType = "BDCombo"; }
                else if (isDVD)
                { strmediaType = "DVD"; }
                else if (isBluray)
                { strmediaType = "BluRay"; }
                else if (isHDDVD)
                { strmediaType = "HDDVD"; }

                if (disc >= 0 && disc < dvdid.GetDiscCount())
                {
                    dvdid.GetDiscByIndex(disc, out descSideA, out descSideB, out labelSideA, out labelSideB, out discIDA, out discIDB, out isA, out isB, out location, out slot);
                    if (location == null) location = "";
                    // A disc with no slot text substitutes "0" and leaves the shared slotnumber
                    // alone; otherwise the disc's slot becomes the shared slotnumber that later
                    // MCH] and VGP] commands use. A disc index outside the disc count skips all
                    // per-disc placeholders.
                    if (slot == null) { slot = "0"; } else
                    { slotnumber = slot; }
                    str = str.Replace("%slot%", slot);
                    // %disc% is one-based, so disc index 0 gives "1"; the side B description
                    // placeholder is %descriptiondSideB%, exactly as spelled here.
                    str = str.Replace("%location%", "\"" + location + "\"").Replace("%disc%", (1 + disc).ToString());
                    str = str.Replace("%descriptionSideA%", "\"" + descSideA + "\"").Replace("%descriptiondSideB%", "\"" + descSideB + "\"");
                    str = str.Replace("%labelSideA%", "\"" + labelSideA + "\"").Replace("%labelSideB%", "\"" + labelSideB + "\"");
                    str = str.Replace("%discIDSideA%", "\"" + discIDA + "\"").Replace("%discIDSideB%", "\"" + discIDB + "\"");
                }
                str = str.Replace("%title%", "\"" + dvdid.GetTitle() + "\"").Replace("%sortTitle%", "\"" + dvdid.GetSortTitle() + "\"");
                str = str.Replace("%customMediaType%", "\"" + customMediaType + "\"").Replace("%mediaType%", "\"" + strmediaType + "\"");
                str = str.Replace("%profileID%", dvdid.GetProfileID()).Replace("%collection#%", dvdid.GetCollectionNumber());

                string notes = "";
                try
                {
                    notes = dvdid.GetNotes() ?? "";
                }
                catch
                {
                    notes = "";
                }

                string overview = "";
                try
                {
                    overview = dvdid.GetOverview() ?? "";
                    // Removes one-character tags such as <b> and </i>, repeating until none
                    // remain, so "<b>Bold</b> text" becomes "Bold text"; longer tags such as <br>
                    // stay.
                    var regex1 = new System.Text.RegularExpressions.Regex(@"<.>");
                    while (regex1.IsMatch(overview))
                        overview = regex1.Replace(overview, "");
                    regex1 = new System.Text.RegularExpressions.Regex(@"</.>");
                    while (regex1.IsMatch(overview))
                        overview = regex1.Replace(overview, "");
                }
                catch
                { overview = ""; }

                string edition = "";
                try
                {
                    edition = dvdid.GetEdition() ?? "";
                }
                catch
                {
                    edition = "";
                }

                // disc and notes are passed by reference, and %notes% below uses notes as it
                // stands after this call.
                string filepath = Methods.GetFilePath(ref disc, ref notes);

                str = str.Replace("%filepath%", "\"" + filepath + "\"");
                str = str.Replace("%notes%", "\"" + notes + "\"");
                str = str.Replace("%overview%", "\"" + overview + "\"");
                str = str.Replace("%edition%", "\"" + edition + "\"");

                // Positional placeholders apply only when the disc location starts with play,
                // rs232 or usbirt, in any case; they need a disc inside the disc count, because
                // location is "" otherwise.
                if (location != null)
                {
                    if (location.ToLower().IndexOf("play") == 0 | location.ToLower().IndexOf("rs232") == 0 | location.ToLower().IndexOf("usbirt") == 0)
                    {
                        config.Reload();
                        string title = "";
                        try
                        {
                            // The title for %5 follows config.Play5Value: "Disc Label - SideA",
                            // "Disc ID - SideA", "Sort Title" or "Title"; any other value leaves
                            // it empty.
                            if (config.Play5Value == "Disc Label - SideA")
                                title = labelSideA ?? "";
                        }
                        catch (Exception)
                        {
                            title = dvdid.GetTitle();
                        }

                        try
                        {
                            if (config.Play5Value == "Disc ID - SideA")
                                title = discIDA ?? "";
                        }
                        catch (Exception)
                        {
                            title = dvdid.GetTitle();
                        }

                        if (config.Play5Value == "Sort Title")
                        {
                            title = dvdid.GetSortTitle();
                        }
                        else if (config.Play5Value == "Title")
                        { title = dvdid.GetTitle(); }

                        try
                        {
                            slot = slot ?? "";
                        }
                        catch
                        {
                            slot = "";
                        }
                        // Normalises the slot to a plain number, e.g. " 07" becomes "7" and an
                        // empty slot "0".
                        int i = Convert.ToInt32("0" + slot.Trim());
                        slot = Convert.ToString(i);

                        string collid = slot;
                        // collid is the slot when config.PlayValue is set, otherwise the
                        // collection number.
                        if (!config.PlayValue) collid = dvdid.GetCollectionNumber() ?? "";

                        // Index map: 1 side A description, 2 profile ID, 3 one-based disc number,
                        // 4 collid, 5 title, 6 file path, 7 media type, then the location's
                        // space-separated words from 8, the first of which is the play, rs232 or
                        // usbirt word itself.
                        ArrayList playstr = new ArrayList();
                        playstr.AddRange(new String[]{"",descSideA,dvdid.GetProfileID(),
                                                      (disc + 1).ToString(), collid, title, filepath, 
                                                      strmediaType });
                        playstr.AddRange(location.Trim().Split(' '));

                        // %1 and %5 to %7 are quoted, %2 to %4 are not. The location words after
                        // its keyword map to %8 upward, so location "play 3 x" makes %8 "3" and %9
                        // "x".
                        for (int i1 = 1; i1 < 8; i1++)
                        {
                            if (i1 < 2 | i1 > 4)
                                str = str.Replace("%" + i1.ToString(), "\"" + (string)playstr[i1] + "\"");
                            else
                                str = str.Replace("%" + i1.ToString(), (string)playstr[i1]);
                        }
                        for (int i1 = 9; i1 < playstr.Count; i1++)
                        {
                            str = str.Replace("%" + (i1-1).ToString(), (string)playstr[i1]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same expansion for text gathered between RON] and ROF], using %r-prefixed names such as
        /// %rtitle% and %rslot%. Unlike SubstituteVars, overview tags are not stripped, there are
        /// no positional %1-style values, and with a disc in range the shared slotnumber is always
        /// set, to "0" when the disc has no slot.
        /// </summary>
        private static void rSubstituteVars(ref string str, IDVDInfo dvdid, int disc, bool PluginMode)
        {
            str = str.Replace("%runitname%", Controller.unitname);
            str = str.Replace("%raltirpath%", altIRPath);
            str = str.Replace("%rusbzone%", usbZone);
            str = str.Replace("%ripresponse%", ipresponse);
            str = str.Replace("%rdevice%", device).Replace("%rserial%", devserial).Replace("%rconnect%", connect);
            str = str.Replace("%rtrack%", track.ToString()).Replace("%rchapter%", chapter.ToString());
            str = str.Replace("%rserver%", server).Replace("%rirc%", ircCodes);
            str = str.Replace("%rserverip%", ipAddress).Replace("%rserverport%", savedPort.ToString());
            if (!PluginMode)
            {
                str = str.Replace("%rslot%", slotnumber);
            }
            else
            {
                String descSideA = "", descSideB = "", labelSideA = "", labelSideB = "", discIDA = "", discIDB = "";
                bool isA = false, isB = false;
                String location = "", slot = "";

                bool isHDDVD = false;
                bool isBluray = false;
                bool isDVD = false;
                string customMediaType = "";
                string strmediaType = "";
                dvdid.GetCustomMediaType(out customMediaType);
                dvdid.GetMediaTypes(out isDVD, out isHDDVD, out isBluray);
                if (isDVD & isHDDVD)
                { strmediaType = "HDCombo"; }
                else if (isDVD & isBluray)
                { strmediaType = "BDCombo"; }
                else if (isDVD)
                { strmediaType = "DVD"; }
                else if (isBluray)
                { strmediaType = "BluRay"; }
                else if (isHDDVD)
                { strmediaType = "HDDVD"; }

                if (disc >= 0 && disc < dvdid.GetDiscCount())
                {
                    dvdid.GetDiscByIndex(disc, out descSideA, out descSideB, out labelSideA, out labelSideB, out discIDA, out discIDB, out isA, out isB, out location, out slot);
                    if (slot == null) slot = "0";
                    if (location == null) location = "";
                    str = str.Replace("%rslot%", slot);
                    slotnumber = slot;
                    str = str.Replace("%rlocation%", "\"" + location + "\"").Replace("%rdisc%", (1 + disc).ToString());
                    str = str.Replace("%rdescriptionSideA%", "\"" + descSideA + "\"").Replace("%rdescriptiondSideB%", "\"" + descSideB + "\"");
                    str = str.Replace("%rlabelSideA%", "\"" + labelSideA + "\"").Replace("%rlabelSideB%", "\"" + labelSideB + "\"");
                    str = str.Replace("%rdiscIDSideA%", "\"" + discIDA + "\"").Replace("%rdiscIDSideB%", "\"" + discIDB + "\"");
                }
                str = str.Replace("%rtitle%", "\"" + dvdid.GetTitle() + "\"").Replace("%rsortTitle%", "\"" + dvdid.GetSortTitle() + "\"");
                str = str.Replace("%rcustomMediaType%", "\"" + customMediaType + "\"").Replace("%rmediaType%", "\"" + strmediaType + "\"");
                str = str.Replace("%rprofileID%", dvdid.GetProfileID()).Replace("%rcollection#%", dvdid.GetCollectionNumber());

                string notes = "";
                try
                {
                    notes = dvdid.GetNotes() ?? "";
                }
                catch
                {
                    notes = "";
                }

                string overview = "";
                try
                { overview = dvdid.GetOverview() ?? ""; }
                catch
                { overview = ""; }

                string edition = "";
                try
                { edition = dvdid.GetEdition() ?? ""; }
                catch
                { edition = ""; }

                string filepath = Methods.GetFilePath(ref disc, ref notes);

                str = str.Replace("%rfilepath%", "\"" + filepath + "\"");
                str = str.Replace("%rnotes%", "\"" + notes + "\"");
                str = str.Replace("%roverview%", "\"" + overview + "\"");
                str = str.Replace("%redition%", "\"" + edition + "\"");
            }
        }

        /// <summary>
        /// Shared Tick handler for the MSG] and VGP info timers: stops the timer that fired and
        /// closes the dialog currently held in showmsg.
        /// </summary>
        private void nbtimer_Tick(object sender, EventArgs e)
        {
            System.Windows.Forms.Timer t = (System.Windows.Forms.Timer)sender;
            t.Stop();
            showmsg.Close();
        }

        /// <summary>
        /// Delegates to Methods.GetAutomation with the same by-reference arguments.
        /// </summary>
        public static string GetAutomation(ref int disc, ref string notes)
        {
            return Methods.GetAutomation(ref disc, ref notes);
        }

        /// <summary>
        /// Pulls the action script for disc index disc out of the notes text. Disc 0 first tries a
        /// bare &lt;action&gt;...&lt;/action&gt; block; if that yields nothing, and for every other
        /// disc, it looks for &lt;action name="discN"&gt; and then &lt;action disc=N"&gt;, N being
        /// disc + 1. The tag search is case-insensitive, the returned text keeps its case, and a
        /// body of 5 characters or fewer is ignored, so "[REM]" is dropped but "[PLY] 1" is kept.
        /// </summary>
        public static string GetAutomationOld(ref int disc, ref string notes)
        {
            string act = "<action name=\"disc" + (disc + 1).ToString() + "\">";
            string action = "";
            int sp1, e1, eof1;
            if (disc == 0)
            {
                sp1 = notes.ToLower().IndexOf("<action>");
                if (!(sp1 < 0))
                { 
                    e1 = notes.ToLower().IndexOf("</action>", sp1);
                    eof1 = "<action>".Length + sp1;
                    if (e1 > eof1 + 5)
                    {   action = notes.Substring(eof1, e1 - eof1); }
                }
            }
            // & binds tighter than |, so this reads as (disc 0 and nothing found yet) or any later
            // disc.
            if (disc == 0 & action == "" | disc > 0)
            {
                act = "<action name=\"disc" + (disc + 1).ToString() + "\">";
                sp1 = notes.ToLower().IndexOf(act);
                if (!(sp1 < 0))
                {
                    e1 = notes.ToLower().IndexOf("</action>", sp1);
                    eof1 = act.Length + sp1;
                    if (e1 > eof1 + 5) action = notes.Substring(eof1, e1 - eof1);
                }
                else
                {
                    act = "<action disc=" + (disc + 1).ToString() + "\">";
                    sp1 = notes.ToLower().IndexOf(act);
                    if (!(sp1 < 0))
                    {
                        e1 = notes.ToLower().IndexOf("</action>", sp1);
                        eof1 = act.Length + sp1;
                        if (e1 > eof1 + 5) action = notes.Substring(eof1, e1 - eof1);
                    }
                }
            }
            return action;
        }

    }
}
