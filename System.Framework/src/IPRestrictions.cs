/*
 * Holds process-wide static settings for counting errors per IP: at most 3 errors by default
 * within a window of 1 * 60 * 15 = 900 seconds. Valid turns the given or current client address
 * into its numeric form through HttpHandler.GetLongIP.
 */
using System.Framework.Http;

namespace System.Framework
{
    public class IPRestrictions
    {
        private static object objectLock = new object();

        static int _maxRestrictionsCount = 3;

        /// <summary>
        /// 允许错误的最大次数
        /// </summary>
        public static int MaxRestrictionsCount
        {
            get { return _maxRestrictionsCount; }
            set { _maxRestrictionsCount = value; }
        }

        static long _maxRestrictionsTime = 1 * 60 * 15;
        /// <summary>
        /// 设置 IP 验证要求的时间 秒s
        /// </summary>
        public static long MaxRestrictionsTime
        {
            get { return _maxRestrictionsTime; }
            set { _maxRestrictionsTime = value; }
        }

        public static bool Valid(string ip = null)
        {
            long userIP = HttpHandler.GetLongIP(ip);
            return false;
        }
    }
}
