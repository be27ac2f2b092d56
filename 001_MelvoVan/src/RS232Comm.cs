/*
 * Builds framed command packets, sends them to a changer over a serial port and waits briefly for
 * an acknowledgment byte. init_sony copies the static port settings into the instance's SerialPort
 * and opens it. Each send method then fills a byte array with a leading 0x02, a length, the
 * address in changerDev, a command code and any parameters, and hands it to simple_send_ack. That
 * helper writes the checksum into the last slot, writes the frame and polls for a reply. The port
 * stays open between sends, so close_sony must follow.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace MelvoVan
{
    public class RS232Comm
    {
        /// <summary>
        /// Command codes placed at index 3 of each frame; the shown code only reads these
        /// per-instance values and never changes them.
        /// </summary>
        byte NUMERIC_KEY_0 = 0x00;
        byte NUMERIC_KEY_1 = 0x01;
        byte NUMERIC_KEY_2 = 0x02;
        byte NUMERIC_KEY_3 = 0x03;
        byte NUMERIC_KEY_4 = 0x04;
        byte NUMERIC_KEY_5 = 0x05;
        byte NUMERIC_KEY_6 = 0x06;
        byte NUMERIC_KEY_7 = 0x07;
        byte NUMERIC_KEY_8 = 0x08;
        byte NUMERIC_KEY_9 = 0x09;
        byte DISK_PLUS = 0x0A;
        byte DISK_MINUS = 0x0B;
        byte FOLDER = 0x0C; 
        byte AUDIO = 0x0D;
        byte SUBTITLE = 0x0E;
        byte ANGLE = 0x0F;
        byte PREVIOUS = 0x10;
        byte NEXT = 0x11;
        byte PLAY = 0x12;
        byte PAUSE = 0x13;
        byte STOP = 0x14;
        byte CURSOR_UP = 0x15;
        byte CURSOR_LEFT = 0x16;
        byte ENTER = 0x17; 
        byte CURSOR_RIGHT = 0x18;
        byte CURSOR_DOWN = 0x19;
        byte TOP_MENU = 0x1A;
        byte MENU = 0x1B;
        byte RETURN = 0x1C;
        byte TIME_TEXT = 0x1D;
        byte ONE_ALL_DISCS = 0x1E;
        byte REV_SCAN_SLOW = 0x20;
        byte FWD_SCAN_SLOW = 0x21;
        byte CLEAR = 0x22;
        /// <summary>
        /// The codes from here on take parameters and are sent in longer frames whose second byte
        /// is 0x03 or 0x09.
        /// </summary>
        byte SETUP_LOCK_SET = 0x44;
        byte DISC_DIRECT_SET = 0x4A;
        byte POWER_SET= 0x60;
        byte BROADCAST_MODE_SET = 0x62;

        /// <summary>
        /// Each instance has one port object: init_sony configures and opens it, close_sony closes
        /// it, and every send writes to it.
        /// </summary>
        internal SerialPort m_CommPort = new SerialPort();

        /// <summary>
        /// The settings are copied into the port before it opens, so changing the statics after
        /// this call does not alter the already opened port.
        /// </summary>
        internal bool init_sony()
        {
            m_CommPort.PortName = portname;
            m_CommPort.BaudRate = baudrate;
            m_CommPort.Parity = parity;
            m_CommPort.DataBits = databits;
            m_CommPort.StopBits = stopbits;

            try
            {
                // Any exception from Open, such as a missing or busy port, becomes a false return.
                m_CommPort.Open();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        internal void close_sony()
        {
            // Closing releases the port that Open acquired for this process.
            m_CommPort.Close();
        }

        /// <summary>
        /// Two address values; changerDev holds the one placed at index 2 of every frame.
        /// </summary>
        internal static byte devCX777 = 0xD0;
        internal static byte devCX7000 = 0x80;

        /// <summary>
        /// Defaults for the port; Program overwrites all five of them before it calls init_sony.
        /// </summary>
        internal static string portname = "COM1:";
        internal static StopBits stopbits = StopBits.One;
        internal static Parity parity = Parity.None;
        internal static int baudrate = 9600;
        internal static int databits = 8;

        /// <summary>
        /// This value is shared by all instances and read each time a frame is built, so setting it
        /// before a send changes the address of that frame.
        /// </summary>
        internal static byte changerDev = devCX7000;

        /// <summary>
        /// buf[1] holds N, the number of bytes from the address through the last parameter. buf[1]
        /// through buf[N+1] are summed, and the checksum goes in buf[N+2], which must be the last
        /// byte. Callers must therefore size the array as N+3 with a trailing placeholder. The
        /// method returns true only if a reply arrives and starts with 0xfd.
        /// </summary>
        internal bool simple_send_ack (byte[] buf)
        {
            int chk = 0;
            bool retVal = false;

            for (int i=0; i < buf[1] + 1; i++)
            {
                chk += buf[1 + i];
            }

            // Negating the sum makes the low byte of the whole sum, checksum included, come to
            // zero. For example, NUMERIC_KEY_1 with changerDev 0x80 sums 2 + 0x80 + 1 = 131; -131
            // cast to byte is 125 (0x7D), and 131 + 125 = 256.
            chk = -chk;

            // The cast keeps only the low 8 bits of the negative int.
            buf [buf[1] + 2] = (byte) chk;

            m_CommPort.Write(buf, 0, buf.Length);

            // Polls up to ten times at 100 ms intervals, so the wait for a reply lasts about one
            // second at most.
            for (int i=0; i < 10; i++)
            {
                Thread.Sleep(100);
                if (m_CommPort.BytesToRead > 0)
                {
                    // Reads everything buffered at that moment, but only the first byte is
                    // checked.
                    byte[] resp = new byte[m_CommPort.BytesToRead];
                    m_CommPort.Read(resp, 0, resp.Length);
                    // Any other first byte ends the wait with false, and receiving no reply in
                    // time also leaves false.
                    if (resp[0] == 0xfd)
                        retVal = true;

                    break;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Each parameterless command below uses the same five-byte frame with length 2 and differs
        /// only in the code at index 3. The trailing 0x00 is the slot that simple_send_ack
        /// overwrites with the checksum.
        /// </summary>
        internal bool send_NUMERIC_KEY_0 ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, NUMERIC_KEY_0, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_NUMERIC_KEY_1 ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, NUMERIC_KEY_1, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_NUMERIC_KEY_2 ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, NUMERIC_KEY_2, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_NUMERIC_KEY_3 ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, NUMERIC_KEY_3, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_NUMERIC_KEY_4 ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, NUMERIC_KEY_4, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_NUMERIC_KEY_5 ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, NUMERIC_KEY_5, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_NUMERIC_KEY_6 ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, NUMERIC_KEY_6, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_NUMERIC_KEY_7 ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, NUMERIC_KEY_7, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_NUMERIC_KEY_8 ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, NUMERIC_KEY_8, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_NUMERIC_KEY_9 ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, NUMERIC_KEY_9, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_DISK_PLUS ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, DISK_PLUS, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_DISK_MINUS ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, DISK_MINUS, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_FOLDER ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, FOLDER, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_AUDIO ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, AUDIO, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_SUBTITLE ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, SUBTITLE, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_ANGLE ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, ANGLE, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_PREVIOUS ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, PREVIOUS, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_NEXT ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, NEXT, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_PLAY ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, PLAY, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_PAUSE ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, PAUSE, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_STOP ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, STOP, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_CURSOR_UP ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, CURSOR_UP, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_CURSOR_LEFT ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, CURSOR_LEFT, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_ENTER ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, ENTER, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_CURSOR_RIGHT ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, CURSOR_RIGHT, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_CURSOR_DOWN ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, CURSOR_DOWN, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_TOP_MENU ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, TOP_MENU, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_MENU ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, MENU, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_RETURN ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, RETURN, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_TIME_TEXT ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, TIME_TEXT, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_ONE_ALL_DISCS ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, ONE_ALL_DISCS, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_REV_SCAN_SLOW ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, REV_SCAN_SLOW, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_FWD_SCAN_SLOW ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, FWD_SCAN_SLOW, 0x00};
            return simple_send_ack(cmd);
        }
        internal bool send_CLEAR ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, CLEAR, 0x00};
            return simple_send_ack(cmd);
        }
        /// <summary>
        /// Same frame shape as the others, but the code is the literal 0x3F rather than a field.
        /// </summary>
        internal bool send_TEST ()
        {
            byte[] cmd = { 0x02, 0x02, changerDev, 0x3F , 0x00};
            return simple_send_ack(cmd);
        }

        /// <summary>
        /// Only bit 0 of value is sent, so 2 becomes 0 and 3 becomes 1. The frame grows to six
        /// bytes, with length 3.
        /// </summary>
        internal bool send_SETUP_LOCK_SET (byte value)
        {
            value = (byte)(value & 1);
            byte[] cmd = {0x02, 0x03, changerDev, SETUP_LOCK_SET, value, 0x00};
            return simple_send_ack(cmd);
        }
        /// <summary>
        /// Same six-byte shape as send_SETUP_LOCK_SET, and value is masked to its lowest bit, so
        /// any odd int sends 1.
        /// </summary>
        internal bool send_POWER_SET (int value)
        {
            byte[] cmd = {0x02, 0x03, changerDev, POWER_SET, (byte)(value & 1), 0x00};
            return simple_send_ack(cmd);
        }

        /// <summary>
        /// Converts up to four decimal digits into packed BCD, one digit per 4-bit nibble. For
        /// example, 234 gives thousands 0, then hundreds 2 adds 512, tens 3 adds 48 and units 4
        /// adds 4, for 564 = 0x0234.
        /// </summary>
        int bcd (int value)
        {
            int retVal=0;
            int tmp;
            
            // Values above 9999 are reduced by 9999 until they fit in four digits; for example
            // 10005 becomes 6.
            while (value > 9999)
                value -= 9999;
            
            tmp = value / 1000;
            value = value - (tmp * 1000);
            retVal += (4096 * tmp);
            tmp = value / 100;
            value = value - (tmp * 100);
            retVal += (256 * tmp);
            tmp = value / 10;
            value = value - (tmp * 10);
            retVal += (16 * tmp);
            retVal += value;

            return retVal;
        }
        /// <summary>
        /// Builds a twelve-byte frame with length 9. Disc, track and chapter each go in as two BCD
        /// bytes, high byte first, followed by the play flag masked to bit 0. For example, disc
        /// 234, track 0, chapter 0 and control 1 give the parameter bytes 0x02 0x34 0x00 0x00 0x00
        /// 0x00 0x01.
        /// </summary>
        internal bool send_DISC_DIRECT_SET (int disc, int track, int chapter, byte control)
        {
            int tbcd = bcd(track);
            int dbcd = bcd(disc);
            int chapbcd = bcd (chapter);
            // Shifting by 8 and masking with 0xff splits each BCD value into its upper two digits
            // and its lower two digits.
            byte[] cmd = {0x02, 0x09, changerDev, DISC_DIRECT_SET, (byte)((dbcd >> 8) & 0xff), (byte) (dbcd & 0xff), (byte) ((tbcd >> 8) & 0xff), (byte)(tbcd & 0xff),
                          (byte)((chapbcd >> 8) & 0xff), (byte)(chapbcd & 0xff), (byte) (control & 1), 0x00};
            return simple_send_ack(cmd);
        }
    }
}
