/*
 * Stand-in for the Windows User32 functions that Form1.NativeMethods imports, for Mono on Linux.
 * The other programs' top-level windows are files in the folder that EDS_WINDOWS names: a file's
 * name is the window's handle in decimal, its first line the window's title. SendMessage with
 * WM_COPYDATA appends "[dwData] data" and a newline to an existing window's file.
 */
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define WM_COPYDATA 0x4A

typedef int (*EnumWindowsProc)(int hWnd, int lParam);

typedef struct
{
    intptr_t dwData;
    int cbData;
    const char *lpData;
} CopyDataStruct;

static void WindowFile(long hWnd, char *path, size_t size)
{
    const char *folder = getenv("EDS_WINDOWS");
    snprintf(path, size, "%s/%ld", folder ? folder : ".", hWnd);
}

int EnumWindows(EnumWindowsProc callback, int lParam)
{
    const char *folder = getenv("EDS_WINDOWS");
    DIR *dir = opendir(folder ? folder : ".");
    struct dirent *entry;
    char *end;

    if (dir == NULL)
        return 0;
    while ((entry = readdir(dir)) != NULL)
    {
        long hWnd = strtol(entry->d_name, &end, 10);
        if (*end != '\0' || end == entry->d_name || hWnd <= 0)
            continue;
        if (!callback((int)hWnd, lParam))
            break;
    }
    closedir(dir);
    return 1;
}

void GetWindowText(int hWnd, char *text, int max)
{
    char path[4096];
    FILE *file;

    if (max <= 0)
        return;
    text[0] = '\0';
    WindowFile(hWnd, path, sizeof path);
    file = fopen(path, "r");
    if (file == NULL)
        return;
    if (fgets(text, max, file) != NULL)
        text[strcspn(text, "\r\n")] = '\0';
    fclose(file);
}

void GetClassName(int hWnd, char *name, int max)
{
    (void)hWnd;
    if (max > 0)
        snprintf(name, (size_t)max, "%s", "StandInWindow");
}

int SendMessage(intptr_t hWnd, int msg, int wParam, CopyDataStruct *data)
{
    char path[4096];
    FILE *file;

    (void)wParam;
    if (msg != WM_COPYDATA || data == NULL)
        return 0;
    WindowFile((long)hWnd, path, sizeof path);
    file = fopen(path, "r+");
    if (file == NULL)
        return 0;
    fseek(file, 0, SEEK_END);
    fprintf(file, "[%ld] %s\n", (long)data->dwData, data->lpData ? data->lpData : "");
    fclose(file);
    return 1;
}
