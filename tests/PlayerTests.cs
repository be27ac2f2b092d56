/*
 * Runs the plug-in's hosted player end to end under xUnit. Each test builds its files in a private
 * temp folder, then hands its body to Run. Run saves the chosen settings, starts a host with
 * ProVersion on, shows profile 2, turns the hosted player on and opens its list, then asserts that
 * the host got no notifications. The helpers click the player's own menus by text, queue answers
 * for the host's dialogs, paste rows through the clipboard, act on forms that open modally, and
 * read the rows and the media player's playlist. Settings go through disk and static fields on
 * LoadDVD.LoadDVD, so Run both sets and restores them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Host;
using Xunit;
using PT = LoadDVD.Player.playertype;

namespace Tests
{
    /// <summary>
    /// Jobs P27-P33: the hosted media player of the Pro edition, from behind ProVersion, on the media
    /// player stand-in (its text is the playing item's URL). The player's own menus are clicked on the
    /// instance the plug-in made.
    /// </summary>
    public class PlayerTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own folder under the
        /// temp path, and Dispose removes it with everything in it.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "PlayerTests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The check lets a test that wrote no files end without an exception from Delete.
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        /// <summary>A click on the video at x, y (the player's click zones), on the media player surface or another.</summary>
        static void Zone(LoadDVD.Player player, int x, int y, Control surface = null) =>
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(surface ?? player.axWindowsMediaPlayer1, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });

        /// <summary>
        /// Runs a test on a Pro host, settings changed first, with profile 2 shown, Tools\Play Using
        /// Hosted Player clicked and the list showing; the plug-in must report no error.
        /// </summary>
        static void Run(Action<HostApi, LoadDVD.LoadDVD> test, Action<LoadDVD.Settings> set = null)
        {
            // The host comes from LoadDVDTests.NewHost, so it is shared set-up with the other
            // plug-in tests.
            HostApi host = LoadDVDTests.NewHost();
            LoadDVD.Settings settings = new LoadDVD.Settings();
            // The caller's changes are applied to fresh settings and saved before the plug-in
            // exists, so the plug-in starts with them; with no set action the saved settings are
            // just new ones.
            set?.Invoke(settings);
            settings.Save();
            // ProVersion is static, so it is turned on before the plug-in is made and started, and
            // turned off again in finally so it can't leak into later tests.
            LoadDVD.LoadDVD.ProVersion = true;
            // savelist is also static; it is emptied so a list saved by an earlier test doesn't
            // reappear in this test's player.
            LoadDVD.LoadDVD.savelist = new ArrayList();
            LoadDVD.LoadDVD plugin = new LoadDVD.LoadDVD();
            try
            {
                // The order is start, show profile 2, then switch to the hosted player; Click
                // returns false when no such menu item exists, which fails the test at once.
                host.Start(plugin);
                host.Select("100000000002");
                Assert.True(host.Click("Tools", "Play Using Hosted Player"));
                // The list and its menus show as the top left corner of the video is clicked.
                Zone(plugin.player, 10, 10);
                // The test body runs inside the try so that Quit and the static resets happen even
                // when one of its asserts fails.
                test(host, plugin);
                // Any notification raised while the test ran counts as a plug-in error and fails
                // it.
                Assert.Empty(host.Notifications);
            }
            finally
            {
                host.Quit();
                LoadDVD.LoadDVD.ProVersion = false;
                LoadDVD.LoadDVD.savelist = new ArrayList();
            }
        }

        /// <summary>
        /// Creates the parent folders first, so a name may be a nested path such as
        /// folder/sub/f2.mp3; the file holds text (empty by default) and the full path is returned
        /// for use in asserts.
        /// </summary>
        string NewFile(string name, string text = "")
        {
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Gives each row's text in display order, which the asserts compare against file paths and
        /// URLs.
        /// </summary>
        static string[] Rows(LoadDVD.Player player) => player.listView1.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();

        /// <summary>The rows in a fixed order, for folder scans (whose order is the file system's).</summary>
        static string Set(params string[] rows) => string.Join("\n", rows.OrderBy(r => r, StringComparer.Ordinal));

        /// <summary>Clicks one of the player's own menu items or toolbar buttons by its text, or by a path ("Random|Off").</summary>
        static void Click(LoadDVD.Player player, string path)
        {
            // The first path step is searched in the menu strip, the toolbar and webmenu, each
            // flattened to every depth, so a top-level name can match a nested item; First takes
            // the earliest match in that order and throws when none matches.
            IEnumerable<ToolStripItem> items = Items(player.menuStrip1.Items).Concat(Items(player.toolStrip1.Items)).Concat(Items(player.webmenu.Items));
            ToolStripItem item = null;
            foreach (string text in path.Split('|'))
            {
                item = items.First(i => i.Text == text);
                // After each step the search is narrowed to that item's own drop-down items. For
                // "Random|On", Random is found anywhere, then On is looked for only under Random;
                // an item that has no drop-down leaves null, so only the last step may name such
                // an item.
                items = item is ToolStripDropDownItem d ? Items(d.DropDownItems) : null;
            }
            // Only the item named by the last step is clicked; with a one-step path that is the
            // item found directly.
            item.PerformClick();
        }

        static IEnumerable<ToolStripItem> Items(ToolStripItemCollection items) =>
            items.Cast<ToolStripItem>().SelectMany(i => new[] { i }.Concat(i is ToolStripDropDownItem d ? Items(d.DropDownItems) : new ToolStripItem[0]));

        /// <summary>
        /// Answers a file dialog with the whole path. Mono's dialog keeps its result set once a folder
        /// typed into it has opened (the host's "file" answer), and when it is shown again; the host
        /// then skips it and answers the player's window instead.
        /// </summary>
        static void Pick(HostApi host, string path)
        {
            // The two answers are queued in order, the typed path and then accept, and they are
            // used by the next file dialog the player opens; Pick is therefore always called
            // before the click that opens that dialog.
            host.Dialogs.Queue("type " + path);
            host.Dialogs.Queue("accept");
        }

        static void DoubleClick(LoadDVD.Player player, int row)
        {
            // The event names no row (position 0,0), so the row is chosen only by selecting it
            // before the handler is called.
            player.listView1.Items[row].Selected = true;
            player.listView1_MouseDoubleClick(player.listView1, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
        }

        /// <summary>Pastes each text into the list through the player's Paste Link.</summary>
        static void Paste(LoadDVD.Player player, params string[] texts)
        {
            // Each text goes through the clipboard and its own Paste click, so rows arrive in
            // argument order unless random order is on.
            foreach (string text in texts)
            {
                Clipboard.SetText(text);
                Click(player, "Paste Link from Clipboard");
            }
        }

        /// <summary>Acts on a form of type T once it is open and ready (for a dialog the host's answers can't fill).</summary>
        static void WhenOpen<T>(Action<T> act, Func<T, bool> ready = null) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread, and it keeps ticking while the menu
            // click runs a modal form, so it must be started before the click that opens the form;
            // it checks every 50 ms.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // ready lets a caller wait for a later state of a form that is already open, such
                // as the picker showing only Stop; FirstOrDefault takes the first visible match.
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (ready == null || ready(f)));
                if (form == null) return;
                // The timer is disposed before act runs, so each WhenOpen call acts exactly once.
                timer.Dispose();
                act(form);
            };
            timer.Start();
        }

        /// <summary>The media player's playlist: each item's row index and text.</summary>
        static string[] Playlist(LoadDVD.Player player)
        {
            WMPLib.IWMPPlaylist list = player.axWindowsMediaPlayer1.currentPlaylist;
            return Enumerable.Range(0, list.count).Select(i => list[i].getItemInfo("PlayListIndex") + " " + list[i].getItemInfo("Name")).ToArray();
        }

        [Fact]
        public void P27_ToolsMenuShowsPlaysResetsAndHidesThePlayer()
        {
            string a = NewFile("a.mkv"), b = NewFile("b.mkv");
            // The playlist sits in the scene photo folder under profile 2's ID and lists a then b;
            // the settings below point scenephotos at that folder.
            NewFile(Path.Combine("scenes", "100000000002", "DefaultPlayList.m3u"), "#EXTM3U\r\n" + a + "\r\n" + b + "\r\n");
            Run((host, plugin) =>
            {
                // Only one host window exists, and it holds the player control.
                HostWindow window = host.Windows.Single();
                Assert.Equal("Media Player", window.Text);
                Assert.True(window.Visible && plugin.player.Visible);
                Assert.Same(window, plugin.player.Parent);
                // The Tools click saved UsePlayer, which is why a freshly loaded Settings shows
                // it.
                Assert.True(new LoadDVD.Settings().UsePlayer);

                Assert.True(host.Click("DVD", "Play Files From Playlist"));
                Assert.Equal(new[] { a, b }, Rows(plugin.player));
                // Loading a list also starts the first row, and the control's Text is the playing
                // URL.
                Assert.Equal(a, plugin.player.axWindowsMediaPlayer1.Text);

                Assert.True(host.Click("Tools", "Reset Player"));
                Assert.Empty(Rows(plugin.player));
                Assert.Equal("", plugin.player.axWindowsMediaPlayer1.Text);

                // Switching to file associations hides the window and the player, saves UsePlayer
                // as false, and gives the host back its "Play using hosted player" menu item.
                Assert.True(host.Click("Tools", "Play Using File Associations"));
                Assert.False(window.Visible || plugin.player.Visible);
                Assert.False(new LoadDVD.Settings().UsePlayer);
                Assert.Contains(host.MenuItems, m => m.Caption == "Play using hosted player");
            }, s => s.scenephotos = Path.Combine(dir, "scenes"));
        }

        [Fact]
        public void P27_SavedListComesBackInTheNewPlayerOfAReloadedPlugin()
        {
            string a = NewFile("a.mkv");
            Run((host, plugin) =>
            {
                // The answer is queued first, so the dialog opened by Add Files picks a.
                Pick(host, a);
                Click(plugin.player, "Add Files");
                LoadDVD.Player first = plugin.player;
                // After the host raises this event the plug-in holds a different Player instance;
                // the saved list must be loaded into it, with its first row playing.
                host.Raise(806, null);
                Assert.NotSame(first, plugin.player);
                Assert.Equal(new[] { a }, Rows(plugin.player));
                Assert.Equal(a, plugin.player.axWindowsMediaPlayer1.Text);
            });
        }

        [Fact]
        public void P28_FileMenuAddsRowsOnce()
        {
            // f2 lies in a subfolder to check that the folder scan goes below the top folder; byId
            // is named by profile ID and byNumber by collection number 2.
            string file = NewFile("file.mkv"), f1 = NewFile(Path.Combine("folder", "f1.mp3")), f2 = NewFile(Path.Combine("folder", "sub", "f2.mp3"));
            string byId = NewFile(Path.Combine("trailers", "100000000002", "t.mp4")), byNumber = NewFile(Path.Combine("trailers", "2.mp4"));
            // skip.txt is kept out by the ".txt" exclusion typed into the folder picker.
            NewFile(Path.Combine("folder", "skip.txt"));
            Run((host, plugin) =>
            {
                // Flagged profiles without a link add nothing, and play nothing.
                host.FlagDVDByProfileID("100000000001", true);
                // Nothing is flagged with a link yet, so this must add no row.
                Click(plugin.player, "Load MyLinks from Flagged");
                Assert.Empty(Rows(plugin.player));
                // Profile 3 gets one custom link whose URL contains [DVD_TITLE]; the last expected
                // row shows the text this link becomes once profile 3 is flagged.
                host.Profile("100000000003").Add(XElement.Parse("<MyLinks><CustomLinks><L URL=\"http://127.0.0.1/Link+[DVD_TITLE]\" D=\"\" C=\"3\" U=\"1\" /></CustomLinks></MyLinks>"));
                host.FlagDVDByProfileID("100000000003", true);
                Pick(host, file);
                Click(plugin.player, "Add Files");
                // Every row comes again in the second round (the file through the clipboard, see Pick).
                Clipboard.SetText("http://127.0.0.1/clip");
                // The second round repeats every source; the final assert, which lists each row
                // once, shows that rows already in the list aren't added again.
                for (int round = 0; round < 2; round++)
                {
                    // The watcher is set again in each round because it acts once, and it must be
                    // set before the click that opens the picker.
                    WhenOpen<LoadDVD.FolderPicks>(f =>
                    {
                        // The folder is added as a checked row, .txt files are excluded, and
                        // process starts the scan.
                        f.listView1.Items.Add(Path.Combine(dir, "folder")).Checked = true;
                        f.exclude.Text = ".txt";
                        f.process.PerformClick();
                    });
                    Click(plugin.player, "Add Files From Folders");
                    Click(plugin.player, "Paste Link from Clipboard");
                    // This row, /media/one.mkv, comes from the filepath entry that profile 2's
                    // notes already hold, as P31's expected notes also show.
                    Click(plugin.player, "Load Files From Notes");
                    Click(plugin.player, "Load Trailers based on ProfileID");
                    Click(plugin.player, "Load Trailers based on Collection Number");
                    Click(plugin.player, "Load MyLinks from Flagged");
                    Clipboard.SetText(file);
                }
                // The expected order follows round one's clicks, with f1 ahead of f2 from the
                // subfolder; the clipboard text pasted in round two is file, which is already a
                // row.
                Assert.Equal(string.Join("\n", file, f1, f2, "http://127.0.0.1/clip", "/media/one.mkv", byId, byNumber, "http://127.0.0.1/linkThree Discs"), string.Join("\n", Rows(plugin.player)));
            }, s => s.trailerPark = Path.Combine(dir, "trailers"));
        }

        [Fact]
        public void AddFilesFromFoldersStopEndsTheBatch()
        {
            // Two folders are checked, each with one file, so the result shows where the batch
            // stopped.
            string a = NewFile(Path.Combine("A", "a.mp3"));
            NewFile(Path.Combine("B", "b.mp3"));
            Run((host, plugin) =>
            {
                WhenOpen<LoadDVD.FolderPicks>(f =>
                {
                    f.listView1.Items.Add(Path.Combine(dir, "A")).Checked = true;
                    f.listView1.Items.Add(Path.Combine(dir, "B")).Checked = true;
                    f.process.PerformClick();
                });
                // Between two folders the picker shows only its Stop.
                WhenOpen<LoadDVD.FolderPicks>(f => f.stop.PerformClick(), f => f.stop.Visible && !f.process.Visible);
                Click(plugin.player, "Add Files From Folders");
                Assert.Equal(new[] { a }, Rows(plugin.player));
            });
        }

        [Theory]
        [InlineData(".m3u")]
        [InlineData(".wpl")]
        [InlineData(".html")]
        public void P29_SavedPlayListLoadsBackIntoTheSameRows(string extension)
        {
            // b sits in a folder whose name has a space, and the third row is a web link with a
            // query, so each format has to keep both unchanged.
            string a = NewFile("a.mkv"), b = NewFile(Path.Combine("sub dir", "b.mp3")), list = Path.Combine(dir, "list" + extension);
            Run((host, plugin) =>
            {
                // All three rows are checked, so all of them are saved, then the list is cleared
                // and loaded back from the same file.
                Paste(plugin.player, a, b, "http://127.0.0.1/page?a=1");
                Click(plugin.player, "Check All");
                Pick(host, list);
                Click(plugin.player, "Save Checked Items To PlayList");
                Click(plugin.player, "Clear List");
                Assert.Empty(Rows(plugin.player));

                Pick(host, list);
                Click(plugin.player, "Load PlayList");
                // The loaded rows match the saved ones in order, and the first one starts playing.
                Assert.Equal(new[] { a, b, "http://127.0.0.1/page?a=1" }, Rows(plugin.player));
                Assert.Equal(a, plugin.player.axWindowsMediaPlayer1.Text);
            });
        }

        [Fact]
        public void P30_DoubleClickPrevNextAndZonePlayTheRowOnItsSurface()
        {
            string a = NewFile("a.mkv"), b = NewFile("b.mkv");
            Run((host, plugin) =>
            {
                LoadDVD.Player player = plugin.player;
                // Describes playback as the static CurrentPlayer plus what is visible: the media
                // player's URL, "browser" for the web surface, or nothing.
                Func<string> playing = () => LoadDVD.LoadDVD.CurrentPlayer + " " + (player.axWindowsMediaPlayer1.Visible ? player.axWindowsMediaPlayer1.Text : player.webBrowser1.Visible ? "browser" : "");
                Paste(player, a, b, "http://127.0.0.1/page");
                // Row 1 is b, a file, so it plays on wmp.
                DoubleClick(player, 1);
                Assert.Equal("wmp " + b, playing());
                // Next goes from row 1 to the web page at row 2 and then wraps to row 0; Prev
                // wraps from 0 back to 2 and then returns to 1.
                Click(player, "Next");
                Assert.Equal("web browser", playing());
                Click(player, "Next");
                Assert.Equal("wmp " + a, playing());
                Click(player, "Prev");
                Assert.Equal("web browser", playing());
                Click(player, "Prev");
                Assert.Equal("wmp " + b, playing());
                // The zone at the middle of the right edge goes to the next row.
                Zone(player, player.Width - 10, player.Height / 2);
                Assert.Equal("web browser", playing());
                Assert.Equal(2, LoadDVD.Player.currentitem);
            });
        }

        [Fact]
        public void P31_CheckedRowsAppendedToTheNotesAndSaved()
        {
            string a = NewFile("a.mkv"), b = NewFile("b.mkv");
            Run((host, plugin) =>
            {
                // The notes are read from the collection file on disk, so the asserts also prove
                // that they were saved.
                Func<string> notes = () => (string)XDocument.Load(host.CollectionPath).Root.Elements("DVD").Single(p => (string)p.Element("ID") == "100000000002").Element("Notes");
                Paste(plugin.player, a, b, "http://127.0.0.1/page");
                Click(plugin.player, "Check All");
                // The web page row is unchecked, so only a and b are written.
                plugin.player.listView1.Items[2].Checked = false;
                // Each action shows one dialog, answered with OK.
                host.Dialogs.Queue("press OK");
                Click(plugin.player, "Apend Checked Items To Notes  as URLs");
                // The earlier filepath entry is kept, and the checked rows follow as links named
                // Media Clip 1 and 2 in row order.
                string urls = "[filepath disc=\"1\"]/media/one.mkv[/filepath]</br><a href=\"" + a + "\">Media Clip: 1</a></br><a href=\"" + b + "\">Media Clip: 2</a>";
                Assert.Equal(urls, notes());
                host.Dialogs.Queue("press OK");
                Click(plugin.player, "Append Checked Items To Notes as Filepaths");
                // The filepaths go on new lines, with discs numbered from 1 and unquoted; carriage
                // returns are removed so that line endings don't affect the compare.
                Assert.Equal(urls + "\n[filepath disc=1]" + a + "[/filepath]\n[filepath disc=2]" + b + "[/filepath]", notes().Replace("\r", ""));
                // The typed text replaces the whole notes, and Pending being 0 shows that every
                // queued answer was used.
                host.Dialogs.Queue("type Edited.");
                host.Dialogs.Queue("press OK");
                Click(plugin.player, "Edit Notes");
                Assert.Equal("Edited.", notes());
                Assert.Equal(0, host.Dialogs.Pending);
            });
        }

        [Fact]
        public void P32_SlideshowsPlayThePhotoFoldersAndTheDisplayedDVDsHeadshots()
        {
            // s1 lies at the top of the scene folder and s2 in a profile folder, so both levels
            // have to be found.
            string s1 = NewFile(Path.Combine("scenes", "s1.jpg")), s2 = NewFile(Path.Combine("scenes", "100000000009", "s2.jpg"));
            // The credits folder isn't made yet, and the first name is unique so the headshot
            // can't match files left from other runs.
            string c1 = Path.Combine(dir, "credits", "c1.jpg"), heads = Path.Combine(dir, "heads"), first = "Ann" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(dir, "docs"));
            // The host's headshot of the cast member, beside the collection.
            string hostHeadshot = Path.Combine(LoadDVDTests.Temp, "Headshots", first + "_Lee_1970.jpg");
            Directory.CreateDirectory(Path.GetDirectoryName(hostHeadshot));
            // A real 8×8 JPEG is written so that later image reads of the copy succeed.
            using (System.Drawing.Bitmap photo = new System.Drawing.Bitmap(8, 8))
            using (FileStream jpg = File.Create(hostHeadshot))
                photo.Save(jpg, System.Drawing.Imaging.ImageFormat.Jpeg);
            // The host headshot lies outside dir, which Dispose doesn't clean, so it is deleted
            // here.
            try
            {
                Run((host, plugin) =>
                {
                    LoadDVD.Player player = plugin.player;
                    // Rows come from a folder scan, so they are compared as sets, and the first
                    // row is the one playing.
                    Click(player, "All Scene Photos");
                    Assert.Equal(Set(s1, s2), Set(Rows(player)));
                    Assert.Equal(Rows(player)[0], player.axWindowsMediaPlayer1.Text);
                    // A credit photo folder that isn't there ends in the search's error box; the scenes still play.
                    host.Dialogs.Queue("press OK");
                    Click(player, "All Credit and Scene Photos");
                    Assert.Equal(0, host.Dialogs.Pending);
                    Assert.Equal(Set(s1, s2), Set(Rows(player)));
                    // Once c1 exists, the same command adds it beside the scenes.
                    NewFile(c1);
                    Click(player, "All Credit and Scene Photos");
                    Assert.Equal(Set(c1, s1, s2), Set(Rows(player)));

                    // The new profile's single cast member matches the host headshot by first
                    // name, last name and birth year.
                    host.Collection.Root.Add(XElement.Parse("<DVD><ID>100000000009</ID><Title>Cast</Title><Cast><Person First=\"" + first + "\" Middle=\"\" Last=\"Lee\" BirthYear=\"1970\" /></Cast></DVD>"));
                    host.Select("100000000009");
                    Click(player, "Displayed DVD Cast/Crew/Scenes");
                    // The host headshot is written into the headshots folder under this name and
                    // plays first; the rows hold it and profile 9's scene photo.
                    string written = Path.Combine(heads, "Lee_" + first + "__1970.jpg");
                    Assert.Equal(heads + "\\Lee_" + first + "__1970.jpg", player.axWindowsMediaPlayer1.Text);
                    // The code joins its paths with a backslash, Mono's folder listing adds a slash.
                    Assert.Equal(Set(written, s2), Set(Rows(player).Select(r => r.Replace("\\/", "/").Replace('\\', '/')).Distinct().ToArray()));
                    // The written file still reads as a JPEG.
                    using (System.Drawing.Image jpeg = System.Drawing.Image.FromFile(written))
                        Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg, jpeg.RawFormat);
                }, s =>
                {
                    // The docs folder, made above, exists, while credits starts out missing.
                    s.scenephotos = Path.Combine(dir, "scenes");
                    s.creditphotos = Path.Combine(dir, "credits");
                    s.headshots = heads;
                    s.profilerdocs = Path.Combine(dir, "docs");
                });
            }
            finally
            {
                File.Delete(hostHeadshot);
            }
        }

        [Fact]
        public void P33_ListUpkeepRandomOrderFontAndConfiguration()
        {
            Run((host, plugin) =>
            {
                LoadDVD.Player player = plugin.player;
                // One character per row: x for checked, - for unchecked.
                Func<string> checks = () => string.Concat(player.listView1.Items.Cast<ListViewItem>().Select(i => i.Checked ? "x" : "-"));
                Paste(player, "http://127.0.0.1/1", "http://127.0.0.1/2", "http://127.0.0.1/3", "http://127.0.0.1/4");
                Click(player, "Check All");
                Assert.Equal("xxxx", checks());
                Click(player, "Uncheck All");
                // Uncheck leaves "----", checking row 1 gives "-x--", and inverting gives "x-xx",
                // so only row 1 (…/2) survives the delete.
                player.listView1.Items[1].Checked = true;
                Click(player, "Invert Checks");
                Assert.Equal("x-xx", checks());
                Click(player, "Delete Checked Items");
                Assert.Equal(new[] { "http://127.0.0.1/2" }, Rows(player));
                // The playlist follows the deletion, and the surviving row is its index 0.
                Assert.Equal(new[] { "0 http://127.0.0.1/2" }, Playlist(player));

                // With random order on, rows go in at random places and the playlist follows them.
                Click(player, "Random|On");
                Paste(player, "http://127.0.0.1/1", "http://127.0.0.1/3", "http://127.0.0.1/4", "http://127.0.0.1/5");
                Assert.Equal(Set("http://127.0.0.1/1", "http://127.0.0.1/2", "http://127.0.0.1/3", "http://127.0.0.1/4", "http://127.0.0.1/5"), Set(Rows(player)));
                // Rows were pasted after …/2 in rising order, so the asserts check that the same
                // five URLs are all present but no longer in sorted order.
                Assert.NotEqual(Rows(player).OrderBy(r => r), Rows(player));
                // The playlist index of each item equals its row's position.
                Assert.Equal(Rows(player).Select((r, i) => i + " " + r), Playlist(player));
                Click(player, "Random|Off");
                // With random order off, a new row goes at the end.
                Paste(player, "http://127.0.0.1/6");
                Assert.Equal("http://127.0.0.1/6", Rows(player).Last());

                // Large sets every row's font to 14 points.
                Click(player, "Large");
                Assert.All(player.listView1.Items.Cast<ListViewItem>(), i => Assert.Equal(14, i.Font.Size));
                // Clearing empties both the list and the media player's playlist.
                Click(player, "Clear List");
                Assert.Empty(Rows(player));
                Assert.Empty(Playlist(player));

                // The set answers fill the configuration fields by name before OK, and the saved
                // values are read back from disk.
                host.Dialogs.Queue("set mountCmd %programs%\\mount.exe %d %f");
                host.Dialogs.Queue("set mountDrive M");
                host.Dialogs.Queue("set unmountCmd %programs%\\mount.exe -u");
                host.Dialogs.Queue("press OK");
                Click(player, "Configuration");
                LoadDVD.Settings saved = new LoadDVD.Settings();
                Assert.Equal("%programs%\\mount.exe %d %f|M|%programs%\\mount.exe -u", saved.mountCmd + "|" + saved.mountDrive + "|" + saved.unmountCmd);
            });
        }

        [Fact]
        public void P33_DiscImageIsMountedAndPlaysOnTheDVDPlayer()
        {
            // The image holds plain text; drive is a folder path that the commands use in the
            // place of a drive letter.
            string image = NewFile("film.iso", "image"), log = Path.Combine(dir, "commands.log"), drive = Path.Combine(dir, "drive");
            // The mount tool makes the image's VIDEO_TS appear at the drive; both tools log their arguments.
            string mount = NewFile("mount.exe", "#!/bin/sh\necho mount \"$@\" >> '" + log + "'\nmkdir -p \"$1:/VIDEO_TS\" && cp \"$2\" \"$1:/VIDEO_TS/VIDEO_TS.IFO\"\n");
            string unmount = NewFile("unmount.exe", "#!/bin/sh\necho unmount \"$@\" >> '" + log + "'\n");
            // The tools are shell scripts, so they are made executable before the player runs
            // them.
            System.Diagnostics.Process.Start("chmod", "+x '" + mount + "' '" + unmount + "'").WaitForExit();
            Run((host, plugin) =>
            {
                Paste(plugin.player, image);
                DoubleClick(plugin.player, 0);
                // The image row is played on the DVD player, in its own surface.
                Assert.Equal(PT.DVD, LoadDVD.LoadDVD.CurrentPlayer);
                Assert.True(plugin.player.axWindowsMediaPlayer2.Visible);
                // The DVD player opens the IFO at the drive, joined with backslashes.
                Assert.Equal(drive + ":\\VIDEO_TS\\VIDEO_TS.IFO", plugin.player.axWindowsMediaPlayer2.Text);
                // The unmount command runs before the mount, and %d and %f are replaced by the
                // drive and the image path.
                Assert.Equal(new[] { "unmount " + drive, "mount " + drive + " " + image }, File.ReadAllLines(log));
                // The top left corner of the DVD surface brings the list back.
                Zone(plugin.player, 10, 10, plugin.player.axWindowsMediaPlayer2);
                Assert.True(plugin.player.listView1.Visible && !plugin.player.axWindowsMediaPlayer2.Visible);
            }, s =>
            {
                // The unmount tool is given the drive as part of its command, so its log line
                // shows the same path.
                s.mountCmd = mount + " %d %f";
                s.unmountCmd = unmount + " " + drive;
                s.mountDrive = drive;
            });
        }

        /// <summary>The surface a row plays on, and what TranslateUrl makes of it for that surface.</summary>
        [Theory]
        [InlineData("http://www.youtube.com/watch?v=abcdefghijk", "youtube", "src=\"http://www.youtube.com/v/abcdefghijk&hl=en&fs=1&autoplay=1\"")]
        [InlineData("https://www.youtube.com/embed/abcdefghijk", "youtube", "src=\"http://www.youtube.com/v/abcdefghijk&hl=en")]
        [InlineData("[youtube id=\"abcdefghijk\"]", "youtube", "src=\"http://www.youtube.com/v/abcdefghijk&hl=en")]
        [InlineData("<object><param name=\"movie\" value=\"http://www.vevo.com/VideoPlayer/Index?videoid=V1&playlist=false\"></param></object>", "vevo", "Index?videoid=V1&playlist=false&autoplay=1")]
        [InlineData("<object><param name=\"movie\" value=\"http://www.hulu.com/embed/H1\"></param></object>", "hulu", "src=\"http://www.hulu.com/embed/H1\" type")]
        [InlineData("<embed src=\"http://127.0.0.1/a.swf\" type=\"application/x-shockwave-flash\"></embed>", "Flash", "<embed src=\"http://127.0.0.1/a.swf\"")]
        // Autoplay goes on the first http value, which keeps all its characters.
        [InlineData("<object><param name=\"movie\" value=\"http://127.0.0.1/v.swf\"></param><embed src=\"http://127.0.0.1/v.swf\" type=\"application/x-shockwave-flash\"></embed></object>", "Flash", "value=\"http://127.0.0.1/v.swf?&autoplay=1\"")]
        [InlineData("http://127.0.0.1/page", "web", "http://127.0.0.1/page")]
        [InlineData("http://netflix.com/trailer", "wmp", "http://netflix.com/trailer")]
        [InlineData("/media/film.iso", "DVD", "M:\\VIDEO_TS\\VIDEO_TS.IFO")]
        [InlineData("/media/film.mkv", "wmp", "/media/film.mkv")]
        public void WhichPlayerAndTranslateUrl(string url, string surface, string part)
        {
            // The saved drive M is what the .iso case turns into M:\VIDEO_TS\VIDEO_TS.IFO.
            LoadDVD.Settings settings = new LoadDVD.Settings();
            settings.mountDrive = "M";
            settings.Save();
            // The Player is made directly, with no host, and disposed after the asserts.
            using (LoadDVD.Player player = new LoadDVD.Player())
            {
                // WhichPlayer's result is compared by its enum name, such as "youtube" or "DVD".
                Assert.Equal(surface, player.WhichPlayer(url).ToString());
                // TranslateUrl rewrites url in place for the wmp surface, and only a telling part
                // of the result is checked.
                player.TranslateUrl(ref url, PT.wmp);
                Assert.Contains(part, url);
            }
        }
    }
}
