/*
 * Controls a disc changer over a serial port by building short command frames. Each frame holds
 * 0x02, a count byte, the device byte from changerDev, a command byte, any parameters, and a final
 * checksum slot. simple_send_ack or simple_return_data fills that slot and sends the frame. Every
 * send opens a new SerialPort from the port fields and disposes it afterwards, so a changed
 * setting applies to the next call. Commands return whether they were acknowledged, requests
 * return the reply as ASCII text, and numbers are packed into two BCD bytes by bcd.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace MelvoVan
{
    public class RS232Comm
    {

        internal byte devCX777 = (byte)0xD0;
        internal byte devCX7000BD1 = (byte)0x80;
        internal byte devCX7000BD2 = (byte)0x81;
        internal byte devCX7000BD3 = (byte)0x82;

        /// <summary>
        /// Settings copied into each new SerialPort; DtrEnable and RtsEnable are applied only by
        /// simple_return_data.
        /// </summary>
        internal string portname = "COM1";
        internal StopBits stopbits = StopBits.One;
        internal Parity parity = Parity.None;
        internal int baudrate = 9600;
        internal int databits = 8;
        internal Boolean DtrEnable = true;
        internal Boolean RtsEnable = true;
        /// <summary>
        /// Device byte written at index 2 of every frame; its default equals devCX777.
        /// </summary>
        internal byte changerDev = 0xD0;
        internal byte Datatype_GraceNote_DiscID = 0x01;
        internal byte DataType_AACS_DiscID = 0x02;
        internal byte Datatype_Album_Title = 0x00;
        internal byte DataType_Track_Name = 0x01;
        internal byte Datatype_Album_Genre = 0x02;
        internal byte DataType_Title_Genre = 0x03;
        internal byte Title = 0x00;
        internal byte Track = 0x01;


        /// <summary>
        /// Key codes that the send_NUMERIC_KEY_ methods put at index 3 of a count-2 frame.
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

        /// <summary>
        /// Command codes, each placed at index 3 of a frame right after the device byte by its
        /// matching send_ method.
        /// </summary>
        byte DISK_PLUS = 0x0a;
        byte DISK_MINUS = 0x0b;
        byte FOLDER = 0x0c;
        byte AUDIO = 0x0d;
        byte SUBTITLE = 0x0e;
        byte ANGLE = 0x0f;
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
        byte TOP_MENU = 0x1a;
        byte MENU = 0x1b;
        byte RETURN = 0x1c;
        byte TIME_TEXT = 0x1d;
        byte ONE_ALL_DISCS = 0x1e;
        byte REV_SCAN_SLOW = 0x20;
        byte FWD_SCAN_SLOW = 0x21;
        byte CLEAR = 0x22;
        byte SETUP_LOCK_SET = 0x44;
        byte DISC_DIRECT_SET = 0x4a;
        byte OPEN_SET = 0x50;
        byte POWER_SET = 0x60;
        byte BROADCAST_MODE_SET = 0x62;
        byte DISC_DATA_REQ = 0x8a;
        byte TOC_DATA_REQ = 0x8b;
        byte DISC_ID_DATA_REQ = 0x8e;
        byte DISC_EXIST_BIT_REQ = 0x8c;
        byte DISC_INFORMATION_REQ = 0x8d;
        byte STATUS_DATA_REQ = 0x82;
        byte MODEL_NAME_REQ = 0xA0;

        uint GENERIC_READ = 0x80;
        uint GENERIC_WRITE = 0x40;
        IntPtr serialport = IntPtr.Zero;

        /// <summary>
        /// Win32 CreateFile with the path marshalled as an ANSI string.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr CreateFile([MarshalAs(UnmanagedType.LPStr)] string strName, uint nAccess, uint nShareMode, IntPtr lpSecurity,
                            uint nCreationFlags, uint nAttributes, IntPtr lpTemplate);


        /// <summary>
        /// CDRomInfo.GetCDInfoOld releases the drive handle it opens through this import.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int CloseHandle(IntPtr hFile);

        /// <summary>
        /// Only checks that the configured port can be opened: the using block closes and disposes
        /// it on exit, so true leaves nothing open. Any exception, such as a missing or busy port,
        /// gives false.
        /// </summary>
        internal virtual Boolean init_sony()
        {

            Boolean retVal = false;
            // ### SERIAL ###
            // Declare Serial Port Object
            using (SerialPort sp = new SerialPort())
            {
                sp.WriteTimeout = 250;

                //  COM1 with the following parameters
                sp.PortName = portname;
                sp.BaudRate = baudrate;
                sp.Parity = parity;
                sp.DataBits = databits;
                sp.StopBits = stopbits;
                sp.Encoding = Encoding.ASCII;
                sp.Handshake = Handshake.None;

                //Try/Catch around Open sp.Open method
                try
                {
                    // A newly created SerialPort is never open, so Open is always attempted here.
                    if (!sp.IsOpen) 
                        sp.Open();  /* Open the serial interface */
                    retVal = true;
                }
                catch (Exception)
                {
                    retVal = false;
                }
                
            }
            return retVal;
        }



        /// <summary>
        /// Sends one frame and waits for one reply. The caller's array is changed in place because
        /// the checksum is written into it. Returns true only when the first byte of the first data
        /// received is 0xfd. Any other reply, no reply within about a second, or an exception while
        /// opening or writing gives false.
        /// </summary>
        internal virtual Boolean simple_send_ack(byte[] buf)
        {
            Boolean retVal = false;
            
            // Get CRC
            // Send Message
            // Wait for Ack
            // ### SERIAL ###
            // Declare Serial Port Object
            using (SerialPort sp = new SerialPort())
            {
                //  COM1 with the following parameters
                sp.PortName = portname;
                sp.BaudRate = baudrate;
                sp.Parity = parity;
                sp.DataBits = databits;
                sp.StopBits = stopbits;
                sp.Encoding = Encoding.ASCII;
                sp.Handshake = Handshake.None;

                int crc = 0;

                try
                {
                    sp.Open();  /* Open the serial interface */
 
                    // Calculate CRC
                    for (int i = 0; i < buf[1] + 1; i++)
                    {
                        // Sums buf[1] through buf[buf[1]+1], which is the count byte and the count
                        // bytes after it; with buf[1] = 2 these are the count, device and command.
                        crc = crc + buf[1 + i];
                    }
                    // Negating makes the counted bytes plus the checksum add to zero modulo 256:
                    // for send_PLAY with device 0xD0, 2 + 208 + 18 = 228, so the stored byte is
                    // 256 - 228 = 28 (0x1C).
                    crc = -crc;
                    // buf[1] + 2 is the last index of every frame built in this class, so the
                    // checksum always replaces the final placeholder byte.
                    buf[buf[1]+2] = (byte)crc;
                    sp.Write(buf, 0, buf.Length);
                    // Polls ten times at 100 ms intervals; the first poll that finds data ends the
                    // loop, whether or not that data is an acknowledgement.
                    for (int i = 0; i < 10; i++)
                    {
                        Thread.Sleep(100);
                        if (sp.BytesToRead > 0)
                        {
                            byte[] rbuf = new byte[sp.BytesToRead];
                            sp.Read(rbuf, 0, rbuf.Length);
                            if (rbuf[0] == 0xfd) // Ack
                                retVal = true;
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                    retVal = false;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Sends a frame as simple_send_ack does, but collects every byte received in the next
        /// second and returns them as ASCII text, where bytes above 0x7F come back as '?'. A
        /// failure to open, write or read is swallowed, and the method returns the empty string or
        /// whatever had already arrived.
        /// </summary>
        internal string simple_return_data(byte[] buf)
        {
            byte[] rbuf = new byte[] {};
            
            // Get CRC
            // Send Message
            // Wait for data
            // Read data some more
            // Return data
            // ### SERIAL ###
            // Declare Serial Port Object
            using (SerialPort sp = new SerialPort())
            {
                sp.WriteTimeout = 250;
                //  COM1 with the following parameters
                sp.PortName = portname;
                sp.BaudRate = baudrate;
                sp.Parity = parity;
                sp.DataBits = databits;
                sp.StopBits = stopbits;
                sp.DtrEnable = DtrEnable;
                sp.RtsEnable = RtsEnable;
                sp.Handshake = Handshake.None;

                int crc = 0;

                try
                {
                    sp.Open();  /* Open the serial interface */
                    // Calculate CRC
                    for (int i = 0; i < buf[1] + 1; i++)
                    {
                        crc = crc + buf[1 + i];
                    }
                    crc = -crc;
                    buf[buf[1] + 2] = (byte)crc;
                    sp.Write(buf, 0, buf.Length);

                    // There is no break, so this always waits the full ten polls (about one
                    // second) even after data arrives. Each read is added to rbuf, so a reply
                    // spread over several polls comes back whole.
                    for (int i = 0; i < 10; i++)
                    {
                        Thread.Sleep(100);
                        if (sp.BytesToRead > 0)
                        {
                            byte[] chunk = new byte[sp.BytesToRead];
                            // Read can return fewer bytes than requested, so Take keeps only the
                            // count actually read.
                            rbuf = rbuf.Concat(chunk.Take(sp.Read(chunk, 0, chunk.Length))).ToArray();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            ASCIIEncoding enc = new ASCIIEncoding();

            return enc.GetString(rbuf);// Return whole byte array as string
        }
        /// <summary>
        /// Each key method sends 0x02, count 2, device, key code and a checksum slot that
        /// simple_send_ack fills.
        /// </summary>
        internal Boolean send_NUMERIC_KEY_0()
        {
            byte[] buf = { 0x02, 0x02, changerDev, NUMERIC_KEY_0, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_NUMERIC_KEY_1()
        {
            byte[] buf = { 0x02, 0x02, changerDev, NUMERIC_KEY_1, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_NUMERIC_KEY_2()
        {
            byte[] buf = { 0x02, 0x02, changerDev, NUMERIC_KEY_2, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_NUMERIC_KEY_3()
        {
            byte[] buf = { 0x02, 0x02, changerDev, NUMERIC_KEY_3, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_NUMERIC_KEY_4()
        {
            byte[] buf = { 0x02, 0x02, changerDev, NUMERIC_KEY_4, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_NUMERIC_KEY_5()
        {
            byte[] buf = { 0x02, 0x02, changerDev, NUMERIC_KEY_5, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_NUMERIC_KEY_6()
        {
            byte[] buf = { 0x02, 0x02, changerDev, NUMERIC_KEY_6, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_NUMERIC_KEY_7()
        {
            byte[] buf = { 0x02, 0x02, changerDev, NUMERIC_KEY_7, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_NUMERIC_KEY_8()
        {
            byte[] buf = { 0x02, 0x02, changerDev, NUMERIC_KEY_8, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_NUMERIC_KEY_9()
        {
            byte[] buf = { 0x02, 0x02, changerDev, NUMERIC_KEY_9, 0x00 };
            return simple_send_ack(buf);
        }

        /// <summary>
        /// Same frame shape as the numeric keys, with a different command code.
        /// </summary>
        internal Boolean send_DISK_PLUS()
        {
            byte[] buf = { 0x02, 0x02, changerDev, DISK_PLUS, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_DISK_MINUS()
        {
            byte[] buf = { 0x02, 0x02, changerDev, DISK_MINUS, 0x00 };
            return simple_send_ack(buf);
        }


        internal Boolean send_FOLDER()
        {
            byte[] buf = { 0x02, 0x02, changerDev, FOLDER, 0x00 };
            return simple_send_ack(buf);
        }


        internal Boolean send_AUDIO()
        {
            byte[] buf = { 0x02, 0x02, changerDev, AUDIO, 0x00 };
            return simple_send_ack(buf);
        }


        internal Boolean send_SUBTITLE()
        {
            byte[] buf = { 0x02, 0x02, changerDev, SUBTITLE, 0x00 };
            return simple_send_ack(buf);
        }


        internal Boolean send_ANGLE()
        {
            byte[] buf = { 0x02, 0x02, changerDev, ANGLE, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_PREVIOUS()
        {
            byte[] buf = { 0x02, 0x02, changerDev, PREVIOUS, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_NEXT()
        {
            byte[] buf = { 0x02, 0x02, changerDev, NEXT, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_PLAY()
        {
            byte[] buf = { 0x02, 0x02, changerDev, PLAY, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_PAUSE()
        {
            byte[] buf = { 0x02, 0x02, changerDev, PAUSE, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_STOP()
        {
            byte[] buf = { 0x02, 0x02, changerDev, STOP, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_CURSOR_UP()
        {
            byte[] buf = { 0x02, 0x02, changerDev, CURSOR_UP, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_CURSOR_LEFT()
        {
            byte[] buf = { 0x02, 0x02, changerDev, CURSOR_LEFT, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_ENTER()
        {
            byte[] buf = { 0x02, 0x02, changerDev, ENTER, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_CURSOR_RIGHT()
        {
            byte[] buf = { 0x02, 0x02, changerDev, CURSOR_RIGHT, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_CURSOR_DOWN()
        {
            byte[] buf = { 0x02, 0x02, changerDev, CURSOR_DOWN, 0x00 };
            return simple_send_ack(buf);
        }


        internal Boolean send_TOP_MENU()
        {
            byte[] buf = { 0x02, 0x02, changerDev, TOP_MENU, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_MENU()
        {
            byte[] buf = { 0x02, 0x02, changerDev, MENU, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_RETURN()
        {
            byte[] buf = { 0x02, 0x02, changerDev, RETURN, 0x00 };
            return simple_send_ack(buf);
        }
        /// <summary>
        /// Sends any single command byte in the same count-2 frame, for codes that have no method
        /// of their own.
        /// </summary>
        internal Boolean send_Generic(byte cmd)
        {
            byte[] buf = { 0x02, 0x02, changerDev, cmd, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_TIME_TEXT()
        {
            byte[] buf = { 0x02, 0x02, changerDev, TIME_TEXT, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_ONE_ALL_DISCS()
        {
            byte[] buf = { 0x02, 0x02, changerDev, ONE_ALL_DISCS, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_REV_SCAN_SLOW()
        {
            byte[] buf = { 0x02, 0x02, changerDev, REV_SCAN_SLOW, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_FWD_SCAN_SLOW()
        {
            byte[] buf = { 0x02, 0x02, changerDev, FWD_SCAN_SLOW, 0x00 };
            return simple_send_ack(buf);
        }

        internal Boolean send_CLEAR()
        {
            byte[] buf = { 0x02, 0x02, changerDev, CLEAR, 0x00 };
            return simple_send_ack(buf);
        }

        /// <summary>
        /// Same count-2 frame with command byte 0x3F; the device byte is set after the array is
        /// built.
        /// </summary>
        internal Boolean send_TEST()
        {
            byte[] buf = { 0x02, 0x02, 0x00, 0x3F, 0x00 };
            buf[2] = changerDev;
            return simple_send_ack(buf);
        }

        /// <summary>
        /// Keeps only the low bit, so any value is sent as 0 or 1.
        /// </summary>
        internal Boolean send_SETUP_LOCK_SET(byte value)
        {
            value = (byte)(value & 1);
            byte[] buf = { 0x02, 0x03, changerDev, SETUP_LOCK_SET, value, 0x00 };
            return simple_send_ack(buf);
        }

        /// <summary>
        /// Sends up to eleven times: the counter passes 10 only after the eleventh failure. Each
        /// retry waits 100 ms on top of the send's own wait of up to a second. Only the low bit of
        /// value goes into the frame.
        /// </summary>
        internal Boolean send_POWER_SET(int value)
        {
            // this command result in a Nack
            byte[] buf = { 0x02, 0x03, changerDev, POWER_SET, (byte)(value&1), 0x00 };
            int retry = 0;
            while (!simple_send_ack(buf))
            {
                retry++;
                if (retry > 10) return false;
                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>
        /// Count-3 frame carrying only the low bit of value, with no retry.
        /// </summary>
        internal Boolean send_OPEN_SET(int value)
        {
            byte[] buf = { 0x02, 0x03, changerDev, OPEN_SET, (byte)(value & 1), 0x00 };
            return simple_send_ack(buf);
        }
        
        /// <summary>
        /// Packs a decimal number into BCD, one decimal digit per 4-bit nibble, so 250 becomes
        /// 0x0250 and 1234 becomes 0x1234. Values above 9999 are first reduced by subtracting 9999
        /// until they fit, so 10000 becomes 1.
        /// </summary>
        private int bcd(int value)
        {
            int retvalue = 0;
            while (value > 9999) value -= 9999;
            // Each step takes the leading decimal digit and moves it into its nibble: for 250 the
            // thousands digit is 0, then 2 becomes 0x200 and 5 becomes 0x50.
            int temp = value / 1000;
            value -= temp*1000;
            retvalue += 0x1000 * temp;
            temp = value / 100;
            value -= temp * 100;
            retvalue += 0x100 * temp;
            temp = value / 10;
            value -= temp * 10;
            retvalue += 0x10 * temp;
            retvalue += value;

            return retvalue;
        }
        /// <summary>
        /// Sends disc, track and chapter as two BCD bytes each, high byte first, then the low bit
        /// of control. Count 9 covers device, command, the six number bytes and control. Disc 12
        /// goes out as 0x00, 0x12.
        /// </summary>
        internal Boolean send_DISC_DIRECT_SET(int disc, int track, int chapter, byte control)
        {
            int temp_track;
            int temp_disc;
            int temp_chapter;

            temp_track = bcd(track);
            temp_disc = bcd(disc);
            temp_chapter = bcd(chapter);

            byte[] buf = { 0x02, 0x09, changerDev, DISC_DIRECT_SET, 
                    (byte)((temp_disc >> 8) & 0xff), 
                    (byte)((temp_disc>>0) & 0xff), 
                    (byte)((temp_track >> 8) & 0xff), 
                    (byte)((temp_track>>0) & 0xff), 
                    (byte)((temp_chapter >> 8) & 0xff),
                    (byte)((temp_chapter >> 0) & 0xff), 
                    (byte)(control&1),
                    0x00 };
            return simple_send_ack(buf);
        }

        /// <summary>
        /// Sends the disc as two BCD bytes and returns the raw reply text from simple_return_data.
        /// </summary>
        internal string send_DISC_DATA_REQ(int disc)
        {
            int temp_disc;

            temp_disc = bcd(disc);

            byte[] buf = { 0x02, 0x04, changerDev, 
                               DISC_DATA_REQ,
                    (byte)((temp_disc >> 8) & 0xff), 
                    (byte)((temp_disc >> 0) & 0xff),
                    0x00
                    };
            return simple_return_data(buf); 
        }

        /// <summary>
        /// The disc argument is overwritten before use, so both disc bytes are always zero;
        /// datatype follows them as one raw byte.
        /// </summary>
        internal string send_DISC_ID_DATA_REQ(int disc, byte datatype)
        {
            disc = 0; // Only use Current Disc

            int temp_disc;

            temp_disc = bcd(disc);

            byte[] buf = { 0x02, 0x05, changerDev, 
                               DISC_ID_DATA_REQ,
                    (byte)((temp_disc >> 8) & 0xff), 
                    (byte)((temp_disc >> 0) & 0xff),
                    datatype,
                    0x00 };
            return simple_return_data(buf);
        }

        /// <summary>
        /// Unlike send_DISC_ID_DATA_REQ, datatype sits between the disc bytes and the two BCD title
        /// or track bytes. Count 7 covers device, command, two disc bytes, datatype and two title
        /// bytes.
        /// </summary>
        internal string send_DISC_INFORMATION_REQ(int disc, int titleortrack, byte datatype)
        {
//TITLE/TRACK NO.:range from 0 to 99:specify title no. on DVD-VIDEO, or track no. on AUDIO-CD.disc_number
//DISC NO.:range from 0 to 999:specify disc no. on a changer machine, or media no. on a jukebox machine 
            int temp_track;
            int temp_disc;

            temp_track = bcd(titleortrack);
            temp_disc = bcd(disc);

            byte[] buf = { 0x02, 0x07, changerDev, 
                    DISC_INFORMATION_REQ,
                    (byte)((temp_disc >> 8) & 0xff), 
                    (byte)((temp_disc >> 0) & 0xff),
                    datatype,
                    (byte)((temp_track >> 8) & 0xff), 
                    (byte)((temp_track >> 0) & 0xff),
                    0x00 };
            return simple_return_data(buf);
        }
        internal string send_TOC_DATA_REQ()
        {
            // First set Broadcast Mode Off to get accurate data
            byte[] buf = { 0x02, 0x03, 0x00, 
                    BROADCAST_MODE_SET, 0x03, 0x00 };
            buf[2] = changerDev;
            // The acknowledgement result of the broadcast-mode frame is not checked, so the TOC
            // request goes out either way.
            simple_send_ack(buf);
            int temp_disc;

            temp_disc = bcd(0);

            // Asks for the TOC of disc 0 (both BCD bytes zero) with one extra zero parameter byte,
            // which is counted in the length 5.
            buf = new byte[] { 0x02, 0x05, changerDev, 
                    TOC_DATA_REQ,
                    (byte)((temp_disc >> 8) & 0xff), 
                    (byte)((temp_disc >> 0) & 0xff),
                    0x00, 0x00 };

            return simple_return_data(buf);
        }
        internal string send_GET_MODEL_NAME()
        {
            // The fifth byte is only a placeholder: simple_return_data overwrites it with the
            // checksum before sending.
            byte[] buf = { 0x02, 0x02, 0x00, 0x00, 0xDE };
            buf[2] = changerDev;
            buf[3] = MODEL_NAME_REQ;
            return simple_return_data(buf); 
        }
    }
}
