using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs P8-P12: disc 1 of the one-disc profile played from changers whose Location (or the default
    /// changer) names them, as the host's Play/Retrieve Disc item starts it, on the device stand-ins.
    /// </summary>
    public class ChangerTests
    {
        const string Profile = "100000000002";

        static string Records(string file)
        {
            string dir = Environment.GetEnvironmentVariable("STANDIN_RECORDS");
            return Path.Combine(string.IsNullOrEmpty(dir) ? "/tmp/standins" : dir, file);
        }

        static string[] Record(string file) => File.Exists(Records(file)) ? File.ReadAllLines(Records(file)) : new string[0];

        /// <summary>A started host, its settings changed by set, the stand-ins' records emptied.</summary>
        static HostApi Start(Action<LoadDVD.Settings> set = null)
        {
            HostApi host = LoadDVDTests.Start(out LoadDVD.LoadDVD plugin);
            LoadDVD.Settings settings = new LoadDVD.Settings();
            set?.Invoke(settings);
            settings.Save();
            foreach (string file in new[] { "uirt.log", "dacal.log", "vaio.log" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Records(file)));
                File.WriteAllText(Records(file), "");
            }
            return host;
        }

        /// <summary>Clicks Play/Retrieve Disc of the profile with this disc Location, Slot and collection number; what the host printed.</summary>
        static string Play(HostApi host, string location, string slot, string collection = "2", string notes = null)
        {
            XElement profile = host.Profile(Profile);
            profile.Element("Discs").Element("Disc").SetAttributeValue("Location", location);
            profile.Element("Discs").Element("Disc").SetAttributeValue("Slot", slot);
            profile.SetElementValue("CollectionNumber", collection);
            if (notes != null) profile.SetElementValue("Notes", notes);
            host.Select(Profile);
            MenuEntry play = host.MenuItems.Single(m => m.Path == "DVD\\&Play/Retrieve Disc");
            // An answer for a message box, so that one that isn't expected fails the test rather than hangs it.
            host.Dialogs.Queue("press OK");
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                host.Click(play.Path, play.Caption);
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        /// <summary>The Sony SIRC-20 keys sent to the USB-UIRT: command, device, extended byte (marks above 0024 are 1s).</summary>
        static (int Command, int Device, int Extended)[] Keys() => Record("uirt.log").Select(line =>
        {
            string[] words = line.Substring(line.IndexOf("code=") + 5).Split(' ');
            int bits = Enumerable.Range(0, 20).Sum(i => Convert.ToInt32(words[6 + 2 * i], 16) > 0x24 ? 1 << i : 0);
            return (bits & 0x7F, bits >> 7 & 0x1F, bits >> 12);
        }).ToArray();

        // The SIRC changers (power, disc rev, d, i, the digits as keys 1-9 = 0-8 and 0 = 9, play, a, b)
        // and the CX960 BDP (power, two keys, a step key a disc after the first, play); AssumeOn skips
        // the disc key and its wait.
        [Theory]
        [InlineData("cx995v1", "237", 0x49, "57 56 84 124 1 2 6 11 84 84")]
        [InlineData("cx777es2", "237", 0x22, "57 56 84 124 1 2 6 11 84 84")]
        [InlineData("cx850", "237", 0x49, "57 56 84 124 1 2 6 11 84 84")]
        [InlineData("cx860", "45", 0x49, "57 56 84 124 9 3 4 11 84 84")]
        [InlineData("cx875p3", "237", 0xFA, "57 56 84 124 1 2 6 11 84 84")]
        [InlineData("cx960bdp2", "5", 0xEA, "25 24 121 119 119 119 119 26")]
        public void P8_IrChangerGetsItsKeySeriesWithTheSlotDigits(string location, string slot, int extended, string commands)
        {
            HostApi host = Start(s => s.AssumeOn = true);
            try
            {
                Play(host, location, slot);
                Assert.Equal(commands, string.Join(" ", Keys().Select(k => k.Command)));
                Assert.All(Keys(), k => Assert.Equal((26, extended), (k.Device, k.Extended)));
            }
            finally
            {
                host.Quit();
            }
        }

        [Theory]
        [InlineData("cx7kcom2", "81")]
        [InlineData("cx777com1", "D0")]
        public void P9_SerialChangerGetsModelRequestStopAndDiscDirectSet(string location, string device)
        {
            HostApi host = Start();
            try
            {
                SonyChanger.Clear();
                Play(host, location + " " + SonyChanger.Port, "234");
                // Without the checksum: MODEL_NAME_REQ, STOP, DISC_DIRECT_SET disc 234 (BCD).
                Assert.Equal(new[] { "02 02 " + device + " A0", "02 02 " + device + " 14", "02 09 " + device + " 4A 02 34 00 00 00 00 00" },
                    SonyChanger.Frames().Select(f => f.Substring(0, f.Length - 3)));
            }
            finally
            {
                host.Quit();
            }
        }

        [Fact]
        public void P9_ChangerThatNaksIsNotAvailable()
        {
            string nak = Path.Combine(Environment.GetEnvironmentVariable("SONY_DIR"), "nak");
            File.WriteAllText(nak, "");
            HostApi host = Start();
            try
            {
                Play(host, "cx7kcom1 " + SonyChanger.Port, "234");
                Assert.Contains(("I/O Error", "Sony Changer Not Available"), host.Notifications);
                // The load reports the failure, as it does for a port that won't open.
                Assert.Equal(-1, new LoadDVD.LoadDVD().PlaySerialChgr(234, 0x80, SonyChanger.Port));
                Assert.Equal(-1, new LoadDVD.LoadDVD().PlaySerialChgr(234, 0x80, "/dev/nosuchport"));
            }
            finally
            {
                File.Delete(nak);
                host.Quit();
            }
        }

        [Fact]
        public void P10_DacalMovesUnitToSlot()
        {
            HostApi host = Start();
            try
            {
                Play(host, "dacal1", "12");
                Assert.Contains("USBCDMoveto 1001 12 -> 0", Record("dacal.log"));
            }
            finally
            {
                host.Quit();
            }
        }

        [Fact]
        public void P11_VaioChangerMountsSlotThenTakesTheNotesFile()
        {
            string file = Path.Combine(LoadDVDTests.Temp, "changer.mkv");
            string map = LoadDVD.c.mcpath + "VGPXL1BMap.txt";
            File.WriteAllText(map, "VGP-XL1B 1|XL1B0001|" + LoadDVDTests.Temp + "/\n");
            HostApi host = Start();
            try
            {
                // The file shows up after the mount: the plug-in waits for it at the path the notes give.
                Task.Delay(1500).ContinueWith(t => File.WriteAllText(file, ""));
                Stopwatch watch = Stopwatch.StartNew();
                string output = Play(host, "changer0 file", "5", notes: "[filepath disc=\"1\"]" + file + "[/filepath]");
                Assert.InRange(watch.ElapsedMilliseconds, 1500, 30000);
                Assert.Contains("MountDisc 0 0 5 -> 0", Record("vaio.log"));
                Assert.DoesNotContain("Error loading", output);
            }
            finally
            {
                host.Quit();
                File.WriteAllText(map, "");
                File.Delete(file);
            }
        }

        [Fact]
        public void VaioSideBWithoutAMapRowWaitsForItsOwnFile()
        {
            string file = Path.Combine(LoadDVDTests.Temp, "sideb.mkv");
            File.WriteAllText(file, "");
            HostApi host = Start();
            try
            {
                XElement profile = host.Profile(Profile), disc = profile.Element("Discs").Element("Disc");
                disc.SetAttributeValue("Location", "changer0 file");
                disc.SetAttributeValue("Slot", "7");
                disc.SetAttributeValue("DescriptionSideB", "Extras");
                profile.SetElementValue("Notes", "[filepath disc=\"1\"]/nosuch/a.mkv[/filepath][filepath disc=\"1\" side=\"B\"]" + file + "[/filepath]");
                host.Select(Profile);
                MenuEntry sideB = host.MenuItems.Single(m => m.Caption.StartsWith("1:(B)"));
                host.Dialogs.Queue("press OK");
                Stopwatch watch = Stopwatch.StartNew();
                host.Click(sideB.Path, sideB.Caption);
                Assert.InRange(watch.ElapsedMilliseconds, 0, 30000);
                // No error but the player's, if this machine has none for the file.
                Assert.All(host.Notifications, n => Assert.Equal(("Error Playing File.", file), n));
            }
            finally
            {
                host.Quit();
                File.Delete(file);
            }
        }

        [Fact]
        public void P12_EmptyLocationPlaysTheDefaultChangerSlotOfTheCollectionNumber()
        {
            HostApi host = Start(s => s.DefaultChanger = "Dacal/Ziotek");
            try
            {
                // 150 slots a unit: number 151 is slot 1 of unit 2.
                Play(host, "", "", "151");
                Assert.Contains("USBCDMoveto 1002 1 -> 0", Record("dacal.log"));
            }
            finally
            {
                host.Quit();
            }
        }

        // A collection number that fills a changer is its last slot; the VAIO counts changers and slots from 0.
        [Theory]
        [InlineData("Dacal/Ziotek", "300", "dacal.log", "USBCDMoveto 1002 150 -> 0")]
        [InlineData("SonyVGPXL1B", "201", "vaio.log", "MountDisc 1 0 0 -> 0")]
        public void DefaultChangerTakesChangerAndSlotFromTheCollectionNumber(string changer, string collection, string record, string expected)
        {
            HostApi host = Start(s => s.DefaultChanger = changer);
            try
            {
                Play(host, "", "", collection);
                Assert.Contains(expected, Record(record));
            }
            finally
            {
                host.Quit();
            }
        }

        [Theory]
        [InlineData("(none)", "cx850", "301", "CX850D slot must be between 1 and 300.")]
        [InlineData("(none)", "cx875p4", "5", "Changer# must be between 1 and 3")]
        [InlineData("(none)", "dacal1", "151", "Dacal slot must be between 1 and 150.")]
        [InlineData("SonyCX960", "", "", "Changer# must be between 1 and 3.")]
        public void SlotOrChangerOutOfRangeShowsTheLimitAndSendsNothing(string changer, string location, string slot, string message)
        {
            HostApi host = Start(s => s.DefaultChanger = changer);
            try
            {
                // Collection number 1201 is changer 4 of a default changer of 400 slots.
                string output = Play(host, location, slot, "1201");
                Assert.Equal(0, host.Dialogs.Pending);
                Assert.Contains(message, output);
                Assert.Empty(Record("uirt.log"));
                Assert.DoesNotContain(Record("dacal.log"), l => l.StartsWith("USBCDMoveto"));
            }
            finally
            {
                host.Quit();
            }
        }
    }
}
