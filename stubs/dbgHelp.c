/* Stand-in for Windows' dbghelp.dll (Linux, Mono): MakeSureDirectoryPathExists creates every
   folder of a path up to its last separator ('\' or '/'); what follows it is a file's name. */
#include <errno.h>
#include <string.h>
#include <sys/stat.h>

int MakeSureDirectoryPathExists(const char *path)
{
    char dir[4096];
    size_t i;
    strncpy(dir, path, sizeof dir - 1);
    dir[sizeof dir - 1] = 0;
    for (i = 1; dir[i]; i++)
    {
        if (dir[i] == '\\' || dir[i] == '/')
        {
            dir[i] = 0;
            if (mkdir(dir, 0777) != 0 && errno != EEXIST)
                return 0;
            dir[i] = '/';
        }
    }
    return 1;
}
