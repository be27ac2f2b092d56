/*
 * Drives a USB disc-changer through a native library: it maps logical device numbers to the IDs
 * that library expects, then sends move and status commands. InitializeDacal must run first,
 * because every later call looks up the native ID in DevIDs by logical number. DevIDs is filled
 * either by enumerating attached units or from rows in DacalMap.txt. EjectDisc wraps each native
 * command in ClearStatus, which waits out busy states or resets the unit, and remembers the last
 * unit moved. DevStat holds the latest status code, which ShowStatus can write to the run log.
 */
namespace LoadDVD
{
    using System;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    using System.Threading;

    public class UsbcdIO
    {
        /// <summary>
        /// Index is the zero-based logical device number and the value is the native ID. From the
        /// map file, a row "Dacal3" lands at index 2.
        /// </summary>
        public int[] DevIDs = new int[127];
        /// <summary>
        /// Logical number of the unit EjectDisc last moved; it starts at unit 0.
        /// </summary>
        public int LastDevMoved = 0;
        private Settings config = new Settings();
        private Methods methods = new Methods();
        private RunLog runlog = new RunLog();

        [DllImport("usbcddll.dll", EntryPoint = "InitUSBCDLibrary", SetLastError = true)]
        public static extern void InitUSBCDLibrary();
        [DllImport("usbcddll.dll", EntryPoint = "CloseUSBCDLibrary", SetLastError = true)]
        public static extern void CloseUSBCDLibrary();
        [DllImport("usbcddll.dll", EntryPoint = "GetDeviceNumber", SetLastError = true)]
        public static extern int GetDeviceNumber();
        [DllImport("usbcddll.dll", EntryPoint = "EnumDevice", SetLastError = true)]
        public static extern int EnumDevice( int dev);
        [DllImport("usbcddll.dll", EntryPoint = "USBCDReset", SetLastError = true)]
        public static extern int USBCDReset( int ID);
        [DllImport("usbcddll.dll", EntryPoint = "USBCDMoveto", SetLastError = true)]
        public static extern int USBCDMoveto( int ID, int Index);
        [DllImport("usbcddll.dll", EntryPoint = "USBCDGetCDDown", SetLastError = true)]
        public static extern int USBCDGetCDDown( int ID);
        [DllImport("usbcddll.dll", EntryPoint = "USBCDLEDON", SetLastError = true)]
        public static extern int USBCDLEDON( int ID);
        [DllImport("usbcddll.dll", EntryPoint = "USBCDLEDOFF", SetLastError = true)]
        public static extern int USBCDLEDOFF( int ID);
        [DllImport("usbcddll.dll", EntryPoint = "USBCDGetStatus", SetLastError = true)]
        public static extern int USBCDGetStatus( int ID);
        public int DevStat;
        public int TotDev;

        public const int DEVICE_COMMANDOK = 0;
        public const int DEVICE_IDERROR = 1;
        public const int DEVICE_BUSY = 2;
        public const int DEVICE_UNKNOWERROR = 3;
        public const int DEVICE_NOUNITSFOUND = 4;
        /// <summary>
        /// Returns the native ID for deviceid. It returns -1, with DevStat set to
        /// DEVICE_NOUNITSFOUND, when enumeration finds too few units.
        /// </summary>
        public int InitializeDacal(int deviceid)
        {
            InitUSBCDLibrary();
            DevStat = DEVICE_COMMANDOK;
            if (config.DacalMapFromDisk == false)
            {
                TotDev = GetDeviceNumber();
                // For example, with 2 units found, deviceid 1 passes and deviceid 2 fails.
                if (TotDev < deviceid + 1 /*+1 zero index*/)
                {
                    DevStat = DEVICE_NOUNITSFOUND;
                    return -1;
                }
                for (int i = 0; i < TotDev; i++)
                {
                    DevIDs[i] = EnumDevice(i);
                }
            }
            else
            {
                ListView resortdacalmap = new ListView();
                int count, unit;
                string dacalmrl = c.mcpath + @"DacalMap.txt";
                Methods.GetListView(dacalmrl, ref resortdacalmap, 2, out count);
                resortdacalmap.Sort();
                ListViewItem[] lvitem = new ListViewItem[resortdacalmap.Items.Count];
                resortdacalmap.Items.CopyTo(lvitem, 0);

                for (int i = 0; i < resortdacalmap.Items.Count; i++)
                {
                    // Only rows whose first column starts with "dacal", in any case, are used, and
                    // the digits after it give the unit number.
                    if (lvitem[i].SubItems[0].Text.ToLower().Substring(0,5) == "dacal")
                    {
                        unit = int.Parse(lvitem[i].SubItems[0].Text.ToLower().Substring(5));
                        // After the decrement, unit 127 becomes index 126, the last slot of
                        // DevIDs.
                        if (unit < 128)
                        {
                            unit--;
                            DevIDs[unit] = int.Parse(lvitem[i].SubItems[1].Text);
                        }
                    }
                }
            }
            // On the map path, a deviceid with no matching row returns 0, the array's default.
            return DevIDs[deviceid];
        }
        public void ClearStatus(int devid)
        {
            // Polls up to 15 times and sleeps 100 ms only on DEVICE_BUSY, so other error codes are
            // re-polled at once. A unit that stays busy waits about 1.5 s in total.
            for (int loopcounter = 1; loopcounter <= 15; ++loopcounter)
            {
                DevStat = USBCDGetStatus(DevIDs[devid]);
                if (DevStat == DEVICE_COMMANDOK)
                {
                    return;
                }
                else if (DevStat == DEVICE_BUSY)
                {
                    Thread.Sleep(100);
                }
            }
            // Still not OK after polling, so the unit is reset and given 2 s before its status is
            // stored in DevStat.
            if (DevStat != DEVICE_COMMANDOK)
            {
                USBCDReset(DevIDs[devid]);
                Thread.Sleep(2000);
                DevStat = USBCDGetStatus(DevIDs[devid]);
            }
        }
        public void EjectDisc(int devid, int slot)
        {
            ClearStatus(devid);
            USBCDGetCDDown(DevIDs[devid]);
            ClearStatus(devid);

            // When another unit was moved last, that unit also gets the USBCDGetCDDown command
            // before this unit moves.
            if (LastDevMoved != devid)
            {
                ClearStatus(LastDevMoved);
                USBCDGetCDDown(DevIDs[LastDevMoved]);
                ClearStatus(LastDevMoved);
            }

            // The slot number is passed through unchanged, and the move's return code is not
            // checked.
            USBCDMoveto(DevIDs[devid], slot);
            LastDevMoved = devid;
        }

        /// <summary>
        /// Codes outside the five DEVICE_ constants log nothing.
        /// </summary>
        public void ShowStatus(int code)
        {
            switch (code)
                {
                    case DEVICE_BUSY:
                        runlog.LogMsg("Dacal device is busy.", true);
                        break;
                    case DEVICE_COMMANDOK:
                        runlog.LogMsg("Dacal status OK.", true);
                        break;
                    case DEVICE_IDERROR:
                        runlog.LogMsg("Dacal device I/O error.", true);
                        break;
                    case DEVICE_UNKNOWERROR:
                        runlog.LogMsg("Dacal device unknown error.", true);
                        break;
                    case DEVICE_NOUNITSFOUND:
                        runlog.LogMsg("Dacal/Ziotek device not found.", true);
                        break;
                }
        }
    }

}
