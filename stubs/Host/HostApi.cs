// Stand-in for the catalogue host program (the real one can't be had here): the host API that plug-ins get
// in Load, over a collection file in a plain XML format of its own, with the main window, the plug-in
// loading, the events, the menus and the typed commands. Host.exe and the in-process tests both drive it:
// new HostApi(collection), Start(plugin), Select(id), Click(path, caption), Options(), Quit().
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Valsafen.DVDProfilerPlugin;

namespace Host
{
    /// <summary>A menu item: a plug-in's (RegisterMenuItem), or the host's own when Action is set.</summary>
    public class MenuEntry
    {
        public string Token, Path, Caption;
        public int MenuID, EventID;
        public bool Glyph, Toolbar;
        internal IDVDProfilerPlugin Owner;
        internal Action Action;
        internal ToolStripMenuItem Item;
        internal ToolStripButton Button;

        public override string ToString() => Token + " " + (MenuID == 0 ? "main" : "context") + " " + Path + "|" + Caption + " id=" + EventID + (Glyph ? " glyph" : "") + (Toolbar ? " toolbar" : "");
    }

    public class HostApi : IDVDProfilerAPI
    {
        public readonly string CollectionPath;
        public readonly XDocument Collection;
        public readonly MainForm Form;
        public readonly DialogAnswers Dialogs;
        public readonly List<IDVDProfilerPlugin> Plugins = new List<IDVDProfilerPlugin>();
        /// <summary>The plug-ins' menu items that are registered now.</summary>
        public readonly List<MenuEntry> MenuItems = new List<MenuEntry>();
        public readonly List<(string Caption, string Text)> Notifications = new List<(string Caption, string Text)>();
        public readonly HashSet<string> Flagged = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public readonly List<HostWindow> Windows = new List<HostWindow>();
        public string DisplayedID;
        public bool FlaggedFirst;
        readonly List<MenuEntry> hostItems = new List<MenuEntry>();
        readonly Dictionary<IDVDProfilerPlugin, HashSet<int>> events = new Dictionary<IDVDProfilerPlugin, HashSet<int>>();
        IDVDProfilerPlugin current;
        string lastError = "", filter = "";
        int tokens, busy;

        /// <summary>Reads the collection and makes the main window (not shown) on the calling thread, the UI thread.</summary>
        public HostApi(string collectionPath)
        {
            CollectionPath = Path.GetFullPath(collectionPath);
            Collection = XDocument.Load(CollectionPath);
            DisplayedID = Profiles.Select(Id).FirstOrDefault();
            Form = new MainForm(this);
            // The handle ties the window to this thread, so that calls from other threads are marshalled onto it.
            IntPtr handle = Form.Handle;
            Dialogs = new DialogAnswers(Form);
            HostItem(0, "File", "Exit", Quit);
            HostItem(0, "Tools", "Options...", Options);
            HostItem(0, "DVD", "Personalize...", () => DisplayDVDPersonalize(GetDisplayedDVD()));
            HostItem(0, "Help", "Plug-ins...", () => MessageBox.Show(string.Join("\n", Plugins.OfType<IDVDProfilerPluginInfo>().Select(Info)), "Plug-ins"));
            HostItem(1, "Sort By", "Flagged First", () => { FlaggedFirst = true; RequeryDatabase(); });
            Form.Fill();
        }

        #region collection
        IEnumerable<XElement> Profiles => Collection.Root.Elements("DVD");
        static string Id(XElement profile) => (string)profile.Element("ID");
        public XElement Profile(string id) => Profiles.FirstOrDefault(p => string.Equals(Id(p), id, StringComparison.OrdinalIgnoreCase));

        /// <summary>The profiles that pass the filter set, flagged ones first after "Sort By", "Flagged First".</summary>
        public List<XElement> Displayed() => Profiles.Where(p => filter.Split(';', '\r', '\n').All(c => Passes(p, c.Trim()))).OrderBy(p => FlaggedFirst && Flagged.Contains(Id(p)) ? 0 : 1).ToList();

        /// <summary>One condition of a filter set: "", "has NAME", "NAME=VALUE", or one of them after "!".</summary>
        static bool Passes(XElement p, string condition)
        {
            if (condition == "") return true;
            if (condition.StartsWith("!")) return !Passes(p, condition.Substring(1).Trim());
            int eq = condition.IndexOf('=');
            if (eq > 0) return string.Equals(((string)p.Element(condition.Substring(0, eq).Trim()) ?? "").Trim(), condition.Substring(eq + 1).Trim(), StringComparison.OrdinalIgnoreCase);
            XElement e = condition.StartsWith("has ") ? p.Element(condition.Substring(4).Trim()) : null;
            return e != null && (e.Value.Trim() != "" || e.DescendantsAndSelf().Any(d => d.HasAttributes));
        }

        string Headshot(string first, string middle, string last, int birthYear)
        {
            string name = string.Join("_", new[] { first, middle, last, birthYear > 0 ? birthYear.ToString() : "" }.Where(s => !string.IsNullOrEmpty(s)));
            return Path.Combine(Path.GetDirectoryName(CollectionPath), "Headshots", name + ".jpg");
        }
        #endregion

        #region plug-ins, events and the actions of the window
        /// <summary>Loads the plug-ins, then raises 200 as the window would once it is ready.</summary>
        public void Start(params IDVDProfilerPlugin[] plugins)
        {
            foreach (IDVDProfilerPlugin plugin in plugins) Load(plugin);
            Ready();
        }

        /// <summary>Creates every class that implements IDVDProfilerPlugin in the dlls of a folder, and loads it.</summary>
        public void LoadPlugins(string folder)
        {
            if (!Directory.Exists(folder)) return;
            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                // An assembly that is loaded already (the SDK, a plug-in's dependency) is not loaded twice.
                if (AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == Path.GetFileNameWithoutExtension(file))) continue;
                Type[] types;
                try { types = Assembly.LoadFrom(file).GetTypes(); }
                catch (BadImageFormatException) { continue; }
                catch (ReflectionTypeLoadException ex)
                {
                    Console.WriteLine("plug-in " + file + ": " + ex.LoaderExceptions.FirstOrDefault()?.Message);
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (Type t in types.Where(t => t.IsClass && !t.IsAbstract && typeof(IDVDProfilerPlugin).IsAssignableFrom(t)))
                    Load((IDVDProfilerPlugin)Activator.CreateInstance(t));
            }
        }

        public void Load(IDVDProfilerPlugin plugin)
        {
            Plugins.Add(plugin);
            events[plugin] = new HashSet<int>();
            HostWindow.Hook(Path.GetDirectoryName(plugin.GetType().Assembly.Location));
            if (plugin is IDVDProfilerPluginInfo info) Console.WriteLine("plug-in " + Info(info));
            Call(plugin, () => plugin.Load(this));
        }

        static string Info(IDVDProfilerPluginInfo p) => p.GetName() + " " + p.GetVersionMajor() + "." + p.GetVersionMinor() + " by " + p.GetAuthorName() + " (" + p.GetAuthorWebsite() + "): " + p.GetDescription();

        public void Ready() => Raise(200, null);
        public void Select(string profileID) => SelectDVDByProfileID(profileID);
        public void Options() => Raise(101, null);

        /// <summary>Clicks a menu item of the main, else the context, menu; false when there is none.</summary>
        public bool Click(string path, string caption)
        {
            MenuEntry m = Find(0, path, caption) ?? Find(1, path, caption);
            if (m == null) Console.WriteLine("no menu item " + path + "|" + caption);
            else Fire(m);
            return m != null;
        }

        public void Quit()
        {
            UnloadAll();
            Dialogs.Stop();
            Form.Close();
            Form.Dispose();
        }

        internal void UnloadAll()
        {
            foreach (IDVDProfilerPlugin plugin in Plugins.ToList()) Call(plugin, plugin.Unload);
            Plugins.Clear();
        }

        /// <summary>Raises an event to the plug-ins that registered for it.</summary>
        public void Raise(int eventType, object data)
        {
            foreach (IDVDProfilerPlugin plugin in Plugins.ToList())
                if (events[plugin].Contains(eventType)) Deliver(plugin, eventType, data);
        }

        void Deliver(IDVDProfilerPlugin plugin, int eventType, object data)
        {
            Console.WriteLine("event " + eventType + (data == null ? "" : " " + data));
            Call(plugin, () => plugin.HandleEvent(eventType, data));
        }

        /// <summary>Calls a plug-in, noting it as the one whose registrations follow; what it throws becomes a notification.</summary>
        void Call(IDVDProfilerPlugin plugin, Action action)
        {
            IDVDProfilerPlugin was = current;
            current = plugin;
            try { action(); }
            catch (Exception ex) { ShowNotification(ex.ToString(), "Plug-in error"); }
            finally { current = was; }
        }

        /// <summary>A click: the host's own action, or event 100 with the item's id to the plug-in that registered it.</summary>
        void Fire(MenuEntry m)
        {
            if (m.Action != null) m.Action();
            else Deliver(m.Owner, 100, m.EventID);
        }

        MenuEntry Find(int menuID, string path, string caption) => MenuItems.Concat(hostItems).FirstOrDefault(m => m.MenuID == menuID && Same(m.Path, path) && Same(m.Caption, caption));

        /// <summary>Menu and button texts match without their '&amp;' marks and case.</summary>
        internal static bool Same(string a, string b) => string.Equals(a.Replace("&", ""), b.Replace("&", ""), StringComparison.OrdinalIgnoreCase);

        void HostItem(int menuID, string path, string caption, Action action)
        {
            MenuEntry m = new MenuEntry { Token = "H" + hostItems.Count, MenuID = menuID, Path = path, Caption = caption, Action = action };
            m.Item = Form.AddItem(menuID, path, caption, Keys.None, action);
            hostItems.Add(m);
        }

        T Ui<T>(Func<T> f) => Form.InvokeRequired ? (T)Form.Invoke(f) : f();
        void Ui(Action a) => Ui(() => { a(); return 0; });
        #endregion

        #region typed commands
        /// <summary>Runs one typed command (see the README); what is asked of a dialog is queued for it.</summary>
        public void Execute(string line)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#")) return;
            Console.WriteLine("> " + line);
            string[] word = line.Split(new[] { ' ' }, 2);
            string arg = word.Length > 1 ? word[1].Trim() : "";
            try
            {
                switch (word[0].ToLowerInvariant())
                {
                    case "list":
                        foreach (XElement p in Displayed()) Console.WriteLine((Id(p) == DisplayedID ? ">" : " ") + (Flagged.Contains(Id(p)) ? "*" : " ") + " " + Id(p) + "  " + (string)p.Element("Title"));
                        break;
                    case "select": Select(arg); break;
                    case "click":
                        int bar = arg.LastIndexOf('|');
                        if (bar < 0) Console.WriteLine("usage: click PATH|CAPTION");
                        else Click(arg.Substring(0, bar), arg.Substring(bar + 1));
                        break;
                    case "options": Options(); break;
                    case "flag": FlagDVDByProfileID(arg == "" ? DisplayedID : arg, true); break;
                    case "unflag": FlagDVDByProfileID(arg == "" ? DisplayedID : arg, false); break;
                    case "personalize": DisplayDVDPersonalize(GetDisplayedDVD()); break;
                    case "filter": LoadFilterSetFromString(arg, false); break;
                    case "pick": Pick(arg); break;
                    case "menus": foreach (MenuEntry m in MenuItems) Console.WriteLine("menu " + m); break;
                    case "xml": Console.WriteLine(GetDisplayedDVD().GetXML(true)); break;
                    case "run": RunCommandFile(arg); break;
                    case "dialog": Console.WriteLine(Dialogs.List()); break;
                    case "press": case "type": case "set": case "accept": case "file": Dialogs.Queue(line); break;
                    case "quit": Quit(); break;
                    default: Console.WriteLine("unknown command: " + line); break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: " + ex.Message);
            }
        }

        /// <summary>
        /// Clicks an item of an open pop-up menu that a plug-in shows (or of its sub-menus) by its text, as the
        /// mouse does: MouseDown, then Click; the pop-up closes. False when no open pop-up has one.
        /// </summary>
        public bool Pick(string text)
        {
            IEnumerable<ToolStripItem> Items(ToolStripItemCollection items) => items.Cast<ToolStripItem>().SelectMany(i => new[] { i }.Concat(i is ToolStripDropDownItem d ? Items(d.DropDownItems) : new ToolStripItem[0]));
            // Mono's ToolStripManager holds every tool strip made; an open pop-up is a visible one that no item owns.
            var strips = (List<WeakReference>)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var pick = strips.Select(w => w.Target).OfType<ToolStripDropDown>().Where(d => d.Visible && d.OwnerItem == null)
                .SelectMany(d => Items(d.Items).Select(i => (Popup: d, Item: i))).FirstOrDefault(p => Same(p.Item.Text, text));
            if (pick.Item == null)
            {
                Console.WriteLine("no pop-up item " + text);
                return false;
            }
            typeof(ToolStripItem).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pick.Item, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
            pick.Item.PerformClick();
            pick.Popup.Close();
            return true;
        }

        /// <summary>
        /// Runs typed commands from another thread, each on the UI thread once the ones before it are done, or
        /// wait on a modal dialog, or (for a dialog command) wait on a dialog; ends when the window has closed.
        /// Other commands that come in meanwhile (a plug-in's command file) run between them.
        /// </summary>
        public void RunCommands(IEnumerable<string> lines)
        {
            try
            {
                foreach (string line in lines)
                {
                    Settle(DialogAnswers.IsAnswer(line));
                    // A command file named here runs in place, before the next line; "wait MS" waits here.
                    string[] word = line.Trim().Split(new[] { ' ' }, 2);
                    if (word[0] == "run")
                    {
                        RunCommands(File.ReadAllLines(word[1].Trim()));
                    }
                    else if (word[0] == "wait")
                    {
                        Thread.Sleep(int.Parse(word[1]));
                    }
                    else
                    {
                        Interlocked.Increment(ref busy);
                        Form.BeginInvoke((Action)(() =>
                        {
                            try { Execute(line); }
                            finally { Interlocked.Decrement(ref busy); }
                        }));
                    }
                }
                Settle(false);
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is InvalidOperationException)
            {
            }
        }

        void Settle(bool answer)
        {
            while (!Ui(() => busy == 0 || (Dialogs.Pending == 0 && Dialogs.Open(!answer) != null))) Thread.Sleep(50);
        }

        public static IEnumerable<string> Lines(TextReader reader)
        {
            string line;
            while ((line = reader.ReadLine()) != null) yield return line;
        }
        #endregion

        #region IDVDProfilerAPI
        public string RegisterMenuItem(int formID, int menuID, string path, string caption, int eventID) => RegisterMenuItemA(formID, menuID, path, caption, eventID, "", 0, 0, false);

        /// <summary>shortcutKey is a key code, shortcutShift holds 0x2000 Shift, 0x4000 Ctrl, 0x8000 Alt.</summary>
        public string RegisterMenuItemA(int formID, int menuID, string path, string caption, int eventID, string parentMenu, int shortcutKey, int shortcutShift, bool reserved) => Ui(() =>
        {
            if (menuID != 0 && menuID != 1) return "";
            Keys keys = (Keys)shortcutKey | ((shortcutShift & 0x2000) != 0 ? Keys.Shift : 0) | ((shortcutShift & 0x4000) != 0 ? Keys.Control : 0) | ((shortcutShift & 0x8000) != 0 ? Keys.Alt : 0);
            MenuEntry m = new MenuEntry { Token = "M" + ++tokens, MenuID = menuID, Path = path, Caption = caption, EventID = eventID, Owner = current ?? Plugins.FirstOrDefault() };
            m.Item = Form.AddItem(menuID, path, caption, keys, () => Fire(m));
            MenuItems.Add(m);
            Console.WriteLine("menu+ " + m);
            return m.Token;
        });

        public void UnregisterMenuItem(string token) => Ui(() =>
        {
            MenuEntry m = MenuItems.FirstOrDefault(i => i.Token == token);
            if (m == null) return;
            MenuItems.Remove(m);
            Form.RemoveItem(m.Item);
            m.Button?.Owner?.Items.Remove(m.Button);
            Console.WriteLine("menu- " + m);
        });

        public void SetMenuGlyph(string token, byte[] large, byte[] small, string hintTitle, string hintContent) => Ui(() =>
        {
            MenuEntry m = MenuItems.FirstOrDefault(i => i.Token == token);
            if (m == null) return;
            m.Glyph = small != null || large != null;
            try { m.Item.Image = small == null ? null : Image.FromStream(new MemoryStream(small)); }
            catch (ArgumentException) { }
            m.Item.ToolTipText = hintTitle + ": " + hintContent;
            if (m.Button != null) m.Button.Image = m.Item.Image;
        });

        public void AssignMenuItemToToolbar(string token, string toolbar, bool show) => Ui(() =>
        {
            MenuEntry m = MenuItems.FirstOrDefault(i => i.Token == token);
            if (m == null || !show || m.Button != null) return;
            m.Toolbar = true;
            m.Button = Form.AddButton(m.Caption.Replace("&&", "&"), m.Item.Image, () => Fire(m));
        });

        /// <summary>A plug-in's item, or the host's own, by path and caption; else event 0 with the error.</summary>
        public void TriggerMenuItem(int formID, int menuID, string path, string caption) => Ui(() =>
        {
            MenuEntry m = Find(menuID, path, caption);
            if (m != null) Fire(m);
            else Raise(0, lastError = "Menu item not found: " + path + "\\" + caption);
        });

        public void RegisterForEvent(int eventType) => events[current ?? Plugins.First()].Add(eventType);

        public IDVDProfilerPluginHostWindow CreateHostWindow(string caption) => Ui(() =>
        {
            HostWindow w = new HostWindow(caption);
            Windows.Add(w);
            return w;
        });

        public void FocusMainForm() => Ui(Form.Activate);

        public void ShowNotification(string text, string caption) => Ui(() =>
        {
            Notifications.Add((caption, text));
            Console.WriteLine("notification " + caption + ": " + (text ?? "").Replace("\r\n", " | ").Replace("\n", " | "));
            if (!Form.IsDisposed) Form.Status.Text = caption + ": " + text;
        });

        public string GetLastError() => lastError;

        /// <summary>The displayed profile; an empty one (id null) when there is none.</summary>
        public IDVDInfo GetDisplayedDVD() => new DvdInfo(Profile(DisplayedID) ?? new XElement("DVD"));

        /// <summary>A copy of the profile, or null when there is none with that id.</summary>
        public void DVDByProfileID(out IDVDInfo dvd, string profileID, int p3, int p4)
        {
            XElement p = Profile(profileID);
            dvd = p == null ? null : new DvdInfo(p);
            if (p == null) lastError = "Profile not found: " + profileID;
        }

        /// <summary>The notes dialog; on OK the notes are set and the profile is saved.</summary>
        public bool DisplayDVDPersonalize(IDVDInfo dvd) => Ui(() =>
        {
            using (PersonalizeForm f = new PersonalizeForm(dvd))
            {
                if (f.ShowDialog() != DialogResult.OK) return false;
                dvd.SetNotes(f.Notes.Text);
                SaveDVDToCollection(dvd);
                return true;
            }
        });

        /// <summary>Puts the profile back in the collection and writes the collection file.</summary>
        public void SaveDVDToCollection(IDVDInfo dvd) => Ui(() =>
        {
            XElement p = Profile(dvd.GetProfileID());
            if (p == null)
            {
                lastError = "Profile not found: " + dvd.GetProfileID();
                return;
            }
            p.ReplaceWith(new XElement(((DvdInfo)dvd).X));
            // Carriage returns in the notes are kept as &#xD;.
            using (XmlWriter w = XmlWriter.Create(CollectionPath, new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Entitize }))
                Collection.Save(w);
            Console.WriteLine("saved " + dvd.GetProfileID());
            Form.Fill();
        });

        public void ReloadCurrentDVD() => Ui(Form.ShowDisplayed);

        public void SelectDVDByProfileID(string profileID) => Ui(() =>
        {
            XElement p = Profile(profileID);
            if (p == null)
            {
                lastError = "Profile not found: " + profileID;
                return;
            }
            DisplayedID = Id(p);
            Form.ShowDisplayed();
            Raise(400, DisplayedID);
        });

        public void FlagDVDByProfileID(string profileID, bool flag) => Ui(() =>
        {
            XElement p = Profile(profileID);
            if (p == null) return;
            if (flag) Flagged.Add(Id(p));
            else Flagged.Remove(Id(p));
            Form.Fill();
        });

        public object GetFlaggedProfileIDs() => Profiles.Select(Id).Where(Flagged.Contains).Cast<object>().ToArray();
        public object GetDisplayedProfileIDs(int p) => Displayed().Select(Id).Cast<object>().ToArray();
        public void UpdateProfileInListDisplay(string profileID) => RequeryDatabase();
        public void RequeryDatabase() => Ui(Form.Fill);
        public string GetFilterSetAsString(bool p) => filter;

        /// <summary>Conditions one a line (or split by ';'), all to be met: "has NAME", "NAME=VALUE", "!" before either.</summary>
        public void LoadFilterSetFromString(string filterSet, bool p)
        {
            filter = filterSet ?? "";
            RequeryDatabase();
        }

        /// <summary>A headshot is Headshots/First_Middle_Last_BirthYear.jpg beside the collection (empty parts left out).</summary>
        public void GetCastHeadshotInfo(string first, string middle, string last, int birthYear, string profileID, out bool hashead, out bool haspic, out string headshotpath, out string trailerpath)
        {
            hashead = File.Exists(Headshot(first, middle, last, birthYear));
            haspic = false;
            headshotpath = "";
            trailerpath = "";
        }

        public void GetCrewHeadshotInfo(string first, string middle, string last, int birthYear, string profileID, out bool hashead, out bool haspic, out string headshotpath, out string trailerpath)
            => GetCastHeadshotInfo(first, middle, last, birthYear, profileID, out hashead, out haspic, out headshotpath, out trailerpath);

        /// <summary>The JPEG bytes of the headshot, empty when there is none.</summary>
        public object GetCastHeadshot(string first, string middle, string last, int birthYear)
        {
            string file = Headshot(first, middle, last, birthYear);
            return File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
        }

        public object GetCrewHeadshot(string first, string middle, string last, int birthYear) => GetCastHeadshot(first, middle, last, birthYear);

        public void GetCurrentDatabaseInformation(out string filename, out bool clientofShared, out string gameID)
        {
            filename = CollectionPath;
            clientofShared = false;
            gameID = "";
        }

        public string GetDVDProfilerVersion() => typeof(HostApi).Assembly.GetName().Version.ToString(2);
        public int GetDVDProfilerBuildNumber() => typeof(HostApi).Assembly.GetName().Version.Build;
        public string GetDefaultOpticalDrive() => DriveInfo.GetDrives().FirstOrDefault(d => d.DriveType == DriveType.CDRom)?.Name ?? "";

        /// <summary>Runs a file of typed commands: on this thread when it isn't the UI thread, else on a new one.</summary>
        public void RunCommandFile(string commandFile)
        {
            string[] lines = File.ReadAllLines(commandFile);
            if (Form.InvokeRequired) RunCommands(lines);
            else new Thread(() => RunCommands(lines)) { IsBackground = true }.Start();
        }
        #endregion
    }
}
