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
        internal ChangerDelay CX850D = new ChangerDelay(), CX860 = new ChangerDelay();
        internal ChangerDelay CX875P1 = new ChangerDelay(), CX875P2 = new ChangerDelay(), CX875P3 = new ChangerDelay();

        /// <summary>
        /// Plays a path for the disc in this.disc: in the hosted player when it is on (Pro), else
        /// with its default program, through the "open" verb and then "play". Returns "" when it
        /// plays, else the error text; a path that is given and can't be played is also notified.
        /// </summary>
        internal string PlayMedia(string filepath)
        {
            string errmsg = "";
            try
            {
                // The player branch of PlayFromFileDOld: it never reaches PlayMedia again.
                if (config.UsePlayer & ProVersion) PlayFromFileDOld(filepath, disc);
                else if (filepath == "")
                {
                    // Refused quietly: the automation paths hand on "" when their codes hold no path.
                    errmsg = "Filepath is empty.";
                }
                else
                {
                    Methods.OpenFile(filepath.Trim(), "open", "", 1, 1, ref errmsg);
                    if (errmsg != "")
                    {
                        errmsg = "";
                        Methods.OpenFile(filepath.Trim(), "play", "", 1, 1, ref errmsg);
                    }
                    if (errmsg != "") DVDProfilerAPI.ShowNotification(filepath, "Error Playing File.");
                }
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("Error playing file: check your configuration");
            }
            return errmsg;
        }

        /// <summary>
        /// The Sony SIRC extended byte of each PlayDigit code set: 1 to 3 the CX995V changers 1 to 3,
        /// 4 the CX850D, 5 the CX860, 6 to 8 the CX875P changers 1 to 3, 9 to 11 the CX777ES changers
        /// 1 to 3. The CX995V and CX777ES keys carry 0x49, 0x22 and 0xFA for changers 1 to 3; the
        /// other models have no codes of their own and take those of the same changer number.
        /// </summary>
        static readonly int[] codeSetExtended = { 0, 0x49, 0x22, 0xFA, 0x49, 0x49, 0x49, 0x22, 0xFA, 0x49, 0x22, 0xFA };

        /// <summary>
        /// One Sony SIRC-20 key as a Pronto code, written as the changer keys in LoadDVDPlugin.cs: a
        /// start burst, then 7 command bits, 5 device bits (26) and 8 extended bits, least
        /// significant first, each a 0018 space and a mark, 0030 for a 1 and 0018 for a 0; the last
        /// space fills the 45 ms frame.
        /// </summary>
        static string SircKey(int command, int extended)
        {
            int bits = command | 26 << 7 | extended << 12, used = 0x60;
            string code = "0000 0067 0000 0015 0060";
            for (int i = 0; i < 20; i++)
            {
                int mark = (bits >> i & 1) == 1 ? 0x30 : 0x18;
                code += " 0018 " + mark.ToString("X4");
                used += 0x18 + mark;
            }
            return code + " " + (0x718 - used).ToString("X4");
        }

        /// <summary>
        /// Sends the key of one digit, 0 to 9, with the codes of code set chgr (codeSetExtended).
        /// Sony numbers the keys 1 to 9 as commands 0 to 8, and the key 0 as command 9. Returns below
        /// 0 on a bad digit or code set, or when the send fails.
        /// </summary>
        internal int PlayDigit(int digit, int chgr)
        {
            if (digit < 0 || digit > 9 || chgr < 1 || chgr >= codeSetExtended.Length)
                return -1;
            return PlayKey(SircKey(digit == 0 ? 9 : digit - 1, codeSetExtended[chgr]));
        }

        internal int PlayCX850DDisc(int slot)
        {
            return PlaySircChanger(slot, 4, CX850D);
        }

        internal int PlayCX860Disc(int slot)
        {
            return PlaySircChanger(slot, 5, CX860);
        }

        internal int PlayCX875PDisc(int slot, int chgr)
        {
            if (chgr < 1 || chgr > 3)
                return -1;
            return PlaySircChanger(slot, 5 + chgr, chgr == 1 ? CX875P1 : chgr == 2 ? CX875P2 : CX875P3);
        }

        /// <summary>
        /// Loads and starts disc slot, 1 to 300, on the changer of code set codeSet with the key
        /// series of PlayCX995VDisc: power; unless AssumeOn, disc and a 20 s pause; disc rev and 6 s;
        /// d and i; the three digits of slot, leading zeros included; play, 45 s, then a and b.
        /// Returns 0 once all are sent, -1 on a bad slot or as soon as a send fails.
        /// </summary>
        int PlaySircChanger(int slot, int codeSet, ChangerDelay wait)
        {
            if (slot > 300 | slot < 1)
                return -1;
            int extended = codeSetExtended[codeSet];
            if (PlayKey(SircKey(57, extended)) < 0) return -1;  // power
            wait.delay(500);
            if (!config.AssumeOn)
            {
                if (PlayKey(SircKey(46, extended)) < 0) return -1;  // disc
                wait.delay(20000);
            }
            if (PlayKey(SircKey(56, extended)) < 0) return -1;  // disc rev
            wait.delay(6000);
            foreach (int command in new[] { 84, 124 })  // d, i
            {
                if (PlayKey(SircKey(command, extended)) < 0) return -1;
                wait.delay(500);
            }
            foreach (int digit in new[] { slot / 100, slot / 10 % 10, slot % 10 })
            {
                if (PlayDigit(digit, codeSet) < 0) return -1;
                wait.delay(500);
            }
            if (PlayKey(SircKey(11, extended)) < 0) return -1;  // play
            wait.delay(45000);
            for (int i = 0; i < 2; i++)  // a, b
            {
                if (PlayKey(SircKey(84, extended)) < 0) return -1;
                wait.delay(500);
            }
            return 0;
        }
    }
}
