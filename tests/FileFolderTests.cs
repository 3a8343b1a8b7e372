/*
 * Tests the FileFolder file, zip and attribute helpers, plus the NetLogs writers, inside the
 * per-test temporary folder from TempFolder. Make and ZipWith build the input files that each test
 * then checks through the helpers.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace DALMERO.Utility.Tests
{
    /// <summary>
    /// FileFolder 与 NetLogs 的测试，在临时文件夹中进行
    /// </summary>
    public class FileFolderTests : TempFolder
    {
        private string Make(string name, string text = "abc")
        {
            // dir ends with a slash, so names such as "sub/b.txt" are simply appended, and any
            // missing subfolder is created first.
            string path = dir + name;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        private string ZipWith(string entryName)
        {
            // Writes a zip with one single-byte entry under a caller-chosen name, such as a name
            // that climbs out of the target folder.
            string path = dir + "one.zip";
            using (ZipOutputStream s = new ZipOutputStream(File.Create(path)))
            {
                s.PutNextEntry(new ZipEntry(entryName));
                s.Write(new byte[] { 65 }, 0, 1);
            }
            return path;
        }

        [Fact]
        public void CreateDir_MakesEveryFolderButTheFileName()
        {
            // The path uses backslashes but is checked with slashes, so both separators must reach
            // the same folders, and the last segment is treated as a file name that is never
            // created.
            Assert.True(FileFolder.CreateDir(dir + @"a\b\c\file.txt"));
            Assert.True(Directory.Exists(dir + "a/b/c"));
            Assert.False(File.Exists(dir + "a/b/c/file.txt"));
        }

        [Fact]
        public void Exists_AnswersForFoldersAndFiles()
        {
            string file = Make("a.txt");
            Assert.True(FileFolder.FolderExists(dir));
            Assert.False(FileFolder.FolderExists(dir + "none"));
            Assert.True(FileFolder.FileExists(file));
            Assert.False(FileFolder.FileExists(dir + "none.txt"));
        }

        [Fact]
        public void Delete_RemovesFilesAndFoldersButKeepsTheFolder()
        {
            string file = Make("a.txt");
            string sub = Make("sub/b.txt");
            // DelAllFile clears only the files directly in dir, which is why the file inside sub
            // survives.
            FileFolder.DelAllFile(dir);
            Assert.False(File.Exists(file));
            Assert.True(File.Exists(sub));
            FileFolder.DelFile(sub);
            // The second call shows that deleting an already missing file does not throw.
            FileFolder.DelFile(sub);
            Assert.False(File.Exists(sub));

            Make("a.txt");
            Make("sub/b.txt");
            // The folder itself must remain, because GetFileSystemEntries on dir has to succeed
            // and return nothing.
            FileFolder.deleteDirAndFiles(dir);
            Assert.Empty(Directory.GetFileSystemEntries(dir));

            Make("a.txt");
            Make("sub/b.txt");
            Assert.True(FileFolder.DeleteDir(dir));
            Assert.Empty(Directory.GetFileSystemEntries(dir));
            // A null path yields false rather than an exception.
            Assert.False(FileFolder.DeleteDir(null));
        }

        [Fact]
        public void GetAllFile_JoinsTheFolderFileNames()
        {
            Assert.Equal("", FileFolder.GetAllFile(dir).ToString());
            // A missing folder gives the same empty text as an empty folder.
            Assert.Equal("", FileFolder.GetAllFile(dir + "none").ToString());
            Make("a.txt");
            Make("b.txt");
            Make("sub/c.txt");
            // Only top-level names are joined with '|', and c.txt in sub is left out; the order is
            // not fixed, so the names are sorted before comparing.
            Assert.Equal(new[] { "a.txt", "b.txt" }, FileFolder.GetAllFile(dir).ToString().Split('|').OrderBy(n => n));
        }

        [Fact]
        public void GetAllFile_ListsEveryFileBelowRecursively()
        {
            Make("a.txt");
            Make("sub/b.txt");
            StringBuilder fileList = new StringBuilder();
            FileFolder.GetAllFile(dir, ref fileList, "");
            // The recursive overload adds full paths; the empty expected entry comes from a
            // separator at one end of the list, which Split turns into an empty string.
            Assert.Equal(new[] { "", dir + "a.txt", dir + "sub/b.txt" }, fileList.ToString().Split('|').OrderBy(n => n));
        }

        [Fact]
        public void BackupFile_CopiesAndOverwritesOnlyWhenAsked()
        {
            string source = Make("a.txt", "new");
            string dest = Make("b.txt", "old");
            // A missing source fails even with overwrite on.
            Assert.False(FileFolder.BackupFile(dir + "none.txt", dir + "c.txt", true));
            // An existing destination with overwrite off is refused and left untouched.
            Assert.False(FileFolder.BackupFile(source, dest, false));
            Assert.Equal("old", File.ReadAllText(dest));
            Assert.True(FileFolder.BackupFile(source, dest, true));
            Assert.Equal("new", File.ReadAllText(dest));
            // Overwrite off still allows copying to a destination that does not exist yet.
            Assert.True(FileFolder.BackupFile(source, dir + "c.txt", false));
            Assert.Equal("new", File.ReadAllText(dir + "c.txt"));
        }

        [Theory]
        [InlineData(new byte[] { 0xEF, 0xBB, 0xBF, 0x41 }, "UTF8")]
        [InlineData(new byte[] { 0xFE, 0xFF, 0x00, 0x41 }, "BigEndianUnicode")]
        [InlineData(new byte[] { 0xFF, 0xFE, 0x41, 0x00 }, "Unicode")]
        [InlineData(new byte[] { 0xEF, 0x41, 0x41 }, "Default")]
        [InlineData(new byte[] { 0xFF }, "Default")]
        [InlineData(new byte[] { 0x41, 0x42, 0x43 }, "Default")]
        public void GetFileEncoding_ReadsTheByteOrderMark(byte[] content, string encoding)
        {
            string file = dir + "a.txt";
            File.WriteAllBytes(file, content);
            // Assert.Same compares against the shared Encoding instance, e.g. EF BB BF maps to
            // Encoding.UTF8, while a partial mark such as EF 41 or a lone FF falls back to
            // Encoding.Default.
            Assert.Same(typeof(Encoding).GetProperty(encoding).GetValue(null), FileFolder.GetFileEncoding(file));
        }

        [Fact]
        public void Sizes_CountEveryFileBelow()
        {
            string file = Make("a.txt", "abc");
            Make("sub/b.txt", "defgh");
            // 3 bytes in a.txt plus 5 in sub/b.txt give 8, so the size includes subfolders.
            Assert.Equal(8, FileFolder.GetDirectorySize(dir));
            Assert.Equal(3, FileFolder.GetFileSize(file));
            // A missing file reports size 0 instead of throwing.
            Assert.Equal(0, FileFolder.GetFileSize(dir + "none.txt"));
        }

        [Fact]
        public void PhotoZip_ZipsTheFilesAndUnzipsThemUnderThePrefix()
        {
            Make("in/a.txt", "abc");
            Make("in/b.txt", "defgh");
            FileFolder.PhotoZipFile(dir + "in", dir + "photo.zip");
            using (ZipFile zip = new ZipFile(dir + "photo.zip"))
            {
                // Only the file names are compared, since entry names may carry folder parts.
                Assert.Equal(new[] { "a.txt", "b.txt" }, zip.Cast<ZipEntry>().Select(e => Path.GetFileName(e.Name)).OrderBy(n => n));
                Assert.Equal(5, zip.Cast<ZipEntry>().Single(e => e.Name.EndsWith("b.txt")).Size);
            }

            Make("in/sub/c.txt", "ij");
            FileFolder.CompressDirectory(dir + "in", dir + "in.zip");
            // The x_ prefix is joined to each entry name as plain text, so sub/c.txt ends up as
            // x_sub/c.txt under out.
            FileFolder.PhotoUnZip(dir + "in.zip", dir + "out/x_");
            Assert.Equal("abc", File.ReadAllText(dir + "out/x_a.txt"));
            Assert.Equal("defgh", File.ReadAllText(dir + "out/x_b.txt"));
            Assert.Equal("ij", File.ReadAllText(dir + "out/x_sub/c.txt"));

            // An entry named ../up.txt would resolve to dir itself, so the call must throw and
            // leave no file there.
            Assert.ThrowsAny<Exception>(() => FileFolder.PhotoUnZip(ZipWith("../up.txt"), dir + "out/"));
            Assert.False(File.Exists(dir + "up.txt"));
        }

        [Fact]
        public void CompressDirectory_AndExtract_KeepTheSubfolders()
        {
            Make("in/a.txt", "abc");
            Make("in/sub/b.txt", "defgh");
            FileFolder.CompressDirectory(dir + "in", dir + "all.zip", 6, 1024);
            Directory.CreateDirectory(dir + "out");
            FileFolder.Extract(dir + "all.zip", dir + "out");
            Assert.Equal("abc", File.ReadAllText(dir + "out/a.txt"));
            Assert.Equal("defgh", File.ReadAllText(dir + "out/sub/b.txt"));

            // Extract must also refuse the ../up.txt entry instead of writing beside out.
            Assert.ThrowsAny<Exception>(() => FileFolder.Extract(ZipWith("../up.txt"), dir + "out"));
            Assert.False(File.Exists(dir + "up.txt"));
        }

        [Fact]
        public void SetDirAttrNormal_ClearsAttributesBelow()
        {
            string file = Make("sub/a.txt");
            File.SetAttributes(file, FileAttributes.ReadOnly);
            Assert.True(FileFolder.SetDirAttrNormal(dir));
            // ReadOnly on a file one level down becomes Normal, so the walk goes into subfolders.
            Assert.Equal(FileAttributes.Normal, File.GetAttributes(file));
            // A missing folder returns false.
            Assert.False(FileFolder.SetDirAttrNormal(dir + "none"));
        }

        [Fact]
        public void NetLogs_AppendEntriesToTheDayFiles()
        {
            // A fresh message identifies this run's entries, because the log files sit under the
            // base directory and keep earlier runs' text.
            string message = Guid.NewGuid().ToString();
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            // An explicit date selects both the file name and a different folder:
            // Log/2001-02-03.System.txt, rather than System/Log with today's date.
            NetLogs.WriteTextLog("Save", message, new DateTime(2001, 2, 3));
            NetLogs.WriteTextLog("Save", message + "2", new DateTime(2001, 2, 3));
            NetLogs.WriteTextLog("Load", message);
            NetLogs.WriteDeleteLog("Delete", message);
            string log = File.ReadAllText(baseDir + "Log/2001-02-03.System.txt");
            Assert.Contains("Time:    " + new DateTime(2001, 2, 3) + "\r\nAction:  Save\r\nMessage: " + message + "\r\n", log);
            // The second write lands in the same day file, so entries are appended rather than
            // replacing the file.
            Assert.Contains("Message: " + message + "2\r\n", log);
            Assert.Contains("Action:  Load\r\nMessage: " + message + "\r\n", File.ReadAllText(baseDir + "System/Log/" + today + ".System.txt"));
            Assert.Contains("Action:  Delete\r\nMessage: " + message + "\r\n", File.ReadAllText(baseDir + "System/DeleteLog/" + today + ".System.txt"));
        }
    }
}
