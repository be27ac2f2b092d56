/* Stand-in for the user32.dll and kernel32.dll functions that the plug-in imports and Mono cannot
   resolve. Built twice, as libuser32.so and libkernel32.so; LoadDVD.dll.config maps kernel32.dll to
   the latter, since Mono's own config sends kernel32.dll imports to itself. They answer as this
   machine can: there are no Windows windows here, so none is found or closed; SetParent hands a
   control to the host stand-in, which puts it into one of its windows; a tone is recorded in beep.log. */
#include "../Records/records.h"

void *FindWindow(const char *className, const char *windowName) { return 0; }

static void *(*parentHook)(void *child, void *parent);

/* The host stand-in registers its own SetParent, which puts a control into one of its windows. */
void SetParentHook(void *(*hook)(void *, void *)) { parentHook = hook; }

void *SetParent(void *child, void *parent) { return parentHook ? parentHook(child, parent) : 0; }

int CloseWindow(void *window) { return 0; }

int Beep(int frequency, int duration)
{
    record("beep.log", "Beep %d Hz %d ms", frequency, duration);
    return 1;
}
