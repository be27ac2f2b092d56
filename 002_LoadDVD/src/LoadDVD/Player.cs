/*
 * Plays a mixed playlist of files, disc images, web pages and embedded videos inside a host form,
 * keeping the rows of listView1 index-aligned with the current playlist of axWindowsMediaPlayer1.
 * Menu loaders gather entries from dialogs, folders, playlist files, the clipboard, profile notes,
 * profile links and photo folders and pass each to AddUniqueItemToList, which drops repeats, adds
 * the row and builds its media through TranslateUrl and AddListViewItemsToPlayerPlayList.
 * WhichPlayer picks a surface for an entry, HideStopAllPlayersExcept shows it and AdjustSizes fits
 * it to HostForm. Shared state includes the static currentitem, the bypasschange skip flag read by
 * the player events, and LoadDVD.savelist, which carries entries across Player_Load.
 */
using MyBrowser;
using System;
using System.Windows.Forms;
using System.DirectoryServices;
using System.IO;
using Valsafen.DVDProfilerPlugin;
using System.Xml;
using System.Collections;
using System.Net;
using System.Web;
using System.Text;
using System.Diagnostics;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Threading;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.ComponentModel;
using System.Collections.Generic;
using System.Management;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;


namespace LoadDVD
{
    public partial class Player : Form
    {
        #region other definitions

        /// <summary>
        /// Display surface an entry is routed to. WhichPlayer returns one of these,
        /// LoadDVD.CurrentPlayer stores it, and HideStopAllPlayersExcept, AdjustSizes and
        /// goBackToPlayerToolStripMenuItem_Click switch on it. The playlist value stands for the
        /// list view with its menu rather than for a kind of media.
        /// </summary>
        internal enum playertype
        {
            wmp, youtube, vevo, hulu, web, vlc, DVD, Flash, playlist
        };
        // Define the constants we need
        const int MOUSEEVENTF_LEFTDOWN = 0x02;
        const int MOUSEEVENTF_LEFTUP = 0x04;
        const int MOUSEEVENTF_RIGHTDOWN = 0x08;
        const int MOUSEEVENTF_RIGHTUP = 0x10;
        #endregion
        #region designer

        /// <summary>
        /// Container that owns the three context menus created with it, so Dispose releases them
        /// through components.Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Main player for files, URLs and DVD folders. Its currentPlaylist is kept at the same
        /// indices as listView1 rows, and code throughout reads currentPlaylist[n] on the
        /// assumption that row n and media n describe the same entry.
        /// </summary>
        internal AxWMPLib.AxWindowsMediaPlayer axWindowsMediaPlayer1;
        /// <summary>
        /// Playlist view. Each row's Text is the entry exactly as it was entered, before
        /// TranslateUrl, and its Tag holds the media object built for that row.
        /// </summary>
        internal System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader url;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        /// <summary>
        /// Surface for web pages, embedded video markup and Flash entries. RebuildBrowser disposes
        /// this instance and assigns a new one, so anything attached to the old control has to be
        /// attached again there.
        /// </summary>
        internal MyBrowser.NetBrowse webBrowser1;
        internal System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.DirectoryServices.DirectorySearcher directorySearcher1;
        internal System.Windows.Forms.ContextMenuStrip webmenu;
        private System.Windows.Forms.ToolStripMenuItem nextPlaylistItemToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem prevPlaylistItemToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showPlaylistToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem loadPlaylistToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem printPreviewToolStripMenuItem;
        /// <summary>
        /// Second player, brought to the front only for playertype.DVD by HideStopAllPlayersExcept.
        /// The other surfaces stop it when they take over.
        /// </summary>
        internal AxWMPLib.AxWindowsMediaPlayer axWindowsMediaPlayer2;
        internal System.Windows.Forms.MenuStrip menuStrip1;
        internal System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem addFilesFromFolderToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem addFilesFromFoldersToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem loadPathOrURLFromClipboardToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        internal System.Windows.Forms.ToolStripMenuItem loadPlayListToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem loadURLsFromNotesToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem loadTrailersBasedOnCollectionNumberToolStripMenuItem;
        internal System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        internal System.Windows.Forms.ToolStripMenuItem saveCheckedToPlayListToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem pasteCheckedItemsToNotesAsURLsToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem pasteCheckedItemsToNotesAsFilepathsToolStripMenuItem;
        internal System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem checkAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem uncheckAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reverseChecksToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        internal System.Windows.Forms.ToolStripMenuItem clearListToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem deleteSelectedItemsToolStripMenuItem;
        internal System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        internal System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem goBackToPlayerToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem offToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem headshotsToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem screenshotsToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem bothToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem dvdStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem randonToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem randoffToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem editNotesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fontToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem smallToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mediumToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem largeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sortToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ascendingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem descendingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configurationToolStripMenuItem;
        /// <summary>
        /// Zoom percentage box. Its text is parsed as an integer by ZoomValue_SelectedIndexChanged
        /// and by the back, forward and refresh buttons, and it is shown only on the web surface.
        /// </summary>
        internal System.Windows.Forms.ToolStripComboBox ZoomValue;
        internal System.Windows.Forms.ToolStripLabel toolStripLabel1;
        internal System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton plprev;
        private System.Windows.Forms.ToolStripButton plnext;
        private System.Windows.Forms.ToolStripButton webback;
        private System.Windows.Forms.ToolStripButton webrefresh;
        private System.Windows.Forms.ToolStripButton playlist;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripButton forward;
        private System.Windows.Forms.ToolStripButton preview;
        internal System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        internal System.Windows.Forms.ToolStripMenuItem disc1ToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem episode1ToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem episode2ToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem disc2ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem netflixToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem playTrailerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem watchInstantlyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addURLToPlaylistToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem gotoMovieToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem galleryModeToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem randomToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        internal System.Windows.Forms.ToolStripMenuItem loadFilteredProfileLinksToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        /// <summary>
        /// Row menu with Copy and Paste, opened by listView1_MouseClick on a right-click over the
        /// focused row; contextMenuStrip2_Opening decides whether Copy shows.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;

        /// <summary>
        /// Standard form disposal: components owns the context menus, and base.Dispose releases the
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Every surface starts hidden: listView1, toolStrip1, both players and
        /// webBrowser1; the constructor, Player_Load and HideStopAllPlayersExcept decide what
        /// shows. webBrowser1 is created here but not added to Controls; RebuildBrowser adds the
        /// instance that later appears on the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Player));
            this.webmenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.prevPlaylistItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nextPlaylistItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showPlaylistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadPlaylistToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.printPreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.listView1 = new System.Windows.Forms.ListView();
            this.url = new System.Windows.Forms.ColumnHeader();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addFilesFromFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadPlayListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addFilesFromFoldersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.loadPathOrURLFromClipboardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.loadFilteredProfileLinksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.loadURLsFromNotesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.loadTrailersBasedOnCollectionNumberToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.saveCheckedToPlayListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteCheckedItemsToNotesAsURLsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteCheckedItemsToNotesAsFilepathsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.checkAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uncheckAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reverseChecksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.clearListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteSelectedItemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.netflixToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.playTrailerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.watchInstantlyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addURLToPlaylistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gotoMovieToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.goBackToPlayerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.galleryModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.offToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.headshotsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.screenshotsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bothToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dvdStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.randomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.randonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.randoffToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editNotesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fontToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.smallToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mediumToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.largeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ascendingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.descendingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.directorySearcher1 = new System.DirectoryServices.DirectorySearcher();
            this.ZoomValue = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.playlist = new System.Windows.Forms.ToolStripButton();
            this.plprev = new System.Windows.Forms.ToolStripButton();
            this.plnext = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.webback = new System.Windows.Forms.ToolStripButton();
            this.forward = new System.Windows.Forms.ToolStripButton();
            this.webrefresh = new System.Windows.Forms.ToolStripButton();
            this.preview = new System.Windows.Forms.ToolStripButton();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.disc1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.episode1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.episode2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disc2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.axWindowsMediaPlayer1 = new AxWMPLib.AxWindowsMediaPlayer();
            this.axWindowsMediaPlayer2 = new AxWMPLib.AxWindowsMediaPlayer();
            this.webBrowser1 = new MyBrowser.NetBrowse();
            this.webmenu.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.contextMenuStrip2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer2)).BeginInit();
            this.SuspendLayout();
            // 
            // webmenu
            // 
            this.webmenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.prevPlaylistItemToolStripMenuItem,
            this.nextPlaylistItemToolStripMenuItem,
            this.showPlaylistToolStripMenuItem,
            this.loadPlaylistToolStripMenuItem1,
            this.printPreviewToolStripMenuItem});
            this.webmenu.Name = "webmenu";
            this.webmenu.Size = new System.Drawing.Size(166, 114);
            // 
            // prevPlaylistItemToolStripMenuItem
            // 
            this.prevPlaylistItemToolStripMenuItem.Name = "prevPlaylistItemToolStripMenuItem";
            this.prevPlaylistItemToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.prevPlaylistItemToolStripMenuItem.Text = "Prev Playlist Item";
            this.prevPlaylistItemToolStripMenuItem.Click += new System.EventHandler(this.prevPlaylistItemToolStripMenuItem_Click);
            // 
            // nextPlaylistItemToolStripMenuItem
            // 
            this.nextPlaylistItemToolStripMenuItem.Name = "nextPlaylistItemToolStripMenuItem";
            this.nextPlaylistItemToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.nextPlaylistItemToolStripMenuItem.Text = "Next Playlist Item";
            this.nextPlaylistItemToolStripMenuItem.Click += new System.EventHandler(this.nextPlaylistItemToolStripMenuItem_Click);
            // 
            // showPlaylistToolStripMenuItem
            // 
            this.showPlaylistToolStripMenuItem.Name = "showPlaylistToolStripMenuItem";
            this.showPlaylistToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.showPlaylistToolStripMenuItem.Text = "Show Playlist";
            this.showPlaylistToolStripMenuItem.Click += new System.EventHandler(this.showPlaylistToolStripMenuItem_Click);
            // 
            // loadPlaylistToolStripMenuItem1
            // 
            this.loadPlaylistToolStripMenuItem1.Name = "loadPlaylistToolStripMenuItem1";
            this.loadPlaylistToolStripMenuItem1.Size = new System.Drawing.Size(165, 22);
            this.loadPlaylistToolStripMenuItem1.Text = "Load Playlist...";
            this.loadPlaylistToolStripMenuItem1.Click += new System.EventHandler(this.loadPlaylistToolStripMenuItem1_Click);
            // 
            // printPreviewToolStripMenuItem
            // 
            this.printPreviewToolStripMenuItem.Name = "printPreviewToolStripMenuItem";
            this.printPreviewToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.printPreviewToolStripMenuItem.Text = "Print Preview...";
            this.printPreviewToolStripMenuItem.Click += new System.EventHandler(this.printPreviewToolStripMenuItem_Click);
            // 
            // listView1
            // 
            this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listView1.BackColor = System.Drawing.SystemColors.Info;
            this.listView1.CheckBoxes = true;
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.url});
            this.listView1.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView1.HideSelection = false;
            this.listView1.LabelEdit = true;
            this.listView1.Location = new System.Drawing.Point(0, 50);
            this.listView1.Margin = new System.Windows.Forms.Padding(4);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(446, 261);
            this.listView1.TabIndex = 3;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.Visible = false;
            // 
            // url
            // 
            this.url.Text = "URL or Filepath";
            this.url.Width = 475;
            // 
            // menuStrip1
            // 
            this.menuStrip1.AllowItemReorder = true;
            this.menuStrip1.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.menuStrip1.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.netflixToolStripMenuItem,
            this.goBackToPlayerToolStripMenuItem,
            this.galleryModeToolStripMenuItem,
            this.randomToolStripMenuItem,
            this.editNotesToolStripMenuItem,
            this.optionsToolStripMenuItem});
            this.menuStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new System.Windows.Forms.Padding(11, 4, 0, 4);
            this.menuStrip1.Size = new System.Drawing.Size(446, 29);
            this.menuStrip1.TabIndex = 4;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addFilesFromFolderToolStripMenuItem,
            this.loadPlayListToolStripMenuItem,
            this.addFilesFromFoldersToolStripMenuItem,
            this.toolStripSeparator7,
            this.loadPathOrURLFromClipboardToolStripMenuItem,
            this.toolStripMenuItem1,
            this.loadFilteredProfileLinksToolStripMenuItem,
            this.toolStripSeparator5,
            this.loadURLsFromNotesToolStripMenuItem,
            this.toolStripMenuItem2,
            this.loadTrailersBasedOnCollectionNumberToolStripMenuItem,
            this.toolStripSeparator3,
            this.saveCheckedToPlayListToolStripMenuItem,
            this.pasteCheckedItemsToNotesAsURLsToolStripMenuItem,
            this.pasteCheckedItemsToNotesAsFilepathsToolStripMenuItem,
            this.toolStripSeparator2,
            this.checkAllToolStripMenuItem,
            this.uncheckAllToolStripMenuItem,
            this.reverseChecksToolStripMenuItem,
            this.toolStripSeparator4,
            this.clearListToolStripMenuItem,
            this.deleteSelectedItemsToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(41, 21);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // addFilesFromFolderToolStripMenuItem
            // 
            this.addFilesFromFolderToolStripMenuItem.Name = "addFilesFromFolderToolStripMenuItem";
            this.addFilesFromFolderToolStripMenuItem.Size = new System.Drawing.Size(346, 22);
            this.addFilesFromFolderToolStripMenuItem.Text = "Add Files";
            this.addFilesFromFolderToolStripMenuItem.Click += new System.EventHandler(this.addFilesToolStripMenuItem_Click);
            // 
            // loadPlayListToolStripMenuItem
            // 
            this.loadPlayListToolStripMenuItem.Name = "loadPlayListToolStripMenuItem";
            this.loadPlayListToolStripMenuItem.Size = new System.Drawing.Size(346, 22);
            this.loadPlayListToolStripMenuItem.Text = "Load PlayList";
            this.loadPlayListToolStripMenuItem.Click += new System.EventHandler(this.loadPlayListToolStripMenuItem_Click);
            // 
            // addFilesFromFoldersToolStripMenuItem
            // 
            this.addFilesFromFoldersToolStripMenuItem.Name = "addFilesFromFoldersToolStripMenuItem";
            this.addFilesFromFoldersToolStripMenuItem.Size = new System.Drawing.Size(346, 22);
            this.addFilesFromFoldersToolStripMenuItem.Text = "Add Files From Folders";
            this.addFilesFromFoldersToolStripMenuItem.Click += new System.EventHandler(this.addFilesFromFoldersToolStripMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(343, 6);
            // 
            // loadPathOrURLFromClipboardToolStripMenuItem
            // 
            this.loadPathOrURLFromClipboardToolStripMenuItem.Name = "loadPathOrURLFromClipboardToolStripMenuItem";
            this.loadPathOrURLFromClipboardToolStripMenuItem.Size = new System.Drawing.Size(346, 22);
            this.loadPathOrURLFromClipboardToolStripMenuItem.Text = "Paste Link from Clipboard";
            this.loadPathOrURLFromClipboardToolStripMenuItem.Click += new System.EventHandler(this.loadPathOrURLFromClipboardToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(346, 22);
            this.toolStripMenuItem1.Text = "Load MyLinks from Flagged";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // loadFilteredProfileLinksToolStripMenuItem
            // 
            this.loadFilteredProfileLinksToolStripMenuItem.Name = "loadFilteredProfileLinksToolStripMenuItem";
            this.loadFilteredProfileLinksToolStripMenuItem.Size = new System.Drawing.Size(346, 22);
            this.loadFilteredProfileLinksToolStripMenuItem.Text = "Load Filtered Profile Links";
            this.loadFilteredProfileLinksToolStripMenuItem.Visible = false;
            this.loadFilteredProfileLinksToolStripMenuItem.Click += new System.EventHandler(this.loadFilteredProfileLinksToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(343, 6);
            // 
            // loadURLsFromNotesToolStripMenuItem
            // 
            this.loadURLsFromNotesToolStripMenuItem.Name = "loadURLsFromNotesToolStripMenuItem";
            this.loadURLsFromNotesToolStripMenuItem.Size = new System.Drawing.Size(346, 22);
            this.loadURLsFromNotesToolStripMenuItem.Text = "Load Files From Notes";
            this.loadURLsFromNotesToolStripMenuItem.Click += new System.EventHandler(this.loadURLsFromNotesToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(346, 22);
            this.toolStripMenuItem2.Text = "Load Trailers based on ProfileID";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
            // 
            // loadTrailersBasedOnCollectionNumberToolStripMenuItem
            // 
            this.loadTrailersBasedOnCollectionNumberToolStripMenuItem.Name = "loadTrailersBasedOnCollectionNumberToolStripMenuItem";
            this.loadTrailersBasedOnCollectionNumberToolStripMenuItem.Size = new System.Drawing.Size(346, 22);
            this.loadTrailersBasedOnCollectionNumberToolStripMenuItem.Text = "Load Trailers based on Collection Number";
            this.loadTrailersBasedOnCollectionNumberToolStripMenuItem.Click += new System.EventHandler(this.loadTrailersBasedOnCollectionNumberToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(343, 6);
            // 
            // saveCheckedToPlayListToolStripMenuItem
            // 
            this.saveCheckedToPlayListToolStripMenuItem.Name = "saveCheckedToPlayListToolStripMenuItem";
            this.saveCheckedToPlayListToolStripMenuItem.Size = new System.Drawing.Size(346, 22);
            this.saveCheckedToPlayListToolStripMenuItem.Text = "Save Checked Items To PlayList";
            this.saveCheckedToPlayListToolStripMenuItem.Click += new System.EventHandler(this.saveCheckedToPlayListToolStripMenuItem_Click);
            // 
            // pasteCheckedItemsToNotesAsURLsToolStripMenuItem
            // 
            this.pasteCheckedItemsToNotesAsURLsToolStripMenuItem.Name = "pasteCheckedItemsToNotesAsURLsToolStripMenuItem";
            this.pasteCheckedItemsToNotesAsURLsToolStripMenuItem.Size = new System.Drawing.Size(346, 22);
            this.pasteCheckedItemsToNotesAsURLsToolStripMenuItem.Text = "Apend Checked Items To Notes  as URLs";
            this.pasteCheckedItemsToNotesAsURLsToolStripMenuItem.Click += new System.EventHandler(this.pasteCheckedItemsToNotesAsURLsToolStripMenuItem_Click);
            // 
            // pasteCheckedItemsToNotesAsFilepathsToolStripMenuItem
            // 
            this.pasteCheckedItemsToNotesAsFilepathsToolStripMenuItem.Name = "pasteCheckedItemsToNotesAsFilepathsToolStripMenuItem";
            this.pasteCheckedItemsToNotesAsFilepathsToolStripMenuItem.Size = new System.Drawing.Size(346, 22);
            this.pasteCheckedItemsToNotesAsFilepathsToolStripMenuItem.Text = "Append Checked Items To Notes as Filepaths";
            this.pasteCheckedItemsToNotesAsFilepathsToolStripMenuItem.Click += new System.EventHandler(this.pasteCheckedItemsToNotesAsFilepathsToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(343, 6);
            // 
            // checkAllToolStripMenuItem
            // 
            this.checkAllToolStripMenuItem.Name = "checkAllToolStripMenuItem";
            this.checkAllToolStripMenuItem.Size = new System.Drawing.Size(346, 22);
            this.checkAllToolStripMenuItem.Text = "Check All";
            this.checkAllToolStripMenuItem.Click += new System.EventHandler(this.checkAllToolStripMenuItem_Click);
            // 
            // uncheckAllToolStripMenuItem
            // 
            this.uncheckAllToolStripMenuItem.Name = "uncheckAllToolStripMenuItem";
            this.uncheckAllToolStripMenuItem.Size = new System.Drawing.Size(346, 22);
            this.uncheckAllToolStripMenuItem.Text = "Uncheck All";
            this.uncheckAllToolStripMenuItem.Click += new System.EventHandler(this.uncheckAllToolStripMenuItem_Click);
            // 
            // reverseChecksToolStripMenuItem
            // 
            this.reverseChecksToolStripMenuItem.Name = "reverseChecksToolStripMenuItem";
            this.reverseChecksToolStripMenuItem.Size = new System.Drawing.Size(346, 22);
            this.reverseChecksToolStripMenuItem.Text = "Invert Checks";
            this.reverseChecksToolStripMenuItem.Click += new System.EventHandler(this.reverseChecksToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(343, 6);
            // 
            // clearListToolStripMenuItem
            // 
            this.clearListToolStripMenuItem.Name = "clearListToolStripMenuItem";
            this.clearListToolStripMenuItem.Size = new System.Drawing.Size(346, 22);
            this.clearListToolStripMenuItem.Text = "Clear List";
            this.clearListToolStripMenuItem.Click += new System.EventHandler(this.clearListToolStripMenuItem_Click);
            // 
            // deleteSelectedItemsToolStripMenuItem
            // 
            this.deleteSelectedItemsToolStripMenuItem.Name = "deleteSelectedItemsToolStripMenuItem";
            this.deleteSelectedItemsToolStripMenuItem.Size = new System.Drawing.Size(346, 22);
            this.deleteSelectedItemsToolStripMenuItem.Text = "Delete Checked Items";
            this.deleteSelectedItemsToolStripMenuItem.Click += new System.EventHandler(this.deleteSelectedItemsToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(343, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(346, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // netflixToolStripMenuItem
            // 
            this.netflixToolStripMenuItem.BackColor = System.Drawing.Color.Transparent;
            this.netflixToolStripMenuItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.netflixToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.netflixToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.playTrailerToolStripMenuItem,
            this.watchInstantlyToolStripMenuItem,
            this.addURLToPlaylistToolStripMenuItem,
            this.gotoMovieToolStripMenuItem});
            this.netflixToolStripMenuItem.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.netflixToolStripMenuItem.ForeColor = System.Drawing.Color.Snow;
            this.netflixToolStripMenuItem.Image = ((System.Drawing.Image)(LoadDVDResources.Netflix_API2_512));
            this.netflixToolStripMenuItem.Name = "netflixToolStripMenuItem";
            this.netflixToolStripMenuItem.Size = new System.Drawing.Size(28, 20);
            this.netflixToolStripMenuItem.Text = "Page";
            this.netflixToolStripMenuItem.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.netflixToolStripMenuItem.Visible = false;
            this.netflixToolStripMenuItem.Click += new System.EventHandler(this.netflixToolStripMenuItem_Click);
            // 
            // playTrailerToolStripMenuItem
            // 
            this.playTrailerToolStripMenuItem.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.playTrailerToolStripMenuItem.Name = "playTrailerToolStripMenuItem";
            this.playTrailerToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.playTrailerToolStripMenuItem.Text = "Play Trailer";
            this.playTrailerToolStripMenuItem.Click += new System.EventHandler(this.playTrailerToolStripMenuItem_Click);
            // 
            // watchInstantlyToolStripMenuItem
            // 
            this.watchInstantlyToolStripMenuItem.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.watchInstantlyToolStripMenuItem.Name = "watchInstantlyToolStripMenuItem";
            this.watchInstantlyToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.watchInstantlyToolStripMenuItem.Text = "Watch Instantly";
            this.watchInstantlyToolStripMenuItem.Click += new System.EventHandler(this.watchInstantlyToolStripMenuItem_Click);
            // 
            // addURLToPlaylistToolStripMenuItem
            // 
            this.addURLToPlaylistToolStripMenuItem.BackColor = System.Drawing.SystemColors.Control;
            this.addURLToPlaylistToolStripMenuItem.Font = new System.Drawing.Font("Times New Roman", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.addURLToPlaylistToolStripMenuItem.Name = "addURLToPlaylistToolStripMenuItem";
            this.addURLToPlaylistToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.addURLToPlaylistToolStripMenuItem.Text = "Add URL to Playlist";
            this.addURLToPlaylistToolStripMenuItem.Click += new System.EventHandler(this.addURLToPlaylistToolStripMenuItem_Click);
            // 
            // gotoMovieToolStripMenuItem
            // 
            this.gotoMovieToolStripMenuItem.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gotoMovieToolStripMenuItem.Name = "gotoMovieToolStripMenuItem";
            this.gotoMovieToolStripMenuItem.Size = new System.Drawing.Size(176, 22);
            this.gotoMovieToolStripMenuItem.Text = "Goto Movie Page";
            this.gotoMovieToolStripMenuItem.Click += new System.EventHandler(this.gotoMovieToolStripMenuItem_Click);
            // 
            // goBackToPlayerToolStripMenuItem
            // 
            this.goBackToPlayerToolStripMenuItem.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.goBackToPlayerToolStripMenuItem.Name = "goBackToPlayerToolStripMenuItem";
            this.goBackToPlayerToolStripMenuItem.Size = new System.Drawing.Size(89, 21);
            this.goBackToPlayerToolStripMenuItem.Text = "ViewPlayer";
            this.goBackToPlayerToolStripMenuItem.Click += new System.EventHandler(this.goBackToPlayerToolStripMenuItem_Click);
            // 
            // galleryModeToolStripMenuItem
            // 
            this.galleryModeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.offToolStripMenuItem,
            this.headshotsToolStripMenuItem,
            this.screenshotsToolStripMenuItem,
            this.bothToolStripMenuItem,
            this.dvdStripMenuItem});
            this.galleryModeToolStripMenuItem.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.galleryModeToolStripMenuItem.Name = "galleryModeToolStripMenuItem";
            this.galleryModeToolStripMenuItem.Size = new System.Drawing.Size(79, 21);
            this.galleryModeToolStripMenuItem.Text = "Slideshow";
            // 
            // offToolStripMenuItem
            // 
            this.offToolStripMenuItem.Checked = true;
            this.offToolStripMenuItem.CheckOnClick = true;
            this.offToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.offToolStripMenuItem.Name = "offToolStripMenuItem";
            this.offToolStripMenuItem.Size = new System.Drawing.Size(285, 22);
            this.offToolStripMenuItem.Text = "Off";
            this.offToolStripMenuItem.Click += new System.EventHandler(this.offToolStripMenuItem_Click);
            // 
            // headshotsToolStripMenuItem
            // 
            this.headshotsToolStripMenuItem.CheckOnClick = true;
            this.headshotsToolStripMenuItem.Name = "headshotsToolStripMenuItem";
            this.headshotsToolStripMenuItem.Size = new System.Drawing.Size(285, 22);
            this.headshotsToolStripMenuItem.Text = "All Credit Photos";
            this.headshotsToolStripMenuItem.Click += new System.EventHandler(this.headshotsToolStripMenuItem_Click);
            // 
            // screenshotsToolStripMenuItem
            // 
            this.screenshotsToolStripMenuItem.CheckOnClick = true;
            this.screenshotsToolStripMenuItem.Name = "screenshotsToolStripMenuItem";
            this.screenshotsToolStripMenuItem.Size = new System.Drawing.Size(285, 22);
            this.screenshotsToolStripMenuItem.Text = "All Scene Photos";
            this.screenshotsToolStripMenuItem.Click += new System.EventHandler(this.screenshotsToolStripMenuItem_Click);
            // 
            // bothToolStripMenuItem
            // 
            this.bothToolStripMenuItem.CheckOnClick = true;
            this.bothToolStripMenuItem.Name = "bothToolStripMenuItem";
            this.bothToolStripMenuItem.Size = new System.Drawing.Size(285, 22);
            this.bothToolStripMenuItem.Text = "All Credit and Scene Photos";
            this.bothToolStripMenuItem.Click += new System.EventHandler(this.bothToolStripMenuItem_Click);
            // 
            // dvdStripMenuItem
            // 
            this.dvdStripMenuItem.CheckOnClick = true;
            this.dvdStripMenuItem.Name = "dvdStripMenuItem";
            this.dvdStripMenuItem.Size = new System.Drawing.Size(285, 22);
            this.dvdStripMenuItem.Text = "Displayed DVD Cast/Crew/Scenes";
            this.dvdStripMenuItem.Click += new System.EventHandler(this.dvdStripMenuItem_Click);
            // 
            // randomToolStripMenuItem
            // 
            this.randomToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.randonToolStripMenuItem,
            this.randoffToolStripMenuItem});
            this.randomToolStripMenuItem.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.randomToolStripMenuItem.Name = "randomToolStripMenuItem";
            this.randomToolStripMenuItem.Size = new System.Drawing.Size(69, 21);
            this.randomToolStripMenuItem.Text = "Random";
            // 
            // randonToolStripMenuItem
            // 
            this.randonToolStripMenuItem.Name = "randonToolStripMenuItem";
            this.randonToolStripMenuItem.Size = new System.Drawing.Size(97, 22);
            this.randonToolStripMenuItem.Text = "On";
            this.randonToolStripMenuItem.Click += new System.EventHandler(this.randonToolStripMenuItem_Click);
            // 
            // randoffToolStripMenuItem
            // 
            this.randoffToolStripMenuItem.Checked = true;
            this.randoffToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.randoffToolStripMenuItem.Name = "randoffToolStripMenuItem";
            this.randoffToolStripMenuItem.Size = new System.Drawing.Size(97, 22);
            this.randoffToolStripMenuItem.Text = "Off";
            this.randoffToolStripMenuItem.Click += new System.EventHandler(this.randoffToolStripMenuItem_Click);
            // 
            // editNotesToolStripMenuItem
            // 
            this.editNotesToolStripMenuItem.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.editNotesToolStripMenuItem.Name = "editNotesToolStripMenuItem";
            this.editNotesToolStripMenuItem.Size = new System.Drawing.Size(82, 21);
            this.editNotesToolStripMenuItem.Text = "Edit Notes";
            this.editNotesToolStripMenuItem.Click += new System.EventHandler(this.editNotesToolStripMenuItem_Click);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fontToolStripMenuItem,
            this.sortToolStripMenuItem,
            this.configurationToolStripMenuItem});
            this.optionsToolStripMenuItem.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(65, 21);
            this.optionsToolStripMenuItem.Text = "Options";
            // 
            // fontToolStripMenuItem
            // 
            this.fontToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.smallToolStripMenuItem,
            this.mediumToolStripMenuItem,
            this.largeToolStripMenuItem});
            this.fontToolStripMenuItem.Name = "fontToolStripMenuItem";
            this.fontToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
            this.fontToolStripMenuItem.Text = "Font";
            // 
            // smallToolStripMenuItem
            // 
            this.smallToolStripMenuItem.Name = "smallToolStripMenuItem";
            this.smallToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.smallToolStripMenuItem.Text = "Small";
            this.smallToolStripMenuItem.Click += new System.EventHandler(this.smallToolStripMenuItem1_Click);
            // 
            // mediumToolStripMenuItem
            // 
            this.mediumToolStripMenuItem.Name = "mediumToolStripMenuItem";
            this.mediumToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.mediumToolStripMenuItem.Text = "Medium";
            this.mediumToolStripMenuItem.Click += new System.EventHandler(this.mediumToolStripMenuItem1_Click);
            // 
            // largeToolStripMenuItem
            // 
            this.largeToolStripMenuItem.Name = "largeToolStripMenuItem";
            this.largeToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.largeToolStripMenuItem.Text = "Large";
            this.largeToolStripMenuItem.Click += new System.EventHandler(this.largeToolStripMenuItem1_Click);
            // 
            // sortToolStripMenuItem
            // 
            this.sortToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ascendingToolStripMenuItem,
            this.descendingToolStripMenuItem});
            this.sortToolStripMenuItem.Name = "sortToolStripMenuItem";
            this.sortToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
            this.sortToolStripMenuItem.Text = "Sort";
            this.sortToolStripMenuItem.Visible = false;
            // 
            // ascendingToolStripMenuItem
            // 
            this.ascendingToolStripMenuItem.Name = "ascendingToolStripMenuItem";
            this.ascendingToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.ascendingToolStripMenuItem.Text = "Ascending";
            this.ascendingToolStripMenuItem.Visible = false;
            this.ascendingToolStripMenuItem.Click += new System.EventHandler(this.ascendingToolStripMenuItem1_Click);
            // 
            // descendingToolStripMenuItem
            // 
            this.descendingToolStripMenuItem.Name = "descendingToolStripMenuItem";
            this.descendingToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.descendingToolStripMenuItem.Text = "Descending";
            this.descendingToolStripMenuItem.Visible = false;
            this.descendingToolStripMenuItem.Click += new System.EventHandler(this.descendingToolStripMenuItem_Click);
            // 
            // configurationToolStripMenuItem
            // 
            this.configurationToolStripMenuItem.Name = "configurationToolStripMenuItem";
            this.configurationToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
            this.configurationToolStripMenuItem.Text = "Configuration";
            this.configurationToolStripMenuItem.Click += new System.EventHandler(this.configurationToolStripMenuItem_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            this.openFileDialog1.RestoreDirectory = true;
            this.openFileDialog1.SupportMultiDottedExtensions = true;
            // 
            // directorySearcher1
            // 
            this.directorySearcher1.ClientTimeout = System.TimeSpan.Parse("-00:00:01");
            this.directorySearcher1.ServerPageTimeLimit = System.TimeSpan.Parse("-00:00:01");
            this.directorySearcher1.ServerTimeLimit = System.TimeSpan.Parse("-00:00:01");
            // 
            // ZoomValue
            // 
            this.ZoomValue.Items.AddRange(new object[] {
            "25",
            "50",
            "75",
            "100",
            "125"});
            this.ZoomValue.Name = "ZoomValue";
            this.ZoomValue.Size = new System.Drawing.Size(75, 23);
            this.ZoomValue.Text = "50";
            this.ZoomValue.Visible = false;
            this.ZoomValue.SelectedIndexChanged += new System.EventHandler(this.ZoomValue_SelectedIndexChanged);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripLabel1.Image = ((System.Drawing.Image)(LoadDVDResources.lc108531));
            this.toolStripLabel1.Margin = new System.Windows.Forms.Padding(10, 1, 0, 2);
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(16, 22);
            this.toolStripLabel1.Text = "Zoom";
            this.toolStripLabel1.ToolTipText = "Zoom";
            this.toolStripLabel1.Visible = false;
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.playlist,
            this.plprev,
            this.plnext,
            this.toolStripSeparator6,
            this.webback,
            this.forward,
            this.webrefresh,
            this.preview,
            this.toolStripLabel1,
            this.ZoomValue});
            this.toolStrip1.Location = new System.Drawing.Point(0, 50);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(446, 25);
            this.toolStrip1.TabIndex = 7;
            this.toolStrip1.Text = "toolStrip1";
            this.toolStrip1.Visible = false;
            // 
            // playlist
            // 
            this.playlist.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.playlist.Image = ((System.Drawing.Image)(LoadDVDResources.note32));
            this.playlist.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.playlist.Name = "playlist";
            this.playlist.Size = new System.Drawing.Size(23, 22);
            this.playlist.Text = "Playlist";
            this.playlist.Click += new System.EventHandler(this.playlist_Click);
            // 
            // plprev
            // 
            this.plprev.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.plprev.Image = ((System.Drawing.Image)(LoadDVDResources.lc106161));
            this.plprev.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.plprev.Name = "plprev";
            this.plprev.Size = new System.Drawing.Size(23, 22);
            this.plprev.Text = "Prev";
            this.plprev.ToolTipText = "Prev";
            this.plprev.Click += new System.EventHandler(this.plprev_Click);
            // 
            // plnext
            // 
            this.plnext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.plnext.Image = ((System.Drawing.Image)(LoadDVDResources.lc10619));
            this.plnext.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.plnext.Name = "plnext";
            this.plnext.Size = new System.Drawing.Size(23, 22);
            this.plnext.Text = "Next";
            this.plnext.ToolTipText = "Next";
            this.plnext.Click += new System.EventHandler(this.plnext_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // webback
            // 
            this.webback.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.webback.Image = ((System.Drawing.Image)(LoadDVDResources.lc06301));
            this.webback.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.webback.Margin = new System.Windows.Forms.Padding(0);
            this.webback.Name = "webback";
            this.webback.Size = new System.Drawing.Size(23, 25);
            this.webback.Text = "Back";
            this.webback.ToolTipText = "Back";
            this.webback.Click += new System.EventHandler(this.webback_Click);
            // 
            // forward
            // 
            this.forward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.forward.Image = ((System.Drawing.Image)(LoadDVDResources.lc063001));
            this.forward.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.forward.Name = "forward";
            this.forward.Size = new System.Drawing.Size(23, 22);
            this.forward.Text = "Forward";
            this.forward.ToolTipText = "Forward";
            this.forward.Click += new System.EventHandler(this.forward_Click);
            // 
            // webrefresh
            // 
            this.webrefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.webrefresh.Image = ((System.Drawing.Image)(LoadDVDResources.Knob_Refresh));
            this.webrefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.webrefresh.Name = "webrefresh";
            this.webrefresh.Size = new System.Drawing.Size(23, 22);
            this.webrefresh.Text = "Refresh";
            this.webrefresh.ToolTipText = "Refresh";
            this.webrefresh.Click += new System.EventHandler(this.webrefresh_Click);
            // 
            // preview
            // 
            this.preview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.preview.Image = ((System.Drawing.Image)(LoadDVDResources.lc05509));
            this.preview.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.preview.Name = "preview";
            this.preview.Size = new System.Drawing.Size(23, 22);
            this.preview.Text = "Print Preview";
            this.preview.Click += new System.EventHandler(this.preview_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.disc1ToolStripMenuItem,
            this.disc2ToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(106, 48);
            // 
            // disc1ToolStripMenuItem
            // 
            this.disc1ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.episode1ToolStripMenuItem,
            this.episode2ToolStripMenuItem});
            this.disc1ToolStripMenuItem.Name = "disc1ToolStripMenuItem";
            this.disc1ToolStripMenuItem.Size = new System.Drawing.Size(105, 22);
            this.disc1ToolStripMenuItem.Text = "Disc 1";
            // 
            // episode1ToolStripMenuItem
            // 
            this.episode1ToolStripMenuItem.Name = "episode1ToolStripMenuItem";
            this.episode1ToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.episode1ToolStripMenuItem.Text = "Episode 1";
            // 
            // episode2ToolStripMenuItem
            // 
            this.episode2ToolStripMenuItem.Name = "episode2ToolStripMenuItem";
            this.episode2ToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.episode2ToolStripMenuItem.Text = "Episode 2";
            // 
            // disc2ToolStripMenuItem
            // 
            this.disc2ToolStripMenuItem.Name = "disc2ToolStripMenuItem";
            this.disc2ToolStripMenuItem.Size = new System.Drawing.Size(105, 22);
            this.disc2ToolStripMenuItem.Text = "Disc 2";
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            this.contextMenuStrip2.Size = new System.Drawing.Size(103, 48);
            this.contextMenuStrip2.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip2_Opening);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
            this.pasteToolStripMenuItem.Text = "Paste";
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
            // 
            // axWindowsMediaPlayer1
            // 
            this.axWindowsMediaPlayer1.AllowDrop = true;
            this.axWindowsMediaPlayer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axWindowsMediaPlayer1.Enabled = true;
            this.axWindowsMediaPlayer1.Location = new System.Drawing.Point(0, 0);
            this.axWindowsMediaPlayer1.Margin = new System.Windows.Forms.Padding(4);
            this.axWindowsMediaPlayer1.Name = "axWindowsMediaPlayer1";
            this.axWindowsMediaPlayer1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWindowsMediaPlayer1.OcxState")));
            this.axWindowsMediaPlayer1.Size = new System.Drawing.Size(446, 311);
            this.axWindowsMediaPlayer1.TabIndex = 0;
            this.axWindowsMediaPlayer1.Visible = false;
            this.axWindowsMediaPlayer1.MediaError += new AxWMPLib._WMPOCXEvents_MediaErrorEventHandler(this.axWindowsMediaPlayer1_MediaError);
            // 
            // axWindowsMediaPlayer2
            // 
            this.axWindowsMediaPlayer2.AllowDrop = true;
            this.axWindowsMediaPlayer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axWindowsMediaPlayer2.Enabled = true;
            this.axWindowsMediaPlayer2.Location = new System.Drawing.Point(0, 0);
            this.axWindowsMediaPlayer2.Margin = new System.Windows.Forms.Padding(4);
            this.axWindowsMediaPlayer2.Name = "axWindowsMediaPlayer2";
            this.axWindowsMediaPlayer2.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWindowsMediaPlayer2.OcxState")));
            this.axWindowsMediaPlayer2.Size = new System.Drawing.Size(446, 311);
            this.axWindowsMediaPlayer2.TabIndex = 6;
            this.axWindowsMediaPlayer2.Visible = false;
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.Margin = new System.Windows.Forms.Padding(0);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(250, 250);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.Visible = false;
            // 
            // Player
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.ClientSize = new System.Drawing.Size(446, 311);
            this.ControlBox = false;
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.axWindowsMediaPlayer1);
            this.Controls.Add(this.axWindowsMediaPlayer2);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MainMenuStrip = this.menuStrip1;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "Player";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.Player_Load);
            this.webmenu.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.contextMenuStrip2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        #region global variables

        static string MyMusic = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
        /// <summary>
        /// Starting folder of the playlist open and save dialogs: the user's music folder followed
        /// by \Playlists.
        /// </summary>
        static string Playlists = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic) + @"\Playlists";
        static string MyComputer = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
        static string MyDocuments = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        static string Desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        /// <summary>
        /// Index of the active row in listView1 and of the matching media in currentPlaylist. It is
        /// static, so every Player instance shares it. Previous and next steps wrap it: with 4
        /// rows, stepping back from 0 gives 3 and stepping forward from 3 gives 0.
        /// </summary>
        internal static int currentitem = 0;
        /// <summary>
        /// Three-slot hand-off read by PlayPendingMedia and SwitchPlayer: slot 0 holds the playlist
        /// index, slot 1 the media object and slot 2 the entry text that WhichPlayer classifies.
        /// </summary>
        internal static object[] pendingMedia = new Object[3];
        /// <summary>
        /// Ring of four browser snapshots filled by mytimer_Tick; mapix is the slot written on the
        /// next tick and runs 0, 1, 2, 3 and back to 0.
        /// </summary>
        internal static Bitmap[] bitmap = new Bitmap[4];
        internal static int mapix = 0;
        /// <summary>
        /// Static scratch index. webBrowser1_DocumentCompleted and the two profile-link loaders
        /// store random insert positions in it, while most other methods declare a local ix of
        /// their own.
        /// </summary>
        internal static int ix = 0;
        /// <summary>
        /// Pieces of the embed markup built by TranslateUrl for playertype.youtube: startobject +
        /// picsize + YouTube + id + midobject + picsize + endobject, so the size attributes appear
        /// on both the object and the embed tag.
        /// </summary>
        private string startobject = "<object id=\"mymovie\" ";
        private string picsize = "width=\"400\" height=\"325\"";
        private string YouTube = "><param name=\"movie\" value=\"http://www.youtube.com/v/{param}\"></param><param name=\"allowFullScreen\" value=\"true\"><param name=\"allowScriptAccess\" value=\"always\"></param><embed name=\"mymovie\" swliveconnect=\"true\" src=\"http://www.youtube.com/v/";
        private string midobject = "&hl=en&fs=1&autoplay=1\" type=\"application/x-shockwave-flash\" allowfullscreen=\"true\" allowScriptAccess=\"always\" ";
        private string endobject = "></embed></object>";
        /// <summary>
        /// Four markers after which an embed id begins. WhichPlayer and TranslateUrl also try each
        /// one with https in place of http.
        /// </summary>
        private string IDprecursor1 = "http://www.youtube.com/v/";
        private string IDprecursor2 = "http://www.youtube.com/watch?v=";
        private string IDprecursor3 = "[youtube id=\"";
        private string IDprecursor4 = "http://www.youtube.com/embed/";
        /// <summary>
        /// Markers that WhichPlayer looks for in pasted embed markup to route an entry to
        /// playertype.vevo or playertype.hulu before any other check.
        /// </summary>
        private string VevoIndicator = "<param name=\"movie\" value=\"http://www.vevo.com/VideoPlayer";
        private string HuluIndicator = "<param name=\"movie\" value=\"http://www.hulu.com/embed";
        /// <summary>
        /// Front + id + Mid + id + Back give complete embed markup; the id appears twice because
        /// both the param tag and the embed tag carry the source.
        /// </summary>
        private string VevoFront = "<object width=\"100%\" height=\"95%\" id=\"mymovie\"><param name=\"FlashVars\" value=\"autostart=true\"></param><param name=\"autostart\" value=\"true\"></param><param name=\"movie\" value=\"http://www.vevo.com/VideoPlayer/Index?";
        private string VevoMid = "&playlist=false&autoplay=1&enablejsapi=0&playerType=embedded&playerId=62FF0A5C-0D9E-4AC1-AF04-1D9E97EE3961\"></param><param name=\"allowFullScreen\" value=\"true\"></param></param><embed swliveconnect=\"true\" name=\"mymovie\" src=\"http://www.vevo.com/VideoPlayer/Index?";
        private string VevoBack = "&playlist=false&autoplay=1&enablejsapi=0&playerType=embedded&playerId=62FF0A5C-0D9E-4AC1-AF04-1D9E97EE3961\" type=\"application/x-shockwave-flash\" allowfullscreen=\"true\" allowScriptAccess=\"never\" width=\"100%\" height=\"95%\"></embed></object>";
        private string HuluFront = "<object width=\"99%\" height=\"95%\"><param name=\"movie\" value=\"http://www.hulu.com/embed/";
        private string HuluMid = "\"></param><param name=\"allowFullScreen\" value=\"true\"></param><embed src=\"http://www.hulu.com/embed/";
        private string HuluBack = "\" type=\"application/x-shockwave-flash\" name=\"mymovie\" FlashVars=\"&autostart=true\" allowfullscreen=\"true\" width=\"99%\" height=\"95%\"></embed></object>";
        private string FlashScript = "";
        /// <summary>
        /// Plugin settings. TranslateUrl, MountIfISO and several menu handlers call config.Reload
        /// before reading so that values saved by the configuration dialog are used.
        /// </summary>
        private Settings config = new Settings();
        /// <summary>
        /// Fixed seed of 100, so the random insertion positions follow the same sequence each time
        /// a Player is created.
        /// </summary>
        Random rnd = new Random(100);
        /// <summary>
        /// Skip flag shared by the player events. PlayStateChange consumes it: when true it resets
        /// it to false and ignores that one event. CurrentItemChange works only while it is false
        /// and sets it back to true when done. Code that stops or clears the player sets it just
        /// before doing so.
        /// </summary>
        internal bool bypasschange = true;
        /// <summary>
        /// Texts of the items already in listView1, which AddUniqueItemToList checks for
        /// duplicates. SavePlayList puts it in display order when it is also LoadDVD.savelist.
        /// </summary>
        internal ArrayList listviewtext = new ArrayList();
        /// <summary>
        /// Browser markup stored by the Playlist toolbar button and written back by the ViewPlayer
        /// menu item, so returning from the list shows the page again after RebuildBrowser has
        /// replaced the browser.
        /// </summary>
        string savedoc = "";
        /// <summary>
        /// Link texts gathered from the current page; cleared at the start of every non-empty
        /// DocumentCompleted.
        /// </summary>
        private ArrayList urllist = new ArrayList();
        #endregion
        /// <summary>
        /// Host size recorded on each resize.
        /// </summary>
        private Size lastsize;
        internal IDVDProfilerPluginHostWindow HostWindow;
        /// <summary>
        /// Static form whose client size AdjustSizes uses. The constructor sets it from FindForm,
        /// which for a Form returns the form itself, so it is this Player.
        /// </summary>
        internal static Form HostForm;
        /// <summary>
        /// When true, loaders insert new entries at random rows instead of appending, and most of
        /// them call ReorganizePlaylist afterwards. Set by the Random On and Off menu items.
        /// </summary>
        bool makerandom = false;
        /// <summary>
        /// Id most recently cut out of embed markup by TranslateUrl; each successful extraction
        /// overwrites it.
        /// </summary>
        string movieID = "xAn-16e4QgE";
        /// <summary>
        /// Point sizes for the Small, Medium and Large font choices; Medium is applied in
        /// Player_Load.
        /// </summary>
        int smallfont = 10, mediumfont = 12, largefont = 14;
        /// <summary>
        /// Interval set to 5000 ms in Player_Load. RebuildBrowser, clearList, the previous and next
        /// steps and print preview all call Stop on it.
        /// </summary>
        private System.Windows.Forms.Timer mytimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Window whose four picture boxes show the four snapshots in bitmap.
        /// </summary>
        private ShowSnaps snaps = new ShowSnaps();
        /// <summary>
        /// Wires the events the designer does not set. HostForm is assigned right after
        /// InitializeComponent because the SizeChanged subscription at the end of this constructor
        /// needs it.
        /// </summary>
        internal Player()
        {
            InitializeComponent();
            HostForm = this.FindForm();

            axWindowsMediaPlayer1.AllowDrop = true;
            axWindowsMediaPlayer1.enableContextMenu = true;

            // Clears the designer's placeholder names so the dialogs open with an empty file name
            // box.
            openFileDialog1.FileName = "";
            saveFileDialog1.FileName = "";

            // Removing the designer's Player_Load first keeps it from being attached twice.
            this.Load -= new EventHandler(Player_Load);
            this.Load += new EventHandler(Player_Load);
            // Row clicks, double-clicks and label edits drive selection, playback and replacement
            // of an entry's media.
            listView1.MouseClick += new MouseEventHandler(listView1_MouseClick);
                listView1.MouseDoubleClick += new MouseEventHandler(listView1_MouseDoubleClick);
                listView1.AfterLabelEdit += new LabelEditEventHandler(listView1_AfterLabelEdit);
                listView1.BeforeLabelEdit += new LabelEditEventHandler(listView1_BeforeLabelEdit);
            listView1.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);

            // Clicks on either player go to the corner hot-zone handlers below.
            axWindowsMediaPlayer1.MouseDownEvent += new AxWMPLib._WMPOCXEvents_MouseDownEventHandler(axWindowsMediaPlayer1_MouseDownEvent);
            axWindowsMediaPlayer2.MouseDownEvent += new AxWMPLib._WMPOCXEvents_MouseDownEventHandler(axWindowsMediaPlayer2_MouseDownEvent);

            webBrowser1.AllowNavigation = true;
            webBrowser1.ScriptErrorsSuppressed = true;
            
            // Same remove-then-add pattern as for Load, so this constructor leaves a single
            // DocumentCompleted handler of its own.
            webBrowser1.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(webBrowser1_DocumentCompleted);
            webBrowser1.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser1_DocumentCompleted);
            
            // These two events keep the list selection in step with the player and restart play
            // after an unexpected stop.
            axWindowsMediaPlayer1.CurrentItemChange += new AxWMPLib._WMPOCXEvents_CurrentItemChangeEventHandler(axWindowsMediaPlayer1_CurrentItemChange);
            axWindowsMediaPlayer1.PlayStateChange += new AxWMPLib._WMPOCXEvents_PlayStateChangeEventHandler(axWindowsMediaPlayer1_PlayStateChange);
            this.Click += new EventHandler(Player_Click);
            // Resizing the host resizes whichever surface is current.
            HostForm.SizeChanged += new EventHandler(HostForm_SizeChanged);
            // Any settings change re-evaluates the streaming submenu.
            config.PropertyChanged += new PropertyChangedEventHandler(config_PropertyChanged);
        }



        /// <summary>
        /// Selects the list row, if any, that HitTest finds at the cursor position when the form is
        /// clicked.
        /// </summary>
        void Player_Click(object sender, EventArgs e)
        {
            ListViewHitTestInfo test = listView1.HitTest(Cursor.Position.X, Cursor.Position.Y);
            if (test.Item != null) test.Item.Selected = true;
        }
        /// <summary>
        /// Acts only while the main player is the current surface, and ignores the first event
        /// after bypasschange was set. Ready (10) plays the current item, and Stopped (1) calls
        /// play, so a stop that is not covered by bypasschange resumes playback. Every other state
        /// is left alone.
        /// </summary>
        void axWindowsMediaPlayer1_PlayStateChange(object sender, AxWMPLib._WMPOCXEvents_PlayStateChangeEvent e)
        {
            if (LoadDVD.CurrentPlayer != playertype.wmp) return;
            if (bypasschange)
            {
                bypasschange = false;
                return;
            }
            switch (e.newState)
            {
                case 6: //wmppsBuffering
                    break;
                case 12: //wmppsLast
                    break;
                case 8: //wmppsMediaEnded
                    break;
                case 2: //wmppsPaused
                    break;
                case 3: //wmppsPlaying
                    break;
                case 10: //wmppsReady
                    // playItem starts the current item from the ready state; with no current item
                    // nothing happens.
                    if (axWindowsMediaPlayer1.Ctlcontrols.currentItem != null)
                    {
                        axWindowsMediaPlayer1.Ctlcontrols.playItem(axWindowsMediaPlayer1.Ctlcontrols.currentItem);
                    }
                    break;
                case 11: //wmppsReconnecting
                    break;
                case 4: //wmppsScanForward
                    break;
                case 5: //wmppsScanReverse
                    break;
                case 1: //wmppsStopped
                    // Stops that callers want to keep, such as in StopDVDPlaying and clearList,
                    // set bypasschange first so they do not land here.
                    axWindowsMediaPlayer1.Ctlcontrols.play();
                    break;
                case 9: //wmppsTransitioning
                    break;
                case 0: //wmppsUndefined
                    break;
                case 7: //wmppsWaiting
                    break;
                default:
                    break;

            }
        }
        #region config

        /// <summary>
        /// Any property change on the settings object rebuilds the streaming submenu's visibility.
        /// </summary>
        void config_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ResetMenus();
        }

        /// <summary>
        /// Hides the top-level streaming menu item, then, only when FlixAux.NetflixAvailable is
        /// true, sets each sub-item from FlixAux: Watch Instantly follows InstantAvailable, Play
        /// Trailer shows when NetflixTrailer is not empty, and Add URL shows when NetflixURL is not
        /// empty. When NetflixAvailable is false the sub-items keep their previous visibility.
        /// Nothing in this method makes the top-level item visible.
        /// </summary>
        internal void ResetMenus()
        {
            netflixToolStripMenuItem.Visible = false;
            if (FlixAux.NetflixAvailable)
            {
                if (FlixAux.InstantAvailable)
                {
                    watchInstantlyToolStripMenuItem.Visible = true;
                }
                else
                {
                    watchInstantlyToolStripMenuItem.Visible = false;
                }

                if (FlixAux.NetflixTrailer == "")
                {
                    playTrailerToolStripMenuItem.Visible = false;
                }
                else
                {
                    playTrailerToolStripMenuItem.Visible = true;
                }

                if (FlixAux.NetflixURL == "")
                {
                    addURLToPlaylistToolStripMenuItem.Visible = false;
                }
                else
                {
                    addURLToPlaylistToolStripMenuItem.Visible = true;
                }
            };
        }
        #endregion
        /// <summary>
        /// Link collection from the most recent page whose address matched the site check in
        /// webBrowser1_DocumentCompleted. It is kept across later documents, so a page that does
        /// not match walks the stored collection again.
        /// </summary>
        HtmlElementCollection DVDlinks;
        /// <summary>
        /// Harvests link texts as playlist entries. Only pages under the valsafen site refresh
        /// DVDlinks. Afterwards the zoom is reapplied because a new document resets it.
        /// </summary>
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // An empty document, such as the one clearList sets, or a body with no children
            // returns here before urllist or the zoom are touched.
            if (webBrowser1.DocumentText == "") return;
            if (webBrowser1.Document.Body.FirstChild == null) return;
            urllist.Clear();

            
            if (webBrowser1.Url.AbsoluteUri.ToLower().IndexOf("http://www.valsafen.com") >= 0)
                DVDlinks = webBrowser1.Document.Links;
            if (DVDlinks != null && DVDlinks.Count > 0)
            {
                foreach (HtmlElement link in DVDlinks)
                {
                    if (link.OuterHtml.ToLower().IndexOf("http://") > 0)
                    {
                        if (link.TagName.ToUpper() == "A")
                        {
                            if (link.OuterHtml.ToLower().IndexOf("doubleclick") < 0)
                            {
                                if (link.OuterHtml.ToLower().IndexOf("onmouseover") < 0)
                                {
                                    if (link.InnerText != null && link.InnerText.IndexOf(".") >= 0)
                                    {
                                        urllist.Add("http://" + link.InnerText);
                                    }
                                }
                            }
                        }
                    }
                }
                foreach (object urlitem in urllist)
                {
                    string url = (string)urlitem;
                    // rnd.Next(Count - 1) gives 0 to Count - 2, or 0 with a single row.
                    // AddUniqueItemToList draws its own insert position when insert is true, so
                    // the ix passed here does not decide where the row goes.
                    if (makerandom && listView1.Items.Count != 0)
                    {
                        ix = rnd.Next(listView1.Items.Count - 1);
                        AddUniqueItemToList(true, ix, url);
                    }
                    else
                    {
                        AddUniqueItemToList(false, 0, url);
                    }
                }
                if (makerandom)
                {
                    ReorganizePlaylist(false);
                }
                listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);

                // Rebuilds LoadDVD.savelist in row order after the batch, because
                // AddUniqueItemToList leaves it sorted alphabetically.
                SavePlayList();
            }
            // Every completed document reapplies the percentage in ZoomValue.
            ZoomValue.Enabled = true;
            ZoomValue_SelectedIndexChanged(sender, new EventArgs());
        }
        /// <summary>
        /// Sizes only the surface belonging to LoadDVD.CurrentPlayer. Both players and the three
        /// video browser cases take the full host client height; web and Flash subtract the toolbar
        /// height, and the playlist case subtracts the menu strip height. Example: an 800x600
        /// client with a 25-pixel toolbar gives the web browser 800x575. The video cases compute h
        /// but pass the full height to Size.
        /// </summary>
        private void AdjustSizes()
        {
            int w = HostForm.ClientSize.Width;
            // Default height for the playlist case: the host client height less the menu strip
            // height.
            int h = HostForm.ClientSize.Height - menuStrip1.ClientRectangle.Height;
            switch (LoadDVD.CurrentPlayer)
            {
                case playertype.wmp:
                    axWindowsMediaPlayer1.Size = new System.Drawing.Size(w, HostForm.ClientSize.Height);
                    break;
                case playertype.DVD:
                    axWindowsMediaPlayer2.Size = new System.Drawing.Size(w, HostForm.ClientSize.Height);
                    break;
                case playertype.hulu:
                    webBrowser1.Dock = DockStyle.Fill;
                    h = HostForm.ClientSize.Height - toolStrip1.ClientRectangle.Height - 20;
                    webBrowser1.Size = new System.Drawing.Size(w, HostForm.ClientSize.Height);
                    // The video browser cases also move the browser 5 pixels down from its current
                    // position on each call.
                    webBrowser1.Location = new Point(webBrowser1.Location.X, 5+webBrowser1.Location.Y);
                    break;
                case playertype.vevo:
                    webBrowser1.Dock = DockStyle.Fill;
                    h = HostForm.ClientSize.Height - toolStrip1.ClientRectangle.Height - 20;
                    webBrowser1.Size = new System.Drawing.Size(w, HostForm.ClientSize.Height);
                    webBrowser1.Location = new Point(webBrowser1.Location.X, 5 + webBrowser1.Location.Y);
                    break;
                case playertype.youtube:
                    webBrowser1.Dock = DockStyle.Fill;
                    h = HostForm.ClientSize.Height - toolStrip1.ClientRectangle.Height - 20;
                    webBrowser1.Size = new System.Drawing.Size(w, HostForm.ClientSize.Height);
                    webBrowser1.Location = new Point(webBrowser1.Location.X, 5 + webBrowser1.Location.Y);
                    break;
                case playertype.web:
                    webBrowser1.Dock = DockStyle.Fill;
                    h = HostForm.ClientSize.Height - toolStrip1.ClientRectangle.Height;
                    webBrowser1.Size = new System.Drawing.Size(w, h);
                    break;
               case playertype.Flash:
                    webBrowser1.Dock = DockStyle.Fill;
                    h = HostForm.ClientSize.Height - toolStrip1.ClientRectangle.Height;
                    webBrowser1.Size = new System.Drawing.Size(w, h);
                    break;
                case playertype.playlist:
                    listView1.Size = new System.Drawing.Size(w, h);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Records the new host size and refits the current surface.
        /// </summary>
        private void HostForm_SizeChanged(object sender, EventArgs e)
        {
            lastsize = HostForm.Size;
            AdjustSizes();
        }


        /// <summary>
        /// Makes thisone the only visible surface. Cases that hide the browser call RebuildBrowser,
        /// which disposes the browser and creates a new one at the same URL, so the hidden page is
        /// reloaded rather than paused. Hiding a player also calls its stop. The web and video
        /// cases show toolStrip1, and only the web case shows the zoom label and box. The playlist
        /// case hides the players without stopping them, and vlc hides every surface without
        /// showing one.
        /// </summary>
        internal void HideStopAllPlayersExcept(playertype thisone)
        {
            switch (thisone)
            {
                case playertype.DVD:
                    axWindowsMediaPlayer1.Hide();
                    axWindowsMediaPlayer1.Ctlcontrols.stop();
                    menuStrip1.Hide();
                    listView1.Hide();
                    // RebuildBrowser runs before Hide and Stop, so those two calls act on the
                    // newly created browser.
                    RebuildBrowser();
                    webBrowser1.Hide();
                    webBrowser1.Stop();
                    toolStrip1.Visible = false; toolStripLabel1.Visible = false; ZoomValue.Visible = false; webback.Visible = false; forward.Visible = false; playlist.Visible = false; plnext.Visible = false; plprev.Visible = false;


                    axWindowsMediaPlayer2.enableContextMenu = true;
                    axWindowsMediaPlayer2.Show();
                    axWindowsMediaPlayer2.BringToFront();
                    break;
                case playertype.playlist:
                    RebuildBrowser();
                    toolStrip1.Visible = false; toolStripLabel1.Visible = false; ZoomValue.Visible = false; webback.Visible = false; forward.Visible = false; playlist.Visible = false; plnext.Visible = false; plprev.Visible = false;

                    webBrowser1.Hide();
                    axWindowsMediaPlayer1.Hide();
                    axWindowsMediaPlayer2.Hide();
                    menuStrip1.Show();
                    listView1.Show();
                    listView1.BringToFront();
                    menuStrip1.BringToFront();
                    break;
                case playertype.vlc:
                    axWindowsMediaPlayer1.Hide();
                    axWindowsMediaPlayer1.Ctlcontrols.stop();
                    axWindowsMediaPlayer2.Hide();
                    axWindowsMediaPlayer2.Ctlcontrols.stop();
                    menuStrip1.Hide();
                    listView1.Hide();
                    RebuildBrowser();
                    toolStrip1.Visible = false; toolStripLabel1.Visible = false; ZoomValue.Visible = false; webback.Visible = false; forward.Visible = false; playlist.Visible = false; plnext.Visible = false; plprev.Visible = false;

                    webBrowser1.Hide();
                    webBrowser1.Stop();
                    break;
                case playertype.web:
                    menuStrip1.Hide();
                    listView1.Hide();
                    listView1.Visible = false;
                    axWindowsMediaPlayer1.Hide();
                    axWindowsMediaPlayer1.Ctlcontrols.stop();
                    axWindowsMediaPlayer2.Hide();
                    axWindowsMediaPlayer2.Ctlcontrols.stop();

                    webBrowser1.Show();
                    webBrowser1.BringToFront();
                    toolStrip1.Visible = true; toolStripLabel1.Visible = true; ZoomValue.Visible = true; webback.Visible = true; forward.Visible = true; playlist.Visible = true; plnext.Visible = true; plprev.Visible = true;

                    // The web case does not call RebuildBrowser, so the current page stays loaded
                    // when it is shown.
                    webBrowser1.ScrollBarsEnabled = true;
                    webBrowser1.ScriptErrorsSuppressed = true;
                    webBrowser1.ObjectForScripting = "<object></object>";
                    break;
                case playertype.wmp:
                    RebuildBrowser();
                    toolStrip1.Visible = false; toolStripLabel1.Visible = false; ZoomValue.Visible = false; webback.Visible = false; forward.Visible = false; playlist.Visible = false; plnext.Visible = false; plprev.Visible = false;

                    axWindowsMediaPlayer2.Hide();
                    axWindowsMediaPlayer2.Ctlcontrols.stop();
                    webBrowser1.Hide();
                    webBrowser1.Stop();
                    menuStrip1.Hide();
                    listView1.Hide();
                    axWindowsMediaPlayer1.enableContextMenu = true;
                    axWindowsMediaPlayer1.Show();
                    axWindowsMediaPlayer1.BringToFront();
                    break;
                case playertype.vevo:
                case playertype.youtube:
                case playertype.hulu:
                case playertype.Flash:
                    // Video surfaces show the navigation and playlist buttons but hide the zoom
                    // controls.
                    toolStrip1.Visible = true; toolStripLabel1.Visible = false; ZoomValue.Visible = false; webback.Visible = true; forward.Visible = true; playlist.Visible = true; plnext.Visible = true; plprev.Visible = true;

                    webBrowser1.ScrollBarsEnabled = true;
                    webBrowser1.ScriptErrorsSuppressed = true;
                    webBrowser1.ObjectForScripting = "<object></object>";
                    menuStrip1.Hide();
                    listView1.Hide();

                    axWindowsMediaPlayer1.Hide();
                    axWindowsMediaPlayer1.Ctlcontrols.stop();
                    axWindowsMediaPlayer2.Hide();
                    axWindowsMediaPlayer2.Ctlcontrols.stop();

                    webBrowser1.Show();
                    webBrowser1.BringToFront();
                    toolStrip1.BringToFront();
                    // The host call is wrapped so a failure in it does not stop the switch.
                    try
                    {
                        LoadDVD.DVDProfilerAPI.FocusMainForm();
                    }
                    catch { }
                    break;
                default:
                    break;
            }

        }

        internal playertype WhichPlayer(string url)
        {
            playertype whichone = playertype.wmp;
            int ix = 0;
            #region quick checks
            // IndexOf > 0 means a marker at the very start of the text does not count.
            if (url.ToLower().IndexOf(VevoIndicator.ToLower()) > 0 | url.ToLower().IndexOf(VevoIndicator.ToLower().Replace("http:","https:"))>0){
                whichone = playertype.vevo;
                return whichone;
            }
            else if (url.ToLower().IndexOf(HuluIndicator.ToLower()) > 0 | url.ToLower().IndexOf(HuluIndicator.ToLower().Replace("http:", "https:")) > 0)
            {
                whichone = playertype.hulu;
                return whichone;
            }
            #endregion
            #region  clean URL of extraenous stuff
            // Flash embed markup is routed here only when it is not a YouTube embed, which falls
            // through to the id checks below.
            if (url.ToLower().IndexOf("<embed") >= 0 & url.ToLower().IndexOf("x-shockwave-flash") > 0)
            {
                if (url.IndexOf("www.youtube.com") < 0)
                {
                    whichone = playertype.Flash;
                    return whichone;
                }
            }

            // Marker position plus marker length: IDprecursor1 is 25 characters, so a marker found
            // anywhere, even at 0, gives ix >= 25, while a missing one gives -1 + 25 = 24 and
            // fails the test. With the https form the position is still added to the http length,
            // which keeps the same test valid.
            if (url.ToLower().LastIndexOf(IDprecursor1) < 0)
            {
                ix = url.ToLower().LastIndexOf(IDprecursor1.Replace("http:","https:")) + IDprecursor1.Length;
            }
            else
            {
                ix = url.ToLower().LastIndexOf(IDprecursor1) + IDprecursor1.Length;
            }

            if (ix >= IDprecursor1.Length) whichone = playertype.youtube;
            else
            {
                if (url.ToLower().LastIndexOf(IDprecursor2) < 0)
                {
                    ix = url.ToLower().LastIndexOf(IDprecursor2.Replace("http:", "https:")) + IDprecursor2.Length;
                }
                else
                {
                    ix = url.ToLower().LastIndexOf(IDprecursor2) + IDprecursor2.Length;
                }

                if (ix >= IDprecursor2.Length) whichone = playertype.youtube;
                else
                {
                    // The bracketed short-code marker has no http part, so only one form is
                    // searched.
                    ix = url.ToLower().IndexOf(IDprecursor3) + IDprecursor3.Length;
                    if (ix >= IDprecursor3.Length) whichone = playertype.youtube;
                    else
                    {
                        if (url.ToLower().LastIndexOf(IDprecursor4) < 0)
                        {
                            ix = url.ToLower().LastIndexOf(IDprecursor4.Replace("http:", "https:")) + IDprecursor4.Length;
                        }
                        else
                        {
                            ix = url.ToLower().LastIndexOf(IDprecursor4) + IDprecursor4.Length;
                        }

                        if (ix >= IDprecursor4.Length) whichone = playertype.youtube;
                        else
                        {
                            // Only text that starts with the scheme counts as a web address; a URL
                            // buried in other text falls through to the file checks.
                            if (url.ToUpper().IndexOf("HTTP://") == 0 || (url.ToUpper().IndexOf("HTTPS://") == 0))
                            {
                                if (url.ToLower().IndexOf("http://netflix")>=0 || (url.ToLower().IndexOf(".flv?")>=0 && url.ToLower().IndexOf("trailer")>=0))
                                {
                                    whichone = playertype.wmp;
                                }
                                else
                                {
                                    whichone = playertype.web;
                                }
                                
                            }
                            else
                            {
                                // Disc image extensions route to the DVD surface, where MountIfISO
                                // and TranslateUrl point playback at the mounted VIDEO_TS.IFO.
                                if (url.ToUpper().IndexOf(".ISO") > 0 || url.ToUpper().IndexOf(".IMG") > 0 || url.ToUpper().IndexOf(".DVD") > 0)
                                {
                                    whichone = playertype.DVD;
                                }
                                else
                                {
                                    whichone = playertype.wmp;
                                }
                            }

                                    }
                    }
                }
            }
            return whichone;
            #endregion
        }

        /// <summary>
        /// True only when every item's sourceURL contains VIDEO_TS in any case; the loop stops at
        /// the first item without it, and an empty playlist gives true.
        /// </summary>
        internal bool PlayListIsDVD(WMPLib.IWMPPlaylist playlist)
        {
            for (int n = 0; n < playlist.count; n++)
            {
                WMPLib.IWMPMedia media = playlist[n];
                if (media.sourceURL.ToUpper().IndexOf("VIDEO_TS") < 0) return false;
            }
            return true;
        }
    
        /// <summary>
        /// Runs only while bypasschange is false. When the media's PlayListIndex info parses as an
        /// integer it becomes currentitem and the row is selected. The entry text is the sourceURL,
        /// or the Name info when there is no source, which is how AddListViewItemsToPlayerPlayList
        /// stores translated entries. Anything WhichPlayer does not route to wmp goes through
        /// pendingMedia to PlayPendingMedia. Setting bypasschange at the end makes the next
        /// PlayStateChange be ignored.
        /// </summary>
        private void axWindowsMediaPlayer1_CurrentItemChange(object sender, AxWMPLib._WMPOCXEvents_CurrentItemChangeEvent e)
        {
            if (!bypasschange)
            {
                WMPLib.IWMPMedia media = axWindowsMediaPlayer1.Ctlcontrols.currentItem;
                string urlf = media.sourceURL;
                int listviewindex = 0;
                if (Int32.TryParse(media.getItemInfo("PlayListIndex"), out listviewindex))
                {
                    currentitem = listviewindex;
                    
                    // Selecting the row keeps the list highlight on the entry the player moved to.
                    if (listView1.Items.Count > 0) listView1.Items[listviewindex].Selected = true;
                    urlf = media.sourceURL;
                    if (urlf == "")
                    {
                        urlf = media.getItemInfo("Name");
                    }
                    else
                    {
                        media = axWindowsMediaPlayer1.Ctlcontrols.currentItem;
                    }
                    // The current surface is set before dispatch so AdjustSizes and
                    // PlayStateChange see the new type.
                    LoadDVD.CurrentPlayer = WhichPlayer(urlf);
                    if (WhichPlayer(urlf) != playertype.wmp)
                    {
                        pendingMedia[0] = currentitem;
                        pendingMedia[1] = media;
                        pendingMedia[2] = urlf;
                        PlayPendingMedia(pendingMedia);
                    }
                }
                bypasschange = true;
            }

        }


        /// <summary>
        /// Hot zones on the main player, in player coordinates, with the right and middle edges
        /// taken from the Player form's Size. Top-left 50x50 shows the playlist; top-right, within
        /// 80 pixels of the right edge and 80 of the top, steps back; a band 80 pixels tall at
        /// mid-height on the right edge steps forward; the same band within 50 pixels of the left
        /// edge opens a playlist file. Example: with Size 446x311 the right band is x &gt; 366 and
        /// 115 &lt; y &lt; 195, using integer 311 / 2 = 155.
        /// </summary>
        private void axWindowsMediaPlayer1_MouseDownEvent(object sender, AxWMPLib._WMPOCXEvents_MouseDownEvent e)
        {
            if (e.fX < 50 & e.fY < 50)
            {
                HideStopAllPlayersExcept(playertype.playlist);
                // The host API may be absent, so focus is returned only when it exists.
                if (LoadDVD.DVDProfilerAPI != null) LoadDVD.DVDProfilerAPI.FocusMainForm();
            }
            else if (e.fX > Size.Width - 80 & e.fY < 80)
            {
                // An empty player playlist leaves the index untouched.
                if (axWindowsMediaPlayer1.currentPlaylist.count == 0) return;
                currentitem--;
                // Wraps below zero to the last row, using the list count, so the list and player
                // must hold the same number of entries.
                currentitem = currentitem < 0 ? listView1.Items.Count - 1 : currentitem;
                PlaylistMgr(ref LoadDVD.savelist, pl.setcurrent, ref currentitem, 0, "");
            }
            else if (e.fX > Size.Width - 80 & e.fY < Size.Height / 2 + 40 & e.fY > Size.Height / 2 - 40)
            {
                if (axWindowsMediaPlayer1.currentPlaylist.count == 0) return;
                currentitem++;
                currentitem = currentitem > listView1.Items.Count - 1 ? 0 : currentitem;
                PlaylistMgr(ref LoadDVD.savelist, pl.setcurrent, ref currentitem, 0, "");
            }
            else if (e.fX < 50 & e.fY < Size.Height / 2 + 40 & e.fY > Size.Height / 2 - 40)
            {
                openFileDialog1.Multiselect = false;
                openFileDialog1.InitialDirectory = Playlists;
                openFileDialog1.Filter = "WMP Playlist (*.wpl)|*.wpl|Generic M3U (*.m3u)|*.m3u|HTML (*.html)|*.html";
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // Stops and clears the player before clearList so the file's entries start
                    // from an empty list and playlist; the new list then starts at item 0.
                    axWindowsMediaPlayer1.Ctlcontrols.stop();
                    axWindowsMediaPlayer1.currentPlaylist.clear();
                    clearListToolStripMenuItem_Click(sender, new EventArgs());
                    AddLoadedItems(openFileDialog1.FileName);
                    currentitem = 0;
                    PlaylistMgr(ref LoadDVD.savelist, pl.setcurrent, ref currentitem, 0, "");
                }
                

            }

        }
        /// <summary>
        /// Same zones as the main player without the file-open band. The previous and next guards
        /// check axWindowsMediaPlayer1's playlist because both steps move through that playlist's
        /// index.
        /// </summary>
        private void axWindowsMediaPlayer2_MouseDownEvent(object sender, AxWMPLib._WMPOCXEvents_MouseDownEvent e)
        {
            if (e.fX < 50 & e.fY < 50)
            {
                HideStopAllPlayersExcept(playertype.playlist);
                if (LoadDVD.DVDProfilerAPI != null) LoadDVD.DVDProfilerAPI.FocusMainForm();
            }
            else if (e.fX > Size.Width - 80 & e.fY < 80)
            {
                if (axWindowsMediaPlayer1.currentPlaylist.count == 0) return;
                currentitem--;
                currentitem = currentitem < 0 ? listView1.Items.Count - 1 : currentitem;
                PlaylistMgr(ref LoadDVD.savelist, pl.setcurrent, ref currentitem, 0, "");
            }
            else if (e.fX > Size.Width - 80 & e.fY < Size.Height / 2 + 40 & e.fY > Size.Height / 2 - 40)
            {
                if (axWindowsMediaPlayer1.currentPlaylist.count == 0) return;
                currentitem++;
                currentitem = currentitem > listView1.Items.Count - 1 ? 0 : currentitem;
                PlaylistMgr(ref LoadDVD.savelist, pl.setcurrent, ref currentitem, 0, "");
            }
        }


        /// <summary>
        /// Rewrites url in place into what its surface plays. whattoplay is replaced at once by
        /// WhichPlayer(url), so the caller's value does not affect the result. DVD becomes the
        /// VIDEO_TS.IFO path on the mount drive; wmp resolves optical drive roots, VIDEO_TS files
        /// and .lnk shortcuts; Vevo, Hulu and YouTube have their id cut out and wrapped in fresh
        /// embed markup; Flash markup is resized and set to autoplay. web and vlc are returned
        /// unchanged.
        /// </summary>
        internal void TranslateUrl(ref string url, playertype whattoplay)
        {
            #region cleanup
            whattoplay = WhichPlayer(url);


            if (url == null) url = "";
            // Reloaded so mountDrive reflects anything the configuration dialog saved.
            config.Reload();
            int ix = 0;
            #endregion
            switch (whattoplay)
            {

                case playertype.DVD:
                    // Any DVD entry maps to the same fixed path: mountDrive "E" gives
                    // E:\VIDEO_TS\VIDEO_TS.IFO whatever the input was.
                    url = config.mountDrive + ":\\VIDEO_TS\\VIDEO_TS.IFO"; return;
                case playertype.vlc:
                    return;
                case playertype.web:
                    return;
                case playertype.wmp:
                    WMPLib.IWMPMedia media = axWindowsMediaPlayer1.newMedia("");
                    try
                    {
                        DriveInfo[] alldrives = DriveInfo.GetDrives();
                        foreach (DriveInfo drive in alldrives)
                        {
                            if (drive.DriveType == DriveType.CDRom)
                            {
                                // DriveInfo.Name has the form "D:\", so only a bare optical drive
                                // root matches; "d:\" becomes d:\video_ts\video_ts.ifo.
                                if (drive.Name.ToLower() == url.ToLower())
                                {
                                    url = url + @"video_ts\video_ts.ifo";
                                }
                            }
                        }

                        // Paths naming a VIDEO_TS file are run through newMedia and replaced by
                        // the player's own sourceURL. Errors from drive enumeration or path
                        // parsing fall through to the shortcut check.
                        if (Path.GetFileName(url).ToLower().IndexOf("video_ts") >= 0)
                        {
                            media = axWindowsMediaPlayer1.newMedia(url);
                            url = media.sourceURL;
                            return;
                        }
                    }
                    catch
                    {
                    }
                    // WshShell.CreateShortcut opens an existing shortcut file when given its path,
                    // and TargetPath is the file it points to, so a .lnk entry plays its target.
                    if (url.ToLower().IndexOf(".lnk") > 0)
                    {
                        IWshRuntimeLibrary.WshShell s = new IWshRuntimeLibrary.WshShell();
                        IWshRuntimeLibrary.IWshShortcut link = (IWshRuntimeLibrary.IWshShortcut)s.CreateShortcut(url);
                        url = link.TargetPath;
                    }
                    break;

                case playertype.vevo:
                    // The id runs from "videoid=" itself up to "&playlist=", and both must be
                    // present with videoid first and after the first character. Example:
                    // "...Index?videoid=ABC&playlist=false" gives "videoid=ABC", which VevoFront
                    // (ending in "Index?") and VevoMid rejoin into a full query.
                    ix = url.ToLower().IndexOf("videoid=");
                    if (ix < url.ToLower().IndexOf("&playlist=") & ix > 0) //  &playlist=false
                    {
                        movieID = url.Substring(ix, url.ToLower().IndexOf("&playlist=") - ix);
                        url = FlashScript + VevoFront + movieID + VevoMid + movieID + VevoBack;
                    }
                    break;
                case playertype.hulu:
                    // The id is the text after the embed prefix up to the first
                    // quote-bracket-param sequence. Example: value=".../embed/XYZ"></param> gives
                    // XYZ. Without either part the markup stays unchanged.
                    ix = url.ToLower().IndexOf("http://www.hulu.com/embed/");
                    if (ix > 0 & url.ToLower().IndexOf("\"></param>") > 0)
                    {
                        ix += "http://www.hulu.com/embed/".Length;
                        movieID = url.Substring(ix, url.ToLower().IndexOf("\"></param>") - ix);
                        url = FlashScript + HuluFront + movieID + HuluMid + movieID + HuluBack;
                    }
                    break;
                case playertype.youtube:
                    // A bare embed tag is wrapped in object tags first, which moves every later
                    // index 8 characters to the right.
                    if (url.ToLower().IndexOf("<embed") == 0) url = "<object>" + url + "</object>";
                    // Tries the last /v/ marker, then the first watch?v=, short-code and /embed/
                    // markers; ix ends just past whichever is found, or stays negative when none
                    // is.
                    ix = url.ToLower().LastIndexOf(IDprecursor1);
                    if (ix < 0)
                    {
                        ix = url.ToLower().IndexOf(IDprecursor2);
                        if (ix < 0)
                        {
                            ix = url.ToLower().IndexOf(IDprecursor3);
                            if (ix < 0)
                            {
                                ix = url.ToLower().IndexOf(IDprecursor4);
                                if (ix >= 0) ix += IDprecursor4.Length;
                            }
                            else
                            {
                                ix += IDprecursor3.Length;
                            }
                        }
                        else
                        {
                            ix += IDprecursor2.Length;
                        }
                    }
                    else
                    {
                        ix += IDprecursor1.Length;
                    }
                    // https fallback for when no http marker was found. Each https marker is one
                    // character longer than its http form, hence Length + 1 to land just past it.
                    if (ix < 0)
                    {
                        ix = url.ToLower().LastIndexOf(IDprecursor1.Replace("http", "https"));
                        if (ix < 0)
                        {
                            ix = url.ToLower().LastIndexOf(IDprecursor2.Replace("http", "https"));
                            if (ix < 0)
                            {
                                ix = url.ToLower().LastIndexOf(IDprecursor3.Replace("http", "https"));
                                if (ix < 0)
                                {
                                    ix = url.ToLower().LastIndexOf(IDprecursor4.Replace("http", "https"));
                                    ix += IDprecursor4.Length + 1;
                                }
                                else
                                {
                                    ix += IDprecursor3.Length + 1;
                                }
                            }
                            else
                            {
                                ix += IDprecursor2.Length + 1;
                            }
                        }
                        else
                        {
                            ix += IDprecursor1.Length + 1;
                        }
                    }
                    // Ids are taken as exactly 11 characters; when fewer remain the url is left as
                    // it was. Example: text after watch?v= reading "abcdefghijk&t=5" gives the id
                    // "abcdefghijk".
                    if (url.Length >= ix + 11)
                    {
                        movieID = url.Substring(ix, 11);
                        // picsize switches to percentages so the video fills the browser, and the
                        // field keeps that value afterwards.
                        picsize = "width=\"100%\" height=\"96%\"";
                        url = FlashScript + startobject + picsize + YouTube + movieID + midobject + picsize + endobject;
                    }

                    break;
                case playertype.Flash:
                    string param = "", IDembed = "";
                    ix = 0;
                    // Video-site embeds from that host are rebuilt: the text from "docid=-" up to
                    // "&hl=" is reused as the query of a new full-size, autoplaying embed, and the
                    // remaining Flash rewriting is skipped.
                    if (url.ToLower().IndexOf("video.google.com") > 0)
                    {
                        ix = url.ToLower().IndexOf("docid=-");
                        int ix2 = url.ToLower().IndexOf("&hl=");
                        if (ix > 0 & ix2 > 0 & ix2 > ix + 7)
                        {
                            param = url.Substring(ix, ix2 - ix);
                            url = "<object><embed width=\"100%\" height=\"95%\" quality=\"high\" id=VideoPlayback src=http://video.google.com/googleplayer.swf?" + param + "&hl=en&fs=true&autoplay=1 style=width:100%;height:100% allowFullScreen=true allowScriptAccess=always type=application/x-shockwave-flash> </embed></object>";
                        }
                        break;
                    }

                    // Each width="..." is replaced by a placeholder holding 100%. The 11
                    // characters cut cover width=" plus a three-character value and its closing
                    // quote, so width="640" is replaced exactly. The placeholder keeps the loop
                    // from finding its own output; it is turned back into width= and height= after
                    // both loops.
                    ix = url.ToLower().IndexOf("width=\"");
                    while (ix > 0)
                    {
                        url = url.Substring(0, ix) + "#xxx#=\"100%\"" + url.Substring(ix + 11);
                        ix = url.ToLower().IndexOf("width=\"");
                    }
                    // Same for height, with 12 characters: height="360" is replaced by a 95%
                    // value.
                    ix = url.ToLower().IndexOf("height=\"");
                    while (ix > 0)
                    {
                        url = url.Substring(0, ix) + "#yyy#=\"95%\"" + url.Substring(ix + 12);
                        ix = url.ToLower().IndexOf("height=\"");
                    }
                    url = url.Replace("#xxx#=", "width=").Replace("#yyy#=", "height=");

                    // Same replacement for single-quoted width and height attributes.
                    ix = url.ToLower().IndexOf("width='");
                    while (ix > 0)
                    { url = url.Substring(0, ix) + "#xxx#='100%'" + url.Substring(ix + 11); ix = url.ToLower().IndexOf("width='"); }
                    ix = url.ToLower().IndexOf("height='");
                    while (ix > 0)
                    { url = url.Substring(0, ix) + "#yyy#='95%'" + url.Substring(ix + 12); ix = url.ToLower().IndexOf("height='"); }
                    url = url.Replace("#xxx#=", "width=").Replace("#yyy#=", "height=");

                    // Markup without an object tag keeps everything from the first id= onward,
                    // prefixed by a new full-size, autostarting embed tag; the original tag's
                    // opening text before id= is dropped.
                    if (url.ToLower().IndexOf("<object") < 0)
                    {
                        ix = url.ToLower().IndexOf("id=");
                        if (ix > 0)
                        {
                            IDembed = url.Substring(ix, url.Length - ix);
                            url = "<embed width=\"100%\" height=\"95%\" quality=\"high\" autostart=\"true\" bgcolor=\"#000000\" name=\"main\" " + IDembed;
                        }

                    }

                    // An autostart param is inserted right after the first </param>, which is 8
                    // characters long.
                    if (url.ToLower().IndexOf("</param>") > 0)
                    {
                        ix = url.ToLower().IndexOf("</param>");
                        url = url.Substring(0, ix + 8) + "<param name=\"autostart\" value=\"true\"></param>" + url.Substring(ix + 8, url.Length - (ix + 8));
                    }
                    url = url.Replace("autoplay=off", "autoplay=on");
                    // Scans from 8 characters into the first value=" with an http source. If
                    // autoplay=0 appears anywhere it is switched to 1 on that pass, and on a later
                    // pass "?&autoplay=1" is added before the closing quote of that value, ending
                    // the scan.
                    if (url.ToLower().IndexOf("value=\"http:") > 0)
                    {
                        ix = url.ToLower().IndexOf("value=\"http:");
                        int ix2 = ix + 8;
                        for (; ix2 < url.Length; ix2++)
                        {

                            if (url.ToLower().IndexOf("autoplay=0") > 0)
                            {
                                ix = url.ToLower().IndexOf("autoplay=0");
                                url = url.Replace("autoplay=0", "autoplay=1").Replace("AutoPlay=0", "AutoPlay=1");
                            }
                            else if (url.Substring(ix2, 1) == "\"")
                            {
                                url = url.Substring(0, ix2) + "?&autoplay=1" + url.Substring(ix2, url.Length - ix2);
                                break;
                            }
                        }

                    }

                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// Variant of TranslateUrl with the same surface cases. It uses the whattoplay argument as
        /// passed instead of reclassifying, and finds YouTube ids through http markers only.
        /// </summary>
        internal void TranslateUrlOld(ref string url, playertype whattoplay)
        {
            #region cleanup
            if (url == null) url = "";
            config.Reload();
            int ix = 0;
            #endregion
            switch (whattoplay)
            {

                case playertype.DVD:
                    url = config.mountDrive + ":\\VIDEO_TS\\VIDEO_TS.IFO"; return;
                case playertype.vlc:
                    return;
                case playertype.web:
                    return;
                case playertype.wmp:
                    WMPLib.IWMPMedia media = axWindowsMediaPlayer1.newMedia("");
                    try
                    {
                        DriveInfo[] alldrives = DriveInfo.GetDrives();
                        foreach (DriveInfo drive in alldrives)
                        {
                            if (drive.DriveType == DriveType.CDRom)
                            {
                                if (drive.Name.ToLower() == url.ToLower())
                                {
                                    url = url + @"video_ts\video_ts.ifo";
                                }
                            }
                        }

                        if (Path.GetFileName(url).ToLower().IndexOf("video_ts") >= 0)
                        {
                            media = axWindowsMediaPlayer1.newMedia(url);
                            url = media.sourceURL;
                            return;
                        }
                    }
                    catch
                    {
                    }
                    if (url.ToLower().IndexOf(".lnk") > 0)
                    {
                        IWshRuntimeLibrary.WshShell s = new IWshRuntimeLibrary.WshShell();
                        IWshRuntimeLibrary.IWshShortcut link = (IWshRuntimeLibrary.IWshShortcut)s.CreateShortcut(url);
                        url = link.TargetPath;
                    }
                    break;

                case playertype.vevo:
                    ix = url.ToLower().IndexOf("videoid=");
                    if (ix < url.ToLower().IndexOf("&playlist=") & ix > 0) //  &playlist=false
                    {
                        movieID = url.Substring(ix, url.ToLower().IndexOf("&playlist=") - ix);
                        url = FlashScript + VevoFront + movieID + VevoMid + movieID + VevoBack;
                    }
                    break;
                case playertype.hulu:
                    ix = url.ToLower().IndexOf("http://www.hulu.com/embed/");
                    if (ix > 0 & url.ToLower().IndexOf("\"></param>") > 0)
                    {
                        ix += "http://www.hulu.com/embed/".Length;
                        movieID = url.Substring(ix, url.ToLower().IndexOf("\"></param>") - ix);
                        url = FlashScript + HuluFront + movieID + HuluMid + movieID + HuluBack;
                    }
                    break;
                case playertype.youtube:
                    if (url.ToLower().IndexOf("<embed") == 0) url = "<object>" + url + "</object>";
                    // Position plus marker length: /v/ at position 40 gives 40 + 25 = 65; a
                    // missing marker gives -1 + 25 = 24, below 25, so the next marker is tried.
                    ix = url.ToLower().LastIndexOf(IDprecursor1) + IDprecursor1.Length;
                    if (ix < IDprecursor1.Length)
                    {
                        ix = url.ToLower().IndexOf(IDprecursor2) + IDprecursor2.Length;
                        if (ix < IDprecursor2.Length)
                        {
                            ix = url.ToLower().IndexOf(IDprecursor3) + IDprecursor3.Length;
                            if (ix < IDprecursor3.Length)
                            {
                                ix = url.ToLower().IndexOf(IDprecursor4) + IDprecursor4.Length;
                            }
                        }
                    }
                    if (url.Length >= ix + 11)
                    {
                        movieID = url.Substring(ix, 11);
                        picsize = "width=\"100%\" height=\"96%\"";
                        url = FlashScript + startobject + picsize + YouTube + movieID + midobject + picsize + endobject;
                    }

                    break;
                case playertype.Flash:
                    string param = "", IDembed = "";
                    ix = 0;
                    if (url.ToLower().IndexOf("video.google.com") > 0)
                    {
                        ix = url.ToLower().IndexOf("docid=-");
                        int ix2 = url.ToLower().IndexOf("&hl=");
                        if (ix > 0 & ix2 > 0 & ix2 > ix + 7)
                        {
                            param = url.Substring(ix, ix2 - ix);
                            url = "<object><embed width=\"100%\" height=\"95%\" quality=\"high\" id=VideoPlayback src=http://video.google.com/googleplayer.swf?" + param + "&hl=en&fs=true&autoplay=1 style=width:100%;height:100% allowFullScreen=true allowScriptAccess=always type=application/x-shockwave-flash> </embed></object>";
                        }
                        break;
                    }

                    ix = url.ToLower().IndexOf("width=\"");
                    while (ix > 0)
                    {
                        url = url.Substring(0, ix) + "#xxx#=\"100%\"" + url.Substring(ix + 11);
                        ix = url.ToLower().IndexOf("width=\"");
                    }
                    ix = url.ToLower().IndexOf("height=\"");
                    while (ix > 0)
                    {
                        url = url.Substring(0, ix) + "#yyy#=\"95%\"" + url.Substring(ix + 12);
                        ix = url.ToLower().IndexOf("height=\"");
                    }
                    url = url.Replace("#xxx#=", "width=").Replace("#yyy#=", "height=");

                    ix = url.ToLower().IndexOf("width='");
                    while (ix > 0)
                    { url = url.Substring(0, ix) + "#xxx#='100%'" + url.Substring(ix + 11); ix = url.ToLower().IndexOf("width='"); }
                    ix = url.ToLower().IndexOf("height='");
                    while (ix > 0)
                    { url = url.Substring(0, ix) + "#yyy#='95%'" + url.Substring(ix + 12); ix = url.ToLower().IndexOf("height='"); }
                    url = url.Replace("#xxx#=", "width=").Replace("#yyy#=", "height=");

                    if (url.ToLower().IndexOf("<object") < 0)
                    {
                        ix = url.ToLower().IndexOf("id=");
                        if (ix > 0)
                        {
                            IDembed = url.Substring(ix, url.Length - ix);
                            url = "<embed width=\"100%\" height=\"95%\" quality=\"high\" autostart=\"true\" bgcolor=\"#000000\" name=\"main\" " + IDembed;
                        }

                    }

                    if (url.ToLower().IndexOf("</param>") > 0)
                    {
                        ix = url.ToLower().IndexOf("</param>");
                        url = url.Substring(0, ix + 8) + "<param name=\"autostart\" value=\"true\"></param>" + url.Substring(ix + 8, url.Length - (ix + 8));
                    }
                    url = url.Replace("autoplay=off", "autoplay=on");
                    if (url.ToLower().IndexOf("value=\"http:") > 0)
                    {
                        ix = url.ToLower().IndexOf("value=\"http:");
                        int ix2 = ix + 8;
                        for (; ix2 < url.Length; ix2++)
                        {

                            if (url.ToLower().IndexOf("autoplay=0") > 0)
                            {
                                ix = url.ToLower().IndexOf("autoplay=0");
                                url = url.Replace("autoplay=0", "autoplay=1").Replace("AutoPlay=0", "AutoPlay=1");
                            }
                            else if (url.Substring(ix2, 1) == "\"")
                            {
                                url = url.Substring(0, ix2) + "?&autoplay=1" + url.Substring(ix2, url.Length - ix2);
                                break;
                            }
                        }

                    }

                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// For .ISO, .IMG or .DVD paths, in any case, runs the configured unmount command and then
        /// the mount command, waiting up to 50 x 100 ms for each to exit, then polls for
        /// VIDEO_TS.IFO on the mount drive and rewrites url to it. Each command is split after its
        /// first ".exe": program before, arguments after. %d becomes the drive letter and %f the
        /// quoted image path in the mount command; %programs% becomes the Program Files folder in
        /// the program parts. Nothing runs unless both commands contain ".exe" after the first
        /// character.
        /// </summary>
        internal void MountIfISO(ref string url)
        {
            if (url.ToUpper().IndexOf(".ISO") < 0)
            {
                if (url.ToUpper().IndexOf(".IMG") < 0)
                {
                    if (url.ToUpper().IndexOf(".DVD") < 0)
                    {
                        return;
                    }
                }
            }
            int ix = config.mountCmd.ToLower().IndexOf(".exe");
            if (ix > 0)
            {
                string quotedpath = "\"" + url + "\"";
                // Example: mountCmd "%programs%\Mounter\mount.exe /m %d %f" with drive E and image
                // C:\a.iso gives program "<Program Files>\Mounter\mount.exe" and arguments " /m E
                // "C:\a.iso"".
                string mountexe = config.mountCmd.Substring(0, ix + 4).Replace("%d", config.mountDrive).Replace("%f", quotedpath);
                string mountargs = config.mountCmd.Substring(ix + 4).Replace("%d", config.mountDrive).Replace("%f", quotedpath);
                mountexe = mountexe.Replace("%programs%", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
                ix = config.unmountCmd.ToLower().IndexOf(".exe");
                if (ix > 0)
                {
                    Process unmountapp = new Process();
                    unmountapp.StartInfo.UseShellExecute = false;
                    unmountapp.StartInfo.FileName = config.unmountCmd.Substring(0, ix + 4);
                    unmountapp.StartInfo.Arguments = config.unmountCmd.Substring(ix + 4);
                    unmountapp.StartInfo.FileName = unmountapp.StartInfo.FileName.Replace("%programs%", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
                    try
                    { throw new Exception(); }
                    catch{}

                    try
                    {
                        // Playback stops before the drive is unmounted and remounted.
                        axWindowsMediaPlayer1.Ctlcontrols.stop();
                        unmountapp.Start();
                        for (int n = 0; n < 50; n++)
                        {
                            Thread.Sleep(100);
                            if (unmountapp.HasExited)
                            {
                                break;
                            }
                        }
                        // The same Process object is reused for the mount run by swapping FileName
                        // and Arguments.
                        unmountapp.StartInfo.FileName = mountexe;
                        unmountapp.StartInfo.Arguments = mountargs;
                        unmountapp.Start();
                        for (int n = 0; n < 50; n++)
                        {
                            Thread.Sleep(100);
                            if (unmountapp.HasExited)
                            {
                                break;
                            }
                        }
                        // The url is rewritten before the file exists; the loop waits 500 ms at a
                        // time until n1 reaches 21, about 10.5 seconds, then one more 500 ms.
                        url = config.mountDrive + ":\\VIDEO_TS\\VIDEO_TS.IFO";
                        int n1 = 0;
                        while (!File.Exists(url))
                        {
                            Thread.Sleep(500);
                            n1++;
                            if (n1 > 20) { break; }
                        }
                        Thread.Sleep(500);

                    }
                    catch (Exception e)
                    {
                        // A start failure is shown and ends the method; url then keeps whatever
                        // value it had reached.
                        MessageBox.Show(e.Message, "Mount Error!");
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// A right-click over the focused row opens the Copy and Paste menu at the cursor. A
        /// left-click records the first selected row as currentitem, so the next previous or next
        /// step starts from there.
        /// </summary>
        private void listView1_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (listView1.FocusedItem != null && listView1.FocusedItem.Bounds.Contains(e.Location))
                {
                    contextMenuStrip2.Show(Cursor.Position);
                }
            }
            else
                if (e.Button == MouseButtons.Left)
                {
                    if (listView1.SelectedIndices.Count > 0)
                    {
                        currentitem = listView1.SelectedIndices[0];
                    }
                }
        }


        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }


        private void axWindowsMediaPlayer1_CurrentPlaylistChange(object sender, AxWMPLib._WMPOCXEvents_CurrentPlaylistChangeEvent e)
        {
        }

        /// <summary>
        /// Resets the form to the main player, clears the list and the player, then re-adds the
        /// entries saved in LoadDVD.savelist and calls PlaylistMgr with pl.create. The timer's Tick
        /// handler is attached here, once for each Load event.
        /// </summary>
        internal void Player_Load(object sender, EventArgs e)
        {
            ZoomValue.Enabled = true;
            // Clearing the list empties the saved list too, so it is kept aside to come back.
            ArrayList saved = new ArrayList(LoadDVD.savelist);
            clearListToolStripMenuItem_Click(sender, e);
            LoadDVD.savelist = saved;
            config.Reload();
            smallToolStripMenuItem.Checked = false;
            // Medium is the default size; AddUniqueItemToList reads these three checks to set the
            // font of each new row.
            mediumToolStripMenuItem.Checked = true;
            largeToolStripMenuItem.Checked = false;
            listView1.Font = new Font(listView1.Font.FontFamily, mediumfont);
            listView1.Hide();
            webBrowser1.Hide();
            menuStrip1.Hide();
            axWindowsMediaPlayer1.Show();
            axWindowsMediaPlayer2.Hide();
            if (LoadDVD.savelist.Count > 0)
            {

                // saved, not listviewtext, is being enumerated, and AddUniqueItemToList only
                // reassigns LoadDVD.savelist and grows listviewtext, so the loop's collection does
                // not change under it. Afterwards LoadDVD.savelist is listviewtext, sorted.
                AddSaveListToListView();
                PlaylistMgr(ref LoadDVD.savelist, pl.create, ref currentitem, 0, "");
            }
            // Five seconds between the browser snapshots taken by mytimer_Tick.
            mytimer.Interval = 5000;
            mytimer.Tick += new EventHandler(mytimer_Tick);
        }

        /// <summary>
        /// Replaces the playlist entry at the edited row with media for the new text. The new item
        /// is inserted before the old one is removed, so the indices of the other rows end up
        /// unchanged. An edit with no new text, or whose text makes no media, leaves the entry.
        /// </summary>
        private void listView1_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // LabelEditEventArgs.Label is null when the edit is cancelled or the text is left
            // unchanged.
            if (e.Label == null) return;
            WMPLib.IWMPMedia userchangedOldmedia = axWindowsMediaPlayer1.newMedia("");
            WMPLib.IWMPMedia userchanged = axWindowsMediaPlayer1.newMedia("");
            try
            {
                userchanged = axWindowsMediaPlayer1.newMedia(e.Label);
            }
            catch
            {
                e.CancelEdit = true;
                return;
            }
            // The old media is found by row index, relying on rows and playlist positions
            // matching. Its replacement carries the row index as PlayListIndex so
            // CurrentItemChange can find the row again.
            userchangedOldmedia = axWindowsMediaPlayer1.currentPlaylist[e.Item];
            userchanged.setItemInfo("PlayListIndex", e.Item.ToString());
            listView1.Items[e.Item].Tag = userchanged;
            axWindowsMediaPlayer1.currentPlaylist.insertItem(e.Item, userchanged);
            axWindowsMediaPlayer1.currentPlaylist.removeItem(userchangedOldmedia);
        }

        private void listView1_BeforeLabelEdit(object sender, LabelEditEventArgs e)
        {
        }

        /// <summary>
        /// Compares two bitmaps by hashing, with SHA-256, the byte arrays ImageConverter makes from
        /// them, and comparing the hashes byte by byte. Any exception during conversion or hashing
        /// gives false.
        /// </summary>
        public bool doImagesMatch(ref Bitmap bmp1, ref Bitmap bmp2)
        { // Compare byte 
            try
            {
                ImageConverter ic = new ImageConverter();
                byte[] btImage1 = new byte[1];
                byte[] btImage2 = new byte[1];
                btImage1 = (byte[])ic.ConvertTo(bmp1, btImage1.GetType());
                btImage2 = (byte[])ic.ConvertTo(bmp2, btImage2.GetType());
                System.Security.Cryptography.SHA256Managed shaM = new System.Security.Cryptography.SHA256Managed();
                byte[] hash1 = shaM.ComputeHash(btImage1);
                byte[] hash2 = shaM.ComputeHash(btImage2);
                for (int i = 0; i < hash1.Length && i < hash2.Length; i++)
                {
                    if (hash1[i] != hash2[i])
                        return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Draws the browser into bitmap[mapix], shows it in the matching snaps picture box and
        /// disposes the bitmap it replaced. After slot 3 it wraps to 0; when all four captures hash
        /// alike it checks the top-left 100x100 pixels of the first. All white keeps waiting;
        /// anything else advances to the next playlist item. Example: four identical frames of a
        /// still, non-white picture advance the list; four differing frames leave the list where it
        /// is.
        /// </summary>
        private void mytimer_Tick(object sender, EventArgs e)
        {
            // The browser is swapped out by RebuildBrowser, so a disposed instance ends the tick
            // early.
            if (webBrowser1.IsDisposed) return;

            ImageConverter ic = new ImageConverter();
            byte[] btImage1 = new byte[1];
            // The previous bitmap is kept until its slot and picture box hold the new one, and
            // only then disposed.
            Bitmap previous = bitmap[mapix];
            bitmap[mapix] = new Bitmap(webBrowser1.ClientSize.Width, webBrowser1.ClientSize.Height);
            webBrowser1.DrawToBitmap(bitmap[mapix], new Rectangle(0, 0, webBrowser1.ClientSize.Width, webBrowser1.ClientSize.Height));
            btImage1 = (byte[])ic.ConvertTo(bitmap[mapix], btImage1.GetType());
            if (bitmap[0].Size.Height > 400)
            { 
            }
            switch (mapix)
            {
                case 0:
                    snaps.pictureBox1.Image = bitmap[0];
                    break;
                case 1:
                    snaps.pictureBox2.Image = bitmap[1];
                    break;
                case 2:
                    snaps.pictureBox3.Image = bitmap[2];
                    break;
                case 3:
                    snaps.pictureBox4.Image = bitmap[3];
                    break;
                default:
                    break;
            }
            snaps.Refresh();
            if (previous != null) previous.Dispose();

            if (mapix == 3)
            {
                mapix = 0;
                //If all the snaps are the same then they're all white
                if (doImagesMatch(ref bitmap[0], ref bitmap[1]) & doImagesMatch(ref bitmap[1], ref bitmap[2]) & doImagesMatch(ref bitmap[2], ref bitmap[3]))
                {
                    // If all the pixels in the first snap are white then snaps are all white.
                    bool allwhite = true;
                    // A capture smaller than 100x100 skips the pixel test and counts as all white.
                    if (bitmap[0].Width >= 100 & bitmap[0].Height >= 100)
                    {
                        for (int x = 0; x < 100; x++)
                        {
                            for (int y = 0; y < 100; y++)
                            {
                                // break leaves only the inner loop, but allwhite stays false once
                                // any pixel differs.
                                if (bitmap[0].GetPixel(x, y).ToArgb() != Color.White.ToArgb())
                                {
                                    allwhite = false;
                                    break;
                                }
                            }
                        }
                    }

                    if (allwhite)
                    {
                        snaps.Refresh();
                        this.Focus();
                        webBrowser1.Focus();
                        try
                        {
                            LoadDVD.DVDProfilerAPI.FocusMainForm();
                        }
                        catch { }
                        mytimer.Start();
                    }
                    else
                    {
                        // The next-item handler ignores its sender, so a new object is passed.
                        nextPlaylistItemToolStripMenuItem_Click(new object(), new EventArgs());
                    }
                }

            }
            else
            {
                mapix++;
                mytimer.Start();
            }
        }


        private void axWindowsMediaPlayer1_MediaError(object sender, AxWMPLib._WMPOCXEvents_MediaErrorEvent e)
        {
        }

        /// <summary>
        /// Opens the notes editor through LoadDVD.NotesEdit with an empty string, where the paste
        /// handlers pass generated text.
        /// </summary>
        private void editNotesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LoadDVD.NotesEdit("");
        }


        /// <summary>
        /// Does not close anything: it hides the list and menu and gives the main player the whole
        /// window again.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            listView1.Hide();
            menuStrip1.Hide();
            axWindowsMediaPlayer1.Show();
            axWindowsMediaPlayer1.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Re-adds each saved text through AddUniqueItemToList, so repeats are dropped and, with
        /// makerandom, rows land at random positions. An empty savelist returns before the column
        /// resize.
        /// </summary>
        internal void AddSaveListToListView()
        {
            if (LoadDVD.savelist.Count == 0) return;
            foreach (object url in LoadDVD.savelist)
            {
                string saveurl = (string)url;
                if (makerandom && listView1.Items.Count != 0)
                {
                    int ix = rnd.Next(listView1.Items.Count - 1);
                    AddUniqueItemToList(true, ix, saveurl);
                }
                else
                {
                    AddUniqueItemToList(false, 0, saveurl);
                }
            }
            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        /// <summary>
        /// Builds the player media for one entry and puts it into currentPlaylist, returning the
        /// media found at the resulting index. When TranslateUrl changed the text, a resolved .lnk
        /// becomes media for its target, and anything else becomes empty media whose Name holds the
        /// original text, which CurrentItemChange classifies later. Unchanged text becomes media
        /// for the path, with Name also set when the path is not an existing file, such as a URL.
        /// </summary>
        internal WMPLib.IWMPMedia AddListViewItemsToPlayerPlayList(bool insert, int ix, string item)
        {
            string saveitem = item;
            playertype whichone = WhichPlayer(item);
            WMPLib.IWMPMedia media = axWindowsMediaPlayer1.newMedia("");
            // item is passed by ref, so from here on it holds the translated text while saveitem
            // keeps the original.
            TranslateUrl(ref item, whichone);
            if (saveitem != item)
            {
                if (saveitem.ToLower().IndexOf(".lnk") > 0)
                {
                    media = axWindowsMediaPlayer1.newMedia(item);
                }
                else
                {
                    media = axWindowsMediaPlayer1.newMedia("");
                    media.setItemInfo("Name", saveitem);
                }
            }
            else
                try
                {
                    media = axWindowsMediaPlayer1.newMedia(item);
                    if (!File.Exists(item))
                    {
                        media.setItemInfo("Name", item);
                    }

                }
                catch (Exception)
                {
                    media = axWindowsMediaPlayer1.newMedia("");
                    media.setItemInfo("Name", item);
                }
            if (insert)
            {
                axWindowsMediaPlayer1.currentPlaylist.insertItem(ix, media);
            }
            else
            {
                axWindowsMediaPlayer1.currentPlaylist.appendItem(media);
                // The appended media is looked up at the last row's index, so the caller must add
                // the list row before calling this.
                ix = listView1.Items.Count - 1;
            }
            return axWindowsMediaPlayer1.currentPlaylist[ix];


        }

        /// <summary>
        /// Adds one entry to the list and the player. The repeat check uses the original text
        /// against listviewtext. With insert true, ix is replaced by rnd.Next(Count - 1), giving 0
        /// to Count - 2 (0 with one row), and the same index goes to the player so rows and media
        /// stay aligned; callers use insert only with a non-empty list, since rnd.Next(-1) throws.
        /// Finally listviewtext is sorted and becomes LoadDVD.savelist, and the player playlist is
        /// stored as LoadDVD.savedplaylist.
        /// </summary>
        internal void AddUniqueItemToList(bool insert, int ix, string item)
        {
            string saveitem = item;
            // TranslateUrl rewrites item, a copy; saveitem keeps the text that is shown and
            // checked for repeats.
            TranslateUrl(ref item, LoadDVD.CurrentPlayer);
            playertype whichone = WhichPlayer(saveitem);
            if (listviewtext.Contains(saveitem)) return;
            if (insert)
            {
                ix = rnd.Next(listView1.Items.Count - 1);
                listView1.Items.Insert(ix, saveitem);
                listView1.Items[ix].Tag = AddListViewItemsToPlayerPlayList(true, ix, item);
            }
            else
            {
                listView1.Items.Add(saveitem);
                ix = listView1.Items.Count - 1;
                listView1.Items[ix].Tag = AddListViewItemsToPlayerPlayList(false, 0, item);
            }
            // The row font follows whichever size item is checked; with none checked the row keeps
            // the list's font.
            if (smallToolStripMenuItem.Checked) listView1.Items[ix].Font = new Font(listView1.Font.FontFamily, smallfont);
            if (mediumToolStripMenuItem.Checked) listView1.Items[ix].Font = new Font(listView1.Font.FontFamily, mediumfont);
            if (largeToolStripMenuItem.Checked) listView1.Items[ix].Font = new Font(listView1.Font.FontFamily, largefont);
            // Columns are resized on every fifth row: the 10th addition resizes, the 11th does
            // not.
            if (listView1.Items.Count % 5 == 0)
            {
                listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            }
            listviewtext.Add(saveitem);
            listviewtext.Sort();
            // LoadDVD.savelist and listviewtext become one object, sorted, until SavePlayList
            // rewrites it in row order.
            LoadDVD.savelist = listviewtext;
            LoadDVD.savedplaylist = axWindowsMediaPlayer1.currentPlaylist;
        }

        /// <summary>
        /// Adds files under sDir matching lookfor. Each call scans sDir and its direct subfolders
        /// and then recurses into each subfolder, so every subfolder is scanned twice, once in its
        /// parent's loop and once as sDir of its own call; AddUniqueItemToList drops the repeats.
        /// Folders whose path contains video_ts add only their VIDEO_TS.IFO. Application.DoEvents
        /// keeps the window responsive, which also lets other handlers run mid-search. An exception
        /// shows a message and ends the current call's loop.
        /// </summary>
        private void DirSearch(string sDir, string lookfor, string exclude)
        {
            IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
            IWshRuntimeLibrary.IWshURLShortcut link;
            ArrayList dirs = new ArrayList();
            dirs.Add(sDir);
            try
            {
                dirs.AddRange(Directory.GetDirectories(sDir));
                foreach (object diritem in dirs)
                {
                    string dir = (string)diritem;
                    string[] files = Directory.GetFiles(dir, lookfor);
                    if (dir.ToLower().IndexOf("video_ts") > 0)
                    {
                        AddUniqueItemToList(false, 0, dir + @"\VIDEO_TS.IFO");
                        Application.DoEvents();
                    }
                    else
                    {
                        foreach (string file in files)
                        {
                            // excludes is a list of extensions separated by ";" that is searched
                            // as plain text. Example: ".txt;.nfo" becomes ".txt .nfo", so "a.nfo"
                            // is skipped. A file with no extension has "" as its extension, which
                            // IndexOf finds at 0, so it is always skipped while the exclude text
                            // is non-empty.
                            if (exclude.Replace(@";", " ").ToLower().IndexOf(Path.GetExtension(file).ToLower()) < 0)
                            {
                                string path = file;
                                if (Path.GetExtension(file).ToLower() == ".url")
                                {
                                    // Internet shortcut files are opened through WshShell and
                                    // replaced by the address they point to.
                                    link = (IWshRuntimeLibrary.IWshURLShortcut)shell.CreateShortcut(file);
                                    path = link.TargetPath;
                                }
                                if (makerandom && listView1.Items.Count != 0)
                                {
                                    int n = rnd.Next(listView1.Items.Count - 1);
                                    AddUniqueItemToList(true, n, path);
                                    Application.DoEvents();
                                }
                                else
                                {
                                    AddUniqueItemToList(false, 0, path);
                                    Application.DoEvents();
                                }
                            }
                            Application.DoEvents();
                        }
                    }
                    Application.DoEvents();
                    if (dir != sDir) DirSearch(dir, lookfor, exclude);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Search Error");
            }
            listView1.Refresh();
        }

        /// <summary>
        /// Walks sDir's subfolders depth-first. A folder whose last path segment is in ccnames,
        /// which must stay sorted for BinarySearch, adds its files or its VIDEO_TS.IFO. Recursive
        /// calls pass an empty exclude, so extension filtering applies only at the top level; with
        /// an empty exclude only files without an extension are left out. Example: ccnames holding
        /// "L_F_" matches a folder named L_F_.
        /// </summary>
        private void CastCrewSearch(string sDir, string lookfor, ref ArrayList ccnames, string exclude)
        {
            foreach (string dir in Directory.GetDirectories(sDir))
            {
                int slash = dir.LastIndexOf(@"\");
                // slash > 1 requires at least two characters before the last backslash, which a
                // drive root followed by a folder name has.
                if (slash > 1)
                {
                    string name = dir.Substring(slash + 1);
                    if (ccnames.BinarySearch(name) >= 0)
                    {
                        string[] files = Directory.GetFiles(dir, lookfor);
                        if (dir.ToLower().IndexOf("video_ts") > 0)
                        {
                            AddUniqueItemToList(false, 0, dir + @"\VIDEO_TS.IFO");
                            Application.DoEvents();
                        }
                        else
                        {
                            foreach (string file in files)
                            {
                                if (exclude.Replace(@";", " ").ToLower().IndexOf(Path.GetExtension(file).ToLower()) < 0)
                                {
                                    if (makerandom && listView1.Items.Count != 0)
                                    {
                                        int n = rnd.Next(listView1.Items.Count - 1);
                                        AddUniqueItemToList(true, n, file);
                                        Application.DoEvents();
                                    }
                                    else
                                    {
                                        AddUniqueItemToList(false, 0, file);
                                        Application.DoEvents();
                                    }
                                }
                            }
                        }
                    }
                }
                Application.DoEvents();
                CastCrewSearch(dir, lookfor, ref ccnames, "");
            }
        }

        /// <summary>
        /// Shows the list while DirSearch fills it, then switches to the main player and starts at
        /// currentitem, or at item 0 with bypasschange set when currentitem is past the end. An
        /// empty playlist shows a message instead of playing.
        /// </summary>
        private void PlaySlides(object sender, EventArgs e, string path, string lookfor)
        {
            HideStopAllPlayersExcept(playertype.playlist);
            DirSearch(path, lookfor, config.excludes);
            axWindowsMediaPlayer1.Ctlcontrols.stop();
            HideStopAllPlayersExcept(playertype.wmp);
            if (axWindowsMediaPlayer1.currentPlaylist.count == 0)
            {
                MessageBox.Show("Playlist is empty.");
            }
            else
            {
                if (currentitem < axWindowsMediaPlayer1.currentPlaylist.count)
                {
                    axWindowsMediaPlayer1.Ctlcontrols.currentItem = axWindowsMediaPlayer1.currentPlaylist[currentitem];
                }
                else
                {
                    // Setting currentItem raises player events; the flag makes the next state
                    // change be ignored so the player is not restarted twice.
                    bypasschange = true;
                    axWindowsMediaPlayer1.Ctlcontrols.currentItem = axWindowsMediaPlayer1.currentPlaylist[0];
                }
                axWindowsMediaPlayer1.Ctlcontrols.play();
            }
        }

        /// <summary>
        /// Same start-up as PlaySlides for a list that callers have already filled.
        /// </summary>
        private void PlayFoundSlides()
        {
            HideStopAllPlayersExcept(playertype.playlist);
            axWindowsMediaPlayer1.Ctlcontrols.stop();
            HideStopAllPlayersExcept(playertype.wmp);
            if (axWindowsMediaPlayer1.currentPlaylist.count == 0)
            {
                MessageBox.Show("Playlist is empty.");
            }
            else
            {
                if (currentitem < axWindowsMediaPlayer1.currentPlaylist.count)
                {
                    axWindowsMediaPlayer1.Ctlcontrols.currentItem = axWindowsMediaPlayer1.currentPlaylist[currentitem];
                }
                else
                {
                    bypasschange = true;
                    axWindowsMediaPlayer1.Ctlcontrols.currentItem = axWindowsMediaPlayer1.currentPlaylist[0];
                }
                axWindowsMediaPlayer1.Ctlcontrols.play();
            }
        }

        /// <summary>
        /// Clears all five slideshow mode checks; each caller then checks the mode it enables, and
        /// the Random On and Off handlers read these checks to rebuild the active mode.
        /// </summary>
        private void TurnOffMenus()
        {
            offToolStripMenuItem.Checked = false;
            screenshotsToolStripMenuItem.Checked = false;
            headshotsToolStripMenuItem.Checked = false;
            bothToolStripMenuItem.Checked = false;
            dvdStripMenuItem.Checked = false;
        }

        /// <summary>
        /// Sets the current surface from the entry text in slot 2 and passes the whole array to
        /// SwitchPlayer.
        /// </summary>
        internal void PlayPendingMedia(Object[] newmedia)
        {
            string url = (string)newmedia[2];
            LoadDVD.CurrentPlayer = WhichPlayer(url);
            SwitchPlayer(newmedia);
        }
        /// <summary>
        /// Rewrites LoadDVD.savelist from the row texts in display order. With no rows the saved
        /// list is left as it was.
        /// </summary>
        internal void SavePlayList()
        {
            if (listView1.Items.Count > 0) LoadDVD.savelist.Clear();

            foreach (ListViewItem item in listView1.Items)
            {
                LoadDVD.savelist.Add(item.Text);
            }
        }
        /// <summary>
        /// Reads a playlist file chosen by its exact, case-sensitive extension (.wpl, .m3u or
        /// .html; any other extension adds nothing), adds each entry, names the player playlist
        /// after the file, then shows the list and saves it. .wpl takes each line's last media src
        /// value, HTML-decoded; .m3u takes every non-empty line not starting with #EXT; .html takes
        /// the text inside each line's first li tag.
        /// </summary>
        internal void AddLoadedItems(string file)
        {
            string extension = Path.GetExtension(file);
            try
            { throw new Exception(); }
            catch{}
            axWindowsMediaPlayer1.currentPlaylist.name = Path.GetFileName(file);
            if (extension == ".wpl")
            {
                StreamReader objStreamReader = new StreamReader(file, System.Text.Encoding.UTF8);
                string l = objStreamReader.ReadLine();
                while (l != null)
                {
                    if (l.Trim().ToLower().IndexOf("<media src=\"") >= 0)
                    {
                        // 12 is the length of the opening media src text including its quote, and
                        // ix2 is the last closing quote-slash-bracket. Example: <media
                        // src="C:\a.mp3"/> yields C:\a.mp3; HtmlDecode undoes the HtmlEncode used
                        // when saving.
                        int ix = l.Trim().ToLower().LastIndexOf("<media src=\"") + 12;
                        int ix2 = l.Trim().ToLower().LastIndexOf("\"/>");
                        if (ix2 >= ix)
                        {
                            string url = System.Net.WebUtility.HtmlDecode(l.Trim().Substring(ix, ix2 - ix));
                            if (url != "")
                            {
                                if (makerandom && listView1.Items.Count != 0)
                                {
                                    ix = rnd.Next(listView1.Items.Count - 1);
                                    AddUniqueItemToList(true, ix, url);
                                }
                                else
                                {
                                    AddUniqueItemToList(false, 0, url);
                                }
                            }
                        }
                    }
                    l = objStreamReader.ReadLine();
                }
                objStreamReader.Close();
            }

            else if (extension == ".m3u")
            {
                foreach (var l in File.ReadAllLines(file, System.Text.Encoding.UTF8))
                {
                    // #EXTM3U and #EXTINF lines are skipped. The test trims the line, but the line
                    // is added untrimmed.
                    if (l.Trim().IndexOf("#EXT") != 0)
                    {
                        if (l != "")
                        {
                            if (makerandom && listView1.Items.Count != 0)
                            {
                                int ix = rnd.Next(listView1.Items.Count - 1);
                                AddUniqueItemToList(true, ix, l);
                            }
                            else
                            {
                                AddUniqueItemToList(false, 0, l);
                            }
                        }
                    }
                }
            }
            else if (extension == ".html")
            {
                foreach (var l in File.ReadAllLines(file, System.Text.Encoding.UTF8))
                {
                    if (l.Trim().ToLower().IndexOf("<li>") >= 0)
                    {
                        // + 4 skips "<li>". The " ( 0: 0) " duration that saving adds is dropped.
                        int ix = l.Trim().ToLower().IndexOf("<li>") + 4;
                        int ix2 = l.Trim().ToLower().IndexOf("</li>", ix);
                        if (ix2 >= ix)
                        {
                            string url = l.Trim().Substring(ix, ix2 - ix).Replace(" ( 0: 0) ", "");
                            if (url != "")
                            {
                                if (makerandom && listView1.Items.Count != 0)
                                {
                                    ix = rnd.Next(listView1.Items.Count - 1);
                                    AddUniqueItemToList(true, ix, url);
                                }
                                else
                                {
                                    AddUniqueItemToList(false, 0, url);
                                }
                            }
                        }
                    }
                }
            }

            if (makerandom)
            {
                ReorganizePlaylist(false);
            }

            axWindowsMediaPlayer1.Hide();
            webBrowser1.Hide();
            listView1.Show();
            menuStrip1.Show();
            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            SavePlayList();
        }
        /// <summary>
        /// Escapes text by setting it as element content and reading back the serialized form, so
        /// &amp;, &lt; and &gt; come back as entities.
        /// </summary>
        private string XmlEscape(string unescaped)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode node = doc.CreateElement("root");
            node.InnerText = unescaped;
            return node.InnerXml;
        }

        /// <summary>
        /// Adds a playlist file's entries to the current list without clearing it, then starts item
        /// 0 through PlayPendingMedia whenever the player holds any item, even after the dialog was
        /// cancelled.
        /// </summary>
        private void loadPlayListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TurnOffMenus();
            openFileDialog1.Multiselect = false;
            openFileDialog1.InitialDirectory = Playlists;
            openFileDialog1.Filter = "WMP Playlist (*.wpl)|*.wpl|Generic M3U (*.m3u)|*.m3u|HTML (*.html)|*.html";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                string @file = openFileDialog1.FileName;
                // A file name containing the entity text for an apostrophe is turned back into a
                // real apostrophe before loading.
                @file = @file.Replace("&apos;","'");
                AddLoadedItems(@file);
            }
            currentitem = 0;
            if (axWindowsMediaPlayer1.currentPlaylist.count > 0)
            {
                WMPLib.IWMPMedia media = axWindowsMediaPlayer1.currentPlaylist[0];
                pendingMedia[0] = 0;
                pendingMedia[1] = media;
                // Slot 2 gets row 0's text, the entry as entered, for WhichPlayer to classify.
                pendingMedia[2] = listView1.Items[0].Text;
                PlayPendingMedia(pendingMedia);
            }

        }

        /// <summary>
        /// Writes the checked rows in the chosen format. The format is picked from the extension in
        /// the file name, and item texts are written as-is, escaped in .wpl. A cancelled dialog
        /// writes nothing.
        /// </summary>
        private void saveCheckedToPlayListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (listView1.CheckedItems.Count == 0) return;
            saveFileDialog1.InitialDirectory = Playlists;
            saveFileDialog1.Filter = "WMP Playlist (*.wpl)|*.wpl|Generic M3U (*.m3u)|*.m3u|HTML (*.html)|*.html";
            if (saveFileDialog1.ShowDialog() != DialogResult.OK) return;
            // Tests with Contains and in this order, so a name like x.m3u.wpl is written as M3U.
            if (saveFileDialog1.FileName.ToLower().Contains(".m3u"))
            {
                System.Text.UTF8Encoding enc = new System.Text.UTF8Encoding();
                Stream fs = saveFileDialog1.OpenFile();
                int ix = 0;
                // Each entry is an #EXTINF line titled with the text after the last backslash, or
                // untitled when no backslash appears after the first character, followed by the
                // entry text. Example: C:\v\a.mp4 gets the title a.mp4.
                output("#EXTM3U\r\n", fs);
                foreach (ListViewItem item in listView1.CheckedItems)
                {
                    ix = item.Text.LastIndexOf(@"\");
                    if (ix >= 1)
                    {
                        output("#EXTINF:0," + item.Text.Substring(ix + 1) + "\r\n", fs);
                    }
                    else
                    {
                        output("#EXTINF:0\r\n", fs);
                    }
                    byte[] info = enc.GetBytes(item.Text + "\r\n");
                    fs.Write(info, 0, info.Length);
                }
                fs.Close();
            }
            else if (saveFileDialog1.FileName.ToLower().Contains(".wpl"))
            {
                string info = "";
                Stream fs = saveFileDialog1.OpenFile();
                info = "<?wpl version=\"1.0\"?>"; output(info + "\r\n", fs);
                info = "<smil>"; output(info + "\r\n", fs);
                info = "    <head>"; output(info + "\r\n", fs);
                info = "        <meta name=\"Generator\" content=\"Microsoft Windows Media Player\"/>"; output(info + "\r\n", fs);
                // ItemCount is the number of checked rows, which equals the number of media lines
                // written.
                info = "        <meta name=\"ItemCount\" content=\"" + listView1.CheckedItems.Count.ToString() + "\"/>"; output(info + "\r\n", fs);
                if (LoadDVD.dvdid != null) { info = "        <title>Playlist For: " + LoadDVD.dvdid.GetTitle() + "</title>"; output(info + "\r\n", fs); } else { info = "        <title>Custom Playlist</title>"; output(info + "\r\n", fs); }
                info = "    </head>"; output(info + "\r\n", fs);
                info = "    <body>"; output(info + "\r\n", fs);
                info = "        <seq>"; output(info + "\r\n", fs);
                info = "            <media src=\"";
                foreach (ListViewItem item in listView1.CheckedItems)
                {
                    // HtmlEncode here pairs with HtmlDecode in AddLoadedItems, so an & in a path
                    // comes back unchanged.
                    output(info + System.Net.WebUtility.HtmlEncode(item.Text) + "\"/>\r\n", fs);
                }
                info = "        </seq>"; output(info + "\r\n", fs);
                info = "    </body>"; output(info + "\r\n", fs);
                info = "</smil>"; output(info + "\r\n", fs);
                fs.Close();
            }
            else if (saveFileDialog1.FileName.ToLower().Contains(".html"))
            {
                string info = "";
                Stream fs = saveFileDialog1.OpenFile();
                info = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>"; output(info + "\r\n", fs);
                info = "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.1//EN\" \"http://www.w3.org/TR/xhtml11/DTD/xhtml11.dtd\">"; output(info + "\r\n", fs);
                info = "<html xmlns=\"http://www.w3.org/1999/xhtml\" xml:lang=\"en\">"; output(info + "\r\n", fs);
                info = "<head>"; output(info + "\r\n", fs);
                info = "   <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />"; output(info + "\r\n", fs);
                info = "   <meta name=\"Generator\" content=\"Microsoft Windows Media Player\"/>"; output(info + "\r\n", fs);
                info = "   <meta name=\"Author\" content=\"telbetec (www.telbetec.com)\" />"; output(info + "\r\n", fs);
                if (LoadDVD.dvdid != null) { info = "   <title>Playlist For: " + LoadDVD.dvdid.GetTitle() + "</title>"; output(info + "\r\n", fs); } else { info = "   <title>Custom Playlist</title>"; output(info + "\r\n", fs); }
                info = "</head>"; output(info + "\r\n", fs);
                info = "<body>"; output(info + "\r\n", fs);
                info = "  <style type=\"text/css\">" +
                                "    body {" +
                                    "      background-color: #E4F3FF;" +
                                    "      font-family: sans-serif, Helvetica, Arial;" +
                                    "      font-size: 13px;" +
                                "    }" +
                                "    h1 {" +
                                "      color: #2D58AE;" +
                                "      font-size: 25px;" +
                                "    }" +
                                "    hr {" +
                                "      color: #555555;" +
                                "    }" +
                            "  </style>"; output(info + "\r\n", fs);
                if (LoadDVD.dvdid != null) { info = "   <h1>Playlist For: " + LoadDVD.dvdid.GetTitle() + "</h1>"; output(info + "\r\n", fs); } else { info = "   <h1>Custom Playlist</h1>"; output(info + "\r\n", fs); }
                info = "   <hr /><ol>"; output(info + "\r\n", fs);
                foreach (ListViewItem item in listView1.CheckedItems)
                {
                    output("     <li>" + item.Text + " ( 0: 0) </li>\r\n", fs);
                }
                info = "   </ol><hr />"; output(info + "\r\n", fs);
                info = "</body>"; output(info + "\r\n", fs);
                info = "</html>"; output(info + "\r\n", fs);

                fs.Close();
            }
            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        /// <summary>
        /// Writes txt as UTF-8; GetBytes adds no byte-order mark, so the output has none.
        /// </summary>
        private void output(string txt, Stream fs)
        {
            System.Text.UTF8Encoding enc = new System.Text.UTF8Encoding();
            byte[] info = enc.GetBytes(txt);
            fs.Write(info, 0, info.Length);
        }

        /// <summary>
        /// Ends when there is no displayed profile or its notes are empty, since a failing GetNotes
        /// counts as empty. Methods.GetPlayList receives the notes and the disc count, and each
        /// entry it returns is added like the other loaders.
        /// </summary>
        private void loadURLsFromNotesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TurnOffMenus();
            string note = "";
            try { note = LoadDVD.dvdid.GetNotes() ?? ""; }
            catch { note = ""; }
            if (note == "") return;

            ArrayList urlList = Methods.GetPlayList(LoadDVD.dvdid.GetNotes(), LoadDVD.dvdid.GetDiscCount());
            foreach (object url in urlList)
            {
                if (makerandom && listView1.Items.Count != 0)
                {
                    int ix = rnd.Next(listView1.Items.Count - 1);
                    AddUniqueItemToList(true, ix, (string)url);
                }
                else
                {
                    AddUniqueItemToList(false, 0, (string)url);
                }
            }
            if (makerandom)
            {
                ReorganizePlaylist(false);
            }
            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            SavePlayList();
        }

        /// <summary>
        /// For each checked row, removes the media at the same index and then the row, keeping the
        /// two aligned. Afterwards the list restarts at row 0, and SavePlayList rewrites savelist
        /// from the remaining rows; while savelist is the same object as listviewtext, that also
        /// removes the deleted texts from the repeat check.
        /// </summary>
        private void deleteSelectedItemsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            WMPLib.IWMPMedia mycurrentitem;
            foreach (ListViewItem item in listView1.CheckedItems)
            {
                if (axWindowsMediaPlayer1.currentPlaylist.count > item.Index)
                {
                    mycurrentitem = axWindowsMediaPlayer1.currentPlaylist[item.Index];
                    axWindowsMediaPlayer1.currentPlaylist.removeItem(mycurrentitem);
                }
                listView1.Items.RemoveAt(item.Index);
            }
            ReorganizePlaylist(false);
            currentitem = 0;
            if (listView1.Items.Count > 0) listView1.Items[0].Selected = true;
            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            SavePlayList();
        }

        /// <summary>
        /// Adds every file picked in the multi-select dialog, in the order the dialog returns them,
        /// then saves the list.
        /// </summary>
        private void addFilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TurnOffMenus();
            openFileDialog1.Multiselect = true;
            openFileDialog1.InitialDirectory = MyComputer;
            openFileDialog1.Filter = "All Files (*.*)|*.*";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                string url = "";
                int ix = 0;
                foreach (string file in openFileDialog1.FileNames)
                {
                    url = file;

                    if (makerandom && listView1.Items.Count != 0)
                    {
                        ix = rnd.Next(listView1.Items.Count - 1);
                        AddUniqueItemToList(true, ix, url);
                    }
                    else
                    {
                        AddUniqueItemToList(false, 0, url);
                    }
                }

                if (makerandom)
                {
                    ReorganizePlaylist(false);
                }
                listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                SavePlayList();

            }
        }

        /// <summary>
        /// Builds one anchor per checked row, numbered from 1 in check order and each preceded by a
        /// break tag, and passes the text to LoadDVD.NotesEdit. The RichTextBox is used only to
        /// collect the text.
        /// </summary>
        private void pasteCheckedItemsToNotesAsURLsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RichTextBox rtb = new RichTextBox();
            int i = 0;
            foreach (ListViewItem item in listView1.CheckedItems)
            {
                i++;
                rtb.Text = rtb.Text + "</br><a href=\"" + item.Text + "\">Media Clip: " + i.ToString() + "</a>";
            }

            LoadDVD.NotesEdit(rtb.Text);
        }


        /// <summary>
        /// One filepath tag per checked row, each on its own line, with disc numbers counting from
        /// 1 in check order.
        /// </summary>
        private void pasteCheckedItemsToNotesAsFilepathsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RichTextBox rtb = new RichTextBox();
            int i = 0;
            foreach (ListViewItem item in listView1.CheckedItems)
            {
                i++;
                rtb.Text = rtb.Text + "\r\n[filepath disc=" + i.ToString() + "]" + item.Text + "[/filepath]";
            }

            LoadDVD.NotesEdit(rtb.Text);
        }

        /// <summary>
        /// Returns to the surface of LoadDVD.CurrentPlayer. Browser surfaces get savedoc written
        /// back, the markup the Playlist button stored before showing the list. Any other type
        /// falls back to the main player.
        /// </summary>
        private void goBackToPlayerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            switch (LoadDVD.CurrentPlayer)
            {
                case playertype.DVD:
                    HideStopAllPlayersExcept(playertype.DVD);
                    break;
                case playertype.wmp:
                    HideStopAllPlayersExcept(playertype.wmp);
                    break;
                case playertype.vevo:
                    HideStopAllPlayersExcept(playertype.vevo);
                    webBrowser1.Document.Write(savedoc);
                    break;
                case playertype.hulu:
                    HideStopAllPlayersExcept(playertype.hulu);
                    webBrowser1.Document.Write(savedoc);
                    break;
                case playertype.youtube:
                    HideStopAllPlayersExcept(playertype.youtube);
                    webBrowser1.Document.Write(savedoc);
                    break;
                case playertype.web:
                    HideStopAllPlayersExcept(playertype.web);
                    webBrowser1.Document.Write(savedoc);
                    break;
                case playertype.Flash:
                    HideStopAllPlayersExcept(playertype.Flash);
                    webBrowser1.Document.Write(savedoc);
                    break;
                default:
                    HideStopAllPlayersExcept(playertype.wmp);
                    break;
            }
            AdjustSizes();
        }



        /// <summary>
        /// bypasschange is set before each call that can raise a player event, so PlayStateChange
        /// ignores the resulting stop instead of restarting playback.
        /// </summary>
        internal void StopDVDPlaying()
        {
            bypasschange = true;
            axWindowsMediaPlayer1.Ctlcontrols.stop();
            axWindowsMediaPlayer1.currentMedia = axWindowsMediaPlayer1.newMedia("");
            bypasschange = true;
            axWindowsMediaPlayer1.currentPlaylist.clear();
            bypasschange = true;
            axWindowsMediaPlayer1.URL = "";
        }
        /// <summary>
        /// Resets the list, the repeat set, the saved list, the saved playlist, the player and the
        /// browser. bypasschange is set before each player call, as in StopDVDPlaying, and cleared
        /// at the end so the next real player event is handled. The empty DocumentText is ignored
        /// by webBrowser1_DocumentCompleted. Player_Load copies savelist before calling this
        /// because it is emptied here.
        /// </summary>
        internal void clearListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            mytimer.Stop();
            currentitem = 0;
            listView1.Items.Clear();
            listviewtext.Clear();
            LoadDVD.savelist.Clear();
            LoadDVD.savedplaylist = axWindowsMediaPlayer1.newPlaylist("", "");
            bypasschange = true;
            axWindowsMediaPlayer1.Ctlcontrols.stop();
            axWindowsMediaPlayer1.currentMedia = axWindowsMediaPlayer1.newMedia("");
            bypasschange = true;
            axWindowsMediaPlayer1.currentPlaylist.clear();
            bypasschange = true;
            axWindowsMediaPlayer1.URL = "";
            webBrowser1.DocumentText = "";
            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            // An empty list defaults back to the main player.
            LoadDVD.CurrentPlayer = playertype.wmp;
            bypasschange = false;
        }

        /// <summary>
        /// Adds files in the trailer folder named after the collection number, with any extension:
        /// collection number 123 picks up 123.avi and 123.mp4. A bad folder setting or no displayed
        /// profile shows the message and adds nothing.
        /// </summary>
        private void loadTrailersBasedOnCollectionNumberToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TurnOffMenus();
            DirectoryInfo tp;
            FileInfo[] info;
            try
            {
                tp = new DirectoryInfo(substituteVars(config.trailerPark));
                info = tp.GetFiles(LoadDVD.dvdid.GetCollectionNumber() + ".*");
            }
            catch
            {
                MessageBox.Show("Please make sure that the Trailer Path is set correctly in the Options Panel", "No trailers found.");
                return;
            }
            int ix;
            
            foreach (FileInfo file in info)
            {
                if (makerandom && listView1.Items.Count != 0)
                {
                    ix = rnd.Next(listView1.Items.Count - 1);
                    AddUniqueItemToList(true, ix, file.FullName);
                }
                else
                {
                    AddUniqueItemToList(false, 0, file.FullName);
                }
            }
            if (makerandom)
            {
                ReorganizePlaylist(false);
            }

            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            SavePlayList();
        }

        private void checkAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listView1.Items)
            {
                item.Checked = true;
            }
        }

        private void uncheckAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listView1.Items)
            {
                item.Checked = false;
            }
        }

        /// <summary>
        /// Flips every row's check; the checked rows are what the save, paste and delete items act
        /// on.
        /// </summary>
        private void reverseChecksToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listView1.Items)
            {
                item.Checked = !item.Checked;
            }
        }

        /// <summary>
        /// Switches slideshow mode off by showing the list in place of the player, without clearing
        /// it, and passes the current index to PlaylistMgr.
        /// </summary>
        private void offToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TurnOffMenus();
            offToolStripMenuItem.Checked = true;
            axWindowsMediaPlayer1.Hide();
            menuStrip1.Show();
            listView1.Show();
            PlaylistMgr(ref LoadDVD.savelist, pl.setcurrent, ref currentitem, 0, "");
        }

        /// <summary>
        /// Replaces the list with every file under the scene photos folder and starts the slideshow
        /// from the first entry.
        /// </summary>
        private void screenshotsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TurnOffMenus();
            screenshotsToolStripMenuItem.Checked = true;
            currentitem = 0;
            clearListToolStripMenuItem_Click(sender, e);

            PlaySlides(sender, e, substituteVars(config.scenephotos), "*.*");

            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            axWindowsMediaPlayer1.currentPlaylist.name = "All Scene Photos";
        }

        /// <summary>
        /// Replaces each %Name% token, case-sensitively, with the user name or the matching special
        /// folder; tokens not listed stay as written. Example: "%MyPictures%\Scenes" becomes the
        /// pictures folder path followed by \Scenes.
        /// </summary>
        public string substituteVars(string setting)
        {
            setting = setting.Replace("%UserName%", Environment.UserName);
            setting = setting.Replace("%DeskTop%", Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            setting = setting.Replace("%DesktopDirectory%", Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            setting = setting.Replace("%Favorites%", Environment.GetFolderPath(Environment.SpecialFolder.Favorites));
            setting = setting.Replace("%History%", Environment.GetFolderPath(Environment.SpecialFolder.History));
            setting = setting.Replace("%MyComputer%", Environment.GetFolderPath(Environment.SpecialFolder.MyComputer));
            setting = setting.Replace("%MyDocuments%", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            setting = setting.Replace("%MyMusic%", Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
            setting = setting.Replace("%MyPictures%", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
            setting = setting.Replace("%Personal%", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            setting = setting.Replace("%ProgramFiles%", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
            setting = setting.Replace("%Programs%", Environment.GetFolderPath(Environment.SpecialFolder.Programs));
            setting = setting.Replace("%Recent%", Environment.GetFolderPath(Environment.SpecialFolder.Recent));
            return setting;
        }
        /// <summary>
        /// Replaces the list with every file under the credit photos folder and starts the
        /// slideshow.
        /// </summary>
        private void headshotsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TurnOffMenus();
            headshotsToolStripMenuItem.Checked = true;
            currentitem = 0;
            axWindowsMediaPlayer1.Hide();
            listView1.Show();
            menuStrip1.Show();
            clearListToolStripMenuItem_Click(sender, e);

            PlaySlides(sender, e, substituteVars(config.creditphotos), "*.*");

            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            axWindowsMediaPlayer1.currentPlaylist.name = "All Credit Photos";
        }
        /// <summary>
        /// Credit photos are added first without playing, then PlaySlides adds the scene photos and
        /// plays, so credit entries come first unless makerandom spreads them.
        /// </summary>
        private void bothToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TurnOffMenus();
            bothToolStripMenuItem.Checked = true;
            currentitem = 0;
            axWindowsMediaPlayer1.Hide();
            menuStrip1.Hide();
            listView1.Show();
            clearListToolStripMenuItem_Click(sender, e);
            DirSearch(substituteVars(config.creditphotos), "*.*", config.excludes);
            PlaySlides(sender, e, substituteVars(config.scenephotos), "*.*");

            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            axWindowsMediaPlayer1.currentPlaylist.name = "All Credit & Scene Photos";
        }

        /// <summary>
        /// Builds a slideshow for the displayed profile. Each distinct cast and crew name, keyed by
        /// FileNameFromCreditName, has its host headshot saved as a JPEG in the headshots folder
        /// and added, together with any trailer and headshot paths the host reports. Then it adds
        /// matching folders under the profiler documents folder, matching files in the headshots
        /// and credit photo folders, and the profile's own credit and scene photo folders, and
        /// plays the result.
        /// </summary>
        private void dvdStripMenuItem_Click(object sender, EventArgs e)
        {

            TurnOffMenus();
            config.Reload();
            dvdStripMenuItem.Checked = true;
            currentitem = 0;

            axWindowsMediaPlayer1.Hide();
            menuStrip1.Hide();
            listView1.Show();
            clearListToolStripMenuItem_Click(sender, e);
            if (LoadDVD.clientofShared)
            {
                LoadDVD.DVDProfilerAPI.ShowNotification("Function limited when running as client of shared database.", "Alert.");
            }
            // The headshots folder is created when missing; if that fails the host's last error is
            // shown and nothing is added.
            if (!Directory.Exists(substituteVars(config.headshots)))
            {
                try
                {
                    Directory.CreateDirectory(substituteVars(config.headshots));
                }
                catch
                {
                    MessageBox.Show(LoadDVD.DVDProfilerAPI.GetLastError());
                    return;
                }
            }

            LoadDVD.dvdid = LoadDVD.DVDProfilerAPI.GetDisplayedDVD();
            string thisprofileid = LoadDVD.dvdid.GetProfileID();
            int castcnt = LoadDVD.dvdid.GetCastCount();
            int crewcnt = LoadDVD.dvdid.GetCrewCount();
            int ix = 0;
            int BYear = 0;
            int displayordercrew = 0;
            int crewvalue = 0;
            string FirstName;
            string MiddleName;
            string LastName;
            string FileName;
            string jobtitle;
            bool alternate;
            bool dungeons;
            string exclude = config.excludes;
            string filename = "";
            string path;
            string Alt;
            string[] castfiles = new string[0];
            string[] crewfiles = new string[0];
            ArrayList ccnames = new ArrayList();
            System.Drawing.Image CCImage;
            Bitmap CCBitmap;
            bool trylocal = false;

            for (int i = 0; i < castcnt; i++)
            {
                LoadDVD.dvdid.GetCastByIndex(i, out FirstName, out MiddleName, out LastName, out BYear, out Alt, out jobtitle, out alternate, out dungeons);
                filename = FileNameFromCreditName(FirstName, MiddleName, LastName, BYear);
                // ccnames is sorted again after each Add because BinarySearch needs sorted order.
                // A name already present, such as a person in both cast and crew, is skipped.
                if (ccnames.BinarySearch(filename) < 0)
                {
                    ccnames.Add(filename);
                    ccnames.Sort();
                    bool hashead = false;
                    bool haspic = false;
                    string headshotpath = "";
                    string trailerpath = "";
                    try
                    {
                        // A failing host lookup leaves hashead false and both paths empty, so that
                        // name adds nothing in this pass.
                        LoadDVD.DVDProfilerAPI.GetCastHeadshotInfo(FirstName, MiddleName, LastName, BYear, thisprofileid, out hashead, out haspic, out headshotpath, out trailerpath);
                    }
                    catch
                    {
                    }

                    if (hashead)
                    {
                        byte[] headshot = (byte[])LoadDVD.DVDProfilerAPI.GetCastHeadshot(FirstName, MiddleName, LastName, BYear);
                        // Cast headshots are used when at least one byte comes back; the crew
                        // branch below requires more than one.
                        if (headshot.Length > 0)
                        {
                            var info = new byte[headshot.Length];
                            headshot.CopyTo(info, 0);
                            // Undecodable bytes give BytesToImage's blank 16x16 image, which is
                            // still saved and added.
                            CCImage = BytesToImage(info);

                            path = substituteVars(config.headshots) + @"\" + FileNameFromCreditName(FirstName, MiddleName, LastName, BYear) + ".jpg";
                            // File.Create overwrites an existing file of that name, and the using
                            // block closes it before the path is added.
                            using (FileStream jpg = File.Create(path)) CCImage.Save(jpg, System.Drawing.Imaging.ImageFormat.Jpeg);

                            if (makerandom && listView1.Items.Count != 0)
                            {
                                ix = rnd.Next(listView1.Items.Count - 1);
                                AddUniqueItemToList(true, ix, path);
                                Application.DoEvents();
                            }
                            else
                            {
                                AddUniqueItemToList(false, 0, path);
                                Application.DoEvents();
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(trailerpath))
                    {
                        path = trailerpath;
                        if (makerandom && listView1.Items.Count != 0)
                        {
                            ix = rnd.Next(listView1.Items.Count - 1);
                            AddUniqueItemToList(true, ix, path);
                            Application.DoEvents();
                        }
                        else
                        {
                            AddUniqueItemToList(false, 0, path);
                            Application.DoEvents();
                        }
                    }
                    if (!string.IsNullOrEmpty(headshotpath))
                    {
                        path = headshotpath;
                        if (makerandom && listView1.Items.Count != 0)
                        {
                            ix = rnd.Next(listView1.Items.Count - 1);
                            AddUniqueItemToList(true, ix, path);
                            Application.DoEvents();
                        }
                        else
                        {
                            AddUniqueItemToList(false, 0, path);
                            Application.DoEvents();
                        }
                    }

                }
            }
            for (int i = 0; i < crewcnt; i++)
            {
                LoadDVD.dvdid.GetCrewByIndex(i, out FirstName, out MiddleName, out LastName, out BYear, out displayordercrew, out crewvalue, out jobtitle);
                filename = FileNameFromCreditName(FirstName, MiddleName, LastName, BYear);
                if (ccnames.BinarySearch(filename) < 0)
                {
                    ccnames.Add(filename);
                    ccnames.Sort();
                    bool hashead = false;
                    bool haspic = false;
                    string headshotpath = "";
                    string trailerpath = "";
                    try
                    {
                        LoadDVD.DVDProfilerAPI.GetCrewHeadshotInfo(FirstName, MiddleName, LastName, BYear, thisprofileid, out hashead, out haspic, out headshotpath, out trailerpath);
                    }
                    catch
                    {
                    }

                    // Crew also qualify when IfImageExists gets more than one byte of headshot
                    // data from the host.
                    if (hashead || IfImageExists(FirstName, MiddleName, LastName, BYear))
                    {
                        byte[] headshot = (byte[])LoadDVD.DVDProfilerAPI.GetCrewHeadshot(FirstName, MiddleName, LastName, BYear);
                        if (headshot.Length > 1)
                        {
                            var info = new byte[headshot.Length];
                            headshot.CopyTo(info, 0);
                            CCImage = BytesToImage(info);
                            path = substituteVars(config.headshots) + @"\" + FileNameFromCreditName(FirstName, MiddleName, LastName, BYear) + ".jpg";
                            using (FileStream jpg = File.Create(path)) CCImage.Save(jpg, System.Drawing.Imaging.ImageFormat.Jpeg);

                            if (makerandom && listView1.Items.Count != 0)
                            {
                                ix = rnd.Next(listView1.Items.Count - 1);
                                AddUniqueItemToList(true, ix, path);
                                Application.DoEvents();
                            }
                            else
                            {
                                AddUniqueItemToList(false, 0, path);
                                Application.DoEvents();
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(trailerpath))
                    {
                        path = trailerpath;
                        if (makerandom & listView1.Items.Count != 0)
                        {
                            ix = rnd.Next(listView1.Items.Count - 1);
                            AddUniqueItemToList(true, ix, path);
                            Application.DoEvents();
                        }
                        else
                        {
                            AddUniqueItemToList(false, 0, path);
                            Application.DoEvents();
                        }
                    }
                    if (!string.IsNullOrEmpty(headshotpath))
                    {
                        path = headshotpath;
                        if (makerandom & listView1.Items.Count != 0)
                        {
                            ix = rnd.Next(listView1.Items.Count - 1);
                            AddUniqueItemToList(true, ix, path);
                            Application.DoEvents();
                        }
                        else
                        {
                            AddUniqueItemToList(false, 0, path);
                            Application.DoEvents();
                        }
                    }
                }
            }
            // Adds files from folders under the profiler documents folder named exactly like an
            // entry in ccnames.
            CastCrewSearch(substituteVars(config.profilerdocs), "*.*", ref ccnames, "");
            if (Directory.Exists(substituteVars(config.headshots)))
            {
                // Files match when their name without extension is in ccnames. Example: L_F_.jpg
                // matches a credit whose last name is L, first name F and middle name empty, with
                // no birth year.
                castfiles = Directory.GetFiles(substituteVars(config.headshots + @"\"), "*.*", SearchOption.AllDirectories);
                foreach (string filenam in castfiles)
                {
                    if (exclude.Replace(@";", " ").ToLower().IndexOf(Path.GetExtension(filenam).ToLower()) < 0)
                    {
                        path = filenam;
                        if (ccnames.BinarySearch(Path.GetFileNameWithoutExtension(path)) >= 0)
                        {
                            if (makerandom && listView1.Items.Count != 0)
                            {
                                ix = rnd.Next(listView1.Items.Count - 1);
                                AddUniqueItemToList(true, ix, path);
                                Application.DoEvents();
                            }
                            else
                            {
                                AddUniqueItemToList(false, 0, path);
                                Application.DoEvents();
                            }
                        }
                    }
                    Application.DoEvents();
                }
            }
            // Folders named after the profile id are added whole, with no extension filter.
            if (Directory.Exists(substituteVars(config.creditphotos + "\\" + LoadDVD.dvdid.GetProfileID())))
            {
                DirSearch(substituteVars(config.creditphotos + "\\" + LoadDVD.dvdid.GetProfileID()), "*.*", "");
            }
            if (Directory.Exists(substituteVars(config.scenephotos + "\\" + LoadDVD.dvdid.GetProfileID())))
            {
                DirSearch(substituteVars(config.scenephotos + "\\" + LoadDVD.dvdid.GetProfileID()), "*.*", "");
            }
            // Credit photo files anywhere below the folder are added when their names match a
            // credit of this profile.
            castfiles = Directory.GetFiles(substituteVars(config.creditphotos + @"\"), "*.*", SearchOption.AllDirectories);
            foreach (string filenam in castfiles)
            {
                if (exclude.Replace(@";", " ").ToLower().IndexOf(Path.GetExtension(filenam).ToLower()) < 0)
                {
                    path = filenam;
                    if (ccnames.BinarySearch(Path.GetFileNameWithoutExtension(path)) >= 0)
                    {
                        if (makerandom && listView1.Items.Count != 0)
                        {
                            ix = rnd.Next(listView1.Items.Count - 1);
                            AddUniqueItemToList(true, ix, path);
                            Application.DoEvents();
                        }
                        else
                        {
                            AddUniqueItemToList(false, 0, path);
                            Application.DoEvents();
                        }
                    }
                }
                Application.DoEvents();
            }
            // Plays what was collected, from currentitem, which was reset to 0 above.
            PlayFoundSlides();
            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            axWindowsMediaPlayer1.currentPlaylist.name = "Displayed DVD Cast/Crew/Scenes";
        }


        /// <summary>
        /// Sets the list font and every existing row's font to the small size; rows added later
        /// read the checked size in AddUniqueItemToList.
        /// </summary>
        private void smallToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            smallToolStripMenuItem.Checked = true;
            mediumToolStripMenuItem.Checked = false;
            largeToolStripMenuItem.Checked = false;
            listView1.Font = new Font(listView1.Font.FontFamily, smallfont);
            foreach (ListViewItem item in listView1.Items)
            {
                item.Font = new Font(listView1.Font.FontFamily, smallfont);
            }
            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);

        }

        /// <summary>
        /// Same as the small size handler, with the medium size.
        /// </summary>
        private void mediumToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            smallToolStripMenuItem.Checked = false;
            mediumToolStripMenuItem.Checked = true;
            largeToolStripMenuItem.Checked = false;
            listView1.Font = new Font(listView1.Font.FontFamily, mediumfont);
            foreach (ListViewItem item in listView1.Items)
            {
                item.Font = new Font(listView1.Font.FontFamily, mediumfont);
            }
            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);


        }

        /// <summary>
        /// Same as the small size handler, with the large size.
        /// </summary>
        private void largeToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            smallToolStripMenuItem.Checked = false;
            mediumToolStripMenuItem.Checked = false;
            largeToolStripMenuItem.Checked = true;
            listView1.Font = new Font(listView1.Font.FontFamily, largefont);
            foreach (ListViewItem item in listView1.Items)
            {
                item.Font = new Font(listView1.Font.FontFamily, largefont);
            }
            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);


        }

        /// <summary>
        /// Sorts rows by their text; the Sort menu and its items are hidden in the designer.
        /// </summary>
        private void ascendingToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            listView1.Sorting = SortOrder.Ascending;
            listView1.Sort();
            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);

        }

        private void descendingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            listView1.Sorting = SortOrder.Descending;
            listView1.Sort();
            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);

        }

        /// <summary>
        /// Turns random insertion on and rebuilds whichever slideshow mode is checked, so that list
        /// is refilled at random positions. With Off checked no list is rebuilt.
        /// </summary>
        private void randonToolStripMenuItem_Click(object sender, EventArgs e)
        {
            randoffToolStripMenuItem.Checked = false;
            randonToolStripMenuItem.Checked = true;
            makerandom = true;
            if (headshotsToolStripMenuItem.Checked)
            {
                headshotsToolStripMenuItem_Click(sender, e);
            }
            else if (screenshotsToolStripMenuItem.Checked)
            {
                screenshotsToolStripMenuItem_Click(sender, e);
            }
            else if (bothToolStripMenuItem.Checked)
            {
                bothToolStripMenuItem_Click(sender, e);
            }
            else if (dvdStripMenuItem.Checked)
            {
                dvdStripMenuItem_Click(sender, e);
            }

        }

        /// <summary>
        /// Turns random insertion off and rebuilds the checked slideshow mode in plain order, as in
        /// randonToolStripMenuItem_Click.
        /// </summary>
        private void randoffToolStripMenuItem_Click(object sender, EventArgs e)
        {
            randoffToolStripMenuItem.Checked = true;
            randonToolStripMenuItem.Checked = false;
            makerandom = false;
            if (headshotsToolStripMenuItem.Checked)
            {
                headshotsToolStripMenuItem_Click(sender, e);
            }
            else if (screenshotsToolStripMenuItem.Checked)
            {
                screenshotsToolStripMenuItem_Click(sender, e);
            }
            else if (bothToolStripMenuItem.Checked)
            {
                bothToolStripMenuItem_Click(sender, e);
            }
            else if (dvdStripMenuItem.Checked)
            {
                dvdStripMenuItem_Click(sender, e);
            }
        }

        /// <summary>
        /// After OK, reloads the settings to pick up anything the dialog saved itself, copies the
        /// mount command, mount drive and unmount command from the dialog, saves, and hides the
        /// top-level streaming menu item.
        /// </summary>
        private void configurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PlayerOptions Po = new PlayerOptions();
            if (config.DefaultPath == "") LoadDVD.DVDProfilerAPI.GetDefaultOpticalDrive();
            if (DialogResult.OK == Po.ShowDialog())
            {
                config.Reload();
                config.mountCmd = Po.mountCmd.Text;
                config.mountDrive = Po.mountDrive.Text;
                config.unmountCmd = Po.unmountCmd.Text;
                config.Save();
                netflixToolStripMenuItem.Visible = false;
            }
        }



        /// <summary>
        /// Prefers plain text, then HTML, then Unicode text. The whole clipboard text becomes a
        /// single entry, so several pasted lines form one row.
        /// </summary>
        private void loadPathOrURLFromClipboardToolStripMenuItem_Click(object sender, EventArgs e)
        {

            if (Clipboard.ContainsText(TextDataFormat.Html) |
                    Clipboard.ContainsText(TextDataFormat.Text) |
                    Clipboard.ContainsText(TextDataFormat.UnicodeText))
            {
                string txt = "";
                if (Clipboard.ContainsText(TextDataFormat.Text)) txt = (string)Clipboard.GetData("Text");
                else if (Clipboard.ContainsText(TextDataFormat.Html)) txt = (string)Clipboard.GetData("Html");
                else if (Clipboard.ContainsText(TextDataFormat.UnicodeText)) txt = (string)Clipboard.GetData("UnicodeText");
                if (txt == "")
                {
                    MessageBox.Show("No data in clipboard.");
                }
                else
                {
                    if (makerandom && listView1.Items.Count != 0)
                    {
                        int ix = rnd.Next(listView1.Items.Count - 1);
                        AddUniqueItemToList(true, ix, txt);
                    }
                    else
                    {
                        AddUniqueItemToList(false, 0, txt);
                    }
                    if (makerandom)
                    {
                        ReorganizePlaylist(false);
                    }
                    listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                    SavePlayList();
                }
            }
            else
            {
                MessageBox.Show("Clipboard data in incorrect format.");
            }


        }

        /// <summary>
        /// Shows FolderPicks again for as long as it returns Yes. On OK, each checked folder is
        /// unchecked and searched with the dialog's exclusions; between folders the dialog comes
        /// back with a shorter timelimit and a red stop button, and Cancel there ends the loop.
        /// After the last folder the dialog is closed without being shown again.
        /// </summary>
        private void addFilesFromFoldersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FolderPicks Fl = new FolderPicks(0);

            DialogResult result = DialogResult.Yes;
            while (result == DialogResult.Yes)
            {
                Fl.timelimit = 30000;
                result = Fl.ShowDialog();
            }

            if (result == DialogResult.OK)
            {
                foreach (ListViewItem item in Fl.listView1.CheckedItems)
                {
                    Fl.listView1.Items[item.Index].Checked = false;
                    Fl.Hide();
                    DirSearch(item.Text, "*.*", Fl.exclude.Text);
                    Fl.timelimit = 3000;
                    Fl.process.Visible = false;
                    Fl.pick.Visible = false;
                    Fl.stop.Visible = true;
                    Fl.stop.BackColor = Color.Red;
                    if (item.Index < Fl.listView1.Items.Count - 1)  result = Fl.ShowDialog();
                    if (result == DialogResult.Cancel)
                    {
                        break;
                    }
                }
                Fl.Close();
            }
            if (makerandom && listView1.Items.Count != 0)
            {
                ReorganizePlaylist(false);
            }
            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);

            SavePlayList();

        }

        /// <summary>
        /// Replaces webBrowser1 with a new NetBrowse at the same URL, size, location and margin,
        /// added to Controls and brought to the front. The timer is stopped first so no snapshot is
        /// taken of the disposed control. Only DocumentCompleted is attached again;
        /// HideStopAllPlayersExcept sets ScriptErrorsSuppressed again, and AdjustSizes sets Dock
        /// again, for the browser surfaces.
        /// </summary>
        internal void RebuildBrowser()
        {
            mytimer.Stop();
            Uri url = webBrowser1.Url;
            Size size = webBrowser1.Size;
            Point location = webBrowser1.Location;
            Padding margin = webBrowser1.Margin;
            webBrowser1.Hide();
            webBrowser1.Dispose();
            webBrowser1 = new NetBrowse();
            Controls.Add(webBrowser1);
            webBrowser1.CreateControl();
            webBrowser1.Location = location;
            webBrowser1.Margin = margin;
            webBrowser1.Name = "webBrowser1";
            webBrowser1.Size = size;
            webBrowser1.AllowNavigation = true;
            webBrowser1.ScrollBarsEnabled = true;
            webBrowser1.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser1_DocumentCompleted);
            webBrowser1.Url = url;
            webBrowser1.BringToFront();
        }



        /// <summary>
        /// Needs at least two rows. Advances currentitem, wrapping from the last row to 0, selects
        /// that row, rebuilds the browser and plays the row through the double-click handler with a
        /// synthetic left-button event.
        /// </summary>
        private void nextPlaylistItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (listView1.Items.Count < 2) return;
            mytimer.Stop();
            currentitem++;
            currentitem = currentitem > listView1.Items.Count - 1 ? 0 : currentitem;
            listView1.Items[currentitem].Selected = true;
            RebuildBrowser();
            listView1_MouseDoubleClick(new object(), new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
            AdjustSizes();
        }

        /// <summary>
        /// Mirror of the next step: currentitem goes back, wrapping from 0 to the last row.
        /// </summary>
        private void prevPlaylistItemToolStripMenuItem_Click(object sender, EventArgs e)
        {

            if (listView1.Items.Count < 2) return;
            mytimer.Stop();
            currentitem--;
            currentitem = currentitem < 0 ? listView1.Items.Count - 1 : currentitem;
            listView1.Items[currentitem].Selected = true;
            RebuildBrowser();
            listView1_MouseDoubleClick(new object(), new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
            AdjustSizes();
        }

        /// <summary>
        /// Shows the list and its menu over the browser and player without stopping playback.
        /// </summary>
        private void showPlaylistToolStripMenuItem_Click(object sender, EventArgs e)
        {
            mytimer.Stop();
            webBrowser1.Hide();
            axWindowsMediaPlayer1.Hide();
            listView1.Show();
            menuStrip1.Show();
        }

        /// <summary>
        /// Unlike the File menu's Load PlayList, this replaces the list: the player and the list
        /// are cleared before the file's entries are added, and PlaylistMgr then gets index 0.
        /// </summary>
        private void loadPlaylistToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            mytimer.Stop();
            openFileDialog1.Multiselect = false;
            openFileDialog1.InitialDirectory = Playlists;
            openFileDialog1.Filter = "WMP Playlist (*.wpl)|*.wpl|Generic M3U (*.m3u)|*.m3u|HTML (*.html)|*.html";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                axWindowsMediaPlayer1.Ctlcontrols.stop();
                axWindowsMediaPlayer1.currentPlaylist.clear();
                clearListToolStripMenuItem_Click(sender, new EventArgs());
                AddLoadedItems(openFileDialog1.FileName);
                currentitem = 0;
                PlaylistMgr(ref LoadDVD.savelist, pl.setcurrent, ref currentitem, 0, "");
            }
        }

        private void printPreviewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            mytimer.Stop();
            webBrowser1.ShowPrintPreviewDialog();
        }

        /// <summary>
        /// Int32.Parse needs numeric text; every entry in the box is a whole percentage.
        /// </summary>
        private void ZoomValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            webBrowser1.Zoom(Int32.Parse(ZoomValue.Text));
        }

        /// <summary>
        /// Wraps an existing list view without InitializeComponent, so none of the other controls
        /// exist on this instance.
        /// </summary>
        private Player(ListView lb)
        {
            listView1 = lb;
        }


        /// <summary>
        /// Delegates for queuing list updates and searches through BeginInvoke; those calls return
        /// at once and the work runs later on the thread that owns the control.
        /// </summary>
        private delegate void AddToListbox(String msg);
        private delegate void InsertInListbox(String msg, int ix);
        private delegate void Searcher(
                            String sdir,
                            String lookfor,
                            String exclude);
        private void AddLB(String newMsg)
        {
            AddToListbox add = new AddToListbox(OnAddUpdate);
            listView1.BeginInvoke(add, new Object[] { newMsg });
        }
        private void InsertLB(String newMsg, int ix)
        {
            InsertInListbox ins = new InsertInListbox(OnInsertUpdate);
            listView1.BeginInvoke(ins, new Object[] { newMsg, ix });
        }
        /// <summary>
        /// BeginInvoke on the form queues DirSearch on the UI thread, so the search runs there
        /// later rather than on another thread.
        /// </summary>
        private void AsyncSearch(string sdir, string lookfor, string exclude)
        {
            Searcher caller = new Searcher(CallSearch);
            this.BeginInvoke(caller, new Object[] { sdir, lookfor, exclude });
        }
        private void OnAddUpdate(String msg)
        {
            listView1.Items.Add(msg);
        }
        private void OnInsertUpdate(String msg, int ix)
        {
            listView1.Items.Insert(ix, msg);
        }
        private void CallSearch(
                        string sdir,
                        string lookfor,
                        string exclude)
        {
            DirSearch(sdir, lookfor, exclude);
        }



        /// <summary>
        /// Same two-row minimum as the handler it calls.
        /// </summary>
        private void plprev_Click(object sender, EventArgs e)
        {
            if (listView1.Items.Count > 1)
            {
                prevPlaylistItemToolStripMenuItem_Click(sender, e);
            }
        }

        private void plnext_Click(object sender, EventArgs e)
        {
            if (listView1.Items.Count > 1)
            {
                nextPlaylistItemToolStripMenuItem_Click(sender, e);
            }
        }

        /// <summary>
        /// Reapplies the zoom after navigating; the "0" prefix lets an empty box parse: "" gives
        /// "0" and 0, "75" gives "075" and 75.
        /// </summary>
        private void webback_Click(object sender, EventArgs e)
        {
            if (webBrowser1.CanGoBack)
            {
                webBrowser1.GoBack();
                webBrowser1.Zoom(Int32.Parse("0" + ZoomValue.Text));
                AdjustSizes();
            }
        }

        private void forward_Click(object sender, EventArgs e)
        {
            if (webBrowser1.CanGoForward)
            {
                webBrowser1.GoForward();
                webBrowser1.Zoom(Int32.Parse("0" + ZoomValue.Text));
                AdjustSizes();
            }
        }

        private void webrefresh_Click(object sender, EventArgs e)
        {
            webBrowser1.Refresh(WebBrowserRefreshOption.Normal);
            webBrowser1.Zoom(Int32.Parse("0" + ZoomValue.Text));
            AdjustSizes();
        }

        /// <summary>
        /// The page markup is stored before switching because the playlist switch rebuilds the
        /// browser; ViewPlayer writes it back.
        /// </summary>
        private void playlist_Click(object sender, EventArgs e)
        {
            savedoc = webBrowser1.DocumentText;
            
            HideStopAllPlayersExcept(playertype.playlist);
        }

        /// <summary>
        /// Same as the Print Preview menu item.
        /// </summary>
        private void preview_Click(object sender, EventArgs e)
        {
            mytimer.Stop();
            webBrowser1.ShowPrintPreviewDialog();
        }

        /// <summary>
        /// For each flagged profile, reads its XML and takes the URL attribute of every
        /// /DVD/MyLinks/CustomLinks/UserLink. A URL containing a dot followed by any extension in
        /// badones.exts is blanked and skipped. The check lowercases the URL before the
        /// placeholders are filled, and the placeholders are lowercase too, so they still match; a
        /// null profile value fills in as "".
        /// </summary>
        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Object[] myids = (Object[])LoadDVD.DVDProfilerAPI.GetFlaggedProfileIDs();
            IDVDInfo mydvd;
            string xml;
            XmlDataDocument doc;
            XmlNodeList elementList;
            foreach (string profid in myids)
            {
                LoadDVD.DVDProfilerAPI.DVDByProfileID(out mydvd, profid, -1, -1);
                xml = mydvd.GetXML(true);
                doc = new XmlDataDocument();
                doc.LoadXml(xml);
                elementList = doc.SelectNodes("/DVD/MyLinks/CustomLinks/UserLink");
                if (elementList != null)
                {
                    foreach (XmlNode node in elementList)
                    {
                        if (node.Attributes["URL"] != null)
                        {
                            string url = node.Attributes["URL"].Value;
                            for (int i = 0; i < badones.exts.GetLength(0); i++)
                            {
                                url = url.ToLower();
                                if (url.IndexOf(@"." + badones.exts[i].ToLower()) >= 0)
                                {
                                    url = "";
                                };
                            }
                            // Removing the file scheme leaves a plain local path.
                            url = url.Replace("file://", "");
                            url = url.Replace("+[dvd_title]", mydvd.GetTitle() ?? "");
                            url = url.Replace("+[dvd_originaltitle]", mydvd.GetOriginalTitle() ?? "");
                            url = url.Replace("+[dvd_upc]", mydvd.GetID() ?? "");
                            url = url.Replace("+[dvd_edition]", mydvd.GetEdition() ?? "");
                            // The production year is filled in as its integer digits.
                            url = url.Replace("+[dvd_produced]", mydvd.GetProductionYear().ToString());
                            if (url != "")
                            {
                                if (makerandom && listView1.Items.Count != 0)
                                {
                                    ix = rnd.Next(listView1.Items.Count - 1);
                                    AddUniqueItemToList(true, ix, url);
                                }
                                else
                                {
                                    AddUniqueItemToList(false, 0, url);
                                }
                            }
                        }
                    }
                }
                Application.DoEvents();
            }
            // Starts the first item only if any profiles were flagged and the list has an item;
            // when no links were added, listView1 may be empty here.
            if (myids.Length > 0 & listView1.Items.Count > 0)
            {
                listView1.Items[0].Selected = true;
                listView1_MouseDoubleClick(new object(), new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
            }
        }

        /// <summary>
        /// Requires a trailer URL and a successful DNS lookup of the service host. Then it stops
        /// the player, clears the list, adds the trailer as the only entry and plays row 0 like a
        /// double-click.
        /// </summary>
        internal void playTrailerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (FlixAux.NetflixTrailer == "")
            {
                return;
            }

            try
            {
                System.Net.IPHostEntry HostInfo = System.Net.Dns.GetHostEntry("www.netflix.com");
            }
            catch
            {
                MessageBox.Show("Netflix site not available.");
                return;
            }

            axWindowsMediaPlayer1.Ctlcontrols.stop();
            HideStopAllPlayersExcept(playertype.wmp);
            clearListToolStripMenuItem_Click(sender, e);
            AddUniqueItemToList(false, 0, FlixAux.NetflixTrailer);
            axWindowsMediaPlayer1.currentPlaylist.name = "Netflix Trailer";
            currentitem = 0;
            listView1.Items[currentitem].Selected = true;
            RebuildBrowser();
            listView1_MouseDoubleClick(new object(), new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
            AdjustSizes();
        }

        /// <summary>
        /// Requires an instant URL and a successful DNS lookup. The text after the last "/" of
        /// NetflixURL is the movie id, escaped into the viewer's argument; a URL ending in "/12345"
        /// gives 12345. The external program path is built from c.mcpath, and nothing starts when
        /// no "/" appears after the first character.
        /// </summary>
        internal void watchInstantlyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (FlixAux.InstantURL == "")
            {
                return;
            }
            System.Net.IPHostEntry HostInfo;
            try
            {
                HostInfo = System.Net.Dns.GetHostEntry("www.netflix.com");
            }
            catch
            {
                MessageBox.Show("Netflix site not available.");
                return;
            }
            int ix1 = FlixAux.NetflixURL.LastIndexOf("/");
            string movieid = FlixAux.NetflixURL.Substring(ix1 + 1);
            if (ix1 > 0)
            {
                Process nflxvwr = new Process();
                nflxvwr.StartInfo.Arguments = "http://movies.netflix.com/WiPlayer?movieid=" + Uri.EscapeDataString(movieid);
                nflxvwr.StartInfo.CreateNoWindow = true;
                nflxvwr.StartInfo.UseShellExecute = true;
                nflxvwr.StartInfo.FileName = c.mcpath + @"\nflxvwr32.exe";
                nflxvwr.Start();
            }
        }

        /// <summary>
        /// Adds the current title's URL as a normal entry and saves the list.
        /// </summary>
        internal void addURLToPlaylistToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (FlixAux.NetflixURL == "") return;
            if (makerandom && listView1.Items.Count != 0)
            {
                int ix = rnd.Next(listView1.Items.Count - 1);
                AddUniqueItemToList(true, ix, FlixAux.NetflixURL);
            }
            else
            {
                AddUniqueItemToList(false, 0, FlixAux.NetflixURL);
            }
            if (makerandom)
            {
                ReorganizePlaylist(false);
            }
            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            SavePlayList();
        }

        private void netflixToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ResetMenus();
        }

        /// <summary>
        /// Clears the list first, so the random-insert branch is never taken and the URL becomes
        /// row 0, which is then played.
        /// </summary>
        private void gotoMovieToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (FlixAux.NetflixURL == "") return;
            clearListToolStripMenuItem_Click(sender, e);
            if (makerandom && listView1.Items.Count != 0)
            {
                int ix = rnd.Next(listView1.Items.Count - 1);
                AddUniqueItemToList(true, ix, FlixAux.NetflixURL);
            }
            else
            {
                AddUniqueItemToList(false, 0, FlixAux.NetflixURL);
            }
            if (makerandom)
            {
                ReorganizePlaylist(false);
            }
            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            listView1.Items[0].Selected = true;
            listView1_MouseDoubleClick(new object(), new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
            AdjustSizes();
        }

        /// <summary>
        /// Same link harvest as the flagged-profile loader, over GetDisplayedProfileIDs(0). Here
        /// profile values go to Replace without a fallback; String.Replace with a null new value
        /// removes the placeholder, the same result as an empty string.
        /// </summary>
        private void loadFilteredProfileLinksToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Object[] myids = (Object[])LoadDVD.DVDProfilerAPI.GetDisplayedProfileIDs(0);
            IDVDInfo mydvd;
            string xml;
            XmlDataDocument doc;
            XmlNodeList elementList;
            foreach (string profid in myids)
            {
                LoadDVD.DVDProfilerAPI.DVDByProfileID(out mydvd, profid, -1, -1);
                xml = mydvd.GetXML(true);
                doc = new XmlDataDocument();
                doc.LoadXml(xml);
                elementList = doc.SelectNodes("/DVD/MyLinks/CustomLinks/UserLink");
                if (elementList != null)
                {
                    foreach (XmlNode node in elementList)
                    {
                        if (node.Attributes["URL"] != null)
                        {
                            string url = node.Attributes["URL"].Value;
                            for (int i = 0; i < badones.exts.GetLength(0); i++)
                            {
                                url = url.ToLower();
                                if (url.IndexOf(@"." + badones.exts[i].ToLower()) >= 0)
                                {
                                    url = "";
                                };
                            }
                            url = url.Replace("file://", "");
                            url = url.Replace("+[dvd_title]", mydvd.GetTitle());
                            url = url.Replace("+[dvd_originaltitle]", mydvd.GetOriginalTitle());
                            url = url.Replace("+[dvd_upc]", mydvd.GetID());
                            url = url.Replace("+[dvd_edition]", mydvd.GetEdition());
                            url = url.Replace("+[dvd_produced]", mydvd.GetProductionYear().ToString());
                            if (url != "")
                            {
                                if (makerandom && listView1.Items.Count != 0)
                                {
                                    ix = rnd.Next(listView1.Items.Count - 1);
                                    AddUniqueItemToList(true, ix, url);
                                }
                                else
                                {
                                    AddUniqueItemToList(false, 0, url);
                                }
                            }
                        }
                    }
                }
                Application.DoEvents();
            }
            if (myids.Length > 0 & listView1.Items.Count > 0)
            {
                listView1.Items[0].Selected = true;
                listView1_MouseDoubleClick(new object(), new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
            }
        }

        /// <summary>
        /// Gathers the top-level files of up to three trailer subfolders named after the profile
        /// id: as returned by GetProfileID, as formatted, and formatted with "-" removed. Any
        /// failure, including a missing displayed profile, shows the path message and adds nothing.
        /// </summary>
        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            TurnOffMenus();
            DirectoryInfo tp;
            ArrayList fileinfos = new ArrayList();
            FileInfo[] info;
            try
            {
                info = null;
                tp = new DirectoryInfo(substituteVars(config.trailerPark) + @"\" + LoadDVD.dvdid.GetProfileID());
                if (tp.Exists)
                {
                    info = tp.GetFiles("*.*",SearchOption.TopDirectoryOnly);
                    if (info != null) fileinfos.AddRange(info);
                }
                tp = new DirectoryInfo(substituteVars(config.trailerPark) + @"\" + LoadDVD.dvdid.GetFormattedProfileID());
                if (tp.Exists)
                {
                    info = tp.GetFiles("*.*", SearchOption.TopDirectoryOnly);
                    if (info != null) fileinfos.AddRange(info);
                }
                tp = new DirectoryInfo(substituteVars(config.trailerPark) + @"\" + LoadDVD.dvdid.GetFormattedProfileID().Replace("-",""));
                if (tp.Exists) 
                {
                    info = tp.GetFiles("*.*", SearchOption.TopDirectoryOnly);
                }
                if (info != null) fileinfos.AddRange(info);
            }
            catch
            {
                MessageBox.Show("Please make sure that the Trailer Path is set correctly in the Options Panel", "Trailer Path Not Found.");
                return;
            }
            int ix;
            foreach (FileInfo file in fileinfos)
            {
                if (makerandom && listView1.Items.Count != 0)
                {
                    ix = rnd.Next(listView1.Items.Count - 1);
                    AddUniqueItemToList(true, ix, file.FullName);
                }
                else
                {
                    AddUniqueItemToList(false, 0, file.FullName);
                }
            }
            if (makerandom)
            {
                ReorganizePlaylist(false);
            }

            listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            SavePlayList();
        }
        /// <summary>
        /// Decodes image bytes using their embedded colour management. Undecodable data gives a
        /// blank 16x16 bitmap instead of an exception. The stream stays open, as Image.FromStream
        /// needs it for the image's lifetime.
        /// </summary>
        public static Image BytesToImage(byte[] imageBytes)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream(imageBytes);
            Image bmp = null;
            try
            {
                bmp = Image.FromStream(ms, true);
            }
            catch
            { bmp = new Bitmap(16, 16); }
            return bmp;

        }
        private string FileNameFromCreditName(string FName, string MName, string LName, int BYear)
        {
            // Last, first and middle name joined by underscores; an empty middle name leaves a
            // trailing underscore. Example: "L", "F", "" and BYear 0 give "L_F_".
            string ret = string.Format(
                "{0}_{1}_{2}",
                LName, FName, MName);

            // Check whether there's a char unsuitable for filename
            bool HasIllegalChar = false;

            // Check each character for "valid-ness"
            System.Text.StringBuilder SB = new System.Text.StringBuilder("");
            foreach (char c in ret)
            {
                if ("<>:\"\\/|?*".Contains(c.ToString()))
                    HasIllegalChar = true;
                else
                    SB.Append(c);
            }

            // If it has at least one, add MiniHash version
            if (HasIllegalChar)
            {
                SB.Append(string.Format("_{0}", Math.Abs(MiniHashFromString(ret))));
                ret = SB.ToString();
            }

            // If we know the birthyear, stick it on
            if (BYear > 0)
                ret = string.Format("{0}_{1}", ret, BYear);

            // And we're done.
            return ret;
        }
        /// <summary>
        /// XORs the four big-endian 32-bit words of the MD5 of InStr's ASCII bytes. ASCII encoding
        /// turns non-ASCII characters into "?", so names that differ only in such characters hash
        /// alike. Example of one word: bytes 01 02 03 04 give 0x01020304.
        /// </summary>
        private static int MiniHashFromString(string InStr)
        {
            int ret = 0;
            int temp = 0;

            System.Security.Cryptography.HashAlgorithm MD5 =
                new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] HashBuffer = System.Text.Encoding.ASCII.GetBytes(InStr);
            byte[] HashResult = MD5.ComputeHash(HashBuffer);

            for (int ix = 0; ix < HashResult.Length; ix += 4)
            {
                temp =
                    (HashResult[ix] << 24) +
                    (HashResult[ix + 1] << 16) +
                    (HashResult[ix + 2] << 8) +
                    HashResult[ix + 3];
                ret ^= temp;
            }

            // We don't like zero value
            if (ret == 0) ret = 1;
            return ret;
        }

        /// <summary>
        /// True only when the host returns a byte array longer than one byte; any exception or
        /// other result counts as no image.
        /// </summary>
        private static bool IfImageExists(string fn, string mn, string ln, int by)
        {
            bool hasimage = false;
            try
            {
                Object retval = LoadDVD.DVDProfilerAPI.GetCrewHeadshot(fn, mn, ln, by);
                
                if (retval != null)  
                {
                    hasimage = (retval.GetType() == typeof(byte[]) && ((byte[])retval).Length > 1);
                }
            }
            catch
            {                
            }
            return hasimage;
        }


        /// <summary>
        /// Copy shows only when a row is selected; Paste always shows.
        /// </summary>
        private void contextMenuStrip2_Opening(object sender, CancelEventArgs e)
        {
            if (listView1.SelectedIndices.Count == 0)
            {
                copyToolStripMenuItem.Visible = false;
            }
            else
            {
                copyToolStripMenuItem.Visible = true;
            }

        }

        /// <summary>
        /// Copies the first selected row's text, as entered, to the clipboard.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(listView1.SelectedItems[0].Text);
        }

        /// <summary>
        /// Same as the File menu's clipboard paste.
        /// </summary>
        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            loadPathOrURLFromClipboardToolStripMenuItem_Click(sender, e);
        }
    }


}
