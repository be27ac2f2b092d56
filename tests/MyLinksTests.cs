using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Host;
using Valsafen.DVDProfilerPlugin;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs P21-P26: the link tools and the FilePaths import, over the test collection with My Links given to
    /// 100000000002. P24 and P25 wait on a web page first (no browser engine under Mono): the rows they write
    /// are tested directly.
    /// </summary>
    public class MyLinksTests
    {
        const string Two = "100000000002", Three = "100000000003", One = "100000000001";
        /// <summary>The header row of ExportMyLinks's CSV.</summary>
        const string Header = "upcean, title, linkURL, linkDesc, LinkCat, LinkUse \r\n";
        /// <summary>
        /// The default link for Start has category 3 and use 1, so profile Two holds exactly this
        /// one link unless a test passes its own.
        /// </summary>
        const string Link = "<L URL=\"http://127.0.0.1/one.html\" D=\"One\" C=\"3\" U=\"1\" />";

        /// <summary>
        /// Differs from LoadDVDTests.Start only in the My Links block added to Two before the
        /// plug-in loads.
        /// </summary>
        static HostApi Start(out LoadDVD.LoadDVD plugin, string links = Link)
        {
            HostApi host = LoadDVDTests.NewHost();
            // The links string goes into the XML as it is, so its attribute values must already be
            // escaped, as the &amp; and &lt; in ExportedMyLinksImportAsTheSameLinks are.
            host.Profile(Two).Add(XElement.Parse("<MyLinks><CustomLinks>" + links + "</CustomLinks></MyLinks>"));
            plugin = new LoadDVD.LoadDVD();
            host.Start(plugin);
            return host;
        }

        /// <summary>A profile's saved My Links, "URL D C U" each.</summary>
        static string[] Links(HostApi host, string id) =>
            XDocument.Load(host.CollectionPath).Root.Elements("DVD").Single(p => (string)p.Element("ID") == id)
                .Descendants("L").Select(l => string.Join(" ", l.Attributes().Select(a => a.Value))).ToArray();

        /// <summary>
        /// Clicks an import and picks a CSV of these lines, queues the answers for its progress window, and
        /// presses OK on the message box that ends it once that is open (queued up front, the answer would go
        /// to the progress window, open before it); returns what the box said, null when none opened.
        /// </summary>
        static string Import(HostApi host, string path, string caption, string[] lines, params string[] answers)
        {
            string csv = Path.GetTempFileName();
            File.WriteAllLines(csv, lines);
            host.Dialogs.Queue("file " + csv);
            foreach (string answer in answers) host.Dialogs.Queue(answer);
            string said = null;
            // A Windows Forms timer ticks on the UI thread's message loop, so it keeps firing
            // every 50 ms while Click below runs the import's modal windows.
            using (Timer box = new Timer { Interval = 50 })
            {
                box.Tick += (s, e) =>
                {
                    Form f = host.Dialogs.Open(true);
                    // Ticks do nothing once an answer is recorded, while no form is open, or while
                    // the open form is another window such as the progress window. The closing box
                    // therefore gets exactly one "press OK".
                    if (said != null || f == null || !new[] { "Bulk Import Complete.", "Error Reading CSV File." }.Contains(f.Text)) return;
                    // The description is what tests compare, e.g. "'Error Reading CSV File.'
                    // profileID not found.": the quoted caption, then the text.
                    said = DialogAnswers.Describe(f);
                    host.Dialogs.Queue("press OK");
                };
                box.Start();
                Assert.True(host.Click(path, caption));
            }
            // Every queued answer, the timer's OK included, must have been taken. A leftover
            // answer means a window the test expected never opened.
            Assert.Equal(0, host.Dialogs.Pending);
            File.Delete(csv);
            return said;
        }

        /// <summary>
        /// Only Start is queued here, so an import through this helper keeps a profile's existing
        /// links.
        /// </summary>
        static string ImportMyLinks(HostApi host, params string[] lines) => Import(host, "Tools\\Link Tools", "Import MyLinks ...", lines, "press Start");

        [Fact]
        public void P21_FlagAllMyLinksFlagsTheProfilesWithLinksFirst()
        {
            HostApi host = Start(out LoadDVD.LoadDVD plugin);
            try
            {
                Assert.True(host.Click("Online\\My Links", "Flag All MyLinks ..."));
                // Only Two got links from Start, so it is the only profile flagged.
                Assert.Equal(new[] { Two }, host.Flagged);
                // Sorted flagged first, and the user's (empty) filter set is back.
                Assert.Equal(new[] { Two, One, Three }, host.Displayed().Select(p => (string)p.Element("ID")));
            }
            finally
            {
                host.Quit();
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void P22_ImportMyLinksAddsThemFlagsAndReportsUnknownCodes(bool clear)
        {
            HostApi host = Start(out LoadDVD.LoadDVD plugin);
            try
            {
                // With clear, the Clear Existing answer is queued before Start, because the
                // progress window takes its answers in queue order.
                string said = Import(host, "Tools\\Link Tools", "Import MyLinks ...", new[]
                {
                    "upcean,linkurl,linkdesc,linkcat,linkuse",
                    Two + ",http://127.0.0.1/two.html,Two,Re,I",
                    // A row without a code is passed by.
                    ",http://127.0.0.1/empty.html,Empty,T,T",
                    "999999999999,http://127.0.0.1/none.html,None,T,T",
                    Three + ",http://127.0.0.1/three.html,Three,Ga,M",
                }, clear ? new[] { "press Clear Existing My Links", "press Start" } : new[] { "press Start" });
                // The unknown code is listed, but the row with an empty code is not.
                Assert.Contains("UPCs Not Found: | -------------------------------- | 999999999999", said);
                Assert.Equal(new[] { Two, Three }, host.Flagged.OrderBy(id => id));
            }
            finally
            {
                host.Quit();
            }
            string[] two = { "http://127.0.0.1/two.html Two 4 2" };
            Assert.Equal(clear ? two : new[] { "http://127.0.0.1/one.html One 3 1" }.Concat(two), Links(host, Two));
            Assert.Equal(new[] { "http://127.0.0.1/three.html Three 7 4" }, Links(host, Three));
        }

        [Fact]
        public void P23_ClearFromFlaggedEmptiesTheirLinksAndUnflagsThem()
        {
            HostApi host = Start(out LoadDVD.LoadDVD plugin);
            try
            {
                // Three is flagged too, though it has no links; Clear still unflags it.
                host.FlagDVDByProfileID(Two, true);
                host.FlagDVDByProfileID(Three, true);
                host.Dialogs.Queue("press Yes");
                Assert.True(host.Click("Online\\My Links", "Clear From Flagged ..."));
                Assert.Equal(0, host.Dialogs.Pending);
                Assert.Empty(host.Flagged);
            }
            finally
            {
                host.Quit();
            }
            Assert.Empty(Links(host, Two));
        }

        /// <summary>The rows ExportMyLinks writes for a profile's links, after its web wait.</summary>
        static string ExportRows(LoadDVD.LoadDVD plugin, HostApi host, string id)
        {
            host.DVDByProfileID(out IDVDInfo dvd, id, -1, -1);
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(dvd.GetMyLinksXML());
            string outfile = Header;
            // FormatLinkEntry appends one CSV row per L node to outfile by ref. Calling it
            // directly skips the web wait that ExportMyLinks does first.
            foreach (XmlNode node in xdoc.SelectNodes("/CustomLinks/L")) plugin.FormatLinkEntry(id, node, ref outfile, ref dvd);
            return outfile;
        }

        [Fact]
        public void P24_ExportFlaggedMyLinksRows()
        {
            // Link b has no D and no U, so its row should carry an empty description and "" for
            // the use.
            HostApi host = Start(out LoadDVD.LoadDVD plugin, "<L URL=\"http://127.0.0.1/a.html\" D=\"A\" C=\"1\" U=\"2\" /><L URL=\"http://127.0.0.1/b.html\" C=\"9\" />"
                + "<L URL=\"http://127.0.0.1/c.html\" D=\"say &quot;hi&quot;\" C=\"3\" U=\"1\" />");
            try
            {
                Assert.True(host.Click("Tools\\Link Tools", "Export Flagged MyLinks ..."));
                // Nothing is flagged in this test, so the menu export ends with this notice.
                Assert.Equal(("Nothing To Do.", "Finished"), host.Notifications.Last());
                Assert.Equal(Header
                    + "\"100000000002\",\"One Disc\",\"http://127.0.0.1/a.html\",\"A\",OF,I\r\n"
                    + "\"100000000002\",\"One Disc\",\"http://127.0.0.1/b.html\",\"\",T,\"\"\r\n"
                    // A quote inside a field is doubled.
                    + "\"100000000002\",\"One Disc\",\"http://127.0.0.1/c.html\",\"say \"\"hi\"\"\",T,T\r\n", ExportRows(plugin, host, Two));
            }
            finally
            {
                host.Quit();
            }
        }

        [Fact]
        public void P25_OnlineLinkRowsImportInTheCategoriesOfTheirPageHeaders()
        {
            HostApi host = Start(out LoadDVD.LoadDVD plugin);
            try
            {
                host.DVDByProfileID(out IDVDInfo dvd, Three, -1, -1);
                string outfile = Header;
                // The letters ExportMyLinks gives the links under each page header.
                string[] letters = { "Of T", "F T", "T T", "Re N", "Ra N", "Ge N", "Ga N" };
                // addlinks appends one row with the given category and use letters, the same way
                // FormatLinkEntry builds rows from stored links.
                for (int i = 0; i < letters.Length; i++) plugin.addlinks(Three, ref outfile, ref dvd, "http://127.0.0.1/" + i, "L" + i, letters[i].Split(' ')[0], letters[i].Split(' ')[1]);
                Assert.StartsWith(Header + "\"100000000003\",\"Three Discs\",\"http://127.0.0.1/0\",\"L0\",Of,T\r\n", outfile);
                // Null means neither closing box opened, so every row's code was found.
                Assert.Null(ImportMyLinks(host, outfile.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)));
            }
            finally
            {
                host.Quit();
            }
            // Skip(2) leaves C and U. Of, F, T, Re, Ra, Ge and Ga become 1 to 7, and use T becomes
            // 1 while N becomes 0.
            Assert.Equal(new[] { "1 1", "2 1", "3 1", "4 0", "5 0", "6 0", "7 0" }, Links(host, Three).Select(l => string.Join(" ", l.Split(' ').Skip(2))));
        }

        [Fact]
        public void P26_ImportFilePathsSetsDiscsAndNotesBehindPro()
        {
            // Import FilePaths is only reached with ProVersion on; the finally block turns it back
            // off even if an assertion fails.
            LoadDVD.LoadDVD.ProVersion = true;
            HostApi host = Start(out LoadDVD.LoadDVD plugin);
            try
            {
                string said = Import(host, "Tools", "Import FilePaths", new[]
                {
                    "profileID,location,disc,slot,notes",
                    // Empty notes: the disc is set, no notes added, and the next rows come in.
                    One + ",cx995v1,2,7,",
                    Three + ",file,2,,\"[filepath disc=\"\"2\"\"]/media/two.mkv[/filepath]\"",
                    "999999999999,file,1,,Lost",
                });
                Assert.Contains("UPCs Not Found: | -------------------------------- | 999999999999", said);
                Assert.Equal(new[] { One, Three }, host.Flagged.OrderBy(id => id));
            }
            finally
            {
                LoadDVD.LoadDVD.ProVersion = false;
                host.Quit();
            }
            // saved[0] and saved[2] rely on collection.xml listing One, Two and Three in that
            // order.
            XElement[] saved = XDocument.Load(host.CollectionPath).Root.Elements("DVD").ToArray();
            string Discs(XElement p) => string.Join(" | ", p.Descendants("Disc").Select(d => d.Attribute("DescriptionSideA").Value + "," + d.Attribute("Location").Value + "," + d.Attribute("Slot").Value));
            // The imported filepath tag is added after the profile's existing notes, with a CRLF
            // between them.
            Assert.Equal("Three discs.\r\n[filepath disc=\"2\"]/media/two.mkv[/filepath]", (string)saved[2].Element("Notes"));
            // Disc 2 gets the location "file", and the empty slot field leaves its slot at 13.
            Assert.Equal("Feature,,12 | Extras,file,13 | Bonus,,14", Discs(saved[2]));
            Assert.Equal("", (string)saved[0].Element("Notes"));
            // One's row sets disc 2 to cx995v1 in slot 7; disc 1 is untouched, and the empty notes
            // field adds nothing.
            Assert.Equal("Main Feature,, | Bonus Materials,cx995v1,7", Discs(saved[0]));
        }

        [Theory]
        // Header names in any case and spacing, profileid for the code, the link text first: no linkcat or
        // linkuse column gives T and T.
        [InlineData("LinkDesc, ProfileID ,LinkURL", "Fan page,100000000003,http://127.0.0.1/f.html", "http://127.0.0.1/f.html Fan page 3 1")]
        // A quote mark and dashes leave the code, an empty text takes the URL, N is 0, an unknown use 0.
        [InlineData("upcean,linkurl,linkdesc,linkcat,linkuse", "'100-000-000-003,http://127.0.0.1/n.html,,n,x", "http://127.0.0.1/n.html http://127.0.0.1/n.html 0 0")]
        [InlineData("code,linkurl,linkdesc", "100000000003,http://127.0.0.1/c.html,Code", null)]
        public void ImportMyLinksMatchesHeadersAndLetters(string header, string row, string link)
        {
            HostApi host = Start(out LoadDVD.LoadDVD plugin);
            try
            {
                string said = ImportMyLinks(host, header, row);
                // A header with neither upcean nor profileid ends the read with this box.
                Assert.Equal(link == null ? "'Error Reading CSV File.' profileID not found." : null, said);
            }
            finally
            {
                host.Quit();
            }
            // Three holds the one imported link, or no link when the header was rejected.
            Assert.Equal(link == null ? new string[0] : new[] { link }, Links(host, Three));
        }

        [Fact]
        public void ExportedMyLinksImportAsTheSameLinks()
        {
            // Nine links with C from 0 to 8 and U running 0 to 4 by c % 5. Their text holds &, <
            // and >, to check that escaping survives export and import.
            string links = string.Concat(Enumerable.Range(0, 9).Select(c => "<L URL=\"http://127.0.0.1/" + c + "\" D=\"Tom &amp; Jerry &lt;" + c + "&gt;\" C=\"" + c + "\" U=\"" + c % 5 + "\" />"));
            HostApi host = Start(out LoadDVD.LoadDVD plugin, links);
            try
            {
                string csv = ExportRows(plugin, host, Two);
                // Existing links are cleared first, so after the import Two holds only the
                // re-imported rows, in export order.
                Assert.Null(Import(host, "Tools\\Link Tools", "Import MyLinks ...", csv.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries), "press Clear Existing My Links", "press Start"));
                // Flagged once its links were set.
                Assert.Equal(new[] { Two }, host.Flagged);
            }
            finally
            {
                host.Quit();
            }
            // Each link comes back with the same URL, the unescaped text, and the same C and U.
            Assert.Equal(Enumerable.Range(0, 9).Select(c => "http://127.0.0.1/" + c + " Tom & Jerry <" + c + "> " + c + " " + c % 5), Links(host, Two));
        }

        [Fact]
        public void CancelBeforeStartOrAShortRowImportsNothing()
        {
            LoadDVD.LoadDVD.ProVersion = true;
            HostApi host = Start(out LoadDVD.LoadDVD plugin);
            try
            {
                string[] lines = { "upcean,linkurl,linkdesc", Three + ",http://127.0.0.1/three.html,Three" };
                // Pressing Cancel before Start opens no closing box, so Import returns null.
                Assert.Null(Import(host, "Tools\\Link Tools", "Import MyLinks ...", lines, "press Cancel"));
                Assert.Equal(("Stopped.", "Operation Cancelled by User."), host.Notifications.Last());
                // A row short of the link columns ends the import before anything is saved.
                Assert.Null(ImportMyLinks(host, lines[0], lines[1], One + ",http://127.0.0.1/one.html"));
                Assert.Equal("Error Reading CSV File.", host.Notifications.Last().Caption);
                // A FilePaths row of fewer than five fields stops the whole read.
                Assert.Equal("'Error Reading CSV File.' Too few feilds.", Import(host, "Tools", "Import FilePaths", new[] { "profileID,location,disc,slot,notes", Three + ",file,1,9,Notes", One + ",file,1,9" }));
                // None of the three imports flagged a profile.
                Assert.Empty(host.Flagged);
            }
            finally
            {
                LoadDVD.LoadDVD.ProVersion = false;
                host.Quit();
            }
            // Nothing was saved: Three has no links and its notes are unchanged, even though the
            // first FilePaths row was complete.
            Assert.Empty(Links(host, Three));
            Assert.Equal("Three discs.", (string)XDocument.Load(host.CollectionPath).Root.Elements("DVD").ElementAt(2).Element("Notes"));
        }
    }
}
