/* Stand-in for Windows' mpr.dll (Linux, Mono): WNetAddConnection2 maps a share to a local name
   by making the local name a symbolic link to the remote folder. Answers 0 or a Windows error code. */
#include <errno.h>
#include <sys/stat.h>
#include <unistd.h>

typedef struct
{
    int dwScope, dwType, dwDisplayType, dwUsage;
    const char *lpLocalName, *lpRemoteName, *lpComment, *lpProvider;
} NETRESOURCE;

unsigned WNetAddConnection2(NETRESOURCE *resource, const char *password, const char *user, unsigned flags)
{
    struct stat st;
    if (stat(resource->lpRemoteName, &st) != 0 || !S_ISDIR(st.st_mode))
        return 67; /* ERROR_BAD_NET_NAME */
    if (symlink(resource->lpRemoteName, resource->lpLocalName) != 0)
        return errno == EEXIST ? 85 : 1200; /* ERROR_ALREADY_ASSIGNED, ERROR_BAD_DEVICE */
    return 0;
}
