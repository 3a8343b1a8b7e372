/* Stand-in for Windows' kernel32.dll (Linux, Mono): CloseHandle succeeds. */
#include <stdint.h>

int CloseHandle(intptr_t handle)
{
    return 1;
}
