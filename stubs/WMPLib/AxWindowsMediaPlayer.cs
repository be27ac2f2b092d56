// Stand-in for AxWMPLib.AxWindowsMediaPlayer, the Windows Media Player ActiveX control (a renderer):
// a plain Control, since an AxHost cannot be created under Mono. It keeps the current playlist and
// item, raises PlayStateChange with Windows Media Player's state numbers and CurrentItemChange as
// its controls are used, and MouseDownEvent on mouse clicks. It plays nothing: it shows the current
// item's URL as its text, so that a try can see what plays.
namespace AxWMPLib
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using WMPLib;

    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);
    public delegate void _WMPOCXEvents_CurrentItemChangeEventHandler(object sender, _WMPOCXEvents_CurrentItemChangeEvent e);
    public delegate void _WMPOCXEvents_MouseDownEventHandler(object sender, _WMPOCXEvents_MouseDownEvent e);
    public delegate void _WMPOCXEvents_MediaErrorEventHandler(object sender, _WMPOCXEvents_MediaErrorEvent e);

    public class _WMPOCXEvents_PlayStateChangeEvent
    {
        public int newState;

        public _WMPOCXEvents_PlayStateChangeEvent(int newState) { this.newState = newState; }
    }

    public class _WMPOCXEvents_MouseDownEvent
    {
        public int fX;
        public int fY;

        public _WMPOCXEvents_MouseDownEvent(int fX, int fY) { this.fX = fX; this.fY = fY; }
    }

    public class _WMPOCXEvents_CurrentItemChangeEvent { }

    public class _WMPOCXEvents_MediaErrorEvent { }

    public class _WMPOCXEvents_CurrentPlaylistChangeEvent { }

    public class AxWindowsMediaPlayer : Control, ISupportInitialize
    {
        // Windows Media Player's play states (wmpps*).
        internal const int Stopped = 1, Playing = 3, Transitioning = 9;

        private readonly PlayerControls controls;
        private IWMPPlaylist playlist = new WMPPlaylist("");
        internal IWMPMedia item;
        internal int state;

        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;
        public event _WMPOCXEvents_CurrentItemChangeEventHandler CurrentItemChange;
        public event _WMPOCXEvents_MouseDownEventHandler MouseDownEvent;
        // Nothing is opened, so no media error is ever raised.
        public event _WMPOCXEvents_MediaErrorEventHandler MediaError { add { } remove { } }

        public AxWindowsMediaPlayer()
        {
            controls = new PlayerControls(this);
            BackColor = Color.Black;
            ForeColor = Color.White;
        }

        /// <summary>
        /// The control's saved state from the designer's resources; kept, as nothing here reads it.
        /// </summary>
        public AxHost.State OcxState { get; set; }

        public void BeginInit() { }

        public void EndInit() { }

        public IWMPControls Ctlcontrols { get { return controls; } }

        public bool enableContextMenu { get; set; }

        public IWMPMedia newMedia(string bstrURL) { return new WMPMedia(bstrURL); }

        /// <summary>
        /// A new empty playlist; the plug-in passes no playlist file to load.
        /// </summary>
        public IWMPPlaylist newPlaylist(string bstrName, string bstrURL) { return new WMPPlaylist(bstrName); }

        public IWMPPlaylist currentPlaylist
        {
            get { return playlist; }
            set
            {
                playlist = value;
                SetItem(value.count > 0 ? value[0] : null);
            }
        }

        public IWMPMedia currentMedia
        {
            get { return item; }
            set { SetItem(value); }
        }

        /// <summary>
        /// Setting a URL makes it the only item of a new current playlist and plays it; "" closes the
        /// current item.
        /// </summary>
        public string URL
        {
            get { return item == null ? "" : item.sourceURL; }
            set
            {
                controls.stop();
                currentPlaylist = newPlaylist("", "");
                if (value == "") return;
                playlist.appendItem(newMedia(value));
                controls.playItem(playlist[0]);
            }
        }

        internal void SetItem(IWMPMedia media)
        {
            if (media == item) return;
            item = media;
            Text = media == null ? "" : media.sourceURL;
            Invalidate();
            if (media != null && CurrentItemChange != null) CurrentItemChange(this, new _WMPOCXEvents_CurrentItemChangeEvent());
        }

        internal void SetState(int newState)
        {
            if (newState == state) return;
            state = newState;
            if (PlayStateChange != null) PlayStateChange(this, new _WMPOCXEvents_PlayStateChangeEvent(newState));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (MouseDownEvent != null) MouseDownEvent(this, new _WMPOCXEvents_MouseDownEvent(e.X, e.Y));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }

        /// <summary>
        /// The player's controls: play and the item moves go through Transitioning to Playing, stop
        /// to Stopped; next and previous move within the current playlist.
        /// </summary>
        private class PlayerControls : IWMPControls
        {
            private readonly AxWindowsMediaPlayer player;

            internal PlayerControls(AxWindowsMediaPlayer player) { this.player = player; }

            public void play()
            {
                if (player.item == null && player.playlist.count > 0) player.SetItem(player.playlist[0]);
                if (player.item == null) return;
                player.SetState(Transitioning);
                player.SetState(Playing);
            }

            public void stop()
            {
                if (player.item != null) player.SetState(Stopped);
            }

            public void next() { Move(1); }

            public void previous() { Move(-1); }

            public IWMPMedia currentItem
            {
                get { return player.item; }
                set { player.SetItem(value); }
            }

            public void playItem(IWMPMedia pIWMPMedia)
            {
                player.SetItem(pIWMPMedia);
                player.SetState(Transitioning);
                play();
            }

            private void Move(int by)
            {
                int i = -1;
                for (int n = 0; n < player.playlist.count; n++)
                    if (ReferenceEquals(player.playlist[n], player.item)) i = n;
                i += by;
                if (i >= 0 && i < player.playlist.count) playItem(player.playlist[i]);
            }
        }
    }
}
