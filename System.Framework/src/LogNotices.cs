/*
 * Holds a static WriteSend method that takes a message string.
 */
using System.Framework.Func;

namespace System.Framework
{
    /// <summary>
    /// 记发送日志相关
    /// </summary>
    public class LogNotices
    {
        public static void WriteSend(string msg)
        {
        }
    }

}
