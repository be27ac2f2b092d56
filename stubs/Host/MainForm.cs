// Stand-in for the catalogue host program (the real one can't be had here): its windows. The main window
// with the profile list, menu bar, list context menu, toolbar and status area; the Personalize dialog that
// edits a profile's notes; and the host window that holds a plug-in's control.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;
using Valsafen.DVDProfilerPlugin;

namespace Host
{
    public class MainForm : Form
    {
        readonly HostApi host;
        public readonly MenuStrip MenuBar = new MenuStrip();
        public readonly ContextMenuStrip Context = new ContextMenuStrip();
        public readonly ToolStrip Toolbar = new ToolStrip();
        public readonly ListView List = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
        public readonly ToolStripStatusLabel Status = new ToolStripStatusLabel();
        readonly TextBox details = new TextBox { Dock = DockStyle.Right, Width = 380, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };
        bool filling;

        public MainForm(HostApi host)
        {
            this.host = host;
            Text = "Host - " + Path.GetFileName(host.CollectionPath);
            Size = new Size(1000, 600);
            List.Columns.Add("Flag", 40);
            List.Columns.Add("Profile ID", 140);
            List.Columns.Add("Title", 380);
            List.ContextMenuStrip = Context;
            List.SelectedIndexChanged += (s, e) =>
            {
                if (!filling && List.SelectedItems.Count > 0 && (string)List.SelectedItems[0].Tag != host.DisplayedID) host.SelectDVDByProfileID((string)List.SelectedItems[0].Tag);
            };
            StatusStrip statusStrip = new StatusStrip();
            statusStrip.Items.Add(Status);
            // The controls added last are docked first: the menu bar on top, then the toolbar.
            Controls.Add(List);
            Controls.Add(details);
            Controls.Add(Toolbar);
            Controls.Add(MenuBar);
            Controls.Add(statusStrip);
            MainMenuStrip = MenuBar;
            FormClosed += (s, e) => host.UnloadAll();
        }

        /// <summary>Fills the list with the profiles that pass the filter, in display order.</summary>
        public void Fill()
        {
            filling = true;
            List.BeginUpdate();
            List.Items.Clear();
            foreach (XElement p in host.Displayed())
            {
                string id = (string)p.Element("ID");
                List.Items.Add(new ListViewItem(new[] { host.Flagged.Contains(id) ? "*" : "", id, (string)p.Element("Title") }) { Tag = id });
            }
            List.EndUpdate();
            filling = false;
            ShowDisplayed();
        }

        /// <summary>Selects the displayed profile in the list and shows it beside the list.</summary>
        public void ShowDisplayed()
        {
            filling = true;
            foreach (ListViewItem item in List.Items) item.Selected = (string)item.Tag == host.DisplayedID;
            filling = false;
            details.Text = (host.Profile(host.DisplayedID)?.ToString() ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
        }

        /// <summary>Adds an item under a path ("Tools\\Automation") of the main (0) or context (1) menu.</summary>
        public ToolStripMenuItem AddItem(int menuID, string path, string caption, Keys keys, Action click)
        {
            ToolStripItemCollection items = menuID == 0 ? MenuBar.Items : Context.Items;
            foreach (string part in path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                ToolStripMenuItem sub = items.OfType<ToolStripMenuItem>().FirstOrDefault(i => i.Tag == null && HostApi.Same(i.Text, part));
                if (sub == null) items.Add(sub = new ToolStripMenuItem(part));
                items = sub.DropDownItems;
            }
            ToolStripMenuItem item = new ToolStripMenuItem(caption) { Tag = "item" };
            try { item.ShortcutKeys = keys; }
            catch (InvalidEnumArgumentException) { }
            item.Click += (s, e) => click();
            items.Add(item);
            return item;
        }

        /// <summary>Removes an item, and the sub-menus that it leaves empty.</summary>
        public void RemoveItem(ToolStripItem item)
        {
            while (item != null)
            {
                ToolStripMenuItem parent = item.OwnerItem as ToolStripMenuItem;
                item.Owner?.Items.Remove(item);
                item.Dispose();
                item = parent != null && parent.DropDownItems.Count == 0 ? parent : null;
            }
        }

        public ToolStripButton AddButton(string caption, Image image, Action click)
        {
            ToolStripButton button = new ToolStripButton(caption, image, (s, e) => click()) { ToolTipText = caption, DisplayStyle = image == null ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.Image };
            Toolbar.Items.Add(button);
            return button;
        }
    }

    /// <summary>The Personalize dialog: edits a profile's notes.</summary>
    public class PersonalizeForm : Form
    {
        public readonly TextBox Notes = new TextBox { Name = "notes", Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, AcceptsReturn = true };

        public PersonalizeForm(IDVDInfo dvd)
        {
            Text = "Personalize - " + dvd.GetTitle();
            Size = new Size(500, 350);
            Notes.Text = (dvd.GetNotes() ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(new Button { Text = "Cancel", DialogResult = DialogResult.Cancel });
            buttons.Controls.Add(new Button { Text = "OK", DialogResult = DialogResult.OK });
            Controls.Add(Notes);
            Controls.Add(buttons);
        }
    }

    /// <summary>A host window that holds a plug-in's control, put into it by user32's SetParent.</summary>
    public class HostWindow : Form, IDVDProfilerPluginHostWindow
    {
        public HostWindow(string caption)
        {
            Text = caption;
            // The plug-in's control outlives its window: the plug-in disposes it itself.
            FormClosed += (s, e) => Controls.Clear();
        }

        public int GetWindowHandle() => Handle.ToInt32();

        delegate IntPtr ParentHook(IntPtr child, IntPtr parent);
        delegate void SetParentHook(ParentHook hook);
        static readonly ParentHook adopt = Adopt;
        [DllImport("libdl.so.2")] static extern IntPtr dlopen(string file, int mode);
        [DllImport("libdl.so.2")] static extern IntPtr dlsym(IntPtr library, string name);

        /// <summary>Hands the user32 stand-in beside a plug-in (the instance that the plug-in's imports use) the host's SetParent.</summary>
        internal static void Hook(string folder)
        {
            IntPtr library = dlopen(Path.Combine(folder, "libuser32.so"), 2);
            IntPtr set = library == IntPtr.Zero ? IntPtr.Zero : dlsym(library, "SetParentHook");
            if (set != IntPtr.Zero) Marshal.GetDelegateForFunctionPointer<SetParentHook>(set)(adopt);
        }

        /// <summary>
        /// SetParent into a host window: the control becomes the window's child and fills it; the previous parent is
        /// returned. The window is shown first: Mono raises a child form's Load only once its parent shows, and the
        /// plug-in shows its form and starts playing before it shows the window. The window sizes the control: an
        /// auto-sized form that fills a window resizes against it without end under Mono.
        /// </summary>
        static IntPtr Adopt(IntPtr child, IntPtr parent)
        {
            HostWindow window = Control.FromHandle(parent) as HostWindow;
            Control control = Control.FromHandle(child);
            if (window == null || control == null) return IntPtr.Zero;
            IntPtr was = control.Parent?.Handle ?? IntPtr.Zero;
            window.Show();
            if (control is Form form) form.TopLevel = false;
            control.AutoSize = false;
            control.Parent = window;
            control.Dock = DockStyle.Fill;
            return was;
        }

        public void SetInitialSize(int width, int height) => ClientSize = new Size(width, height);
        public void ShowWindow() => Show();
        public void HideWindow() => Hide();
        /// <summary>A window closed already stays closed.</summary>
        public void CloseWindow() { if (!IsDisposed) Close(); }
    }
}
