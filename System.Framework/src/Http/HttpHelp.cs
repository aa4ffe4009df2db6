using System.Web;

namespace System.Framework.Http
{
    /// <summary>
    /// 枚举Http请求的两种方式
    /// </summary>
    public enum HttpMethod
    {
        /// <summary>
        /// If these values are stored as numbers, Get is 0 and Post is 1.
        /// </summary>
        Get, Post
    }

    public enum HttpSerializerType
    {
        /// <summary>
        /// josn序列化
        /// </summary>
        Json,

        /// <summary>
        /// Xml序列化
        /// </summary>
        XML
    }
}
