/*
 * Stand-in for Windows' Kernel32.dll: GetSystemDirectory answers as Windows
 * does, the system32 folder under SystemRoot.
 */
#include <stdio.h>
#include <stdlib.h>

int GetSystemDirectory(char *buf, int size)
{
    const char *root = getenv("SystemRoot");
    return snprintf(buf, size, "%s/system32", root ? root : "");
}
