/*
 * Edits five tables of automation data, one grid on each tab, and keeps them in step with an XML
 * file. Each grid's Name and column names become the table and column names of the DataSet that
 * Schema builds, so the file's element names must match them. Fill reads a file or the built-in
 * resource into that DataSet and copies its rows into the grids. Save copies the grids back,
 * writes the file and fills again from it. Loading happens on the form's Load event, and saving
 * happens on every close.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace LoadDVD
{
    /// <summary>
    /// The automation tables: named actions, IR devices and their keys, changers, servers and the
    /// programs [PRG] may start. They live in Automation.xml in the plug-in's folder (a DataSet
    /// with one table per grid, every cell a string); before that file exists the
    /// DefaultAutomation resource is used. What is edited is saved there when the form closes.
    /// </summary>
    public class ediAuto : Form
    {
        /// <summary>
        /// Internal so other code can reach the tables; Grids lists them in the order that Schema,
        /// Fill and Save walk.
        /// </summary>
        internal DataGridView actions, devices, changerlist, serverlist, safelist;
        /// <summary>The device names of the devices table, for [DEV].</summary>
        internal ListBox devicelist;
        private TabControl tabs = new TabControl();
        private string automationFile = c.mcpath + "Automation.xml";

        public ediAuto()
        {
            tabs.Dock = DockStyle.Fill;
            actions = Table("actions", "Actions", "actionname", "commands");
            devices = Table("devices", "Devices", "devicename", "caption", "ircodes");
            changerlist = Table("changerlist", "Changers", "servername", "connect", "serial");
            serverlist = Table("serverlist", "Servers", "server", "ipaddress", "port");
            safelist = Table("safelist", "Safe Programs", "name", "program");
            devicelist = new ListBox();
            devicelist.Dock = DockStyle.Left;
            // Added after the devices grid, so it docks first and takes a strip on the left while
            // the grid fills the rest.
            tabs.TabPages[1].Controls.Add(devicelist);

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("Load Automation File", null, loadAutomationFileToolStripMenuItem_Click);
            file.DropDownItems.Add("Save", null, delegate { Save(); });
            menu.Items.Add(file);
            Controls.Add(tabs);
            // Added after the tabs, so the menu docks first at the top and the tabs fill the space
            // below it.
            Controls.Add(menu);
            MainMenuStrip = menu;
            Text = "Automation Editor";
            Width = 800;
            Height = 500;
            Load += ediAuto_Load;
            FormClosing += delegate { Save(); };
        }

        private DataGridView Table(string name, string caption, params string[] columns)
        {
            DataGridView grid = new DataGridView();
            grid.Name = name;
            grid.Dock = DockStyle.Fill;
            // Each column's name is also its header; the name is what Schema and Save rely on.
            foreach (string column in columns) grid.Columns.Add(column, column);
            TabPage page = new TabPage(caption);
            page.Controls.Add(grid);
            tabs.TabPages.Add(page);
            return grid;
        }

        private DataGridView[] Grids
        {
            get { return new DataGridView[] { actions, devices, changerlist, serverlist, safelist }; }
        }

        /// <summary>
        /// Fills the tables from the automation file, or from DefaultAutomation when there is none.
        /// </summary>
        internal void ediAuto_Load(object sender, EventArgs e)
        {
            // Until a first Save creates the file, the built-in resource is read each time.
            if (File.Exists(automationFile)) Fill(automationFile);
            else Fill(new StringReader(LoadDVDResources.DefaultAutomation));
        }

        /// <summary>
        /// Loads a file the user picks; it becomes the plug-in's automation file.
        /// </summary>
        internal void loadAutomationFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = "Load Automation File";
            dlg.Filter = "automation files (*.xml)|*.xml|All files (*.*)|*.*";
            if (dlg.ShowDialog() != DialogResult.OK) return;
            // The picked file is read into the grids and then written over the automation file;
            // its own path is not kept.
            Fill(dlg.FileName);
            Save();
        }

        private DataSet Schema()
        {
            DataSet tables = new DataSet("automation");
            foreach (DataGridView grid in Grids)
            {
                DataTable table = tables.Tables.Add(grid.Name);
                // Every column is typed string, so values come back as strings or DBNull.
                foreach (DataGridViewColumn column in grid.Columns) table.Columns.Add(column.Name, typeof(string));
            }
            return tables;
        }

        private void Fill(object source)
        {
            DataSet tables = Schema();
            // IgnoreSchema keeps the schema built above, so elements for other tables or columns
            // are dropped rather than added.
            if (source is string) tables.ReadXml((string)source, XmlReadMode.IgnoreSchema);
            else tables.ReadXml((TextReader)source, XmlReadMode.IgnoreSchema);
            devicelist.Items.Clear();
            foreach (DataGridView grid in Grids)
            {
                grid.Rows.Clear();
                foreach (DataRow row in tables.Tables[grid.Name].Rows)
                {
                    // ItemArray is in the grid's column order, because the table was built from
                    // those columns; a missing cell, DBNull, becomes an empty string.
                    object[] cells = Array.ConvertAll(row.ItemArray, cell => (object)(cell as string ?? ""));
                    grid.Rows.Add(cells);
                }
            }
            foreach (DataGridViewRow row in devices.Rows)
            {
                string name = (string)row.Cells["devicename"].Value;
                // Each device name goes into the list once, in order of first appearance; empty
                // names are left out.
                if (!string.IsNullOrEmpty(name) && !devicelist.Items.Contains(name)) devicelist.Items.Add(name);
            }
        }

        private void Save()
        {
            DataSet tables = Schema();
            foreach (DataGridView grid in Grids)
            {
                foreach (DataGridViewRow row in grid.Rows)
                {
                    // Skips the grid's placeholder row for new entries, which holds no data.
                    if (row.IsNewRow) continue;
                    DataRow saved = tables.Tables[grid.Name].NewRow();
                    foreach (DataGridViewCell cell in row.Cells) saved[cell.ColumnIndex] = cell.Value as string ?? "";
                    tables.Tables[grid.Name].Rows.Add(saved);
                }
            }
            tables.WriteXml(automationFile);
            // Refilling from the file just written also rebuilds devicelist, which otherwise would
            // not show device names edited since the last load.
            Fill(automationFile);
        }
    }
}
