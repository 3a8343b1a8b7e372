/*
 * Runs tests that need their own application domain: FileStorage mapping a network drive as set in
 * a generated configuration, and FileFolder.CreateFolder inside a hosted ASP.NET site. Results
 * come back through domain data or a MarshalByRefObject proxy.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using DALMERO.Utility.ValueObject;
using Xunit;

namespace DALMERO.Utility.Tests
{
    /// <summary>
    /// 在自己的应用程序域中运行的测试：网络磁盘映射与 ASP.NET 站点
    /// </summary>
    public class HostTests : TempFolder
    {
        /// <summary>
        /// 以 isFileTransform 为 true 的配置文件创建应用程序域
        /// </summary>
        private AppDomain ShareDomain(string share, string drive)
        {
            // A new domain reads this configuration file, so FileStorage initialises there with
            // drive mapping switched on.
            string config = dir + "share.config";
            File.WriteAllText(config, "<configuration><appSettings>"
                + "<add key=\"rootDirectory\" value=\"" + drive + "/files\" />"
                + "<add key=\"isFileTransform\" value=\"true\" />"
                + "<add key=\"networkDiskUserName\" value=\"share\" />"
                + "<add key=\"networkDiskUserPassword\" value=\"secret\" />"
                + "<add key=\"vistrualDriverLetter\" value=\"" + drive + "\" />"
                + "<add key=\"vistrualDriverLetterMappingFolder\" value=\"" + share + "\" />"
                + "</appSettings></configuration>");
            return AppDomain.CreateDomain(drive, null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
        }

        private static void SaveFile()
        {
            // 先初始化 FileStorage，再创建 HttpContext（见 FileStorageTests）
            FileStorage.GetFilePath(null, "");
            // DoCallBack takes a delegate with no return value, so the relative path is handed
            // back through the domain's data.
            AppDomain.CurrentDomain.SetData("relative", FileStorage.SaveFile(new WSUserInfo(), ModuleNames.Common, UploadRequest.Post("a.txt", "shared")));
        }

        [Fact]
        public void NetworkShare_MapsTheDriveToTheShareFolder()
        {
            Directory.CreateDirectory(dir + "share");
            AppDomain domain = ShareDomain(dir + "share", dir + "Z");
            domain.DoCallBack(SaveFile);
            // The saved file appears under the share folder, which shows that the drive name
            // points at the share.
            Assert.Equal("shared", File.ReadAllText(dir + "share/files/" + domain.GetData("relative")));
        }

        [Fact]
        public void NetworkShare_MissingShareFolderThrows()
        {
            AppDomain domain = ShareDomain(dir + "none", dir + "Z");
            // The failure comes from FileStorage's type initialisation, so it arrives wrapped in
            // TypeInitializationException, with the native code in the inner message.
            TypeInitializationException e = Assert.Throws<TypeInitializationException>(() => domain.DoCallBack(SaveFile));
            Assert.Contains("67", e.InnerException.Message);
            // A failed mapping must not leave a Z folder behind.
            Assert.False(Directory.Exists(dir + "Z"));
        }

        /// <summary>
        /// ASP.NET 应用程序域中的站点
        /// </summary>
        public class Site : MarshalByRefObject
        {
            public void CreateFolder(string filePath)
            {
                // A current HttpContext lets the ~ path resolve against the site root.
                HttpContext.Current = new HttpContext(new SimpleWorkerRequest("", "", new StringWriter()));
                FileFolder.CreateFolder(filePath);
            }
        }

        [Fact]
        public void CreateFolder_MakesEachLevelUnderTheSite()
        {
            Directory.CreateDirectory(dir + "bin");
            // The ASP.NET domain loads assemblies from the site's bin folder, so the test
            // assemblies are copied there.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                File.Copy(file, dir + "bin/" + Path.GetFileName(file));
            }
            ((Site)ApplicationHost.CreateApplicationHost(typeof(Site), "/", dir)).CreateFolder("~/a/b");
            Assert.True(Directory.Exists(dir + "a/b"));
        }
    }
}
