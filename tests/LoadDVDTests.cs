using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs P1-P3: the plug-in as the host stand-in loads it, over a copy of collection.xml
    /// (100000000001 no disc, 100000000002 one disc with a file, 100000000003 three discs).
    /// </summary>
    public class LoadDVDTests
    {
        /// <summary>
        /// A host over a fresh copy of the test collection, with the plug-in's settings at their
        /// defaults.
        /// </summary>
        internal static HostApi NewHost()
        {
            // The built-in automation tables, until a test loads its own.
            File.Delete(LoadDVD.c.mcpath + "Automation.xml");
            string collection = Path.Combine(Temp, "collection.xml");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "collection.xml"), collection, true);
            Defaults(new LoadDVD.Settings());
            Defaults(new LoadDVD.avdConfig());
            return new HostApi(collection);
        }

        /// <summary>The test host runs from the SDK's folder: the plug-in's folder is pointed at Plugins/LoadDVD/ in the test output before the plug-in's types start (Mono may start them as it compiles a test).
        /// Mono's file dialog falls back to the desktop folder when the one it remembers is gone, and shows an error box when that is missing too.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            LoadDVD.c.mcpath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins", "LoadDVD") + "/";
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
        }

        /// <summary>This run's folder (lower case, as the plug-in lower-cases the paths it plays): a test's files, and the collection copy that each new host overwrites.</summary>
        internal static readonly string Temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "loaddvdtests-" + System.Diagnostics.Process.GetCurrentProcess().Id)).FullName;

        /// <summary>Saves every setting at its default (Mono's Reset keeps what a run saved).</summary>
        static void Defaults(ApplicationSettingsBase settings)
        {
            foreach (SettingsProperty p in settings.Properties)
                settings[p.Name] = TypeDescriptor.GetConverter(p.PropertyType).ConvertFromInvariantString((string)p.DefaultValue);
            settings.Save();
        }

        /// <summary>A new host that has loaded the plug-in and raised 200.</summary>
        internal static HostApi Start(out LoadDVD.LoadDVD plugin)
        {
            HostApi host = NewHost();
            plugin = new LoadDVD.LoadDVD();
            host.Start(plugin);
            return host;
        }

        internal static string[] Menus(HostApi host, string path) =>
            host.MenuItems.Where(m => m.Path == path).Select(m => m.Caption + " " + m.EventID).ToArray();

        /// <summary>Whether something listens on the port, on any of this machine's addresses.</summary>
        static bool PortTaken(int port)
        {
            TcpListener probe = new TcpListener(IPAddress.Any, port);
            try
            {
                probe.Start();
                probe.Stop();
                return false;
            }
            catch (SocketException)
            {
                return true;
            }
        }

        [Fact]
        public void P1_LoadStartsEngineAndServerUnloadStopsThem()
        {
            Assert.False(PortTaken(4747));
            HostApi host = NewHost();
            LoadDVD.LoadDVD plugin = new LoadDVD.LoadDVD();
            try
            {
                // A box that Load opens (an unreadable changer map) would take this answer.
                host.Dialogs.Queue("press OK");
                host.Start(plugin);
                Assert.Equal(1, host.Dialogs.Pending);
                Assert.Empty(host.Notifications);
                Assert.Equal("LoadDVD", plugin.GetName());
                Assert.Contains("LoadDVD", plugin.GetDescription());
                Assert.Equal("2.70", plugin.GetVersionMajor() + "." + plugin.GetVersionMinor());
                Assert.NotEmpty(plugin.GetAuthorName());
                Assert.Equal(new[] { "Turn Automation Off 7", "Run Clipboard Action 9", "Load Automation File 8" }, Menus(host, "Tools\\Automation"));
                // The server listens on the address Load picks (a LAN address when one shares a
                // gateway's subnet, else loopback), on cmdPort.
                Assert.True(PortTaken(4747));
            }
            finally
            {
                host.Quit();
            }
            Assert.Empty(host.MenuItems);
            Assert.False(PortTaken(4747));
        }

        [Fact]
        public void P2_SelectedProfileGetsTheMenusOfItsDiscs()
        {
            HostApi host = Start(out LoadDVD.LoadDVD plugin);
            try
            {
                Assert.Equal(new[] { "Flag All MyLinks ... -4000", "Clear From Flagged ... -4005" }, Menus(host, "Online\\My Links"));
                Assert.Equal(new[] { "Flag Missing Online Links ... -4001" }, Menus(host, "Online\\Online Profile Links"));
                Assert.Equal(new[] { "Export Flagged MyLinks ... -4003", "Export Flagged Online Links ... -4004", "Import MyLinks ... -4002" }, Menus(host, "Tools\\Link Tools"));

                host.Select("100000000001");
                Assert.Empty(Menus(host, "Tools\\FilePath\\Add"));
                Assert.Equal(new[] { "Play from default path. 10" }, Menus(host, "DVD"));

                host.Select("100000000002");
                Assert.Equal(new[] { "Disc1 -1000" }, Menus(host, "Tools\\FilePath\\Add"));
                Assert.Empty(Menus(host, "DVD"));
                MenuEntry play = host.MenuItems.Single(m => m.Path == "DVD\\&Play/Retrieve Disc");
                Assert.Equal("1: Feature: one.mkv", play.Caption);
                Assert.True(play.Glyph && play.Toolbar);

                host.Select("100000000003");
                Assert.Equal(new[] { "Disc1 -1000", "Disc2 -999", "Disc3 -998" }, Menus(host, "Tools\\FilePath\\Add"));
                Assert.Empty(Menus(host, "DVD\\&Play/Retrieve Disc"));
                MenuEntry select = host.MenuItems.Single(m => m.Path == "DVD\\Play/Retrieve Disc");
                Assert.Equal("Select 10000", select.Caption + " " + select.EventID);
                Assert.True(select.Glyph && select.Toolbar);
            }
            finally
            {
                host.Quit();
            }
            Assert.Empty(host.MenuItems);
        }

        [Fact]
        public void P3_AddFilePathToDiscTwo()
        {
            string file = Path.Combine(Temp, "disc2.mkv");
            File.WriteAllText(file, "");
            HostApi host = Start(out LoadDVD.LoadDVD plugin);
            try
            {
                host.Select("100000000003");
                host.Dialogs.Queue("file " + file);
                host.Dialogs.Queue("press Cancel");
                Assert.True(host.Click("Tools\\FilePath\\Add", "Disc2"));
                // Both dialogs were answered: the file dialog, then Personalize.
                Assert.Equal(0, host.Dialogs.Pending);
            }
            finally
            {
                host.Quit();
            }
            XElement saved = XDocument.Load(host.CollectionPath).Root.Elements("DVD").Single(p => (string)p.Element("ID") == "100000000003");
            Assert.Equal("[filepath disc=\"2\"]" + file + "[/filepath]\r\nThree discs.", (string)saved.Element("Notes"));
            Assert.Equal(new[] { "", "file", "" }, saved.Element("Discs").Elements("Disc").Select(d => (string)d.Attribute("Location")));
            Assert.Equal(new[] { "12", "", "14" }, saved.Element("Discs").Elements("Disc").Select(d => (string)d.Attribute("Slot")));
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Not in net48: the compiler takes it by name.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
