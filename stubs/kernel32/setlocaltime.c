/*
 * Stand-in for kernel32's SetLocalTime, for runs of TMS.Client.API under Mono on Linux only
 * (mapped by TMS.Client.API.dll.config beside the DLL). It never changes this machine's clock:
 * it writes the requested local time, as yyyy/MM/dd HH:mm:ss.fff, to the file named by the
 * environment variable TMS_SETLOCALTIME_FILE, and fails as SetLocalTime does when it can't.
 * Build: gcc -shared -fPIC -o libkernel32.so setlocaltime.c
 */
#include <stdio.h>
#include <stdlib.h>

typedef struct {
    unsigned short wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

int SetLocalTime(const SYSTEMTIME *t)
{
    const char *path = getenv("TMS_SETLOCALTIME_FILE");
    FILE *f;
    if (t == NULL || path == NULL || t->wMonth < 1 || t->wMonth > 12 || t->wDay < 1 || t->wDay > 31 ||
        t->wHour > 23 || t->wMinute > 59 || t->wSecond > 59 || t->wMilliseconds > 999)
        return 0;
    f = fopen(path, "w");
    if (f == NULL)
        return 0;
    fprintf(f, "%04u/%02u/%02u %02u:%02u:%02u.%03u\n", t->wYear, t->wMonth, t->wDay,
            t->wHour, t->wMinute, t->wSecond, t->wMilliseconds);
    return fclose(f) == 0;
}
