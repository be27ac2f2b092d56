using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs P13-P19: the automation engine, its tags and the TCP command server, through the plug-in
    /// as the host stand-in loads it. The devices are the stand-ins, which record what they are sent.
    /// </summary>
    public class AutomationTests
    {
        const string None = "100000000001", One = "100000000002", Three = "100000000003";
        // The IR codes of the test device "tv".
        const string Power = "0000 006d 0001 0001 0060 0018", Four = "0000 006d 0001 0001 0030 0018", Two = "0000 006d 0001 0001 0020 0018";

        // The tests' files, in a folder of their own: a file dialog lists the folder it opens.
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "AutomationTests");

        static AutomationTests()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            Directory.CreateDirectory(Folder);
        }

        static string Temp(string name) => Path.Combine(Folder, Guid.NewGuid().ToString("N") + name);

        /// <summary>The automation tables of the tests, in the file format of Load Automation File.</summary>
        static string Tables()
        {
            // The engine lower-cases a changer's connect value: the serial stand-in gets a lower-case name.
            string port = Path.Combine(Path.GetTempPath(), "automationtests-sony");
            Process.Start("ln", "-sfn " + SonyChanger.Port + " " + port).WaitForExit();
            return "<automation><actions><actionname>greet</actionname><commands>[SAY] greetings</commands></actions>"
                + "<devices><devicename>tv</devicename><caption>power</caption><ircodes>[IRC] " + Power + "</ircodes></devices>"
                + "<devices><devicename>tv</devicename><caption>4</caption><ircodes>" + Four + "</ircodes></devices>"
                + "<devices><devicename>tv</devicename><caption>2</caption><ircodes>" + Two + "</ircodes></devices>"
                + "<changerlist><servername>cx7kcom1</servername><connect>" + port + "</connect><serial /></changerlist>"
                + "<changerlist><servername>cx7kip2</servername><connect>127.0.0.1:" + SonyChanger.TcpPort + "</connect><serial /></changerlist>"
                + "<safelist><name>mark</name><program>/usr/bin/touch</program></safelist></automation>";
        }

        /// <summary>Loads the tables through Tools\Automation\Load Automation File.</summary>
        static void LoadTables(HostApi host)
        {
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(Folder, "tables")).FullName, "automation.xml");
            File.WriteAllText(file, Tables());
            host.Dialogs.Queue("file " + file);
            Assert.True(host.Click("Tools\\Automation", "Load Automation File"));
            Assert.True(File.Exists(LoadDVD.c.mcpath + "Automation.xml"));
        }

        /// <summary>A started host whose plug-in has the test tables as its own, displaying the profile.</summary>
        static HostApi Start(string profile)
        {
            HostApi host = LoadDVDTests.NewHost();
            File.WriteAllText(LoadDVD.c.mcpath + "Automation.xml", Tables());
            host.Start(new LoadDVD.LoadDVD());
            host.Select(profile);
            return host;
        }

        /// <summary>Runs the codes as the user does: on the clipboard, then Run Clipboard Action.</summary>
        static void Run(HostApi host, string codes)
        {
            Clipboard.SetText(codes);
            Assert.True(host.Click("Tools\\Automation", "Run Clipboard Action"));
        }

        /// <summary>Runs the codes through the plug-in's engine for the displayed profile; true on an error.</summary>
        static bool Engine(string codes, out string media)
        {
            LoadDVD.avEngine.PluginMode = true;
            return LoadDVD.LoadDVD.avengine.ProcessButtonCodes(codes, LoadDVD.LoadDVD.DVDProfilerAPI.GetDisplayedDVD(), 0, out media);
        }

        /// <summary>Sets the Location (and notes) of the one-disc profile's disc, displays it and clicks its play item.</summary>
        static void Play(HostApi host, string location, string notes = "")
        {
            XElement profile = host.Profile(One);
            profile.Element("Discs").Element("Disc").SetAttributeValue("Location", location);
            profile.SetElementValue("Notes", notes);
            host.Select(One);
            MenuEntry play = host.MenuItems.Single(m => m.Path == "DVD\\&Play/Retrieve Disc");
            host.Click(play.Path, play.Caption);
        }

        /// <summary>What a stand-in records from now on, in its file under STANDIN_RECORDS.</summary>
        static Func<string> Since(string file)
        {
            string dir = Environment.GetEnvironmentVariable("STANDIN_RECORDS");
            string path = Path.Combine(string.IsNullOrEmpty(dir) ? "/tmp/standins" : dir, file);
            // Read while the stand-ins may append.
            Func<string> all = () =>
            {
                if (!File.Exists(path)) return "";
                using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    return reader.ReadToEnd();
            };
            int start = all().Length;
            return () => all().Substring(start);
        }

        /// <summary>The texts of speech.log's lines ("N.wav voice TEXT").</summary>
        static string[] Spoken(string log) => log.Split('\n').Where(l => l != "").Select(l => l.Split(new[] { ' ' }, 3)[2]).ToArray();

        /// <summary>Pumps the host's UI thread until the condition holds, for at most ten seconds.</summary>
        static bool Until(Func<bool> condition)
        {
            for (Stopwatch watch = Stopwatch.StartNew(); watch.ElapsedMilliseconds < 10000; Thread.Sleep(20))
            {
                Application.DoEvents();
                if (condition()) return true;
            }
            return false;
        }

        /// <summary>
        /// Restarts the command server on cmdPort at loopback: Load binds it to a LAN address when one
        /// shares a gateway's subnet, and tests talk only to 127.0.0.1.
        /// </summary>
        static int Serve()
        {
            int port = new LoadDVD.Settings().cmdPort;
            avDashBoard.IP.ipaddress = IPAddress.Loopback;
            avDashBoard.IP.StartServer(port);
            return port;
        }

        /// <summary>Sends a line (nothing for null) to the server and returns its reply; the server calls the host on the UI thread, which is pumped meanwhile.</summary>
        static string Ask(int port, string line)
        {
            Task<string> reply = Task.Run(() =>
            {
                using (TcpClient client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 5000 })
                {
                    NetworkStream stream = client.GetStream();
                    if (line != null) new StreamWriter(stream) { AutoFlush = true }.WriteLine(line);
                    StreamReader reader = new StreamReader(stream);
                    string answer = reader.ReadLine();
                    // The server closes the connection once it has answered.
                    Assert.Null(reader.ReadLine());
                    return answer;
                }
            });
            Assert.True(Until(() => reply.IsCompleted));
            return reply.Result;
        }

        [Fact]
        public void P13_PlayRunsTheDiscsCodesNotesActionOrNamedAction()
        {
            HostApi host = Start(One);
            Func<string> speech = Since("speech.log");
            string shown = null;
            // The [MSG] box closes itself after five seconds; here the user reads and closes it.
            System.Windows.Forms.Timer reader = new System.Windows.Forms.Timer { Interval = 100 };
            reader.Tick += (s, e) =>
            {
                foreach (LoadDVD.notify box in Application.OpenForms.OfType<LoadDVD.notify>().Where(f => f.Visible).ToList())
                {
                    shown = box.notification.Text;
                    box.Close();
                }
            };
            reader.Start();
            try
            {
                Play(host, "[SAY] hello[DLY] 100[MSG] done");
                Assert.Equal("done", shown);
                Play(host, "action", "<action disc=1>[SAY] from the notes</action>");
                Play(host, "greet");
                Assert.Equal(new[] { "hello", "from the notes", "greetings" }, Spoken(speech()));
                // A [PLY] file is the codes' result, which Play hands to PlayMedia; not from My Tools.
                string file = Temp(".mkv");
                File.WriteAllText(file, "");
                Engine("[PLY] " + file, out string media);
                Assert.Equal(file, media);
                Engine("[SYS] frommytools[PLY] " + file, out media);
                Assert.Equal("", media);
            }
            finally
            {
                reader.Dispose();
                host.Quit();
            }
        }

        [Fact]
        public void P14_SelectingAnAutomationProfileRunsItsCodes()
        {
            HostApi host = LoadDVDTests.Start(out LoadDVD.LoadDVD plugin);
            Func<string> speech = Since("speech.log");
            try
            {
                XElement profile = host.Profile(One);
                profile.SetElementValue("CustomMediaType", "Automation");
                profile.Element("Discs").Element("Disc").SetAttributeValue("Location", "[SAY] automated");
                host.Select(One);
                Assert.Equal(new[] { "automated" }, Spoken(speech()));
                // A disc number past the profile's discs (the third disc's file item, cancelled) plays its first.
                host.Select(Three);
                host.Dialogs.Queue("press Cancel");
                Assert.True(host.Click("Tools\\FilePath\\Add", "Disc3"));
                profile.Element("Discs").Element("Disc").SetAttributeValue("Location", "action");
                profile.SetElementValue("Notes", "<action disc=1>[SAY] first disc</action>");
                host.Select(One);
                Assert.Equal(new[] { "automated", "first disc" }, Spoken(speech()));
            }
            finally
            {
                host.Quit();
            }
        }

        [Fact]
        public void P15_AutomationOffSwitchesTheMenusStopsTheCodesAndLastsAfterARestart()
        {
            HostApi host = LoadDVDTests.Start(out LoadDVD.LoadDVD plugin);
            Func<string> speech = Since("speech.log");
            try
            {
                Assert.True(host.Click("Tools\\Automation", "Turn Automation Off"));
                Assert.Equal(new[] { "Turn Automation On 7" }, LoadDVDTests.Menus(host, "Tools\\Automation"));
                // An Automation profile's codes don't run while it is off.
                host.Profile(One).SetElementValue("CustomMediaType", "Automation");
                host.Profile(One).Element("Discs").Element("Disc").SetAttributeValue("Location", "[SAY] off");
                host.Select(One);
            }
            finally
            {
                host.Quit();
            }
            HostApi again = new HostApi(host.CollectionPath);
            again.Start(new LoadDVD.LoadDVD());
            try
            {
                Assert.Equal(new[] { "Turn Automation On 7" }, LoadDVDTests.Menus(again, "Tools\\Automation"));
                // Turned on, it gives the items that Load gives, and the clipboard's codes run.
                Assert.True(again.Click("Tools\\Automation", "Turn Automation On"));
                Assert.Equal(new[] { "Turn Automation Off 7", "Run Clipboard Action 9", "Load Automation File 8" }, LoadDVDTests.Menus(again, "Tools\\Automation"));
                Run(again, "[SAY] on again");
            }
            finally
            {
                again.Quit();
            }
            Assert.Equal(new[] { "on again" }, Spoken(speech()));
        }

        [Fact]
        public void P16_RunClipboardAction()
        {
            HostApi host = LoadDVDTests.Start(out LoadDVD.LoadDVD plugin);
            Func<string> beeps = Since("beep.log");
            try
            {
                Run(host, "[TON] 523");
                Assert.Equal("Beep 523 Hz 500 ms\n", beeps());
            }
            finally
            {
                host.Quit();
            }
        }

        [Fact]
        public void P17_LoadedAutomationFileNamesTheActionsAndStays()
        {
            HostApi host = LoadDVDTests.Start(out LoadDVD.LoadDVD plugin);
            Func<string> speech = Since("speech.log");
            try
            {
                // An unknown action is an error.
                Assert.True(Engine("[greet]", out string media));
                LoadTables(host);
                Assert.False(Engine("[greet]", out media));
            }
            finally
            {
                host.Quit();
            }
            HostApi again = new HostApi(host.CollectionPath);
            again.Start(new LoadDVD.LoadDVD());
            try
            {
                Assert.False(Engine("[greet]", out string media));
            }
            finally
            {
                again.Quit();
            }
            Assert.Equal(new[] { "greetings", "greetings" }, Spoken(speech()));
        }

        /// <summary>The Automation Editor (Pro) saves what is edited in it: an action added there runs and is in the automation file.</summary>
        [Fact]
        public void P17_AutomationEditorSavesAnAddedAction()
        {
            LoadDVD.LoadDVD.ProVersion = true;
            HostApi host = LoadDVDTests.Start(out LoadDVD.LoadDVD plugin);
            Func<string> beeps = Since("beep.log");
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                LoadDVD.ediAuto editor = Application.OpenForms.OfType<LoadDVD.ediAuto>().FirstOrDefault(f => f.Visible);
                if (editor == null) return;
                timer.Dispose();
                editor.actions.Rows.Add("beep", "[TON] 333");
                editor.Close();
            };
            try
            {
                timer.Start();
                Assert.True(host.Click("Tools\\Automation", "Automation Editor"));
                Assert.False(Engine("[beep]", out string media));
                Assert.Equal("Beep 333 Hz 500 ms\n", beeps());
                Assert.Contains("[TON] 333", File.ReadAllText(LoadDVD.c.mcpath + "Automation.xml"));
            }
            finally
            {
                host.Quit();
                LoadDVD.LoadDVD.ProVersion = false;
            }
        }

        [Theory]
        [InlineData("[DEV] tv[KEY] power", "uirt.log", "repeat=3 code=" + Power + "\n")]
        [InlineData("[DEV] tv[ZON] 2[RPT] 2[KEY] power[ZON] ALL", "uirt.log", "repeat=2 code=Z2" + Power + "\n")]
        [InlineData("[DEV] tv[NUM] 42", "uirt.log", "repeat=3 code=" + Four + "\nunit= format=Pronto repeat=3 code=" + Two + "\n")]
        // [ALT] is Pro: the Free edition keeps the USB-UIRT.
        [InlineData("[ALT] alt.exe %irc%[IRC] 1234", "uirt.log", "repeat=3 code=1234\n")]
        [InlineData("[VGP][SR#] XL1B0002[DSC] 3[CMD] mount", "vaio.log", "MountDisc 1 0 3 -> 0\n")]
        [InlineData("[ZIO][SR#] 1001", "dacal.log", "USBCDMoveto 1001 1 -> 0\nCloseUSBCDLibrary\n")]
        // The [DSC] after it, not the displayed disc's slot 12.
        [InlineData("[ZIO][SR#] 1001[DSC] 5", "dacal.log", "USBCDMoveto 1001 5 -> 0\nCloseUSBCDLibrary\n", Three)]
        public void P18_TagsReachTheDevices(string codes, string record, string tail, string profile = None)
        {
            HostApi host = Start(profile);
            Func<string> log = Since(record);
            try
            {
                Run(host, codes);
                Assert.True(Until(() => log().EndsWith(tail)), log());
            }
            finally
            {
                host.Quit();
            }
        }

        [Theory]
        [InlineData("[MCH][SR#] cx7kcom1[DSC] 5[CMD] MOUNT", "02 09 80 4A 00 05 00 00 00 00 00 28")]
        [InlineData("[MCH][SR#] cx7kip2[DSC] 5[CMD] MOUNT", "02 09 81 4A 00 05 00 00 00 00 00 27")]
        [InlineData("[MCH][SR#] cx7kcom1[CMD] NUMERIC 3", "02 02 80 03 7B")]
        [InlineData("[MCH][SR#] cx7kip2[CMD] NUMERIC 3", "02 02 81 03 7A")]
        // Each command takes only the parameters right after it.
        [InlineData("[MCH][SR#] cx7kip2[CMD] NUMERIC 3[MCH][SR#] cx7kip2[CMD] NUMERIC 5", "02 02 81 03 7A", "02 02 81 05 78")]
        public void P18_MchSendsTheFrameToTheSerialOrIpChanger(string codes, params string[] frames)
        {
            HostApi host = Start(None);
            SonyChanger.Clear();
            try
            {
                Run(host, codes);
                Assert.True(Until(() => SonyChanger.Frames().Length >= frames.Length));
                Assert.Equal(frames, SonyChanger.Frames().OrderBy(f => f, StringComparer.Ordinal));
                // The worker reads the acknowledgement before it lets the port go.
                Thread.Sleep(300);
            }
            finally
            {
                host.Quit();
            }
        }

        [Fact]
        public void P18_PrgRunsOnlyTheSafeListsPrograms()
        {
            HostApi host = Start(None);
            string listed = Temp(".listed"), refused = Temp(".refused");
            try
            {
                Run(host, "[PRG] touch[ARG] " + refused);
                Run(host, "[PRG] mark[ARG] " + listed);
                Assert.True(Until(() => File.Exists(listed)));
                Assert.False(File.Exists(refused));
            }
            finally
            {
                host.Quit();
            }
        }

        [Fact]
        public void P18_SrvSendsTheRonBlockAndKeepsTheReply()
        {
            TcpListener peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            Task<string> heard = Task.Run(() =>
            {
                using (TcpClient client = peer.AcceptTcpClient())
                {
                    string line = new StreamReader(client.GetStream()).ReadLine();
                    client.GetStream().Write(new byte[] { (byte)'o', (byte)'k', 10 }, 0, 3);
                    return line;
                }
            });
            HostApi host = Start(None);
            Func<string> speech = Since("speech.log");
            try
            {
                Run(host, "[SRV] 127.0.0.1:" + ((IPEndPoint)peer.LocalEndpoint).Port + "[RON][SAY] hi[ROF][SAY] peer said %ipresponse%");
                Assert.Equal("[SAY] hi", heard.Result);
                Assert.Equal(new[] { "peer said ok" }, Spoken(speech()));
            }
            finally
            {
                peer.Stop();
                host.Quit();
            }
        }

        [Fact]
        public void P18_DvdAndRcfSelectProfilesWffWaits()
        {
            HostApi host = Start(None);
            Func<string> beeps = Since("beep.log");
            string commands = Temp(".txt"), flag = Temp(".flag");
            File.WriteAllText(commands, "select " + One);
            try
            {
                Run(host, "[DVD] " + Three);
                Assert.Equal(Three, host.DisplayedID);
                Run(host, "[RCF] " + commands);
                Assert.True(Until(() => host.DisplayedID == One));
                Run(host, "[RCF] " + flag);
                Assert.Contains(("Warning!", "Command file not found."), host.Notifications);
                new Thread(() => { Thread.Sleep(700); File.WriteAllText(flag, ""); }).Start();
                Stopwatch watch = Stopwatch.StartNew();
                Run(host, "[WFF] " + flag + "[TON] 330");
                Assert.InRange(watch.ElapsedMilliseconds, 600, 30000);
                Assert.Equal("Beep 330 Hz 500 ms\n", beeps());
            }
            finally
            {
                host.Quit();
            }
        }

        [Fact]
        public void P19_CommandServerAnswersOneLine()
        {
            HostApi host = Start(One);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            string commands = Temp(".txt");
            File.WriteAllText(commands, "select " + None);
            try
            {
                int port = Serve();
                Assert.Equal(host.GetDisplayedDVD().GetXML(true), Ask(port, "[XML]"));
                // [PLY] 1A clicks the play item of disc 1 side A, of a one-sided disc and of one with a side B.
                XElement disc = host.Profile(One).Element("Discs").Element("Disc");
                disc.SetAttributeValue("Location", "greet");
                foreach ((string sideB, string item) in new[] { ((string)null, "1: Feature"), ("Extras", "1:(A) Feature") })
                {
                    disc.SetAttributeValue("DescriptionSideB", sideB);
                    host.Select(One);
                    output.GetStringBuilder().Clear();
                    Console.SetOut(output);
                    Assert.Equal("", Ask(port, "[PLY] 1A"));
                    Console.SetOut(console);
                    Assert.Contains("event 100 " + host.MenuItems.Single(m => m.Caption == item).EventID, output.ToString());
                }
                Assert.Equal("", Ask(port, "[DVD] " + Three));
                Assert.Equal(Three, host.DisplayedID);
                Assert.Equal("", Ask(port, "[RCF] " + commands));
                Assert.True(Until(() => host.DisplayedID == None));
                Assert.Equal("ERR", Ask(port, null));
            }
            finally
            {
                Console.SetOut(console);
                host.Quit();
            }
        }

        [Fact]
        public void FreeEditionRunsOnlyDvdRcfPlyXmlFromOutside()
        {
            HostApi host = Start(One);
            Func<string> speech = Since("speech.log");
            try
            {
                int port = Serve();
                Assert.Equal("", Ask(port, "[SAY] outside"));
                // The check holds for the server's line alone: a local run after it runs.
                Run(host, "[SAY] local");
                LoadDVD.LoadDVD.ProVersion = true;
                Assert.Equal("", Ask(port, "[SAY] outside pro"));
            }
            finally
            {
                LoadDVD.LoadDVD.ProVersion = false;
                host.Quit();
            }
            Assert.Equal(new[] { "local", "outside pro" }, Spoken(speech()));
        }

        [Theory]
        // An unknown action is an error; the codes after it still run.
        [InlineData("[nosuch][TON] 330", true, "Beep 330 Hz 500 ms\n")]
        // Tags are upper case: [ton] is taken as an action's name.
        [InlineData("[ton] 331", true, "")]
        // Line breaks are dropped, so a known action before one is found.
        [InlineData("[greet]\r\n[TON] 332", false, "Beep 332 Hz 500 ms\n")]
        public void TagParsing(string codes, bool error, string recorded)
        {
            HostApi host = Start(None);
            Func<string> beeps = Since("beep.log");
            try
            {
                Assert.Equal(error, Engine(codes, out string media));
                Assert.Equal(recorded, beeps());
            }
            finally
            {
                host.Quit();
            }
        }

        [Fact]
        public void VariablesComeFromTheProfileAndItsDisc()
        {
            HostApi host = Start(One);
            Func<string> speech = Since("speech.log"), dacal = Since("dacal.log");
            try
            {
                Run(host, "[SAY] %profileID% %collection#% %disc% %title% %location% %nosuch%");
                Assert.Equal(new[] { One + " 2 1 \"One Disc\" \"file\" %nosuch%" }, Spoken(speech()));
                // In the plug-in the disc's own slot is the slot (disc 1 of the three-disc profile: 12).
                host.Select(Three);
                Run(host, "[ZIO][SR#] 1001");
                Assert.Contains("USBCDMoveto 1001 12 -> 0\n", dacal());
            }
            finally
            {
                host.Quit();
            }
        }

        [Theory]
        // Not well-formed XML: no action, at once.
        [InlineData("<action disc=1>[SAY] Tom & Jerry</action>", 0, "")]
        // One disc=N is quoted a pass.
        [InlineData("<action disc=1>[SAY] a</action><action disc=2>[SAY] b</action>", 1, "[SAY] b")]
        [InlineData("<action>[SAY] a</action>", 1, "")]
        // disc=1 is quoted apart from disc=10.
        [InlineData("<action disc=1>[SAY] a</action><action disc=10>[SAY] j</action>", 0, "[SAY] a")]
        // Side B: the action of the disc and side, whichever comes first.
        [InlineData("<action disc=1 side=\"A\">[SAY] a</action><action disc=2 side=\"B\">[SAY] b</action>", 1, "[SAY] b", "B")]
        public void ActionOfTheNotesForTheDisc(string notes, int disc, string action, string side = "A")
        {
            Task<string> found = Task.Run(() => side == "A" ? LoadDVD.Methods.GetAutomation(ref disc, ref notes) : LoadDVD.Methods.GetAutomationSideB(ref disc, ref notes));
            Assert.True(found.Wait(5000));
            Assert.Equal(action, found.Result);
        }
    }
}
