using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Job P20: the options dialog that the host's Options (event 101) opens, answered through
    /// host.Dialogs; the plug-in's changer map is put back empty after each test.
    /// </summary>
    public class OptionsTests
    {
        /// <summary>The rows of the plug-in's VAIO changer map in memory, "|"-joined.</summary>
        static string[] VAIOlist(LoadDVD.LoadDVD plugin) =>
            ((ListView)typeof(LoadDVD.LoadDVD).GetField("VAIOlist", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugin))
                .Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();

        static void Answer(HostApi host, params string[] answers)
        {
            foreach (string answer in answers) host.Dialogs.Queue(answer);
            host.Options();
            Assert.Equal(0, host.Dialogs.Pending);
        }

        [Fact]
        public void P20_OptionsSavesSettingsAndChangerMapAndMovesTheDiscMenus()
        {
            HostApi host = LoadDVDTests.Start(out LoadDVD.LoadDVD plugin);
            string map = LoadDVD.c.mcpath + "VGPXL1BMap.txt";
            try
            {
                host.Select("100000000003");
                Assert.Single(host.MenuItems, m => m.Path == "DVD\\Play/Retrieve Disc");
                Answer(host, "set DefaultChanger SonyCX995V", "press Disc items on the context menu",
                    "set changer 0", "set serial XL1B0001", "set drive /mnt/xl1b", "press Add", "press OK");

                // Selected again, the profile's disc items are where the settings now say.
                host.Select("100000000003");
                Assert.DoesNotContain(host.MenuItems, m => m.Path.StartsWith("DVD"));
                MenuEntry select = host.MenuItems.Single(m => m.EventID == 10000);
                Assert.Equal("1 Play/Retieve Disc|Select", select.MenuID + " " + select.Path + "|" + select.Caption);
                LoadDVD.Settings saved = new LoadDVD.Settings();
                Assert.Equal("SonyCX995V", saved.DefaultChanger);
                Assert.True(saved.ContextMenu);
                Assert.Equal(new[] { "0|XL1B0001|/mnt/xl1b" }, File.ReadAllLines(map));
                Assert.Equal(new[] { "0|XL1B0001|/mnt/xl1b" }, VAIOlist(plugin));
            }
            finally
            {
                host.Quit();
                File.WriteAllText(map, "");
            }
        }

        /// <summary>A port that isn't a number is refused with a box and the dialog stays; Cancel then keeps all as it was.</summary>
        [Fact]
        public void RefusedOkThenCancelChangesNothing()
        {
            HostApi host = LoadDVDTests.Start(out LoadDVD.LoadDVD plugin);
            string map = LoadDVD.c.mcpath + "VGPXL1BMap.txt";
            try
            {
                Answer(host, "set DefaultChanger SonyCX860", "set cmdPort abc", "set drive /mnt/xl1b", "press Add", "press OK", "press OK", "press Cancel");
                LoadDVD.Settings saved = new LoadDVD.Settings();
                Assert.Equal("(none) 4747", saved.DefaultChanger + " " + saved.cmdPort);
                Assert.Equal("", File.ReadAllText(map));
                Assert.Empty(VAIOlist(plugin));
            }
            finally
            {
                host.Quit();
                File.WriteAllText(map, "");
            }
        }
    }
}
