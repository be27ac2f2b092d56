using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs P4-P7: a disc of profile 100000000002 played from the host's menu, with its Location
    /// and notes set for each case. The default program of .mkv and .avi files is a desktop entry
    /// in a test data folder that xdg-open finds (XDG_DATA_DIRS); it records each file in
    /// played.txt. The user's scripts, written into the plug-in's folder, record their arguments
    /// in scripts.txt. Paths are lower-case: the code lower-cases a notes path before playing it.
    /// </summary>
    public class PlayFileTests : IDisposable
    {
        const string Id = "100000000002", PlayPath = "DVD\\&Play/Retrieve Disc";
        static readonly string[] Scripts = { "rs232", "usbirt", "PlayFromDisk" };
        readonly string dir = Path.Combine(Path.GetTempPath(), "playfiletests-" + Guid.NewGuid().ToString("N")) + "/";
        readonly string dataDirs = Environment.GetEnvironmentVariable("XDG_DATA_DIRS");

        public PlayFileTests()
        {
            Directory.CreateDirectory(dir + "applications");
            Directory.CreateDirectory(dir + "season");
            foreach (string f in new[] { "alien.mkv", "full.mkv", "linked.mkv", "one disc.mkv", "s01e01-2.mkv", "my_film.mkv", "s02e2.mkv", "s02e3.avi", "season/e05.mkv" })
                File.WriteAllText(dir + f, "");
            Script(dir + "player.sh", "echo \"$1\" >> " + dir + "played.txt");
            File.WriteAllText(dir + "applications/player.desktop", "[Desktop Entry]\nType=Application\nName=Player\nExec=" + dir + "player.sh %f\n");
            File.WriteAllText(dir + "applications/mimeapps.list", "[Default Applications]\nvideo/x-matroska=player.desktop\nvideo/x-msvideo=player.desktop\n");
            Environment.SetEnvironmentVariable("XDG_DATA_DIRS", dir + ":" + (dataDirs ?? "/usr/local/share:/usr/share"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_DIRS", dataDirs);
            foreach (string s in Scripts) File.Delete(LoadDVD.c.mcpath + s + ".bat");
            Directory.Delete(dir, true);
        }

        /// <summary>An executable shell script.</summary>
        static void Script(string path, string body)
        {
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
        }

        /// <summary>A script that records its name and its arguments, each in brackets, as a line of scripts.txt (one write, as scripts may run at once).</summary>
        void Recorder(string path, string name) =>
            Script(path, "l=" + name + ":; for a; do l=\"$l [$a]\"; done; echo \"$l\" >> " + dir + "scripts.txt");

        /// <summary>The host with the plug-in, the settings changed, and the profile's disc and notes set before it is selected.</summary>
        HostApi Start(string location, string notes, string slot = "", string sideB = null, Action<LoadDVD.Settings> settings = null)
        {
            HostApi host = LoadDVDTests.Start(out LoadDVD.LoadDVD plugin);
            LoadDVD.Settings s = new LoadDVD.Settings();
            settings?.Invoke(s);
            s.Save();
            XElement p = host.Profile(Id);
            p.SetElementValue("Notes", notes.Replace("DIR/", dir));
            p.Element("Discs").Element("Disc").SetAttributeValue("Location", location);
            p.Element("Discs").Element("Disc").SetAttributeValue("Slot", slot);
            p.Element("Discs").Element("Disc").SetAttributeValue("DescriptionSideB", sideB);
            host.Select(Id);
            return host;
        }

        /// <summary>Clicks the disc's play item whose caption starts so.</summary>
        static void Play(HostApi host, string start) =>
            Assert.True(host.Click(PlayPath, host.MenuItems.First(m => m.Path == PlayPath && m.Caption.StartsWith(start)).Caption));

        /// <summary>The lines recorded in a file once there are as many as expected (the scripts run on their own).</summary>
        string[] Recorded(string file, int count)
        {
            for (int i = 0; i < 100 && (!File.Exists(dir + file) || File.ReadAllLines(dir + file).Length < count); i++) Thread.Sleep(100);
            return File.Exists(dir + file) ? File.ReadAllLines(dir + file) : new string[0];
        }

        [Fact]
        public void P4_FileDiscPlaysEachSidesNotesFileWithItsDefaultProgram()
        {
            HostApi host = Start("file", "[filepath disc=1]DIR/alien.mkv[/filepath]\r\n[filepath disc=\"1\" side=\"B\"]DIR/full.mkv[/filepath]", sideB: "Full");
            try
            {
                Play(host, "1:(B) Full: full.mkv");
                Play(host, "1:(A) Feature: alien.mkv");
                Assert.Equal(new[] { dir + "full.mkv", dir + "alien.mkv" }, Recorded("played.txt", 2));
                Assert.Empty(host.Notifications);
            }
            finally
            {
                host.Quit();
            }
        }

        /// <summary>An &lt;a&gt; link; the profile's variables (quoted, then unquoted), padded season and episode, %_% for spaces.</summary>
        [Theory]
        [InlineData("See <a href=\"DIR/linked.mkv\">the film</a>.", "linked.mkv")]
        [InlineData("[filepath disc=1]DIR/%title%.mkv[/filepath]", "one disc.mkv")]
        [InlineData("[filepath disc=1]DIR/s%sn%e%epn%-%collection#%.mkv[/filepath]", "s01e01-2.mkv")]
        [InlineData("[filepath disc=1]DIR/%_%My Film.mkv[/filepath]", "my_film.mkv")]
        public void P4_NotesPathFromLinksAndVariables(string notes, string played)
        {
            HostApi host = Start("file", notes);
            try
            {
                Play(host, "1: Feature");
                Assert.Equal(new[] { dir + played }, Recorded("played.txt", 1));
            }
            finally
            {
                host.Quit();
            }
        }

        /// <summary>A path that isn't there is notified.</summary>
        [Fact]
        public void P4_UnplayablePathIsNotified()
        {
            HostApi host = Start("file", "[filepath disc=1]DIR/gone.mkv[/filepath]");
            try
            {
                Play(host, "1: Feature");
                Assert.Equal(("Error Playing File.", dir + "gone.mkv"), host.Notifications.Single());
                Assert.Empty(Recorded("played.txt", 0));
            }
            finally
            {
                host.Quit();
            }
        }

        /// <summary>
        /// The list mode (season padded, episode as written, another extension when the name is
        /// missing, a missing episode) and the folder mode, whose files are the episodes.
        /// </summary>
        [Theory]
        [InlineData("[series season=\"2\" disc=\"1\" episodes=\"1,2,3\"]DIR/s%sn%e%epn%.mkv[/series]", "s02e1.mkv s02e2.mkv s02e3.mkv", "s02e2.mkv", "s02e2.mkv")]
        [InlineData("[series season=\"2\" disc=\"1\" episodes=\"1,2,3\"]DIR/s%sn%e%epn%.mkv[/series]", "s02e1.mkv s02e2.mkv s02e3.mkv", "s02e3.mkv", "s02e3.avi")]
        [InlineData("[series season=\"2\" disc=\"1\" episodes=\"1,2,3\"]DIR/s%sn%e%epn%.mkv[/series]", "s02e1.mkv s02e2.mkv s02e3.mkv", "s02e1.mkv", null)]
        [InlineData("Season one [series disc=\"1\" episodes=\"folder\"]DIR/season[/series]", "e05.mkv", "e05.mkv", "season/e05.mkv")]
        public void P5_SeriesOffersItsEpisodesAndPlaysTheChosenOne(string notes, string offered, string pick, string played)
        {
            HostApi host = Start("series", notes);
            LoadDVD.LoadDVD plugin = (LoadDVD.LoadDVD)host.Plugins.Single();
            try
            {
                Play(host, "1: Feature");
                Assert.Equal(offered, string.Join(" ", plugin.player.contextMenuStrip1.Items.Cast<ToolStripItem>().Select(i => i.Text)));
                Assert.True(host.Pick(pick));
                Assert.Equal(played == null ? new string[0] : new[] { dir + played }, Recorded("played.txt", 1));
                Assert.Equal(played == null ? new[] { ("File Not Found.", dir + pick) } : new (string, string)[0], host.Notifications);
            }
            finally
            {
                host.Quit();
            }
        }

        /// <summary>
        /// Each script gets the description, profile id, disc from 1, slot (without leading
        /// zeros) or, without PlayValue, the collection number, title, file path, media type and the
        /// rest of the Location; PlayAV runs usbirt.bat with the whole Location first.
        /// </summary>
        [Theory]
        [InlineData("rs232 a b", "7", false, true, "rs232 7 [a] [b]")]
        [InlineData("usbirt/s x", "08", false, true, "usbirt 8 [x]")]
        [InlineData("play y", "9", false, false, "PlayFromDisk 2 [y]")]
        [InlineData("rs232 a b", "7", true, true, "usbirt 7 [rs232] [a] [b]|rs232 7 [a] [b]")]
        public void P6_ScriptLocationsRunTheUsersScripts(string location, string slot, bool playAV, bool playValue, string runs)
        {
            HostApi host = Start(location, "[filepath disc=1]DIR/alien.mkv[/filepath]", slot, settings: s => { s.PlayAV = playAV; s.PlayValue = playValue; });
            foreach (string s in Scripts) Recorder(LoadDVD.c.mcpath + s + ".bat", s);
            try
            {
                Play(host, "1: Feature");
                // A run is "script slot rest".
                string[] expected = runs.Split('|').Select(r => r.Split(new[] { ' ' }, 3))
                    .Select(r => r[0] + ": [Feature] [" + Id + "] [1] [" + r[1] + "] [One Disc] [" + dir + "alien.mkv] [DVD] " + r[2]).ToArray();
                Assert.Equal(expected.OrderBy(l => l), Recorded("scripts.txt", expected.Length).OrderBy(l => l));
            }
            finally
            {
                host.Quit();
            }
        }

        [Fact]
        public void P7_NoLocationOrSlotRunsTheDefaultProgram()
        {
            Recorder(dir + "default-2.sh", "default");
            HostApi host = Start("", "[filepath disc=1]DIR/alien.mkv[/filepath]", settings: s => s.DefaultPath = dir + "default-%collection#%.sh");
            try
            {
                Play(host, "1: Feature");
                Assert.Equal(new[] { "default: [Feature] [" + Id + "] [0] [2] [One Disc] [" + dir + "alien.mkv] [DVD]" }, Recorded("scripts.txt", 1));
            }
            finally
            {
                host.Quit();
            }
        }

        /// <summary>FilePathCore's lookups for a 0-based disc and a side, in order, and the fallbacks that only the first disc takes.</summary>
        [Theory]
        [InlineData("[filepath disc=1]a[/filepath][filepath disc=2]b[/filepath]", 1, "A", "b")]
        [InlineData("[FILEPATH DISC=2]b[/FILEPATH]", 1, "A", "b")]
        [InlineData("[filepath disc=\"01\" side=\"B\"]a[/filepath]", 0, "B", "a")]
        [InlineData("[filepath disc=\"1\"]a[/filepath]", 0, "B", "")]
        [InlineData("[filepath side=\"B\"]a[/filepath]", 0, "B", "a")]
        [InlineData("[filepath side=\"B\"]a[/filepath]", 1, "B", "")]
        [InlineData("[filepath]a[/filepath]", 0, "A", "a")]
        [InlineData("[filepath]a[/filepath]", 1, "A", "")]
        [InlineData("<a href=\"http://x/t.mp4\">Trailer</a>", 0, "A", "http://x/t.mp4")]
        [InlineData("<a>c:\\m\\t.mkv</a>", 0, "A", "c:\\m\\t.mkv")]
        public void FilePathByDiscAndSide(string notes, int disc, string side, string path)
        {
            Assert.Equal(path, side == "A" ? LoadDVD.Methods.GetFilePath(ref disc, ref notes) : LoadDVD.Methods.GetFilePathSideB(ref disc, ref notes));
        }

        [Fact]
        public void PlayListHoldsTheDiscsThatHaveAPathInDiscOrder()
        {
            Assert.Equal(new object[] { "c", "a" }, LoadDVD.Methods.GetPlayList("[filepath disc=3]a[/filepath][filepath disc=1]c[/filepath]", 3).ToArray());
        }
    }
}
