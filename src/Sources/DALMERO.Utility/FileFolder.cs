/*
 * Static helpers for file-system chores: creating folders from a site-relative path or through a
 * native call, checking whether things exist, deleting, listing files, measuring sizes, copying,
 * guessing a text encoding from its byte-order mark, and packing or unpacking zip archives with
 * SharpZipLib. The class keeps no state. Each method stands alone and works on the paths it is
 * given. The recursive members (the ref overload of GetAllFile, GetDirectorySize, the private
 * CompressDirectory and SetDirAttrNormal) handle a folder's files first and then descend into each
 * subfolder. CreateFolder is the only member that needs a live HttpContext.
 */
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.Configuration;
using System.Web.Security;

namespace DALMERO.Utility
{
    /// <summary>
    /// 文件夹操作类
    /// </summary>
    public class FileFolder
    {
        /// <summary>
        /// MakeSureDirectoryPathExists
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        [DllImport("dbgHelp", SetLastError = true)]
        private static extern bool MakeSureDirectoryPathExists(string name);

        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="filePath">路径</param>
        /// <returns></returns>
        public static void CreateFolder(string filePath)
        {
            // Splits a virtual path on "/" and keeps the first segment, such as "~", as the base.
            // Each later segment extends the prefix, and every prefix is mapped and created in
            // turn, so "~/upload/img/a" creates "~/upload", then "~/upload/img", then
            // "~/upload/img/a". A path with no "/" creates nothing.
            string[] filePathSplit = filePath.Split(new string[] { "/" }, StringSplitOptions.None);
            string key = filePathSplit[0];
            for (int i = 1; i < filePathSplit.Length; i++)
            {
                key = key + "/" + filePathSplit[i];
                // Server.MapPath needs the current request, so calling this outside a request
                // fails with a NullReferenceException because HttpContext.Current is null.
                string path = HttpContext.Current.Server.MapPath(key);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
        }

        /// <summary>
        /// 创建目录
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool CreateDir(string name)
        {
            // Passes the native result straight through: false means at least one folder could not
            // be created.
            return MakeSureDirectoryPathExists(name);
        }

        /// <summary>
        /// 判断文件夹是否存在
        /// </summary>
        /// <param name="folderPath">绝对路径</param>
        /// <returns></returns>
        public static bool FolderExists(string folderPath)
        {
            return Directory.Exists(folderPath);
        }

        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="filename">绝对路径</param>
        /// <returns></returns>
        public static bool FileExists(string filename)
        {
            return File.Exists(filename);
        }

        /// <summary>
        /// 删除该文件夹下的所有文件
        /// </summary>
        /// <param name="path">绝对路径</param>
        public static void DelAllFile(string path)
        {
            // Deletes only the files directly inside the folder; subfolders and their contents are
            // kept. A missing folder makes GetFiles throw.
            DirectoryInfo di = new DirectoryInfo(path);
            FileInfo[] fis = di.GetFiles();
            foreach (FileInfo fi in fis)
            {
                fi.Delete();
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="filePath">绝对路径</param>
        public static void DelFile(string filePath)
        {
            // A missing file is silently ignored, so calling this twice is harmless.
            if (FileExists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// 获得该文件夹下的所有文件
        /// </summary>
        /// <param name="path">绝对路径</param>
        public static StringBuilder GetAllFile(string path)
        {
            // Builds a "|" separated list of the file names (not full paths) directly inside the
            // folder, for example "a.txt|b.png". Any error is swallowed, and whatever was
            // collected before it is returned.
            StringBuilder fileList = new StringBuilder();
            try
            {
                DirectoryInfo dir = new DirectoryInfo(path);
                FileInfo[] files = dir.GetFiles();
                for (int i = 0; i < files.Length; i++)
                {
                    fileList.Append(files[i].Name + "|");
                }
            }
            catch { }
            // Drops the trailing "|" left by the loop. An empty or unreadable folder returns an
            // empty builder.
            if (!fileList.Length.Equals(0))
            {
                return fileList.Remove(fileList.Length - 1, 1);
            }
            return fileList;
        }

        /// <summary>
        /// 获得该文件夹下的所有文件
        /// <param name="path">绝对路径</param>
        /// <param name="fileList">返回列表</param>
        /// <param name="delStr">要去除的绝对路径</param>
        /// </summary>
        public static void GetAllFile(string path, ref StringBuilder fileList, string delStr)
        {
            // Recursive overload. It appends the full path of every file in the tree, plus "|", to
            // the caller's builder, with the delStr prefix removed. An empty delStr means the
            // starting path itself is the prefix.
            if (delStr.Equals(""))
            {
                delStr = path;
            }
            // Makes sure the prefix ends with a backslash so the removed part leaves no leading
            // separator. For example, with delStr "C:\d", the file "C:\d\x\y.txt" becomes
            // "x\y.txt|". A null delStr throws at the Equals call above.
            delStr = delStr.Substring(delStr.Length - 1)
                .Equals("\\") ? delStr : delStr + "\\";
            // Replace runs over the whole builder after each append, so any earlier text in it
            // that contains the prefix is stripped too. Unlike the first overload, the trailing
            // "|" is kept.
            string[] dir = Directory.GetFiles(path);
            foreach (string subPath in dir)
            {
                //得到该文件夹下所有文件的文件名
                fileList.Append(subPath + "|")
                    .Replace(delStr, "");
            }
            string[] dirFolder = Directory.GetDirectories(path);
            foreach (string subPath in dirFolder)
            {
                // Passes down the prefix that is already normalized, so every level strips the
                // same root and names stay relative to the top folder.
                GetAllFile(subPath, ref fileList, delStr);
            }
        }

        /// <summary>
        /// 备份文件
        /// </summary>
        /// <param name="sourceFileName">源文件绝对路径</param>
        /// <param name="destFileName">目标文件绝对路径</param>
        /// <param name="overwrite">是否覆盖</param>
        public static bool BackupFile(string sourceFileName, string destFileName, bool overwrite)
        {
            // Returns false without copying when the source is missing, or when the target exists
            // and overwrite is false.
            if (!File.Exists(sourceFileName))
            {
                return false;
            }
            if (!overwrite && File.Exists(destFileName))
            {
                return false;
            }
            try
            {
                // The copy can always overwrite because the no-overwrite case was already refused
                // above. An I/O or permission error turns into false.
                File.Copy(sourceFileName, destFileName, true);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取文件编码
        /// </summary>
        /// <param name="fileName">文件物理绝对路径</param>
        public static Encoding GetFileEncoding(string fileName)
        {
            // Reads only the first three bytes. A missing file, or a file too short for the
            // comparisons actually reached, throws inside the try and falls back to
            // Encoding.Default. A one-byte file starting with 0xEF ends up here because it fails
            // when reading ss[1].
            try
            {
                FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                BinaryReader r = new BinaryReader(fs, Encoding.Default);
                Byte[] ss = r.ReadBytes(3);
                r.Close();
                fs.Close();
                fs.Dispose();
                // All three recognized byte-order marks start with a byte of 0xEF or higher (EF,
                // FE, FF), so any lower first byte goes straight to Default.
                if (ss[0] >= 0xEF)
                {
                    // The && checks stop at the first mismatch, so a two-byte file FF FE never
                    // reads ss[2] and is still reported as little-endian Unicode.
                    if (ss[0] == 0xEF && ss[1] == 0xBB && ss[2] == 0xBF)
                    {
                        return Encoding.UTF8;
                    }
                    else if (ss[0] == 0xFE && ss[1] == 0xFF)
                    {
                        return Encoding.BigEndianUnicode;
                    }
                    else if (ss[0] == 0xFF && ss[1] == 0xFE)
                    {
                        return Encoding.Unicode;
                    }
                    else
                    {
                        return Encoding.Default;
                    }
                }
                else
                {
                    return Encoding.Default;
                }
            }
            catch
            {
                return Encoding.Default;
            }
        }

        /// <summary>
        /// 计算目录大小
        /// </summary>
        /// <param name="path">绝对路径</param>
        /// <returns></returns>
        public static long GetDirectorySize(string path)
        {
            // 1.初始化
            long total = 0;
            // 2.累积当前目录所在文件的大小
            string[] files = Directory.GetFiles(path);
            foreach (string file in files)
            {
                total += new FileInfo(file).Length;
            }
            // 3.累积子目录的大小
            string[] dirs = Directory.GetDirectories(path);
            foreach (string dir in dirs)
            {
                // Adds each subfolder's total recursively. Nothing is caught, so one unreadable
                // file or folder anywhere in the tree makes the whole call throw.
                total += GetDirectorySize(dir);
            }
            return total;
        }

        /// <summary>
        /// 计算文件大小
        /// </summary>
        /// <param name="path">文件的绝对路径</param>
        public static long GetFileSize(string path)
        {
            // A missing file reports 0, the same as an empty file.
            if (!FileExists(path))
            {
                return 0;
            }
            return new FileInfo(path).Length;
        }

        /// <summary>
        /// 相片压缩
        /// </summary>
        /// <param name="inFile">输入路径</param>
        /// <param name="outFile">输出路径</param>
        public static void PhotoZipFile(string inFile, string outFile)
        {
            // Zips only the files directly inside the folder inFile into the archive outFile;
            // subfolders are not included.
            string[] filenames = System.IO.Directory.GetFiles(inFile);
            Crc32 crc = new Crc32();

            ZipOutputStream s = new ZipOutputStream(File.Create(outFile));

            s.SetLevel(6); // 压缩质量和压缩速度的平衡点

            foreach (string file in filenames)
            {

                //打开要压缩的文件
                FileStream fs = File.OpenRead(file);

                // The whole file is read into memory so its size and CRC can be set on the entry
                // before its data is written.
                byte[] buffer = new byte[fs.Length];
                fs.Read(buffer, 0, buffer.Length);
                // The entry is named with the path string exactly as returned by GetFiles, not a
                // name relative to inFile.
                ZipEntry entry = new ZipEntry(file);

                entry.DateTime = DateTime.Now;
                entry.Size = fs.Length;

                fs.Close();

                // The single Crc32 instance is reset for each file so each entry's checksum covers
                // only its own bytes.
                crc.Reset();
                crc.Update(buffer);

                entry.Crc = crc.Value;

                // PutNextEntry must come before Write; it closes the previous entry and starts
                // this one.
                s.PutNextEntry(entry);

                s.Write(buffer, 0, buffer.Length);

            }
            // Finish writes the archive's central directory; Close then releases the underlying
            // file stream.
            s.Finish();
            s.Close();
        }

        /// <summary>
        /// 相片解压缩
        /// </summary>
        /// <param name="filePath">解压文件</param>
        /// <param name="outFile">输出文件</param>
        public static void PhotoUnZip(string filePath, string outFile)
        {
            // outFile is a prefix that is joined directly to each entry name, so it needs a
            // trailing separator. For example, "D:\out\" plus "img/a.jpg" gives
            // "D:\out\img/a.jpg".
            ZipInputStream s = new ZipInputStream(File.OpenRead(filePath));
            ZipEntry theEntry;
            while ((theEntry = s.GetNextEntry()) != null)
            {
                string directoryName = Path.GetDirectoryName(outFile + theEntry.Name);
                string fileName = Path.GetFileName(theEntry.Name);
                // Resolves both paths. If an entry name such as "../x.jpg" resolves outside the
                // output folder, the stream is closed and the method throws.
                if (!Path.GetFullPath(outFile + theEntry.Name).StartsWith(Path.GetFullPath(outFile), StringComparison.Ordinal))
                {
                    s.Close();
                    throw new Exception("压缩文件中的路径超出输出目录：" + theEntry.Name);
                }
                // Creates the target folder for every entry, including entries that are only
                // directories.
                Directory.CreateDirectory(directoryName);
                // Directory entries have no file name, so only their folder is created.
                if (fileName != String.Empty)
                {
                    FileStream streamWriter = File.Create(outFile + theEntry.Name);
                    int size = 2048;
                    byte[] data = new byte[2048];
                    while (true)
                    {
                        // Copies the current entry in 2048-byte chunks until Read returns 0, which
                        // marks the end of that entry.
                        size = s.Read(data, 0, data.Length);
                        if (size > 0)
                        {
                            streamWriter.Write(data, 0, size);
                        }
                        else
                        {
                            break;
                        }
                    }
                    streamWriter.Close();
                }
            }
            s.Close();
        }

        /// <summary>
        /// 创建压缩文件
        /// </summary>
        /// <param name="dirPath">需要压缩的文件夹绝对路径</param>
        /// <param name="fileName">压缩后的文件虚拟路径</param>
        /// <param name="level">压缩质量(1-9)默认9</param>
        /// <param name="bufferSize">缓存大小(字节，默认4)</param>
        public static void CompressDirectory(string dirPath, string fileName, int level = 9, int bufferSize = 4)
        {
            // fileName goes to File.Create, so it is used as a file-system path. The buffer is
            // shared by the whole recursion; with the default size of 4, each read and write moves
            // at most 4 bytes.
            byte[] buffer = new byte[bufferSize];
            using (ZipOutputStream s = new ZipOutputStream(File.Create(fileName)))
            {
                s.SetLevel(level);
                // The folder is passed as both root and starting path, so entry names are built
                // relative to it.
                CompressDirectory(dirPath, dirPath, s, buffer);
                s.Finish();
                s.Close();
            }
        }

        /// <summary>
        /// 压缩目录中的文件
        /// </summary>
        /// <param name="root">文件夹的绝对路径</param>
        /// <param name="path">压缩后的虚拟路径</param>
        /// <param name="s">ZipOutputStream流</param>
        /// <param name="buffer">缓冲区大小</param>
        private static void CompressDirectory(string root, string path, ZipOutputStream s, byte[] buffer)
        {

            // Strips a trailing "/" from the root so the relative part keeps its leading
            // separator. For example, root "D:/data" and path "D:/data/img" give folder "/img/",
            // and its files are stored as "/img/a.jpg".
            root = root.TrimEnd('/');

            FileStream fs;

            //获取指定目录下的所有文件文件
            var fileNames = Directory.GetFiles(path);
            //获取该目录下的所有下级目录
            var directoryNames = Directory.GetDirectories(path);
            //root.Length 根目录长度
            string folder = path.Replace(root, "");
            //folder 文件虚拟目录
            if (folder != "")
                folder = folder.Replace("//", "/") + "/";

            foreach (string file in fileNames)
            {   // 先压缩文件
                // Files at the top level get an empty folder part, so their entry name is just the
                // file name.
                ZipEntry entry = new ZipEntry(folder + Path.GetFileName(file));
                entry.DateTime = DateTime.Now;
                s.PutNextEntry(entry);
                using (fs = File.OpenRead(file))
                {

                    int sourceBytes;
                    // Copies until a Read returns 0. That last zero-length Write adds nothing to
                    // the entry.
                    do
                    {
                        sourceBytes = fs.Read(buffer, 0, buffer.Length);
                        s.Write(buffer, 0, sourceBytes);
                    } while (sourceBytes > 0);
                }
            }

            // 文件遍历完毕之后递归压缩文件夹
            foreach (string directory in directoryNames)
            {
                // A name ending in "/" marks a directory entry. It is written before the folder's
                // own contents are added recursively.
                ZipEntry entry = new ZipEntry(directory.Replace(root, "").Replace("//", "/") + "/");
                s.PutNextEntry(entry);
                CompressDirectory(root, directory, s, buffer);
            }
        }

        /// <summary>
        /// 解压缩压缩的文件
        /// </summary>
        /// <param name="zipFilePath">压缩文件的绝对路径(创建的压缩文件路径)</param>
        /// <param name="extractPath">解压到的目录(文件路径)</param>
        /// <param name="bufferSize">缓冲大小(字节，默认4)</param>
        public static void Extract(string zipFilePath, string extractPath, int bufferSize = 4)
        {
            // 解压目录以/结尾
            extractPath = extractPath.TrimEnd('/') + "/";

            // Buffer size sets the chunk size of every read and write; the default is 4 bytes.
            byte[] buffer = new byte[bufferSize];
            int sourceBytes;
            using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipFilePath)))
            {
                // 解压所有文件
                ZipEntry entry;
                while ((entry = s.GetNextEntry()) != null)
                {
                    // Throws as soon as an entry would resolve outside the extract folder. The
                    // using block closes the archive stream, and files extracted before that entry
                    // are kept.
                    if (!Path.GetFullPath(extractPath + entry.Name).StartsWith(Path.GetFullPath(extractPath), StringComparison.Ordinal))
                    {
                        throw new Exception("压缩文件中的路径超出解压目录：" + entry.Name);
                    }
                    // A top-level entry has an empty directory name, so no folder is created for
                    // it.
                    string directoryName = Path.GetDirectoryName(entry.Name);
                    string fileName = Path.GetFileName(entry.Name);
                    if (directoryName.Length > 0)
                    {
                        Directory.CreateDirectory(extractPath + directoryName);
                    }
                    if (fileName != String.Empty)
                    {
                        using (FileStream streamWriter = File.Create(extractPath + entry.Name.Replace("/", "//")))
                        {
                            while (true)
                            {
                                // Reads the current entry until Read returns 0, then moves on to
                                // the next entry.
                                sourceBytes = s.Read(buffer, 0, buffer.Length);
                                if (sourceBytes > 0)
                                {
                                    streamWriter.Write(buffer, 0, sourceBytes);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// 设置文件夹及子文件属性为普通
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns>false失败true成功</returns>
        public static bool SetDirAttrNormal(string strPath)
        {
            // Recursively clears file and folder attributes (read-only, hidden and so on). The
            // first exception at a level stops the remaining items at that level and gives false.
            bool returnB = true;
            try
            {
                string[] strPaths = Directory.GetFiles(strPath);
                string[] str = Directory.GetDirectories(strPath);
                int iPath = strPaths.Length;
                for (int i = 0; i < iPath; i++)
                {
                    // Normal replaces every attribute on each file directly in this folder.
                    File.SetAttributes(strPaths[i], FileAttributes.Normal);

                }
                int iDirectory = str.Length;
                if (iDirectory > 0)
                {
                    for (int i = 0; i < iDirectory; i++)
                    {

                        DirectoryInfo dirInfo = new DirectoryInfo(str[i]);
                        // Setting 0 clears the subfolder's own attributes before its contents are
                        // handled by the recursive call.
                        dirInfo.Attributes = 0;
                        SetDirAttrNormal(str[i]);
                    }
                }
            }
            catch
            {
              returnB=false;
            }
            return returnB;
        }

        /// <summary>
        /// 删除指定目录下的所有子目录及文件
        /// </summary>
        /// <param name="strPath">目录的路径</param>
        public static void deleteDirAndFiles(string strPath)
        {
            // Empties the folder but keeps the folder itself: subfolders are deleted with all
            // their contents, then the top-level files. A missing path throws.
            if (Directory.GetDirectories(strPath).Length != 0)
            {
                foreach (string iDirectory in Directory.GetDirectories(strPath))
                {
                    Directory.Delete(iDirectory, true);
                }
            }
            if (Directory.GetFiles(strPath).Length != 0)//删除当前目录下所有文件
            {
                foreach (string iPath in Directory.GetFiles(strPath))
                {
                    
                    File.Delete(iPath);
                }
            }
            
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns></returns>
        public static bool DeleteDir(string strPath)
        {
            try
            {

                // Surrounding whitespace is trimmed before the existence check.
                strPath = strPath.Trim();
                // A folder that does not exist counts as success. Only the folder's contents are
                // removed, never the folder itself.
                if (System.IO.Directory.Exists(strPath))
                {
                    string[] dirList = System.IO.Directory.GetDirectories(strPath);//文件夹列表
                    string[] fileList = System.IO.Directory.GetFiles(strPath);//文件列表

                    foreach (string f in fileList)        //删除文件
                    {
                        File.Delete(f);
                    }

                    foreach (string d in dirList)        //删除文件夹
                    {
                        System.IO.Directory.Delete(d, true);
                    }
                }

             

                return true;
            }

            catch (Exception)
            {
                // Any failure returns false, possibly after some files or folders were already
                // deleted.
                return false;
            }

        }
    }
}
