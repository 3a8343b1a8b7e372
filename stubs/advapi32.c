/* Stand-in for Windows' advapi32.dll (Linux, Mono): Windows sign-in is not rebuilt.
   LogonUser hands back a token for the user; ImpersonateLoggedOnUser and RevertToSelf succeed. */
#include <stdint.h>

static intptr_t lastToken;

int LogonUser(const char *user, const char *domain, const char *password, int type, int provider, intptr_t *token)
{
    *token = ++lastToken;
    return 1;
}

int ImpersonateLoggedOnUser(intptr_t token)
{
    return 1;
}

int RevertToSelf(void)
{
    return 1;
}
