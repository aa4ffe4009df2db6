/*
 * Status code and message pair for reading JSON responses; the empty constructor lets
 * deserializers create it.
 */
namespace System.Framework.Http
{
    /// <summary>
    /// Json反序列化使用的基类
    /// </summary>
    public class JsonBase
    {
        public JsonBase() { }

        public JsonBase(int state, string msg)
        {
            State = state;
            Msg = msg;
        }

        public int State { get; set; }

        public string Msg { get; set; }
    }
}
