using System;
using Valsafen.DVDProfilerPlugin;

namespace LoadDVD
{
    public partial class LoadDVD : IDVDProfilerPlugin, IDVDProfilerPluginInfo
    {
        /// <summary>
        /// One wait object per changer model and unit, used between the IR keys sent to it.
        /// </summary>
        internal ChangerDelay CX995V1 = new ChangerDelay(), CX995V2 = new ChangerDelay(), CX995V3 = new ChangerDelay();
        internal ChangerDelay CX777ES1 = new ChangerDelay(), CX777ES2 = new ChangerDelay(), CX777ES3 = new ChangerDelay();
        internal ChangerDelay CX960BDP1 = new ChangerDelay(), CX960BDP2 = new ChangerDelay(), CX960BDP3 = new ChangerDelay();

        // Placeholders until playing files (P4) and changers (P8) land.
        internal string PlayMedia(string filepath) { throw new NotImplementedException(); }
        internal int PlayDigit(int digit, int chgr) { throw new NotImplementedException(); }
        internal int PlayCX850DDisc(int slot) { throw new NotImplementedException(); }
        internal int PlayCX860Disc(int slot) { throw new NotImplementedException(); }
        internal int PlayCX875PDisc(int slot, int chgr) { throw new NotImplementedException(); }
    }
}
