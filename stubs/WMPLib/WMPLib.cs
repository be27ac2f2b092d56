// Stand-in for WMPLib, the Windows Media Player interop: the media and the playlist behind the
// plug-in's IWMPControls and IWMPPlaylist. Nothing is decoded or played; AxWindowsMediaPlayer.cs
// keeps the play state.
namespace WMPLib
{
    using System.Collections.Generic;

    public interface IWMPMedia
    {
        string sourceURL { get; }

        string getItemInfo(string bstrItemName);

        void setItemInfo(string bstrItemName, string bstrVal);
    }

    /// <summary>
    /// A media item: its URL, and item info stored under any name ("" for a name never set).
    /// </summary>
    internal class WMPMedia : IWMPMedia
    {
        private readonly Dictionary<string, string> info = new Dictionary<string, string>();

        internal WMPMedia(string url) { sourceURL = url; }

        public string sourceURL { get; }

        public string getItemInfo(string bstrItemName)
        {
            string value;
            return info.TryGetValue(bstrItemName, out value) ? value : "";
        }

        public void setItemInfo(string bstrItemName, string bstrVal) { info[bstrItemName] = bstrVal; }
    }

    internal class WMPPlaylist : IWMPPlaylist
    {
        internal readonly List<IWMPMedia> items = new List<IWMPMedia>();

        internal WMPPlaylist(string name) { this.name = name; }

        public int count { get { return items.Count; } }

        public string name { get; set; }

        public IWMPMedia this[int lIndex] { get { return items[lIndex]; } }

        public string getItemInfo(string bstrName) { return bstrName == "Name" ? name : ""; }

        public void clear() { items.Clear(); }

        public void insertItem(int lIndex, IWMPMedia pIWMPMedia) { items.Insert(lIndex, pIWMPMedia); }

        public void appendItem(IWMPMedia pIWMPMedia) { items.Add(pIWMPMedia); }

        public void removeItem(IWMPMedia pIWMPMedia)
        {
            int i = items.FindIndex(m => ReferenceEquals(m, pIWMPMedia));
            if (i >= 0) items.RemoveAt(i);
        }
    }
}
