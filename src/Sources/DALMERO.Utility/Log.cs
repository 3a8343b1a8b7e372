/*
 * Appends timestamped action and message blocks to daily text files under the application's base
 * folder, one file per day named "yyyy-MM-dd.System.txt". The three writers differ only in folder
 * and clock. The three-argument WriteTextLog writes to "Log\" and takes the file date from the
 * caller's time. The two-argument WriteTextLog writes to "System\Log\", and WriteDeleteLog writes
 * to "System\DeleteLog\"; both use the current time.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace DALMERO.Utility
{
    /// <summary>
    /// 日志类
    /// </summary>
    public class NetLogs
    {
        public NetLogs()
        {
            
        }
        /// <summary>
        /// 系统日志
        /// </summary>
        /// <param name="action">操作</param>
        /// <param name="strMessage">日志信息</param>
        /// <param name="time">操作时间</param>
        public static void WriteTextLog(string action, string strMessage,DateTime time)
        {
            // The base directory path ends with a separator, so the folder name is appended
            // directly.
            string logDirectoryPath = AppDomain.CurrentDomain.BaseDirectory + @"Log\";
            if (!Directory.Exists(logDirectoryPath))
            {
                Directory.CreateDirectory(logDirectoryPath);
            }
            // The file name comes from the given time, so passing an earlier time writes into that
            // day's file.
            string filePATH = logDirectoryPath + time.ToString("yyyy-MM-dd") + ".System.txt";

            StringBuilder strLog = new StringBuilder();
            strLog.Append("Time:    " + time.ToString() + "\r\n");
            strLog.Append("Action:  " + action + "\r\n");
            strLog.Append("Message: " + strMessage + "\r\n");
            strLog.Append("-----------------------------------------------------------\r\n\r\n");
            StreamWriter sw;
            // Creates the day's file on its first entry and appends to it afterwards. The writer
            // is closed on every call, so the file is not held open between writes.
            if (!File.Exists(filePATH))
            {
                sw = File.CreateText(filePATH);
            }
            else
            {
                sw = File.AppendText(filePATH);
            }
            // WriteLine adds one more line break after the block's own blank line.
            sw.WriteLine(strLog.ToString());
            sw.Close();
        }


        public static void WriteTextLog(string action, string strMessage)
        {
            DateTime date = DateTime.Now;
            // Uses the current time for both the file name and the Time line.
            string logDirectoryPath = AppDomain.CurrentDomain.BaseDirectory + @"System\Log\";
            if (!Directory.Exists(logDirectoryPath))
            {
                Directory.CreateDirectory(logDirectoryPath);
            }
            string filePATH = logDirectoryPath + date.ToString("yyyy-MM-dd") + ".System.txt";

            StringBuilder strLog = new StringBuilder();
            strLog.Append("Time:    " + date.ToString() + "\r\n");
            strLog.Append("Action:  " + action + "\r\n");
            strLog.Append("Message: " + strMessage + "\r\n");
            strLog.Append("-----------------------------------------------------------\r\n\r\n");
            StreamWriter sw;
            if (!File.Exists(filePATH))
            {
                sw = File.CreateText(filePATH);
            }
            else
            {
                sw = File.AppendText(filePATH);
            }
            sw.WriteLine(strLog.ToString());
            sw.Close();
        }

        public static void WriteDeleteLog(string action, string strMessage)
        {
            DateTime date = DateTime.Now;
            // Delete records go to their own folder, kept apart from the general system log.
            string logDirectoryPath = AppDomain.CurrentDomain.BaseDirectory + @"System\DeleteLog\";
            if (!Directory.Exists(logDirectoryPath))
            {
                Directory.CreateDirectory(logDirectoryPath);
            }
            string filePATH = logDirectoryPath + date.ToString("yyyy-MM-dd") + ".System.txt";

            StringBuilder strLog = new StringBuilder();
            strLog.Append("Time:    " + date.ToString() + "\r\n");
            strLog.Append("Action:  " + action + "\r\n");
            strLog.Append("Message: " + strMessage + "\r\n");
            strLog.Append("-----------------------------------------------------------\r\n\r\n");
            StreamWriter sw;
            if (!File.Exists(filePATH))
            {
                sw = File.CreateText(filePATH);
            }
            else
            {
                sw = File.AppendText(filePATH);
            }
            sw.WriteLine(strLog.ToString());
            sw.Close();
        }
    }
}
