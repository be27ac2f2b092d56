using System;

namespace MelvoVan
{
    /// <summary>
    /// The Sony CX7000ES command set over TCP/IP, the twin of RS232Comm (job P18, [MCH] on a
    /// "cx7kip" device); a placeholder until that job lands.
    /// </summary>
    public class CISIP
    {
        internal byte changerDev;

        internal bool init_sony() { throw new NotImplementedException(); }
        internal bool send_NUMERIC_KEY_0() { throw new NotImplementedException(); }
        internal bool send_NUMERIC_KEY_1() { throw new NotImplementedException(); }
        internal bool send_NUMERIC_KEY_2() { throw new NotImplementedException(); }
        internal bool send_NUMERIC_KEY_4() { throw new NotImplementedException(); }
        internal bool send_NUMERIC_KEY_5() { throw new NotImplementedException(); }
        internal bool send_NUMERIC_KEY_6() { throw new NotImplementedException(); }
        internal bool send_NUMERIC_KEY_7() { throw new NotImplementedException(); }
        internal bool send_NUMERIC_KEY_8() { throw new NotImplementedException(); }
        internal bool send_NUMERIC_KEY_9() { throw new NotImplementedException(); }
        internal bool send_ONE_ALL_DISCS() { throw new NotImplementedException(); }
        internal bool send_ANGLE() { throw new NotImplementedException(); }
        internal bool send_AUDIO() { throw new NotImplementedException(); }
        internal bool send_CLEAR() { throw new NotImplementedException(); }
        internal bool send_CURSOR_DOWN() { throw new NotImplementedException(); }
        internal bool send_CURSOR_LEFT() { throw new NotImplementedException(); }
        internal bool send_CURSOR_RIGHT() { throw new NotImplementedException(); }
        internal bool send_CURSOR_UP() { throw new NotImplementedException(); }
        internal bool send_ENTER() { throw new NotImplementedException(); }
        internal bool send_DISK_PLUS() { throw new NotImplementedException(); }
        internal bool send_DISK_MINUS() { throw new NotImplementedException(); }
        internal bool send_NEXT() { throw new NotImplementedException(); }
        internal bool send_PREVIOUS() { throw new NotImplementedException(); }
        internal bool send_PAUSE() { throw new NotImplementedException(); }
        internal bool send_PLAY() { throw new NotImplementedException(); }
        internal bool send_STOP() { throw new NotImplementedException(); }
        internal bool send_RETURN() { throw new NotImplementedException(); }
        internal bool send_FWD_SCAN_SLOW() { throw new NotImplementedException(); }
        internal bool send_REV_SCAN_SLOW() { throw new NotImplementedException(); }
        internal bool send_SUBTITLE() { throw new NotImplementedException(); }
        internal bool send_TEST() { throw new NotImplementedException(); }
        internal bool send_TOP_MENU() { throw new NotImplementedException(); }
        internal bool send_FOLDER() { throw new NotImplementedException(); }
        internal bool send_Generic(byte cmd) { throw new NotImplementedException(); }
        internal bool send_OPEN_SET(int value) { throw new NotImplementedException(); }
        internal bool send_POWER_SET(int value) { throw new NotImplementedException(); }
        internal bool send_DISC_DIRECT_SET(int disc, int track, int chapter, byte control) { throw new NotImplementedException(); }
    }
}
