/*
 * Builds a settings form whose controls are named after Settings keys, so Options and Save can
 * walk table.Controls and read or write config[k.Name] with no case for each setting. The
 * constructor only lays the form out; Options must run before the form is shown, to fill the
 * controls and the changer list. Save converts each enabled control's text back to its setting's
 * type, writes Settings and the map, and only then sets DialogResult to OK, which closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LoadDVD
{
    /// <summary>
    /// The plug-in's options dialog, opened by the host's Options (event 101). Options() fills it
    /// from Settings and from VGPXL1BMap.txt, the VAIO VGP-XL1B changer map that listView1 holds (a
    /// row a changer: changer, serial, drive). OK saves both; Cancel leaves both as they were. The
    /// Pro settings are shown but can't be changed while ProVersion is false.
    /// </summary>
    public class SetOptions : Form
    {
        internal ListView listView1 = new ListView();
        private Settings config = new Settings();
        private TableLayoutPanel table = new TableLayoutPanel();
        /// <summary>
        /// Entry boxes for a new changer row, one per list column and named after it; the Add
        /// button copies their text into listView1.
        /// </summary>
        private TextBox[] row = { new TextBox(), new TextBox(), new TextBox() };
        private string map = c.mcpath + "VGPXL1BMap.txt";

        public SetOptions()
        {
            table.ColumnCount = 2;
            table.AutoSize = true;
            table.Dock = DockStyle.Top;
            Add("DefaultChanger", "Default changer", Choices("(none)", "Dacal/Ziotek", "DefaultAuto", "SonyVGPXL1B", "SonyCX995V", "SonyCX985",
                "SonyCX850D", "SonyCX875P", "SonyCX860", "SonyCX960", "SonyCX7000ES", "SonyCX777COM", "SonyCX7KCOM"));
            Add("DefaultCapacity", "Default capacity (slots)", new TextBox());
            Add("DefaultPath", "Default path", new TextBox());
            Add("PlayValue", "Play the stored slot (else the collection number)", new CheckBox());
            Add("Play5Value", "Disc named by", Choices("Title", "Sort Title", "Disc Label - SideA", "Disc Label - SideB", "Disc ID - SideA", "Disc ID - SideB"));
            Add("PlayAV", "File path from the notes for any location", new CheckBox());
            Add("AssumeOn", "Assume the player is on", new CheckBox());
            Add("ContextMenu", "Disc items on the context menu", new CheckBox());
            Add("MainMenu", "Disc items on the main menu", new CheckBox());
            Add("ToolbarGlyph", "Toolbar buttons", new CheckBox());
            Add("cmdPort", "Command server port", new TextBox());
            Add("DacalMapFromDisk", "Dacal units from DacalMap.txt", new CheckBox());
            Add("scenephotos", "Scene photos (Pro)", new TextBox());
            Add("creditphotos", "Credit photos (Pro)", new TextBox());
            Add("headshots", "Headshots (Pro)", new TextBox());
            Add("profilerdocs", "Documents (Pro)", new TextBox());
            Add("trailerPark", "Trailers (Pro)", new TextBox());
            Add("excludes", "Skipped extensions (Pro)", new TextBox());

            listView1.View = View.Details;
            listView1.FullRowSelect = true;
            listView1.Dock = DockStyle.Fill;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.AutoSize = true;
            string[] columns = { "changer", "serial", "drive" };
            // Adds each column and its entry box in the same order, and puts the boxes into the
            // button bar ahead of the buttons, so they sit left of Add.
            for (int i = 0; i < 3; i++)
            {
                listView1.Columns.Add(columns[i], 120);
                row[i].Name = columns[i];
                buttons.Controls.Add(row[i]);
            }
            // The row is added as typed: empty or repeated rows are kept and reach the map file on
            // OK.
            Push(buttons, "Add").Click += delegate { listView1.Items.Add(new ListViewItem(new string[] { row[0].Text, row[1].Text, row[2].Text })); };
            // Removes the first selected item until none is left, because removing items while
            // enumerating SelectedItems would change that collection under the loop.
            Push(buttons, "Remove").Click += delegate { while (listView1.SelectedItems.Count > 0) listView1.Items.Remove(listView1.SelectedItems[0]); };
            Button ok = Push(buttons, "OK"), cancel = Push(buttons, "Cancel");
            // OK has no DialogResult of its own, so a failed conversion in Save leaves the form
            // open; Cancel closes the form through its DialogResult alone.
            ok.Click += Save;
            cancel.DialogResult = DialogResult.Cancel;
            AcceptButton = ok;
            CancelButton = cancel;
            // A closed dialog holds the saved map again, for the caller copies listView1 whatever the answer.
            FormClosed += delegate { if (DialogResult != DialogResult.OK) Options(); };

            // Docking is laid out starting from the last control added: the buttons take the
            // bottom, the table takes the top, and listView1, added first, fills what remains.
            Controls.Add(listView1);
            Controls.Add(table);
            Controls.Add(buttons);
            Text = "LoadDVD Options";
            ClientSize = new Size(560, 680);
        }

        private static ComboBox Choices(params string[] items)
        {
            ComboBox box = new ComboBox();
            box.DropDownStyle = ComboBoxStyle.DropDownList;
            box.Items.AddRange(items);
            return box;
        }

        /// <summary>
        /// A setting's control, named after it: a check box with the caption, else a label and the
        /// control. A Pro setting can be changed only in the Pro version.
        /// </summary>
        private void Add(string name, string caption, Control k)
        {
            k.Name = name;
            k.Width = 300;
            // A caption ending in (Pro), such as Trailers (Pro), gives a disabled control unless
            // ProVersion is true. Save skips disabled controls, so those settings keep their
            // stored values.
            k.Enabled = LoadDVD.ProVersion || !caption.EndsWith("(Pro)");
            // A check box carries its own caption and its label gets an empty one. The label is
            // still added, so every setting fills exactly two cells of the two-column table and
            // the rows stay aligned.
            if (k is CheckBox)
            {
                k.Text = caption;
                caption = "";
            }
            Label label = new Label();
            label.Text = caption;
            label.AutoSize = true;
            table.Controls.Add(label);
            table.Controls.Add(k);
        }

        private static Button Push(Control panel, string text)
        {
            Button b = new Button();
            b.Text = text;
            panel.Controls.Add(b);
            return b;
        }

        /// <summary>Fills the dialog from the settings and the changer map.</summary>
        internal void Options()
        {
            // Reloading drops any values left in memory by an earlier Save that stopped at a
            // failed conversion, so the form shows what is stored.
            config.Reload();
            foreach (Control k in table.Controls)
            {
                // Labels are also in table.Controls but have no name, so they are skipped; a check
                // box's setting must hold a bool, or the cast throws.
                if (k is CheckBox) ((CheckBox)k).Checked = (bool)config[k.Name];
                else if (k.Name != "") k.Text = config[k.Name].ToString();
            }
            int count;
            listView1.Items.Clear();
            Methods.GetListView(map, ref listView1, 3, out count);
        }

        private void Save(object sender, EventArgs e)
        {
            try
            {
                foreach (Control k in table.Controls)
                {
                    // Skips the nameless labels and the disabled Pro controls.
                    if (k.Name == "" || !k.Enabled) continue;
                    // Text goes through the converter for the type of the setting's current value:
                    // if a setting holds an int, "8080" becomes 8080 and "abc" throws.
                    if (k is CheckBox) config[k.Name] = ((CheckBox)k).Checked;
                    else config[k.Name] = TypeDescriptor.GetConverter(config[k.Name]).ConvertFromString(k.Text);
                }
            }
            catch (Exception ex)
            {
                // Nothing is written to disk and the form stays open. Settings assigned before the
                // failure stay in memory until Options reloads them.
                MessageBox.Show(ex.Message, Text);
                return;
            }
            // Both files are written before DialogResult is set, so the FormClosed handler sees OK
            // and does not refill the form.
            config.Save();
            Methods.SaveListView(map, ref listView1, 3);
            DialogResult = DialogResult.OK;
        }
    }
}
