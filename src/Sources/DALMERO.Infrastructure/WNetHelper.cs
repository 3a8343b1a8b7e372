/*
 * Maps a shared folder onto a local drive name by calling WNetAddConnection2 from mpr with the
 * given credentials. The native result code is returned unchanged, so callers must check it
 * themselves.
 */
using System.Runtime.InteropServices;

namespace DALMERO.Infrastructure.Utility.IO
{
    /// <summary>
    /// 网络驱动器映射
    /// </summary>
    public static class WNetHelper
    {
        /// <summary>
        /// Sequential layout lets this class marshal as the native resource structure, so the field
        /// order must stay as it is.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class NetResource
        {
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        [DllImport("mpr")]
        private static extern uint WNetAddConnection2(NetResource lpNetResource, string lpPassword, string lpUsername, uint dwFlags);

        /// <summary>
        /// 将共享文件夹映射为本地驱动器
        /// </summary>
        /// <param name="username">用户名</param>
        /// <param name="password">密码</param>
        /// <param name="remoteName">共享文件夹</param>
        /// <param name="localName">本地盘符</param>
        /// <returns>0成功，否则为错误号</returns>
        public static uint WNetAddConnection(string username, string password, string remoteName, string localName)
        {
            NetResource netResource = new NetResource();
            netResource.dwType = 1; //RESOURCETYPE_DISK
            netResource.lpLocalName = localName;
            netResource.lpRemoteName = remoteName;
            // Scope, display type, usage, comment and provider are left at zero or null, and flag
            // 0 asks for no extra connection options.
            return WNetAddConnection2(netResource, password, username, 0);
        }
    }
}
