/*
 * Saves uploaded files, bitmaps, logos and app packages under configured root folders, and turns
 * the relative paths it returns back into physical paths or URLs. The static constructor reads
 * every root folder and base URL from the appSettings once. If isFileTransform parses as true, it
 * also reads the network-disk settings and maps a drive through CreateConnection before any member
 * can run. The save methods build a folder from the user's SchoolID, module and PersonID (or a
 * domain ID for logos) plus today's date, create it if needed, store the content under a GUID name
 * from RenameFileName, and return the path relative to the root. GetFilePath, GetFileURL and the
 * app getters later join that path to a root or base URL.
 */
using System;
using System.Linq;
using System.Text;
using System.IO; 
using System.Drawing;
using System.Web;
using System.Web.Configuration;

namespace DALMERO.Utility
{
    /// <summary>
    /// 文件存储基类
    /// </summary>
    public static class FileStorage 
    {
        /// <summary>
        /// 图片显示根地址
        /// </summary>
        static readonly string IMAGE_BASE_URL = "";

        /// <summary>
        /// 图片存储根目录 
        /// </summary>
        static readonly string IMAGE_ROOT_DIR = "";

        /// <summary>
        /// 应用程序根目录
        /// </summary>
        static readonly string APP_ROOT_DIR = "";

        /// <summary>
        /// IOSAPP下载地址
        /// </summary>
        static readonly string APP_IOS_URL = "";
        /// <summary>
        /// 安卓APP下载地址
        /// </summary>
        static readonly string APP_ANDROID_URL = "";

        /// <summary>
        /// 终端上传地址
        /// </summary>
        static readonly string TERMINAL_UPLOAD_URL = "";

        /// <summary>
        /// 是否需要进行文件中转（若为false，则文件直接存储至web服务器上），true时，需完成下列参数配置
        /// </summary>
        static readonly bool IS_FILE_TRANSFORM = false;

        /// <summary>
        /// 网络磁盘的账号
        /// </summary>
        static readonly string NETWORK_DISK_USER_NAME = "";

        /// <summary>
        /// 网络磁盘密码
        /// </summary>
        static readonly string NETWORK_DISK_USER_PASSWORD = "";

        /// <summary>
        /// 需映射网络磁盘的盘符（映射后，开始监控）
        /// </summary>
        static readonly string VISTRUAL_DRIVER_LETTER = "";

        /// <summary>
        /// 需要映射的文件盘符（需要映射的文件完整路径）
        /// </summary>
        static readonly string VISTRUAL_DRIVER_LETTER_MAPPING_FOLDER = "";

        /// <summary>
        /// Runs once, before the first use of any member. A missing key leaves the field null. An
        /// exception here, such as from CreateConnection, surfaces as a TypeInitializationException
        /// and leaves the class unusable in that AppDomain.
        /// </summary>
        static FileStorage()
        {
            IMAGE_BASE_URL = WebConfigurationManager.AppSettings["imageBaseUrl"];
            IMAGE_ROOT_DIR = WebConfigurationManager.AppSettings["rootDirectory"];

            APP_ROOT_DIR = WebConfigurationManager.AppSettings["appDirectory"];

            APP_IOS_URL = WebConfigurationManager.AppSettings["appIosUrl"];
            APP_ANDROID_URL = WebConfigurationManager.AppSettings["appAndroidUrl"];

            TERMINAL_UPLOAD_URL = WebConfigurationManager.AppSettings["terminalUploadUrl"];

            // Only text that bool.TryParse accepts ("true" or "false", in any case) changes the
            // flag. A missing key or any other text keeps it false.
            string isFileTransform = WebConfigurationManager.AppSettings["isFileTransform"];
            bool isNeedTranform;
            if (!string.IsNullOrWhiteSpace(isFileTransform) && bool.TryParse(isFileTransform, out isNeedTranform))
            {
                IS_FILE_TRANSFORM = isNeedTranform;
            }

            //如果需要进行文件获取，则进行映射到虚拟的目录
            if (IS_FILE_TRANSFORM)
            {
                NETWORK_DISK_USER_NAME = WebConfigurationManager.AppSettings["networkDiskUserName"];
                NETWORK_DISK_USER_PASSWORD = WebConfigurationManager.AppSettings["networkDiskUserPassword"];
                VISTRUAL_DRIVER_LETTER = WebConfigurationManager.AppSettings["vistrualDriverLetter"];
                VISTRUAL_DRIVER_LETTER_MAPPING_FOLDER = WebConfigurationManager.AppSettings["vistrualDriverLetterMappingFolder"];

                // The network settings are read first because CreateConnection uses them.
                CreateConnection();
            }
        }


        /// <summary>
        /// 保存图片
        /// </summary>
        /// <param name="pUserInfo">当前用户</param>
        /// <param name="pModule">模块</param>
        /// <param name="bitmap">图片数据</param>
        /// <returns>图片保存路径</returns>
        public static string SaveImage(WSUserInfo pUserInfo, ValueObject.ModuleNames pModule, Bitmap bitmap, string imageName)
        {
            // With SchoolID 12, module CusVisit and PersonID 7, the file goes to
            // "<root>\12\CusVisit\7\<yyyyMMdd>\<guid>.png" and the method returns
            // "12\CusVisit\7\<yyyyMMdd>\<guid>.png", with backslashes.
            StringBuilder FileLocalPath = new StringBuilder();
            StringBuilder RelationPath = new StringBuilder();
            FileLocalPath.Append(IMAGE_ROOT_DIR + "\\");
            FileLocalPath.Append(string.Format("{0}\\{1}\\{2}", pUserInfo.SchoolID, pModule, pUserInfo.PersonID));
            FileLocalPath.Append("\\" + DateTime.Now.ToString("yyyyMMdd") + "\\");
            RelationPath.Append(string.Format("{0}\\{1}\\{2}", pUserInfo.SchoolID, pModule, pUserInfo.PersonID));
            RelationPath.Append("\\" + DateTime.Now.ToString("yyyyMMdd") + "\\");
            string fullPath = FileLocalPath.ToString();
            string renameImageName = RenameFileName(imageName);
            if (!Directory.Exists(fullPath))
            {
                Directory.CreateDirectory(fullPath);
            }
            string bitmapPath = fullPath + renameImageName;
            // Always encoded as JPEG, whatever extension imageName carries.
            bitmap.Save(bitmapPath, System.Drawing.Imaging.ImageFormat.Jpeg);
            return RelationPath.ToString() + renameImageName;
        }

        /// <summary>
        /// 保存附件
        /// </summary>
        /// <param name="pUserInfo">当前用户</param>
        /// <param name="pModule">模块</param>
        /// <param name="pFile">文件数据</param>
        /// <returns>文件保存路径</returns>
        public static string SaveFile(WSUserInfo pUserInfo, ValueObject.ModuleNames pModule, HttpPostedFile pFile)
        {
            // Same folder layout as SaveImage, but the returned relative path uses forward
            // slashes.
            StringBuilder FileLocalPath = new StringBuilder();
            StringBuilder RelationPath = new StringBuilder();
            FileLocalPath.Append(IMAGE_ROOT_DIR + "\\");
            FileLocalPath.Append(string.Format("{0}\\{1}\\{2}", pUserInfo.SchoolID, pModule, pUserInfo.PersonID));
            FileLocalPath.Append("\\" + DateTime.Now.ToString("yyyyMMdd") + "\\");
            RelationPath.Append(string.Format("{0}\\{1}\\{2}", pUserInfo.SchoolID, pModule, pUserInfo.PersonID));
            RelationPath.Append("\\" + DateTime.Now.ToString("yyyyMMdd") + "\\");
            string fullPath = FileLocalPath.ToString();
            // Only the extension of the client's file name is kept; the rest of the name is
            // replaced by a GUID.
            string renameImageName = RenameFileName(pFile.FileName);
            if (!Directory.Exists(fullPath))
            {
                Directory.CreateDirectory(fullPath);
            }
            string bitmapPath = fullPath + renameImageName;
            
            pFile.SaveAs(bitmapPath);
            return (RelationPath.ToString() + renameImageName).Replace("\\","/");
        }

        /// <summary>
        /// Returns a status string: "200" when the file passes, "200.1" when it is larger than size
        /// megabytes, and "200.2" when its extension is not in postfix. For example, size 2 allows
        /// up to 2 * 1024 * 1024 = 2,097,152 bytes. The limit is computed in int, so a size of 2048
        /// or more overflows. A null postfix checks the size only.
        /// </summary>
        public static string FileValidate(HttpPostedFile file, int size, string postfix = null)
        {
            if (postfix == null)
            {
                if (file.ContentLength <= size * 1024 * 1024)
                {
                    return "200";
                }
                return "200.1";
            }
            else
            {
                // Takes the text after the last dot and uppercases it; a name with no dot yields
                // the whole name.
                var extention = file.FileName.Substring(file.FileName.LastIndexOf('.') + 1).ToUpper();
                // postfix is a "|" separated list compared without regard to case, so "jpg|png"
                // accepts "photo.JPG".
                if (postfix.Split('|').Where(source => source.ToUpper() == extention).Any())
                {
                    if (file.ContentLength <= size * 1024 * 1024)
                    {
                        return "200";
                    }
                    return "200.1";
                }
                return "200.2";
            }
        }

        /// <summary>
        /// 获取图片路径
        /// </summary>
        /// <param name="pUserInfo">当前用户</param>
        /// <param name="pFileRelativePath">相对路径</param>
        /// <returns></returns>
        public static string GetFilePath(WSUserInfo pUserInfo, string pFileRelativePath)
        {
            // Turns backslashes into "/" and joins the result to the storage root with "/", which
            // turns a relative path from the save methods back into a physical path.
            string replayRelativePath = pFileRelativePath.Replace("\\", "/");
            return string.Format(@"{0}/{1}", IMAGE_ROOT_DIR, replayRelativePath); 
        }

        /// <summary>
        ///  上传logo
        /// </summary>
        /// <param name="pDomainID"></param>
        /// <param name="pFile"></param>
        /// <returns></returns>
        public static string SaveLogo(string pDomainID, HttpPostedFile pFile)
        {
            // Stores the logo under "<root>\<domainID>\Logo\" with no date folder and no cleanup,
            // and returns "<domainID>\Logo\<guid><ext>".
            StringBuilder FileLocalPath = new StringBuilder();
            StringBuilder RelationPath = new StringBuilder();
            FileLocalPath.Append(IMAGE_ROOT_DIR + "\\");
            FileLocalPath.Append(string.Format("{0}\\Logo\\", pDomainID));
            RelationPath.Append(string.Format("{0}\\Logo\\", pDomainID));
            string fullPath = FileLocalPath.ToString();
            string renameImageName = RenameFileName(pFile.FileName);
            if (!Directory.Exists(fullPath))
            {
                Directory.CreateDirectory(fullPath);
            }
            string bitmapPath = fullPath + renameImageName;

            pFile.SaveAs(bitmapPath);
            return RelationPath.ToString()  + renameImageName;
        }

        /// <summary>
        /// 保存Logo
        /// </summary>
        /// <param name="pDomainID">域ID</param>
        /// <param name="bitmap">Logo数据</param>
        /// <param name="imageName">图片名称</param>
        /// <returns>图片保存路径</returns>
        public static string SaveLogo (string pDomainID, Bitmap bitmap, string imageName)
        {
            StringBuilder FileLocalPath = new StringBuilder();
            StringBuilder RelationPath = new StringBuilder();
            //根路径
            FileLocalPath.Append(IMAGE_ROOT_DIR + "\\");
            FileLocalPath.Append(string.Format("{0}\\Logo\\", pDomainID));
            RelationPath.Append(string.Format("{0}\\Logo\\", pDomainID));
            //清理文件 超过7天删除
            if (!Directory.Exists(FileLocalPath.ToString()))
            {
                Directory.CreateDirectory(FileLocalPath.ToString());
            }
            else
            {
                // Before saving, deletes each file in the logo folder created 7 or more whole days
                // ago. TimeSpan.Days truncates, so a file 6 days and 23 hours old is kept.
                var files = Directory.GetFiles(FileLocalPath.ToString()).Select(p => new FileInfo(p));
                foreach (FileInfo file in files)
                {
                    if ((DateTime.Now - file.CreationTime).Days >= 7)
                    {
                        file.Delete();
                    }
                }
            }
            string fullPath = FileLocalPath.ToString();
            string renameImageName = RenameFileName(imageName);
            if (!Directory.Exists(fullPath))
            {
                Directory.CreateDirectory(fullPath);
            }
            string bitmapPath = fullPath + renameImageName;
            bitmap.Save(bitmapPath);
            return RelationPath.ToString() + renameImageName;
        }

        /// <summary>
        /// 获取图片URL
        /// </summary>
        /// <param name="pUserInfo">当前用户信息</param>
        /// <param name="pFileRelativePath">图片保存路径</param>
        /// <returns></returns>
        public static string GetFileURL(WSUserInfo pUserInfo, string pFileRelativePath)
        {
            string replayRelativePath = pFileRelativePath.Replace("\\", "/");
            return string.Format(@"{0}{1}", IMAGE_BASE_URL, replayRelativePath); 
        }

        /// <summary>
        /// 上传APP
        /// </summary>
        /// <param name="pUserInfo"></param>
        /// <param name="pTypes"></param>
        /// <param name="pFile"></param> 
        /// <returns></returns>
        public static string UploadApp(WSUserInfo pUserInfo, ValueObject.AppTypes pTypes, HttpPostedFile pFile)
        {
            // The package goes to "<appRoot>\<SchoolID>\<PersonID>\<yyyyMMdd>\" plus "Android\" or
            // "Ios\" for the two known types, and the returned relative path follows the same
            // layout.
            StringBuilder FileLocalPath = new StringBuilder();
            StringBuilder RelationPath = new StringBuilder();
            FileLocalPath.Append(APP_ROOT_DIR + "\\");
            FileLocalPath.Append(pUserInfo.SchoolID + "\\" + pUserInfo.PersonID);
            FileLocalPath.Append("\\"+DateTime.Now.ToString("yyyyMMdd")+"\\");

            RelationPath.Append(pUserInfo.SchoolID + "\\" + pUserInfo.PersonID);
            RelationPath.Append("\\"+DateTime.Now.ToString("yyyyMMdd")+"\\");
            if (pTypes == Utility.ValueObject.AppTypes.Android)
            {
                FileLocalPath.Append("Android\\");
                RelationPath.Append("Android\\");
            }
           else if (pTypes==Utility.ValueObject.AppTypes.Ios)
            {
                FileLocalPath.Append("Ios\\");
                RelationPath.Append("Ios\\");
            }
            string fullPath = FileLocalPath.ToString();

            if (!Directory.Exists(fullPath))
            {
                Directory.CreateDirectory(fullPath);
            }
            // The stored name is a GUID plus the original extension, so repeated uploads never
            // overwrite each other.
            string appName = RenameFileName(pFile.FileName);
            string appPath = fullPath + appName;

            pFile.SaveAs(appPath);
            return RelationPath.ToString() + appName;
        }

        /// <summary>
        /// 获取APP文件路径
        /// </summary>
        /// <param name="pUserInfo">当前用户信息</param>
        /// <param name="pAppRelativePath">图片保存路径</param>
        /// <returns></returns>
        public static string GetAppFilePath(WSUserInfo pUserInfo, string pAppRelativePath)
        {
            string replayRelativePath = pAppRelativePath.Replace("\\", "/");
            return string.Format(@"{0}/{1}", APP_ROOT_DIR, replayRelativePath);
        }

        /// <summary>
        /// 获取IOS下载App的URL
        /// </summary>
        /// <param name="pUserInfo"></param>
        /// <param name="pAppRelativePath"></param>
        /// <returns></returns>
        public static string GetAppURL(WSUserInfo pUserInfo, string pAppRelativePath,ValueObject.AppTypes types)
        {
            string replayRelativePath = pAppRelativePath.Replace("\\", "/");
            string PathUrl = "";
            // Only Ios uses the iOS base URL; every other type falls back to the Android base URL.
            if (types== Utility.ValueObject.AppTypes.Ios)
            {
                PathUrl = string.Format(@"{0}{1}", APP_IOS_URL, replayRelativePath);
            }
            else
            {
                PathUrl = string.Format(@"{0}{1}", APP_ANDROID_URL, replayRelativePath);
            }
            return PathUrl;
        }


        public static string GetTerminalUploadUrl(WSUserInfo pUserInfo, string pRelativePath)
        {
            string replayRelativePath = pRelativePath.Replace("\\", "/");
            // Joins the terminal upload base URL and the path with forward slashes, adding no
            // separator between them.
            return string.Format(@"{0}{1}", TERMINAL_UPLOAD_URL, replayRelativePath);
        }
        /// <summary>
        /// 重命名文件
        /// </summary>
        /// <param name="pFileName"></param>
        /// <returns></returns>
        private static string RenameFileName(string pFileName)
        {
            // 使用guid生成文件名
            string shotGuid = Guid.NewGuid().ToString();
            // Keeps the text from the last dot on as the extension: "photo.tar.gz" becomes
            // "<guid>.gz", and a name with no dot gets no extension.
            int dotIndex = pFileName.LastIndexOf('.');
            string fileExtention = dotIndex >= 0 ? pFileName.Substring(dotIndex) : "";
            return shotGuid + fileExtention;
        }


         /// <summary>
        /// 创建到共享文件夹的连接已实现上传下载
        /// </summary>
        /// <returns></returns>
        private static void CreateConnection()
        {
            // Everything inside the using block runs while a LogonImpersonate object built from
            // the configured account exists, and it is disposed afterwards.
            using (DALMERO.Infrastructure.Utility.IO.LogonImpersonate li = new DALMERO.Infrastructure.Utility.IO.LogonImpersonate(NETWORK_DISK_USER_NAME, NETWORK_DISK_USER_PASSWORD))
            {
                uint resultValue = 0;

                // If the drive path already exists, no mapping is attempted and resultValue stays
                // 0.
                if (!Directory.Exists(VISTRUAL_DRIVER_LETTER))
                {
                    resultValue = DALMERO.Infrastructure.Utility.IO.WNetHelper.WNetAddConnection(NETWORK_DISK_USER_NAME, NETWORK_DISK_USER_PASSWORD, VISTRUAL_DRIVER_LETTER_MAPPING_FOLDER, VISTRUAL_DRIVER_LETTER);
                }

                // Any nonzero result from WNetAddConnection is raised as an exception carrying
                // that error number.
                if (!resultValue.Equals(0u))
                {
                    throw new Exception("添加网络驱动器错误，错误号：" + resultValue.ToString());
                }
            }
        }

    }
}
