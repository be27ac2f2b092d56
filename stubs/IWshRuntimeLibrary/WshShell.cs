// Stand-in for IWshRuntimeLibrary (the Windows Script Host object model): WshShell.CreateShortcut
// opens an Internet shortcut (.url, an INI file) or a shell link (.lnk, the binary shell link
// format) and reads its target. A shortcut file that does not exist has an empty target.
namespace IWshRuntimeLibrary
{
    using System;
    using System.IO;
    using System.Text;

    public interface IWshShortcut
    {
        string TargetPath { get; }
    }

    public interface IWshURLShortcut
    {
        string TargetPath { get; }
    }

    public class WshShell
    {
        /// <summary>
        /// An IWshURLShortcut for a .url path, else an IWshShortcut.
        /// </summary>
        public object CreateShortcut(string PathLink)
        {
            if (PathLink.EndsWith(".url", StringComparison.OrdinalIgnoreCase)) return new UrlShortcut(PathLink);
            return new LinkShortcut(PathLink);
        }
    }

    internal class UrlShortcut : IWshURLShortcut
    {
        internal UrlShortcut(string path)
        {
            TargetPath = "";
            if (!File.Exists(path)) return;
            bool section = false;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[")) section = line.Equals("[InternetShortcut]", StringComparison.OrdinalIgnoreCase);
                else if (section && line.StartsWith("URL=", StringComparison.OrdinalIgnoreCase))
                {
                    TargetPath = line.Substring(4);
                    return;
                }
            }
        }

        public string TargetPath { get; }
    }

    /// <summary>
    /// Reads the target from the link's LinkInfo: the local base path, or the network share name,
    /// followed by the common path suffix. A link without LinkInfo has an empty target.
    /// </summary>
    internal class LinkShortcut : IWshShortcut
    {
        private const int HeaderSize = 0x4C, HasLinkTargetIDList = 0x1, HasLinkInfo = 0x2, ForceNoLinkInfo = 0x100;
        private const int VolumeIDAndLocalBasePath = 0x1, CommonNetworkRelativeLinkAndPathSuffix = 0x2;

        internal LinkShortcut(string path)
        {
            TargetPath = "";
            if (!File.Exists(path)) return;
            byte[] b = File.ReadAllBytes(path);
            if (b.Length < HeaderSize || BitConverter.ToInt32(b, 0) != HeaderSize) return;
            int flags = BitConverter.ToInt32(b, 0x14);
            int info = HeaderSize;
            if ((flags & HasLinkTargetIDList) != 0) info += 2 + BitConverter.ToUInt16(b, info);
            if ((flags & HasLinkInfo) == 0 || (flags & ForceNoLinkInfo) != 0) return;
            int headerSize = BitConverter.ToInt32(b, info + 4);
            int infoFlags = BitConverter.ToInt32(b, info + 8);
            bool unicode = headerSize >= 0x24;
            string suffix = unicode ? Wide(b, info + BitConverter.ToInt32(b, info + 0x20))
                                    : Narrow(b, info + BitConverter.ToInt32(b, info + 0x18));
            if ((infoFlags & VolumeIDAndLocalBasePath) != 0)
            {
                TargetPath = (unicode ? Wide(b, info + BitConverter.ToInt32(b, info + 0x1C))
                                      : Narrow(b, info + BitConverter.ToInt32(b, info + 0x10))) + suffix;
            }
            else if ((infoFlags & CommonNetworkRelativeLinkAndPathSuffix) != 0)
            {
                int link = info + BitConverter.ToInt32(b, info + 0x14);
                int netName = BitConverter.ToInt32(b, link + 8);
                string share = netName > 0x14 ? Wide(b, link + BitConverter.ToInt32(b, link + 0x14)) : Narrow(b, link + netName);
                TargetPath = suffix == "" ? share : share + "\\" + suffix;
            }
        }

        public string TargetPath { get; }

        private static string Narrow(byte[] b, int start)
        {
            int end = Array.IndexOf(b, (byte)0, start);
            return Encoding.Default.GetString(b, start, end - start);
        }

        private static string Wide(byte[] b, int start)
        {
            int end = start;
            while (b[end] != 0 || b[end + 1] != 0) end += 2;
            return Encoding.Unicode.GetString(b, start, end - start);
        }
    }
}
