/*
 * Gives each test instance a unique folder under the system temp path, created in the constructor
 * and deleted with all its contents when xUnit disposes the test class.
 */
using System;
using System.IO;

namespace DALMERO.Utility.Tests
{
    /// <summary>
    /// 每个测试一个临时文件夹，测试后删除
    /// </summary>
    public abstract class TempFolder : IDisposable
    {
        /// <summary>
        /// The trailing slash lets tests build paths by simple concatenation.
        /// </summary>
        protected readonly string dir = Path.Combine(Path.GetTempPath(), "dalmero-" + Guid.NewGuid()) + "/";

        protected TempFolder()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }
    }
}
