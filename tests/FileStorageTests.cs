/*
 * Tests FileStorage saving, path and URL building against the storage roots set in the test
 * configuration. Each test posts or draws content through UploadRequest or Bitmap and checks the
 * returned relative path, where the file landed and the URL built from it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using DALMERO.Utility.ValueObject;
using Xunit;

namespace DALMERO.Utility.Tests
{
    /// <summary>
    /// FileStorage 的测试，设置来自 App.config
    /// </summary>
    public class FileStorageTests
    {
        /// <summary>
        /// The storage root that GetFilePath is expected to prefix onto relative paths.
        /// </summary>
        private const string Root = "/tmp/dalmero-tests/files";

        /// <summary>
        /// New IDs for each test instance keep every run's files in their own folders.
        /// </summary>
        private readonly WSUserInfo pUserInfo = new WSUserInfo { SchoolID = Guid.NewGuid(), PersonID = Guid.NewGuid() };

        static FileStorageTests()
        {
            // Mono 的 System.Web 创建 HttpContext 后改读 Web 配置：先让 FileStorage 读取 App.config
            FileStorage.GetTerminalUploadUrl(null, "");
        }

        /// <summary>
        /// Plain libc calls are used here, since the checked name contains literal backslashes.
        /// </summary>
        [DllImport("libc")]
        private static extern IntPtr fopen(string path, string mode);

        [DllImport("libc")]
        private static extern int fgetc(IntPtr stream);

        [DllImport("libc")]
        private static extern int fclose(IntPtr stream);

        [Fact]
        public void SaveImage_SavesAJpegUnderTheUserAndDay()
        {
            string relative = FileStorage.SaveImage(pUserInfo, ModuleNames.CarManage, new Bitmap(4, 4), "photo.png");
            string[] parts = relative.Split('\\');
            // The relative path is school, module, person and day (yyyyMMdd), followed by a GUID
            // file name.
            Assert.Equal(new[] { pUserInfo.SchoolID.ToString(), "CarManage", pUserInfo.PersonID.ToString(), DateTime.Now.ToString("yyyyMMdd") }, parts.Take(4));
            Assert.True(Guid.TryParse(Path.GetFileNameWithoutExtension(parts[4]), out Guid name));
            Assert.Equal(".png", Path.GetExtension(parts[4]));

            // libgdiplus 自己打开路径：图片落在 rootDirectory 的上级文件夹，文件名带反斜杠
            IntPtr jpeg = fopen(Root + "\\" + relative, "rb");
            Assert.NotEqual(IntPtr.Zero, jpeg);
            Assert.Equal(new[] { 0xFF, 0xD8 }, new[] { fgetc(jpeg), fgetc(jpeg) });
            fclose(jpeg);

            string slashed = relative.Replace("\\", "/");
            // GetFilePath turns backslashes into slashes before joining with the root.
            Assert.Equal(Root + "/" + slashed, FileStorage.GetFilePath(pUserInfo, relative));
            Assert.Equal("http://127.0.0.1:8080/files/" + slashed, FileStorage.GetFileURL(pUserInfo, relative));
        }

        [Theory]
        [InlineData("a.JPG", 1, "jpg|png", "200")]
        [InlineData("a.png", 0, "jpg|png", "200.1")]
        [InlineData("a.txt", 1, "jpg|png", "200.2")]
        [InlineData("a.exe", 1, null, "200")]
        public void FileValidate_ChecksEndingAndSize(string fileName, int size, string postfix, string code)
        {
            // "200" means accepted, and the ending check ignores case (a.JPG passes jpg); a null
            // postfix accepts any ending, "200.2" rejects a.txt, and a limit of 0 rejects the
            // seven-byte content with "200.1".
            Assert.Equal(code, FileStorage.FileValidate(UploadRequest.Post(fileName, "content"), size, postfix));
        }

        [Fact]
        public void SaveFile_SavesThePostedFile()
        {
            string relative = FileStorage.SaveFile(pUserInfo, ModuleNames.Common, UploadRequest.Post("notes.txt", "posted"));
            // Unlike SaveImage, SaveFile returns a path with slash separators.
            Assert.StartsWith(pUserInfo.SchoolID + "/Common/" + pUserInfo.PersonID + "/", relative);
            Assert.Equal("posted", File.ReadAllText(FileStorage.GetFilePath(pUserInfo, relative)));
        }

        [Fact]
        public void SaveLogo_SavesUnderTheDomainAndDeletesOldLogos()
        {
            string domain = Guid.NewGuid().ToString();
            string relative = FileStorage.SaveLogo(domain, UploadRequest.Post("logo.png", "logo"));
            Assert.StartsWith(domain + "\\Logo\\", relative);
            // GetFilePath also accepts a null user for logo paths.
            string newLogo = FileStorage.GetFilePath(null, relative);
            Assert.Equal("logo", File.ReadAllText(newLogo));

            string oldLogo = Root + "/" + domain + "/Logo/old.png";
            File.WriteAllText(oldLogo, "old");
            // Dating the old logo eight days back lets the test show that saving a new logo
            // removes it while the first, recent logo stays.
            File.SetLastWriteTime(oldLogo, DateTime.Now.AddDays(-8));
            Assert.StartsWith(domain + "\\Logo\\", FileStorage.SaveLogo(domain, new Bitmap(4, 4), "logo.png"));
            Assert.False(File.Exists(oldLogo));
            Assert.True(File.Exists(newLogo));
        }

        [Theory]
        [InlineData(AppTypes.Android, "http://127.0.0.1:8080/android/")]
        [InlineData(AppTypes.Ios, "http://127.0.0.1:8080/ios/")]
        public void UploadApp_SavesUnderItsKind(AppTypes types, string url)
        {
            string relative = FileStorage.UploadApp(pUserInfo, types, UploadRequest.Post("app.pkg", "app"));
            // App paths order school, person, day and then the app type, and drop the module.
            Assert.StartsWith(pUserInfo.SchoolID + "\\" + pUserInfo.PersonID + "\\" + DateTime.Now.ToString("yyyyMMdd") + "\\" + types + "\\", relative);
            Assert.Equal("app", File.ReadAllText(FileStorage.GetAppFilePath(pUserInfo, relative)));
            // App files use their own root, separate from the files root.
            Assert.Equal("/tmp/dalmero-tests/apps/" + relative.Replace("\\", "/"), FileStorage.GetAppFilePath(pUserInfo, relative));
            // Each app type has its own URL base.
            Assert.Equal(url + relative.Replace("\\", "/"), FileStorage.GetAppURL(pUserInfo, relative, types));
        }

        [Fact]
        public void GetTerminalUploadUrl_JoinsWithSlashes()
        {
            // Backslashes in the relative path become URL slashes.
            Assert.Equal("http://127.0.0.1:8080/terminal/a/b.txt", FileStorage.GetTerminalUploadUrl(pUserInfo, "a\\b.txt"));
        }
    }
}
