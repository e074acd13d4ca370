/*
 * Stand-in for Kernel32's GetTempFileName under Mono on Linux, where Util.GetTempPathName's
 * DllImport of Kernel32.dll is sent here by Utils.dll.config. As the Windows call does with
 * unique 0, it creates a new empty file in pathName whose name is built from the first three
 * characters of prefixString and a hexadecimal number, writes the file's full path into
 * tempFileName and returns the number used; 0 when no file can be made. Other values of unique
 * are not used by the library and are taken as 0. Mono probes both names below.
 */
#include <errno.h>
#include <fcntl.h>
#include <stdio.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define MAX_PATH 260

unsigned int GetTempFileNameA(const char *pathName, const char *prefixString, unsigned int unique, char *tempFileName)
{
    size_t length = strlen(pathName);
    const char *separator = length > 0 && pathName[length - 1] == '/' ? "" : "/";
    unsigned int number = (unsigned int)time(NULL) ^ (unsigned int)getpid();
    (void)unique;

    for (int tries = 0; tries < 0xFFFF; tries++, number++)
    {
        number &= 0xFFFF;
        if (number == 0)
            number = 1;
        if (snprintf(tempFileName, MAX_PATH, "%s%s%.3s%X.TMP", pathName, separator, prefixString, number) >= MAX_PATH)
            break;
        int fd = open(tempFileName, O_CREAT | O_EXCL | O_WRONLY, 0600);
        if (fd >= 0)
        {
            close(fd);
            return number;
        }
        if (errno != EEXIST)
            break;
    }
    tempFileName[0] = '\0';
    return 0;
}

unsigned int GetTempFileName(const char *pathName, const char *prefixString, unsigned int unique, char *tempFileName)
{
    return GetTempFileNameA(pathName, prefixString, unique, tempFileName);
}
