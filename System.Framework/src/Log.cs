/*
 * Appends timestamped lines to a daily log file, one writer at a time across the process's
 * threads, and falls back to the Windows event log when writing fails. WriteLog(string, string)
 * does the work; the format and exception overloads, and the LogTools extensions on Exception,
 * only build a message and pass it on. The folder comes from the LogPath setting, or from a log
 * folder resolved by FileTools when that setting is null.
 */
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.IO;

namespace System.Framework
{
    /// <summary>
    /// Log记录的类
    /// </summary>
    public class Log
    {
        ///定义全局互斥变量     
        static Mutex m_Mutex = new Mutex();

        /// <summary>
        /// 写log
        /// </summary>
        /// <param name="sMessage">消息</param>
        /// <param name="fileName">文件名</param>
        public static void WriteLog(string sMessage, string fileName = "log")
        {
            // If waiting fails the method returns before the try/finally below, so it never
            // releases a mutex it does not hold.
            try
            {
                //打开互斥，等待信号     
                m_Mutex.WaitOne();
            }
            catch (Exception ex)
            {
                return;
            }
            try
            {
                string logPath = Utils.GetSettings("LogPath");
                if (logPath == null)
                {
                    FileTools.IsDirectory("//log", false, true);
                    logPath = FileTools.GetMapPath("//log");
                }
                else
                {
                    FileTools.IsDirectory(logPath, true, true);
                }

                // One file per day: with the default fileName the name is log, then the
                // eight-digit yyyyMMdd day, then .log; each line starts with the long time of day.
                string logName = logPath + "//" + fileName + DateTime.Today.ToString("yyyyMMdd") + ".log";
                string time = DateTime.Now.ToLongTimeString();
                using (TextWriter tw = File.AppendText(logName))
                {
                    tw.WriteLine(time + ": " + sMessage);
                }
            }
            catch (Exception ex)
            {
                // Any failure while preparing or writing the file goes to the Windows event log
                // under source "Log", with the message and the exception.
                var elog = new EventLog();
                elog.Source = "Log";
                elog.WriteEntry("Err:" + sMessage + "\t" + ex.ToString());
            }
            finally
            {
                //释放互斥，设置为未信号状态     
                m_Mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// 以特定的格式写入log
        /// </summary>
        ///<remarks>
        ///string.Format("{0} - {1} ",{0},{1})
        /// </remarks>
        /// <param name="msg"></param>
        /// <param name="list"></param>
        public static void WriteFormat(string msg, params object[] list)
        {
            // Only an explicit null array skips logging; a call with no extra arguments still
            // formats msg.
            if (list == null) return;
            WriteLog(string.Format(msg, list));
        }

        /// <summary>
        /// 写log :ex.Message,ex.Source+"\r"+ex.StackTrace+"\r"+ex.HelpLink;
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="ex"></param>
        public static void WriteLog(string msg, Exception ex)
        {
            StringBuilder logStr = new StringBuilder();
            // Source and HelpLink can be null, which AppendLine writes as an empty line.
            logStr.AppendLine(msg + ":");
            logStr.AppendLine(ex.Message);
            logStr.AppendLine(ex.Source);
            logStr.AppendLine(ex.StackTrace);
            logStr.AppendLine(ex.HelpLink);
            WriteLog(logStr.ToString());
        }
    }

    /// <summary>
    /// Log扩展
    /// </summary>
    public static class LogTools
    {
        /// <summary>
        /// exception的扩展。写日志
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="msg"></param>
        public static void WriteLog(this Exception ex, string msg)
        {
            Log.WriteLog(msg + " : " + ex.Message);
        }
        /// <summary>
        /// 以特定的格式写入log扩展
        /// </summary>
        /// <remarks>
        /// string.Format("{0} - {1} ",{0},{1})
        /// </remarks>
        /// <param name="ex"></param>
        /// <param name="msg"></param>
        /// <param name="list"></param>
        public static void WriteFormat(this Exception ex, string msg, params object[] list)
        {
            // Braces in the exception message are doubled so string.Format prints them literally;
            // e.g. a message "bad {x}" is logged as "bad {x}" instead of throwing a
            // FormatException. Placeholders in msg still refer to list.
            Log.WriteFormat(msg + " ; " + ex.Message.Replace("{", "{{").Replace("}", "}}"), list);
        }
        /// <summary>
        /// 写log 。ex.Message,ex.Source+"\r"+ex.StackTrace+"\r"+ex.HelpLink;
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="msg"></param>
        public static void WriteEx(this Exception ex, string msg)
        {
            Log.WriteLog(msg, ex);
        }
    }
}
