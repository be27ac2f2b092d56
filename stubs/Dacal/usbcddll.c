/* Stand-in for usbcddll.dll, the driver of the Dacal/Ziotek USB CD carousels (a device), which the
   plug-in's UsbcdIO calls. Built as libusbcddll.so, the name Mono probes for "usbcddll.dll". Two
   units with IDs 1001 and 1002 and 150 slots each, held in memory: moving to a slot raises its
   disc at the door, "CD down" lowers it. Results are UsbcdIO's DEVICE_* codes: 0 OK, 1 unknown ID
   (or library not initialised), 3 slot out of range. Every call is recorded in dacal.log. */
#include "../Records/records.h"

#define UNITS 2
#define SLOTS 150

static const int ids[UNITS] = { 1001, 1002 };
static int slot[UNITS];   /* slot at the door, 0 = none yet */
static int raised[UNITS]; /* that slot's disc is raised */
static int opened;

static int unit(int id)
{
    int i;
    for (i = 0; opened && i < UNITS; i++)
        if (ids[i] == id) return i;
    return -1;
}

void InitUSBCDLibrary(void) { opened = 1; record("dacal.log", "InitUSBCDLibrary"); }

void CloseUSBCDLibrary(void) { opened = 0; record("dacal.log", "CloseUSBCDLibrary"); }

int GetDeviceNumber(void)
{
    int n = opened ? UNITS : 0;
    record("dacal.log", "GetDeviceNumber -> %d", n);
    return n;
}

int EnumDevice(int dev)
{
    int id = opened && dev >= 0 && dev < UNITS ? ids[dev] : 0;
    record("dacal.log", "EnumDevice %d -> %d", dev, id);
    return id;
}

int USBCDReset(int id)
{
    int u = unit(id);
    if (u >= 0) slot[u] = raised[u] = 0;
    record("dacal.log", "USBCDReset %d -> %d", id, u < 0);
    return u < 0;
}

int USBCDMoveto(int id, int index)
{
    int u = unit(id), rc = u < 0 ? 1 : index < 1 || index > SLOTS ? 3 : 0;
    if (rc == 0) { slot[u] = index; raised[u] = 1; }
    record("dacal.log", "USBCDMoveto %d %d -> %d", id, index, rc);
    return rc;
}

int USBCDGetCDDown(int id)
{
    int u = unit(id);
    if (u >= 0) raised[u] = 0;
    record("dacal.log", "USBCDGetCDDown %d -> %d", id, u < 0);
    return u < 0;
}

int USBCDLEDON(int id)
{
    record("dacal.log", "USBCDLEDON %d -> %d", id, unit(id) < 0);
    return unit(id) < 0;
}

int USBCDLEDOFF(int id)
{
    record("dacal.log", "USBCDLEDOFF %d -> %d", id, unit(id) < 0);
    return unit(id) < 0;
}

int USBCDGetStatus(int id)
{
    int u = unit(id);
    record("dacal.log", "USBCDGetStatus %d -> %d (slot %d %s)", id, u < 0, u < 0 ? 0 : slot[u],
           u >= 0 && raised[u] ? "raised" : "down");
    return u < 0;
}
