/*
 * Runs a Windows Media Player-based plugin that connects to its host application through the
 * Valsafen plugin interfaces. Load stores the host API and registers for host events. It also
 * reads the host's version and the saved settings, picks a local IP address, and, once per
 * process, starts the automation engine, a firewall rule and a listening server. RebuildMenu
 * registers the host menu items from the current settings, the edition and whether the database is
 * remote, and hosts the player form in a floating host window. Menu tokens are shared state: an
 * empty string means "not registered". UnregisterMenuItem keeps that rule, so Unload and repeated
 * rebuilds can clear them safely.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

using System.Windows.Forms;
using System.IO;

using Microsoft.VisualBasic;
using Microsoft.Win32;

using WMPLib;
using NetFwTypeLib;           // For editing the firewall features

using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Runtime.InteropServices.ComTypes;
using System.Net;

namespace LoadDVD
{
    [System.Runtime.InteropServices.Guid("2C35B077-35C2-4441-A071-344AA65A6761"),
    System.Runtime.InteropServices.ComVisible(true)]
    public partial class LoadDVD : Valsafen.DVDProfilerPlugin.IDVDProfilerPlugin,Valsafen.DVDProfilerPlugin.IDVDProfilerPluginInfo 
    {
        internal Valsafen.DVDProfilerPlugin.IDVDInfo dvdidEdit;
        /// <summary>
        /// Replaced with a fresh instance in Load. RebuildMenu recreates it again if it has been
        /// disposed before reparenting it.
        /// </summary>
        internal Player player = new Player();
        /// <summary>
        /// Static, so one floating host window is shared by every instance. RebuildMenu creates it
        /// and Unload closes it.
        /// </summary>
        internal static Valsafen.DVDProfilerPlugin.IDVDProfilerPluginHostWindow HostWin;
        internal int[] bounds = new int[4];
        internal int SaveEvent = 0;
        /// <summary>
        /// Static, and set in Load to a new empty playlist created through the player's media
        /// control.
        /// </summary>
        internal static IWMPPlaylist savedplaylist;
        internal int subDisc = 0;
        /// <summary>
        /// Only a starting value: Load overwrites it with the saved command port before using it
        /// for the firewall rule and the server.
        /// </summary>
        internal int extPort = 4747;
        internal System.Collections.SortedList discMenu = new System.Collections.SortedList();
        /// <summary>
        /// Starts as the loopback address. Load replaces it with a local address on the same subnet
        /// as a gateway, if one is found.
        /// </summary>
        internal System.Net.IPAddress extaddress = new System.Net.IPAddress(new byte[] { 127, 0, 0, 1 });
        internal static Valsafen.DVDProfilerPlugin.IDVDProfilerAPI DVDProfilerAPI;
        private System.Windows.Forms.WebBrowser webrowser = new System.Windows.Forms.WebBrowser();
        private System.Collections.ArrayList urllist = new System.Collections.ArrayList();
        private avdConfig avconfig = new avdConfig();
        private avDashBoard.IP ipserver = new avDashBoard.IP();
        /// <summary>
        /// Static, and holds the profile the host was displaying when Load ran.
        /// </summary>
        internal static Valsafen.DVDProfilerPlugin.IDVDInfo dvdid;

        internal string DescriptionSideA = "";
        internal string DescriptionSideB = "";
        internal string LabelSideA = "";
        internal string LabelSideB = "";
        internal string DiscIDSideA = "";
        internal string DiscIDSideB = "";
        internal bool DualLayeredSideA = false;
        internal bool DualLayeredSideB = false;
        internal string Location = "";
        internal string location = "";
        internal string Slot = "";
        internal string chgrnum = "";
        internal string notes = "";
        internal string LoadDVDDescription = "";

        internal int discs = 0;
        internal int disc = 0;
        internal int ec = 0;
        internal int winec = 0;
        internal int loadpasses = 0;
        internal int iSlot = 0;
        internal int ichgrnum = 0;
        internal int ifile = 0;
        internal int icoll = 0;
        internal bool NoProfileOrDisc = false;
        internal int DefinedDiscs = 0;
        internal string ToolBarToken = "";
        internal string profileid = "";
        internal int DiscIndex = 0;


        [DllImport("user32.dll")]
        public static extern int SetParent(IntPtr child, IntPtr parent);
        private IntPtr hwin = System.IntPtr.Zero;

        // DVDProfiler Version Check Flags
        internal static bool Profiler31 = false;
        /// <summary>
        /// Set in Load by comparing the host executable's product major and minor version. At most
        /// one of these flags is true, and a host version outside 3.1/3.5/3.6/3.8 leaves all of
        /// them false.
        /// </summary>
        internal static bool Profiler35 = false;
        internal static bool Profiler36 = false;
        internal static bool Profiler38 = false;
        /// <summary>
        /// Filled from the host API near the end of Load, so these stay empty or zero if an earlier
        /// step throws.
        /// </summary>
        internal static string ProfilerVersion = "";
        internal static int ProfilerBuild = 0;




        private Autoslot AutoSlot = new Autoslot();		
		
		// FindWindow.
        [DllImport("user32.dll")]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
		[DllImport("user32.dll")]
		private static extern bool CloseWindow(IntPtr hWnd);
        private const int GA_PARENT = 1;
        private const int GA_ROOT = 2;
        private const int GA_ROOTOWNER = 3;
        
        public void ClosePlayer()
        {
            try
            {
            }
            catch { }
        }
        /// <summary>
        /// The constant nChars can be used above its own declaration because constants are resolved
        /// at compile time, so the builder starts with a capacity of 256.
        /// </summary>
        private StringBuilder buff = new StringBuilder(nChars);
        private const int nChars = 256;
        private string pastprofile = "";

        /// <summary>
        /// Filled in Load from a three-column map file in the c.mcpath folder.
        /// </summary>
        private ListView VAIOlist = new ListView();
        /// <summary>
        /// Resolved once, when the plugin object is constructed, to the current user's Documents
        /// folder.
        /// </summary>
        private string myDocuments = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private v v = new v();

        private Settings config = new Settings();

        string DVDsNotFound = "";

        private UsbcdIO usbcdio = new UsbcdIO();
        private string EventException = "";

        // ToolBar Menu Items
        internal string PlayBarHintTitle = "Play/Retrieve Disc";
        /// <summary>
        /// Tooltip text for the play toolbar entry. The embedded line breaks are kept as shown.
        /// </summary>
        internal string PlayBarHintContent = "Load the selected disc from a changer and / or a file location.\r\n" +
                                             "\r\n Several changer models( via firewire, USB, RS232 or IR) are supported. \r\n";




		/// <summary>
		/// Turns off script error dialogs for the hidden browser, which is never placed on a
		/// visible form.
		/// </summary>
		public LoadDVD()
        {
            webrowser.ScriptErrorsSuppressed = true;
  
			
        }
        /// <summary>
        /// The host calls this once after constructing the plugin. Every step runs inside one outer
        /// try, so the first uncaught exception skips all the later steps and shows only the
        /// generic notification at the end.
        /// </summary>
        public void Load(Valsafen.DVDProfilerPlugin.IDVDProfilerAPI DVDProAPI)
        {
            // The handler lives from Load to Unload, so a normal exit after Unload shows no box.
            System.AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            // The engine receives the API before InitAutomation runs below, so it can call the
            // host during initialisation.
            avEngine.DVDPAPI = DVDProAPI;
            player = new Player();
            DVDProfilerAPI = DVDProAPI;
            try
            {
                string filename;
                string gameID;
                // clientofShared is set from the host's database information. RebuildMenu later
                // reads it to leave out the import and clear menu items for a remote database.
                DVDProfilerAPI.GetCurrentDatabaseInformation(out filename, out clientofShared, out gameID);
                // Event registrations are inside the try. If one fails, every later step of Load
                // is skipped, including starting the server.
                DVDProfilerAPI.RegisterForEvent(806);
                if (clientofShared) DVDProAPI.ShowNotification("LoadDVD Features adjusted due to Remote Database.", "Alert");
                

                DVDProfilerAPI.RegisterForEvent(300);
                DVDProfilerAPI.RegisterForEvent(206);
                DVDProfilerAPI.RegisterForEvent(400);
                DVDProfilerAPI.RegisterForEvent(101);
                DVDProfilerAPI.RegisterForEvent(203);
                DVDProfilerAPI.RegisterForEvent(200);
                DVDProfilerAPI.RegisterForEvent(0);
                DVDProfilerAPI.RegisterForEvent(301);

                string[] tokeniz = new string[3];
                int tokens;
                // The map file is read from the c.mcpath folder into VAIOlist as three columns.
                // tokens receives a count that is not used here.
                string sp = c.mcpath + "VGPXL1BMap.txt";
                Methods.GetListView(sp, ref VAIOlist, 3, out tokens);

                // The notes are captured once, from the profile displayed at load time.
                dvdid = DVDProfilerAPI.GetDisplayedDVD();
                notes = dvdid.GetNotes();

                savedplaylist = player.axWindowsMediaPlayer1.newPlaylist("","");

                disc = 0;
                // Application.ExecutablePath is the host's executable, not this library's, so
                // these flags describe the host. For example, version 3.5.x sets only Profiler35.
                FileVersionInfo profileVersion = FileVersionInfo.GetVersionInfo(Application.ExecutablePath);
                Profiler31 = profileVersion.ProductMajorPart == 3 & profileVersion.ProductMinorPart == 1;
                Profiler35 = profileVersion.ProductMajorPart == 3 & profileVersion.ProductMinorPart == 5;
                Profiler36 = profileVersion.ProductMajorPart == 3 & profileVersion.ProductMinorPart == 6;
                Profiler38 = profileVersion.ProductMajorPart == 3 & profileVersion.ProductMinorPart == 8;



                // Both settings objects must be reloaded before AutoOn and extPort are read,
                // because those values drive the menus, the firewall rule and the server port.
                config.Reload();
                avconfig.Reload();
                AutoOn = avconfig.AutoOn;
                extPort = config.cmdPort;

                // determine the default ip
                // convert the local address to an array of bytes
                // convert the default gateway to an array of bytes
                // assume the local and default gateway are similar. In addition, 
                // assume that first three bytes are the same on the local net
                try
                {
                    IPHostEntry p = Dns.GetHostEntry(Dns.GetHostName());
                    avDashBoard.IP.ipaddress = extaddress; // just getting some ip
                    // with an ethernet - wireless connection you can could have many GatewayAddresses
                    foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        foreach (GatewayIPAddressInformation g in n.GetIPProperties().GatewayAddresses)
                        {
                            byte[] gw = g.Address.GetAddressBytes();
                            foreach (IPAddress ip in p.AddressList)
                            {
                                byte[] bLocal = ip.GetAddressBytes();
                                // just match the first 3 bytes
                                if ((gw[0] == bLocal[0]) & (gw[1] == bLocal[1]) & (gw[2] == bLocal[2]))
                                {
                                    avDashBoard.IP.ipaddress = ip;
                                    extaddress = ip;
                                    // The break only leaves the innermost loop. The outer loops
                                    // keep going, so a match on a later gateway or interface
                                    // overwrites this one and the last match wins.
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A lookup failure is only reported; loading continues with whatever address
                    // was set before the exception.
                    DVDProAPI.ShowNotification("Error #1 Details:" + "\r\n" + DVDProAPI.GetLastError() + "\r\n" + ex.Message, "Error finding IP Address.");
                }
                // The static running flag limits engine start-up, the firewall rule and the server
                // to when no server is running yet, so they are not repeated while it still runs.
                if (!avDashBoard.IP.running)
                {
                    try
                    {
                        // An engine failure is caught on its own, so the firewall rule and the
                        // server are still attempted.
                        avengine = new avEngine();
                        avengine.InitAutomation();
                    }
                    catch (Exception ex)
                    {
                        DVDProAPI.ShowNotification("Error #2 Details:" + "\r\n" + DVDProAPI.GetLastError() + "\r\n" + ex.Message, "Error starting a/v Engine.");
                    }
                    try
                    {
                        //Windows XP and older Firewall Setup for Program.
                        NET_FW_SCOPE_ Scope = NET_FW_SCOPE_.NET_FW_SCOPE_LOCAL_SUBNET;
                        string appPath = Application.ExecutablePath;
                        // Only major version 5 and major version 6 of the NT line get a rule. Any
                        // other version skips this block and adds no rule.
                        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                        {
                            if (Environment.OSVersion.Version.Major == 5)
                            {
                                if (!WinXPAuthorizeProgram("LoadDVD Pro", appPath, extPort, Scope, NET_FW_IP_VERSION_.NET_FW_IP_VERSION_V4))
                                {
                                    DVDProfilerAPI.ShowNotification("Firewall port not set:" + extPort, "Warning");
                                }
                            }

                            //Windows 7 Firewall w/Port Number thru Program.
                            else if (Environment.OSVersion.Version.Major == 6)
                            {
                                if (!Win7AuthorizeProgram("LoadDVD Pro", appPath, extPort, Scope, NET_FW_IP_VERSION_.NET_FW_IP_VERSION_V4))
                                {
                                    DVDProfilerAPI.ShowNotification("Firewall port not set:" + extPort, "Warning");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        DVDProAPI.ShowNotification("Error #3 Details:" + "\r\n" + DVDProAPI.GetLastError() + "\r\n" + ex.Message, "Error adding port to firewall.");
                    }
                    // The server starts on extPort whether or not the firewall rule succeeded. It
                    // is stopped in Unload.
                    avDashBoard.IP.StartServer(extPort);
                }
                ProfilerVersion = DVDProfilerAPI.GetDVDProfilerVersion();
                ProfilerBuild = DVDProfilerAPI.GetDVDProfilerBuildNumber();
                
                // Forces the browser's window handle to be created so it can navigate without ever
                // being shown.
                webrowser.CreateControl();

                webrowser.AllowNavigation = true;
                // The menu is rebuilt here, with host window renewal, only when the host's "View
                // Plugins" window is found open.
                IntPtr hwin = FindWindow("TfrmPluginList", "View Plugins");
                if (hwin != System.IntPtr.Zero) RebuildMenu(true);
            }
            catch (System.Exception ex)
            {
                DVDProAPI.ShowNotification("Generic Error:" + "\r\n" + DVDProAPI.GetLastError() + "\r\n" + ex.Message, "Error: see details below.");
            }
        }

        /// <summary>
        /// While subscribed, this shows any unhandled exception from any thread in the host's
        /// AppDomain, not only exceptions from this plugin.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            MessageBox.Show("Please report this error in the Forum: " + e.ExceptionObject.ToString(), "LoadDVD Error#2");
        }
        /// <summary>
        /// The host window is closed and the handler removed before the try, so both always happen.
        /// The player is disposed after the try, so a failure while unregistering still disposes
        /// it.
        /// </summary>
        public void Unload()
        {
            if ( HostWin != null) HostWin.CloseWindow();
            // Removing a new delegate instance works because delegates compare equal by target and
            // method, so this detaches the handler added in Load.
            System.AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            try
            {
                // The server is stopped first, so automation commands stop arriving while the
                // menus are being torn down.
                avDashBoard.IP.StopServer();
                UnRegister(0);
                discMenuClear();
                UnregisterMenuItem(ref MenuTokenLoadPlayA);
                UnregisterMenuItem(ref MenuTokenLoadPlayB);
                UnregisterMenuItem(ref MenuPlayer);
                UnregisterMenuItem(ref MenuFile);
                UnregisterMenuItem(ref MenuMgr);
                UnregisterMenuItem(ref MenuNetflix);
                UnregisterMenuItem(ref MenuPList);
                UnregisterMenuItem(ref MenuAuto);
                UnregisterMenuItem(ref MenuAutoOn);
                UnregisterMenuItem(ref MenuLoad);
                UnregisterMenuItem(ref MenuRunClipAction);
                UnregisterMenuItem(ref MenuAddPath);
                UnregisterMenuItem(ref MenuDelPath);
                UnregisterMenuItem(ref MenuMultiDisc);
                // These items exist only for some editions and settings. An empty token means the
                // item was never registered.
                if (MenuMyLinksImport != "") UnregisterMenuItem(ref MenuMyLinksImport);
                if (MenuMyLinksExport != "") UnregisterMenuItem(ref MenuMyLinksExport);
                if (MenuMyLinksClear != "") UnregisterMenuItem(ref MenuMyLinksClear);
                if (MenuFilePathsCopy != "") UnregisterMenuItem(ref MenuFilePathsCopy);
                if (MenuMyLinksFlag != "") UnregisterMenuItem(ref MenuMyLinksFlag);
                if (MenuBulkImport != "") UnregisterMenuItem(ref MenuBulkImport);
                if (MenuOnlineFlag != "") UnregisterMenuItem(ref MenuOnlineFlag);
                if (MenuOnlineExport != "") UnregisterMenuItem(ref MenuOnlineExport);
            }
            catch (Exception ex)
            {
                DVDProfilerAPI.ShowNotification(ex.Message, "Non-Critical Error On Close");
            }
            player.Dispose();
        }
        /// <summary>
        /// ref lets the caller's token be reset to "", which makes repeated calls harmless.
        /// RebuildMenu relies on this to unregister before re-registering without creating
        /// duplicates.
        /// </summary>
        public void UnregisterMenuItem(ref string menuAid)
        {
            if (menuAid != "")
            {
                DVDProfilerAPI.UnregisterMenuItem(menuAid);
                menuAid = "";
            }
        }
        /// <summary>
        /// Tells the host which plugin API version this implementation follows.
        /// </summary>
        public int GetPluginAPIVersion()
        {
            return 4;
        }

        public string GetName()
        {
            return ProVersion ? "LoadDVD Pro" : "LoadDVD";
        }

        /// <summary>
        /// If reading the resource throws, the error is shown and the previous description,
        /// initially "", is returned.
        /// </summary>
        public string GetDescription()
        {
            try
            {
                LoadDVDDescription = ProVersion ? LoadDVDResources.LoadDVDProhtm : LoadDVDResources.LoadDVDhtm;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
            }
            return LoadDVDDescription;
        }
        public string GetAuthorName()
        {
            return "Sample Author";
        }

        public string GetAuthorWebsite()
        {
            return "http://www.plugin-author.example";
        }

        public int GetVersionMajor()
        {
            return 2;
        }

        public int GetVersionMinor()
        {
            return 70;
        }

        /// <summary>
        /// Each item is unregistered before it is registered, so calling this again replaces menu
        /// entries instead of duplicating them. The argument controls only whether the hosted
        /// player window is recreated and reparented.
        /// </summary>
        private void RebuildMenu(bool renewHostWin)
        {
       
        // New LoadDVDPro MyLinks Menu Items
            UnregisterMenuItem(ref MenuMyLinksFlag);
            MenuMyLinksFlag = DVDProfilerAPI.RegisterMenuItem(0, 0, "Online\\My Links", "Flag All MyLinks ...", c.cMyLinksFlag);
            DVDProfilerAPI.SetMenuGlyph(MenuMyLinksFlag, PBLarge, PBSmall, "Flag All MyLinks", "Flag all profiles that contain My Links entries.");

            UnregisterMenuItem(ref MenuOnlineFlag);
            MenuOnlineFlag = DVDProfilerAPI.RegisterMenuItem(0, 0, "Online\\Online Profile Links", "Flag Missing Online Links ...", c.cOnlineFlag);
            DVDProfilerAPI.SetMenuGlyph(MenuOnlineFlag, PBLarge, PBSmall, "Flag Missing Online Links", "Flag profiles that contain no Online Links.");

            UnregisterMenuItem(ref MenuMyLinksExport);
            MenuMyLinksExport = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools\\Link Tools", "Export Flagged MyLinks ...", c.cMyLinksExport);
            DVDProfilerAPI.SetMenuGlyph(MenuMyLinksExport, PBLarge, PBSmall, "Export Flagged MyLinks", "Create a CSV file containing My Links entries from flagged profiles.");

            UnregisterMenuItem(ref MenuOnlineExport);
            MenuOnlineExport = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools\\Link Tools", "Export Flagged Online Links ...", c.cOnlineExport);
            DVDProfilerAPI.SetMenuGlyph(MenuOnlineExport, PBLarge, PBSmall, "Export Flagged Online Links", "Create a CSV file containing Online entries from flagged profiles.");

            // For a remote database, the import, clear and bulk-import items are left out. The
            // export and flag items above are registered in every case.
            if (!clientofShared)
            {
                UnregisterMenuItem(ref MenuMyLinksImport);
                MenuMyLinksImport = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools\\Link Tools", "Import MyLinks ...", c.cMyLinksImport);
                DVDProfilerAPI.SetMenuGlyph(MenuMyLinksImport, PBLarge, PBSmall, "Import MyLinks", "Add My Links entries to profiles from a CSV file.");

                UnregisterMenuItem(ref MenuMyLinksClear);
                MenuMyLinksClear = DVDProfilerAPI.RegisterMenuItem(0, 0, "Online\\My Links", "Clear From Flagged ...", c.cMyLinksClear);
                DVDProfilerAPI.SetMenuGlyph(MenuMyLinksClear, PBLarge, PBSmall, "Clear My Links From Flagged", "Delete the My Links entries from flagged profiles.");

                if (ProVersion)
                {
                    if (MenuBulkImport != "") UnregisterMenuItem(ref MenuBulkImport);
                    MenuBulkImport = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools", "Import FilePaths", c.cBulkImport);
                    DVDProfilerAPI.SetMenuGlyph(MenuBulkImport, PBLarge, PBSmall, "Import FilePaths", "Add FilePaths to Notes from CSV File");
                }
            }

            // All four automation items are removed first and then re-added to match AutoOn. When
            // on, the menu shows "Turn Automation Off", "Run Clipboard Action" and the editor or
            // load item. When off, it shows only "Turn Automation On".
            UnregisterMenuItem(ref MenuAutoOn);
            UnregisterMenuItem(ref MenuRunClipAction);
            UnregisterMenuItem(ref MenuAuto);
            UnregisterMenuItem(ref MenuLoad);
            if (AutoOn)
            {
                MenuAutoOn = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools\\Automation", "Turn Automation Off", c.cAutoOnAid);
                DVDProfilerAPI.SetMenuGlyph(MenuAutoOn, PBLarge, PBSmall, "Stop Automation", "Stop Processing Automation Commands.");
                MenuRunClipAction = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools\\Automation", "Run Clipboard Action", c.cRunClipAid);
                DVDProfilerAPI.SetMenuGlyph(MenuRunClipAction, PBLarge, PBSmall, "Get Clipboard Automation", "Process Action Commands found in clipboard.");
            }
            else
            {
                MenuAutoOn = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools\\Automation", "Turn Automation On", c.cAutoOnAid);
                DVDProfilerAPI.SetMenuGlyph(MenuAutoOn, PBLarge, PBSmall, "Start Automation", "Start Processing Automation Commands.");
            }
            // The Pro edition gets the table editor, and other editions get the load-file item
            // instead.
            if (AutoOn)
            {
                if (ProVersion)
                {
                    MenuAuto = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools\\Automation", "Automation Editor", c.cAutoAid);
                    DVDProfilerAPI.SetMenuGlyph(MenuAuto, PBLarge, PBSmall, "Edit Automation Table", "Launch Automation Table Editor.");
                }
                else
                {
                    MenuLoad = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools\\Automation", "Load Automation File", c.cLoadAid);
                    DVDProfilerAPI.SetMenuGlyph(MenuLoad, PBLarge, PBSmall, "Switch Automation Tables", "Load a new previouly saved Automation Table.");
                }
            }
            int x = 0;

                // Every per-disc menu item is cleared here, and none is registered again in this
                // method.
                for (; x < MenuTokenLoadDiscs.Length; x++)
                {
                    UnregisterMenuItem(ref MenuTokenLoadDiscs[x]);
                }
            
            // When the saved settings turn the player off but its floating window still exists,
            // the host window is closed and the reference dropped.
            IntPtr hnd = FindWindow("TdxFloatForm", "Media Player");
            if (!config.UsePlayer & hnd != System.IntPtr.Zero)
            {
                HostWin.CloseWindow();
                HostWin = null;
            }
            // The hosted player and its related menus are handled only in the Pro edition.
            if (ProVersion)
            {
                hnd = FindWindow("TdxFloatForm", "Media Player");
                if (config.UsePlayer)
                {
                    if (renewHostWin)
                    {
                        // A new host window is created when none is held, or when one is held but
                        // its window can no longer be found, for example after it was closed.
                        if (HostWin == null)
                        {
                            HostWin = DVDProfilerAPI.CreateHostWindow("Media Player");
                        }
                        else if (hnd == System.IntPtr.Zero)
                        {
                            HostWin = DVDProfilerAPI.CreateHostWindow("Media Player");
                        }
                        // A disposed player is made anew and its load routine is rerun before it
                        // is reparented.
                        if (player.IsDisposed)
                        {
                            player = new Player();
                            player.Player_Load(new Object(), new EventArgs());
                        }
                        // Reparenting through the native handle embeds the player form inside the
                        // host's floating window before it is shown.
                        SetParent(player.Handle, (IntPtr)HostWin.GetWindowHandle());
                        player.HostWindow = HostWin;
                        HostWin.ShowWindow();
                    }

                    if(!config.mediaplayeronly)
                    {
                        // These items are registered only when their token is empty, so a rebuild
                        // keeps any that already exist.
                        if (MenuMgr == "")
                        {
                            MenuMgr = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools", "Reset Player", c.cMgrAid);
                            DVDProfilerAPI.SetMenuGlyph(MenuMgr, PBLarge, PBSmall, "Refresh Player", "Stop Player and reset hang condition.");
                        }
                        if (MenuFile == "")
                        {
                            MenuFile = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools", "Play Using File Associations", c.cFileAid);
                            DVDProfilerAPI.SetMenuGlyph(MenuFile, PBLarge, PBSmall, "Use Windows File Assocuation", "Stop Using Player to render media.");
                        }
                    }
                    // In hosted-player mode the option to switch to the hosted player is removed,
                    // the opposite of the else branch.
                    UnregisterMenuItem(ref MenuPlayer);
                    MenuPlayer = "";
                }
                else
                {
                    // With the player off, only the switch-to-player item remains, and the reset
                    // and file-association items are removed.
                    if(!config.mediaplayeronly)
                    {
                        if (MenuPlayer == "")
                        {
                            MenuPlayer = DVDProfilerAPI.RegisterMenuItem(0, 0, "Tools", "Play Using Hosted Player", c.cPlayerAid);
                            DVDProfilerAPI.SetMenuGlyph(MenuPlayer, PBLarge, PBSmall, "Use Player", "Stop Usimg Windows File Association.");
                        }
                    }

                    UnregisterMenuItem(ref MenuMgr);
                    MenuMgr = "";
                    UnregisterMenuItem(ref MenuFile);
                    MenuFile = "";
                }
                // Once the menu has been rebuilt, the playlist command is run as if its menu item
                // had been clicked.
                HandleMenuClick(c.cPListAid);
            }
        }
    }
}
