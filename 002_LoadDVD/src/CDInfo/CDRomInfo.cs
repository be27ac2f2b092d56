/*
 * Lists the drives WMI reports as Win32_CDROMDrive and returns them through an out parameter as an
 * array of CDrom records. Each method copies selected properties of each instance into a new
 * CDrom, gathers the records in an ArrayList, then copies that list into a correctly sized array.
 * GetCDInfo shortens DeviceID and keeps the PNP ID. GetCDInfoOld also opens each drive as a device
 * and splits its storage descriptor text into four fields. GetCDInfo2 keeps DeviceID whole and
 * shows WMI errors in a message box instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Collections;

namespace CDInfo
{
    class CDRomInfo
    {
        /// <summary>
        /// Unset fields stay null: manufacturer, model, revision and serial are filled only by
        /// GetCDInfoOld, and PNPdeviceID only by GetCDInfo.
        /// </summary>
        public class CDrom
        {
            public string deviceID;
            public string drive;
            public string volume;
            public string manufacturer;
            public string model;
            public string revision;
            public string serial;
            public string PNPdeviceID;
        }
        public static void GetCDInfo(out CDRomInfo.CDrom[] cdroms)
        {
            cdroms = new CDRomInfo.CDrom[1];
            ArrayList cdarray = new ArrayList();

            ManagementClass mgmtClass = new ManagementClass("Win32_CDROMDrive");
            ManagementObjectCollection mgmtCol = mgmtClass.GetInstances();

            CDrom cd;
            System.IO.DriveInfo[] drives = System.IO.DriveInfo.GetDrives();
            foreach (var mgmtobj in mgmtCol)
            {
                cd = new CDrom();
                cd.deviceID = mgmtobj["DeviceID"].ToString();
                // Cuts DeviceID at its last backslash, then keeps what follows the first one, so a
                // value shaped "A\B\C" becomes "b"; a DeviceID with no backslash makes Substring
                // throw.
                cd.deviceID = cd.deviceID.Substring(0, cd.deviceID.LastIndexOf("\\")).ToLower();
                cd.deviceID = cd.deviceID.Substring(cd.deviceID.IndexOf("\\") + 1).ToLower();
                // Drive, volume and PNP ID become an empty string when WMI returns null for the
                // property.
                cd.drive = mgmtobj["Drive"] == null ? "" : mgmtobj["Drive"].ToString();
                cd.volume = mgmtobj["VolumeName"] == null ? "" : mgmtobj["VolumeName"].ToString();
                cd.PNPdeviceID = mgmtobj["PNPDeviceID"] == null ? "" : mgmtobj["PNPDeviceID"].ToString();
                cdarray.Add(cd);
            }
            // Replaces the one-element array set at the start with one sized to the drives found,
            // which is empty when WMI reports none.
            cdroms = new CDrom[cdarray.Count];
            cdarray.CopyTo(cdroms, 0);
        }

        public static void GetCDInfoOld(out CDRomInfo.CDrom[] cdroms)
        {
            cdroms = new CDRomInfo.CDrom[1];
            ArrayList cdarray = new ArrayList();

            ManagementClass mgmtClass = new ManagementClass("Win32_CDROMDrive");
            ManagementObjectCollection mgmtCol = mgmtClass.GetInstances();

            VAIOChanger.VAIOChgr.STORAGE_DEVICE_DESCRIPTOR desc = new VAIOChanger.VAIOChgr.STORAGE_DEVICE_DESCRIPTOR();
            
            IntPtr device = IntPtr.Zero;
            CDrom cd;
            System.IO.DriveInfo[] drives = System.IO.DriveInfo.GetDrives();
            foreach (var mgmtobj in mgmtCol)
            {
                cd = new CDrom();
                cd.deviceID = mgmtobj["DeviceID"].ToString();
                cd.deviceID = cd.deviceID.Substring(0, cd.deviceID.LastIndexOf("\\")).ToLower();
                cd.deviceID = cd.deviceID.Substring(cd.deviceID.IndexOf("\\") + 1).ToLower();
                cd.drive = mgmtobj["Drive"] == null ? "" : mgmtobj["Drive"].ToString();
                cd.volume = mgmtobj["VolumeName"] == null ? "" : mgmtobj["VolumeName"].ToString();
                // The record is added before the descriptor is read; because it is the same
                // object, the fields set below still reach the result, and they stay null when the
                // device cannot be opened.
                cdarray.Add(cd);
                // Opens the drive letter through the \\.\ device namespace; on failure CreateFile
                // returns -1, the invalid handle value that the check below skips.
                device = VAIOChanger.VAIOChgr.CreateFile("\\\\.\\" + cd.drive,
                    0xC0000000,
                    (uint)FileShare.Read,
                    IntPtr.Zero,
                    3,
                    0, // normal file
                    IntPtr.Zero);
                if (device != (IntPtr)(-1))
                {
                    VAIOChanger.VAIOChgr.GetStorageProperties(device, out desc);
                    MelvoVan.RS232Comm.CloseHandle(device);
                    // The descriptor characters are split at NULs and the first four pieces are
                    // taken in order, so the text needs at least three NULs or indexing parts
                    // throws.
                    string properties = new string(desc.RawDeviceProperties);
                    string[] parts = properties.Split(new char[] { '\0' });
                    cd.manufacturer = parts[0];
                    cd.model = parts[1];
                    cd.revision = parts[2];
                    cd.serial = parts[3];
                }
            }
            cdroms = new CDrom[cdarray.Count];
            cdarray.CopyTo(cdroms, 0);
        }

        public static void GetCDInfo2(out CDRomInfo.CDrom[] cdroms)
        {
            // If WMI throws a ManagementException, the error is shown and the method returns
            // normally, leaving the caller this empty array.
            cdroms = new CDRomInfo.CDrom[0];
            try
            {
                ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_CDROMDrive");
                ArrayList cdarray = new ArrayList();
                CDrom cd;
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    cd = new CDrom();
                    cd.deviceID = queryObj["DeviceID"]?.ToString() ?? "";
                    cd.drive = queryObj["Drive"]?.ToString() ?? "";
                    if (queryObj["VolumeName"] == null) cd.volume = ""; else cd.volume = queryObj["VolumeName"].ToString();
                    cdarray.Add(cd);
                }
                cdroms = new CDrom[cdarray.Count];
                cdarray.CopyTo(cdroms, 0);
                return;
            }
            catch (ManagementException e)
            {
                System.Windows.Forms.MessageBox.Show("An error occurred while querying for WMI data: " + e.Message);
            }
        }
    }
}
