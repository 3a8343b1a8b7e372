/*
 * Logs a local account on and makes the calling thread act as that account until Dispose. Wrapping
 * it in a using block ensures the thread is reverted and the logon token closed once the work is
 * done.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace DALMERO.Infrastructure.Utility.IO
{
    /// <summary>
    /// 以指定用户身份登录并模拟该用户
    /// </summary>
    public class LogonImpersonate : IDisposable
    {
        /// <summary>
        /// SetLastError keeps the native error code so that Marshal.GetLastWin32Error can read it
        /// after a failed call.
        /// </summary>
        [DllImport("advapi32", SetLastError = true)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, out IntPtr phToken);

        [DllImport("advapi32", SetLastError = true)]
        private static extern bool ImpersonateLoggedOnUser(IntPtr hToken);

        [DllImport("advapi32", SetLastError = true)]
        private static extern bool RevertToSelf();

        //写 "kernel32" 而非 "kernel32.dll"：Mono 的 dllmap 把 kernel32.dll 指向运行时自身
        [DllImport("kernel32", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// 登录令牌
        /// </summary>
        private IntPtr token;

        /// <summary>
        /// 登录并模拟用户
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        public LogonImpersonate(string userName, string password)
        {
            //LOGON32_LOGON_INTERACTIVE = 2, LOGON32_PROVIDER_DEFAULT = 0
            if (!LogonUser(userName, ".", password, 2, 0, out token))
            {
                // The constructor throws before any impersonation starts, so a failed logon leaves
                // no object behind to dispose.
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            // The token stays in the field so that Dispose can close it later.
            ImpersonateLoggedOnUser(token);
        }

        /// <summary>
        /// 取消模拟并关闭令牌
        /// </summary>
        public void Dispose()
        {
            // Reverting comes before closing, so the impersonation ends while the token handle is
            // still open.
            RevertToSelf();
            CloseHandle(token);
        }
    }
}
