/* Shared by the native device stand-ins: where a device records what it is sent. STANDIN_RECORDS
   names the folder, /tmp/standins by default; each device appends one line a call to its own file
   there (Records.cs does the same for the managed ones). */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/stat.h>

static void record(const char *file, const char *fmt, ...)
{
    const char *dir = getenv("STANDIN_RECORDS");
    char path[4096];
    FILE *f;
    va_list ap;
    if (dir == NULL || *dir == 0) dir = "/tmp/standins";
    mkdir(dir, 0777);
    snprintf(path, sizeof path, "%s/%s", dir, file);
    if ((f = fopen(path, "a")) == NULL) return;
    va_start(ap, fmt);
    vfprintf(f, fmt, ap);
    va_end(ap);
    fputc('\n', f);
    fclose(f);
}
