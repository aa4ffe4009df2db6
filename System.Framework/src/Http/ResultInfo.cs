/*
 * Generic response envelope with a status code, message, typed Value and two further integers,
 * Count and PageID; each constructor sets only the fields it takes and leaves the rest at 0 or
 * default.
 */
namespace System.Framework.Http
{
    /// <summary>
    /// 标准返回
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ResultInfo<T>
    {
        public ResultInfo() { }
        public ResultInfo(int state) { State = state; }
        public ResultInfo(string msg) { Msg = msg; }
        public ResultInfo(int state, string msg) { State = state; Msg = msg; }

        public int State { get; set; }
        /// <summary>
        /// Msg
        /// </summary>
        public string Msg { get; set; }
        public T Value { get; set; }
        public int Count { get; set; }
        public int PageID { get; set; }
    }
}
