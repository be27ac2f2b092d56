// Stand-in for VAIOChanger.VAIOChgr, the driver wrapper of the Sony VAIO VGP-XL1B disc changer (a
// device): two changers, serials XL1B0001 and XL1B0002, of 200 slots (0 to 199) and one drive
// (0), held in memory, every slot holding a disc at the start. Results: 0 done, 1 no such changer,
// drive or slot, 2 no disc there (mount, eject) or a disc already there (load). Every call is
// recorded in vaio.log (see Records.cs).
namespace VAIOChanger
{
    using System;
    using StandIns;

    public static class VAIOChgr
    {
        public struct ChangerDetail
        {
            public string serial;
        }

        public struct ChangerInfo
        {
            public int numberofchangers;
            public ChangerDetail[] details;
        }

        public struct STORAGE_DEVICE_DESCRIPTOR
        {
            public char[] RawDeviceProperties;
        }

        private const int Slots = 200;
        private static readonly string[] serials = { "XL1B0001", "XL1B0002" };
        private static readonly bool[,] disc = new bool[2, Slots];
        private static readonly int[] mounted = { -1, -1 };

        static VAIOChgr()
        {
            for (int c = 0; c < serials.Length; c++)
                for (int s = 0; s < Slots; s++) disc[c, s] = true;
        }

        private static int Done(string call, int result)
        {
            Records.Add("vaio.log", call + " -> " + result);
            return result;
        }

        private static bool Valid(int changer, int drive, int slot)
        {
            return changer >= 0 && changer < serials.Length && drive == 0 && slot >= 0 && slot < Slots;
        }

        public static int GetChangerInfo(out ChangerInfo info)
        {
            info.numberofchangers = serials.Length;
            info.details = new ChangerDetail[serials.Length];
            for (int c = 0; c < serials.Length; c++) info.details[c].serial = serials[c];
            return Done("GetChangerInfo " + String.Join(" ", serials), 0);
        }

        public static int GetDriveStatus(int changer, int drive, ref bool discInDrive, ref int mountedSlot)
        {
            lock (disc)
            {
                if (!Valid(changer, drive, 0)) return Done("GetDriveStatus " + changer + " " + drive, 1);
                discInDrive = mounted[changer] >= 0;
                mountedSlot = mounted[changer];
                return Done("GetDriveStatus " + changer + " " + drive + " slot " + mountedSlot, 0);
            }
        }

        /// <summary>
        /// Puts the disc of slot into the drive, after returning the one that was there.
        /// </summary>
        public static int MountDisc(int changer, int drive, int slot)
        {
            lock (disc)
            {
                int result = !Valid(changer, drive, slot) ? 1 : !disc[changer, slot] ? 2 : 0;
                if (result == 0) mounted[changer] = slot;
                return Done("MountDisc " + changer + " " + drive + " " + slot, result);
            }
        }

        public static int UnmountDisc(int changer, int drive)
        {
            lock (disc)
            {
                int result = Valid(changer, drive, 0) ? 0 : 1;
                if (result == 0) mounted[changer] = -1;
                return Done("UnmountDisc " + changer + " " + drive, result);
            }
        }

        /// <summary>
        /// Takes a disc from the door into the empty slot.
        /// </summary>
        public static int LoadDisc(int changer, int slot)
        {
            lock (disc)
            {
                int result = !Valid(changer, 0, slot) ? 1 : disc[changer, slot] ? 2 : 0;
                if (result == 0) disc[changer, slot] = true;
                return Done("LoadDisc " + changer + " " + slot, result);
            }
        }

        /// <summary>
        /// Hands the slot's disc out at the door, from the drive if it is mounted.
        /// </summary>
        public static int EjectDisc(int changer, int slot)
        {
            lock (disc)
            {
                int result = !Valid(changer, 0, slot) ? 1 : !disc[changer, slot] ? 2 : 0;
                if (result == 0)
                {
                    disc[changer, slot] = false;
                    if (mounted[changer] == slot) mounted[changer] = -1;
                }
                return Done("EjectDisc " + changer + " " + slot, result);
            }
        }

        /// <summary>
        /// Win32 CreateFile for a device path such as \\.\D:. This machine has no Windows devices,
        /// so it gives INVALID_HANDLE_VALUE.
        /// </summary>
        public static IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes,
            uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile)
        {
            return new IntPtr(-1);
        }

        /// <summary>
        /// Reads a drive's storage descriptor (vendor, model, revision, serial); CreateFile gives no
        /// valid handle here, so there is none to read.
        /// </summary>
        public static bool GetStorageProperties(IntPtr device, out STORAGE_DEVICE_DESCRIPTOR descriptor)
        {
            descriptor.RawDeviceProperties = new char[0];
            return false;
        }
    }
}
