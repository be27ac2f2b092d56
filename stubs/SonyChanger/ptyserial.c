/* Stand-in helper for the Sony changer's RS-232 line: an LD_PRELOAD library.
 * A pseudo-terminal has no modem lines, so it refuses TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC with
 * ENOTTY, and Mono's SerialPort.Open fails on it. This library lets those four calls succeed on a
 * terminal that refuses them, keeping the line bits in memory, so the program's own SerialPort code
 * runs unchanged against the stand-in. Every other ioctl goes through untouched. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

static int lines = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int r = real(fd, request, arg);
    if (r == -1 && errno == ENOTTY && isatty(fd))
    {
        int *bits = arg;
        switch (request)
        {
            case TIOCMGET: *bits = lines; return 0;
            case TIOCMSET: lines = *bits; return 0;
            case TIOCMBIS: lines |= *bits; return 0;
            case TIOCMBIC: lines &= ~*bits; return 0;
        }
        errno = ENOTTY;
    }
    return r;
}
