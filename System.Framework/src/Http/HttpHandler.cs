/*
 * Static helpers over HttpContext.Current for the request being served: they read the client IP
 * and turn it into a number, pull query-string and form values as strings or converted numbers,
 * read and write cookies and session values, and encode, decode or filter text for HTML and URLs.
 * Every member that reads the request needs a current HTTP context. Typed readers such as PostInt
 * or GetFloat first fetch the raw text through PostString or GetString with the SQL character
 * check off, then hand it to conversion extensions. FilterDangerousHtml combines the SafesTag
 * list, VaildTagDangerous and the HTML encode and decode wrappers.
 */
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using System.Globalization;
using System.Framework.Converter;

namespace System.Framework.Http
{
    /// <summary>
    /// 获取操作HttpHandler类
    /// </summary>
    public static class HttpHandler
    {
        #region IP操作
        /// <summary>
        /// 获取IP
        /// </summary>
        /// <returns>IP</returns>
        public static string GetIP()
        {
            // Tries the socket address first, then the X-Forwarded-For header, then
            // UserHostAddress; the first non-empty one is kept even if it later fails IsIP.
            string userIP = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
            if (string.IsNullOrEmpty(userIP))
                userIP = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(userIP))
                userIP = HttpContext.Current.Request.UserHostAddress;
            if (string.IsNullOrEmpty(userIP) || !IsIP(userIP))
                return "127.0.0.1";
            return userIP;
        }

        /// <summary>
        /// 获取IP
        /// </summary>
        /// <returns>IP</returns>
        public static long GetLongIP(string ip = null)
        {
            // Only the default path goes through IsIP; an explicit ip is split as given, and a
            // non-numeric part makes long.Parse throw.
            if (string.IsNullOrWhiteSpace(ip)) ip = GetIP();
            string[] userIPBit = ip.Split(".".ToCharArray());
            long userIP = 0;
            for (int i = 0; i < userIPBit.Length; i++)
            {
                switch (i)
                {
                    case 0: userIP += long.Parse(userIPBit[0].ToString()) * 256 * 256 * 256; break;
                    case 1: userIP += long.Parse(userIPBit[1].ToString()) * 256 * 256; break;
                    case 2: userIP += long.Parse(userIPBit[2].ToString()) * 256; break;
                    case 3: userIP += long.Parse(userIPBit[3].ToString()); break;
                }
            }
            return userIP;
        }
        #endregion
        #region 参数集合
        /// <summary>
        /// 获取URL中的全部参数
        /// </summary>
        /// <returns>参数名与值的集合</returns>
        public static Dictionary<string, string> GetUrlParKeyValue()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string key in HttpContext.Current.Request.QueryString.Keys)
            {
                // A query item given without a name shows up under a null key, which a Dictionary
                // cannot hold, so it is skipped.
                if (key == null) continue;
                // For a repeated name the collection returns its values joined with commas, so
                // each name gives a single entry.
                values.Add(key, HttpContext.Current.Request.QueryString[key].ToString());
            }
            return values;
        }
        /// <summary>
        /// 获取表单中的全部参数
        /// </summary>
        /// <returns>参数名与值的集合</returns>
        public static Dictionary<string, string> PostHttpParKeyValue()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string key in HttpContext.Current.Request.Form.Keys)
            {
                // Skipped for the same reason as in GetUrlParKeyValue: a Dictionary key cannot be
                // null.
                if (key == null) continue;
                values.Add(key, HttpContext.Current.Request.Form[key].ToString());
            }
            return values;
        }
        #endregion
        #region GetAbsolutePath
        /// <summary>
        /// 获取纯Path
        /// </summary>
        public static string GetAbsolutePath
        {
            // Path part of the request URL, without host or query string.
            get { return HttpContext.Current.Request.Url.AbsolutePath.ToString(); }
        }
        #endregion

        #region 获取并且对特殊字符过滤
        /// <summary>
        /// 判断SQL语句安全性
        /// </summary>
        /// <param name="str">原始SQL语句</param>
        /// <returns>返回true即为安全，返回false即为不安全</returns>
        public static bool IsSafeSqlString(this string str)
        {
            // Returns false when the string holds any character from the class, which also
            // includes the literal '|' written between them; e.g. "abc" gives true, "a-b" or
            // "it's" gives false. A null string makes Regex.IsMatch throw.
            return !Regex.IsMatch(str, @"[-|;|,|\/|\(|\)|\[|\]|\}|\{|%|@|\*|!|\']");
        }
        #endregion
        #region Post操作
        #region 获取一个字符串
        /// <summary>
        /// 获取字符串
        /// </summary>
        /// <param name="strName">字符串名</param>
        /// <returns>返回获取的字符串</returns>
        public static string PostString(this string strName, bool isSafeSql = false)
        {
            // A missing field gives an empty string, so the result is never null.
            if (HttpContext.Current.Request.Form[strName] == null)
                return "";
            // With the check on, a value containing any character rejected by IsSafeSqlString is
            // replaced by the literal text "unsafe string", not by an empty string.
            if (isSafeSql && !IsSafeSqlString(HttpContext.Current.Request.Form[strName]))
                return "unsafe string";
            return HttpContext.Current.Request.Form[strName];
        }
        #endregion
        #region 表单regex验证
        /// <summary>
        /// 字符串且regex验证
        /// </summary>
        /// <param name="strName">表单字符串名</param>
        /// <param name="regex">regex验证</param>
        /// <returns>返回获取到的string值，如果没有获取到则返回String.empty</returns>
        public static string PostString(this string strName, string regex)
        {
            // An absent field gives "", while a present value that fails the pattern, or any value
            // when regex is empty, gives "error string"; a blank value fails too, because
            // Regexs.IsMatch returns its false default for whitespace.
            if (HttpContext.Current.Request.Form[strName] == null)
                return "";
            string _Value = HttpContext.Current.Request.Form[strName].ToString();
            if (regex != "" && Regexs.IsMatch(_Value, regex)) { return _Value; }
            else { return "error string"; }
        }
        #endregion


        #region 获取一个整型
        /// <summary>
        /// 获取整型
        /// </summary>
        /// <param name="strName">整型名</param>
        /// <returns>返回获取的整型</returns>
        public static int PostInt(this string strName, int defValue = 0)
        {
            // PostInt, PostLong, PostDecimal, PostFloat, PostDouble and PostDateTime all read with
            // the SQL check off and leave parsing and fallback to the conversion extensions.
            return PostString(strName, false).ToInt(defValue);
        }
        #endregion
        #region 获取一个长整型
        /// <summary>
        /// 获取长整型
        /// </summary>
        /// <param name="strName">字符串名</param>
        /// <returns>返回获取的字符串</returns>
        public static long PostLong(this string strName, long defValue = 0)
        {
            return PostString(strName, false).ToLong(defValue);
        }
        /// <summary>
        /// 获取十进制数
        /// </summary>
        /// <param name="strName">字符串名</param>
        /// <returns>返回获取的十进制数</returns>
        public static decimal PostDecimal(this string strName, decimal defValue = 0)
        {
            return PostString(strName, false).ToDecimal(defValue);
        }
        #endregion


        public static bool PostBool(this string str)
        {
            string v = PostString(str, false);
            // A missing field reads as "", so only "1" or "true" in any letter case gives true;
            // anything else, including "yes", gives false.
            if (v == "1" || v.ToLower() == "true") return true;
            return false;
        }

        #region 获取一个浮点型
        /// <summary>
        /// 获取浮点型
        /// </summary>
        /// <param name="strName">浮点型名</param>
        /// <returns>返回获取的浮点型</returns>
        public static float PostFloat(this string strName, float defValue = 0)
        {
            return PostString(strName, false).ToFloat(defValue);
        }
        #endregion
        #region 获取一个双精度浮点型
        /// <summary>
        /// 获取双精度浮点型
        /// </summary>
        /// <param name="strName">双精度浮点型名</param>
        /// <returns>返回获取的双精度浮点型</returns>
        public static double PostDouble(this string strName, double defValue = 0)
        {
            return PostString(strName, false).ToDouble(defValue);
        }
        #endregion
        #region 获取一个日期
        /// <summary>
        /// 获取日期
        /// </summary>
        /// <param name="strName">日期名</param>
        /// <returns>返回获取的日期</returns>
        public static DateTime PostDateTime(this string strName, DateTime defValue)
        {
            return PostString(strName, false).ToDateTime(defValue);
        }
        /// <summary>
        /// 获取日期
        /// </summary>
        /// <param name="strName">日期名</param>
        /// <returns>返回获取的日期</returns>
        public static DateTime PostDateTime(this string strName)
        {
            return PostDateTime(strName, new DateTime(1900, 1, 1));
        }
        #endregion
        #endregion

        #region GET操作
        #region 获取一个字符串
        /// <summary>
        /// 获取字符串
        /// </summary>
        /// <param name="strName">字符串名</param>
        /// <returns>返回获取的字符串</returns>
        public static string GetString(this string strName, bool isSafeSql = true)
        {
            if (HttpContext.Current.Request.QueryString[strName] == null)
            {
                return "";
            }
            // Unlike PostString, the check is on by default here, so a plain GetString() on a
            // value holding e.g. a comma or hyphen returns "unsafe string".
            if (isSafeSql && !IsSafeSqlString(HttpContext.Current.Request.QueryString[strName]))
                return "unsafe string";
            return HttpContext.Current.Request.QueryString[strName].ToString();
        }
        #endregion
        #region get时候表单regex验证
        /// <summary>
        /// 字符串且regex验证
        /// </summary>
        /// <param name="strName">表单字符串名</param>
        /// <param name="regex">regex验证</param>
        /// <returns>返回获取到的string值，如果没有获取到则返回String.empty</returns>
        public static string GetString(this string strName, string regex)
        {
            if (HttpContext.Current.Request.QueryString[strName] == null)
                return "";
            string _Value = HttpContext.Current.Request.QueryString[strName].ToString();
            // Same rules as the form overload: absent gives "", a pattern failure or empty regex
            // gives "error string".
            if (regex != "" && Regexs.IsMatch(_Value, regex)) { return _Value; }
            else { return "error string"; }
        }
        #endregion



        public static int GetInt(this string strName, int defValue = 0)
        {
            // Passes false explicitly so the true default of GetString does not turn e.g. "-5"
            // into "unsafe string" before conversion.
            return GetString(strName, false).ToInt(defValue);
        }
        public static float GetFloat(this string strName, float defValue = 0)
        {
            return GetString(strName, false).ToFloat(defValue);
        }
        #endregion

        #region 页面javascript接口调用
        public static void AddScript(this System.Web.UI.Page page, string strJs, string jsKey = "strJs")
        {
            // The script is registered under the page type and jsKey, and a second registration
            // with the same pair in one request is ignored, so different scripts need different
            // keys; strJs is placed inside the script element as given.
            page.ClientScript.RegisterStartupScript(
              page.GetType(), jsKey, "<script type=\"text/javascript\">" + strJs + "</script>");
        }
        #endregion
        #region Cookies操作
        #region 写入Cookies
        /// <summary>
        /// 设置Cookies
        /// </summary>
        /// <param name="cookieName">名称</param>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        /// <param name="expires">过期时间(分钟)</param>
        /// <param name="domain">域名</param>
        public static void WriteCookie(string cookieName, string key, string value, int expires = 60, string domain = "")
        {
            HttpCookie cookies = HttpContext.Current.Request.Cookies[cookieName];
            // Indexing Response.Cookies with an unknown name creates an entry, so AllKeys is
            // searched first; a cookie already added to the response in this request wins over the
            // incoming one, so several calls for one name build up their keys together.
            if (Array.IndexOf(HttpContext.Current.Response.Cookies.AllKeys, cookieName) >= 0)
                cookies = HttpContext.Current.Response.Cookies[cookieName];
            if (cookies == null)
            {
                cookies = new HttpCookie(cookieName);
                cookies.Values.Add(key, value);
            }
            cookies.Values[key] = value;
            // Every write marks the cookie HttpOnly, so page scripts cannot read it.
            cookies.HttpOnly = true;
            // Zero or a negative value leaves Expires unset, giving a browser-session cookie; the
            // default 60 expires an hour from now.
            if (expires > 0)
            {
                cookies.Expires = DateTime.Now.AddMinutes(expires);
            }
            // An empty domain leaves the cookie bound to the host that served the response.
            if (domain != "")
                cookies.Domain = domain;
            HttpContext.Current.Response.AppendCookie(cookies);


        }
        /// <summary>
        /// 重置Cookies
        /// </summary>
        /// <param name="cookieName">名称</param>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        public static void ResetCookies(string cookieName, string key, string value)
        {
            HttpCookie cookies = HttpContext.Current.Request.Cookies[cookieName];
            // Only changes a key the browser already sent; if the cookie or the key is missing,
            // nothing is written.
            if (cookies != null && cookies.Values[key] != null)
            {
                cookies.Values[key] = value;
                HttpContext.Current.Response.AppendCookie(cookies);
            }
        }
        #endregion
        #region 读取Cookies
        /// <summary>
        /// 读取cookies
        /// </summary>
        /// <param name="cookieName">名称</param>
        /// <param name="key">键</param>
        /// <returns></returns>
        public static string ReadCookie(string cookieName, string key)
        {
            // Returns null, not "", when the cookie or key is absent.
            if (HttpContext.Current.Request.Cookies != null && HttpContext.Current.Request.Cookies[cookieName] != null && HttpContext.Current.Request.Cookies[cookieName][key] != null)
            {
                return HttpContext.Current.Request.Cookies[cookieName][key].ToString();
            }
            return null;
        }
        #endregion
        #endregion
        #region Session操作
        #region 写入Session
        /// <summary>
        /// 写入session
        /// </summary>
        /// <param name="sessionName">名称</param>
        /// <param name="value">值</param>
        public static void WriteSeesion(string sessionName, object value)
        {
            // Session.Add replaces any value already stored under the same name.
            HttpContext.Current.Session.Add(sessionName, value);
        }
        #endregion
        #region 获取Session
        /// <summary>
        /// 获取session
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static object ReadSession(string name)
        {
            // Returns null for a name that was never written.
            return HttpContext.Current.Session[name];
        }
        #endregion
        #endregion
        #region 类型转换

        /// <summary>
        /// 判断字符串是否为ip
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static bool IsIP(string ip)
        {
            return Regex.IsMatch(ip, @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$");
        }
        #region GB2312编码转Unicode编码
        /// <summary>
        /// GB2312编码转Unicode编码(采用2个字节)
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string GBToUnicode(this string text)
        {
            byte[] buffer = Encoding.Unicode.GetBytes(text);
            string str = "";
            for (int i = 0; i < buffer.Length; i = i + 2)
            {
                str += @"\u" + buffer[i + 1].ToString("x").PadLeft(2, '0') + buffer[i].ToString("x").PadLeft(2, '0');
            }
            return str;
        }
        #endregion
        #region Unicode编码转GB2312编码
        /// <summary>
        /// Unicode编码转GB2312编码 (采用2个字节)
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string UnicodeToGB(this string text)
        {
            string str = "";
            MatchCollection matches = Regex.Matches(text, @"\\u([0-9a-f]{2})([0-9a-f]{2})", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            byte[] Buffer = new byte[2];
            foreach (Match match in matches)
            {
                Buffer[0] = (byte)int.Parse(match.Groups[2].Value, System.Globalization.NumberStyles.HexNumber);
                Buffer[1] = (byte)int.Parse(match.Groups[1].Value, System.Globalization.NumberStyles.HexNumber);
                str += Encoding.Unicode.GetString(Buffer);
            }
            return str;
        }
        #endregion
        #endregion
        #region Html编码解码
        /// <summary>
        /// URL编码
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ToUrlEncode(this string str)
        {
            return HttpUtility.UrlEncode(str);
        }
        /// <summary>
        /// URL解码
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ToUrlDecode(this string str)
        {
            return HttpUtility.UrlDecode(str);
        }
        /// <summary>
        /// HTML编码
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public static string ToHtmlEncode(this string html)
        {
            return HttpUtility.HtmlEncode(html);
        }
        /// <summary>
        /// HTML解码
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public static string ToHtmlDecode(this string html)
        {
            return HttpUtility.HtmlDecode(html);
        }
        #endregion
        #region 传参跨站点请求
        /// <summary>
        /// 检查是否跨站点提交数据
        /// </summary>
        /// <returns></returns>
        public static bool IsCrossSitePost()
        {
            HttpRequest request = HttpContext.Current.Request;
            // Only POST requests are checked; every other method returns false.
            if (!string.Equals(request.HttpMethod, "POST", StringComparison.OrdinalIgnoreCase))
                return false;
            Uri referrer = request.UrlReferrer;
            // A POST without a Referer header counts as cross-site.
            if (referrer == null)
                return true;
            // Only host names are compared, ignoring case, scheme and port, so the same host on
            // another port or scheme counts as same-site.
            return !string.Equals(referrer.Host, request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
        #region 特效过滤
        /// <summary>
        /// Tag names FilterDangerousHtml leaves as they are, unless VaildTagDangerous flags the
        /// tag; they are lowercase because the matched name is lowercased before lookup.
        /// </summary>
        private static readonly string[] SafesTag=new string[]{"a",
                                            "b",
                                              "br",
"code",
                                              "div",  "dt",  "dd",  "dl",
"em",
                                              "font",
                                              "h1",
                                              "h2",
                                              "h3" ,
                                              "h4",
                                              "h5",
                                              "h5", "hr",
                                              "i",
                                              "img",
                                              "li",
                                              "ol",
                                              "p",
                                              "s"  ,
                                              "span",
                                              "strong",
"sup",
                                              "table" , "tbody",
"thead",
"tfoot",
                                              "tr" , "th",
"td",
                                              "u",
                                              "ul"};

        public static string FilterDangerousHtml(this string html)
        {
            // Captures an optional closing slash, the tag name, and the rest of the tag up to the
            // first '>'.
            Regex reg = new Regex(
                @"<(/?)(\w+)(.*?)>", RegexOptions.IgnoreCase);

            // All matches come from the input before any replacement, so later edits do not change
            // which tags are examined.
            MatchCollection ms = reg.Matches(html);
            foreach (Match m in ms)
            {
                // A tag is encoded when its name is unlisted or when, after HTML-decoding, it
                // carries an on... attribute or a javascript/vbscript mention; decoding first
                // judges entity-encoded text by the characters it stands for. E.g. <b> stays,
                // <script> becomes &lt;script&gt;, and <img src=x onerror=y> is encoded though img
                // is listed.
                if (Array.IndexOf(SafesTag, m.Groups[2].ToString().ToLower())
                    == -1 || m.Value.ToHtmlDecode().VaildTagDangerous())
                {
                    // String.Replace encodes every identical copy of the tag text at once, so a
                    // later identical match finds nothing left to replace.
                    html = html.Replace(m.Value, m.Value.ToHtmlEncode());
                }
            }
            return html;
        }

        public static bool VaildTagDangerous(this string html)
        {
            // True when a tag contains on plus word characters followed by '=' (spaces allowed
            // before it) or the words javascript or vbscript, in any case; e.g. <a onclick = x>
            // and <a href=javascript:x> match.
            return Regex.IsMatch(html,
                @"<(.*?)((on\w*\s*\=)|(vb|java)script)(.*?)>",
                RegexOptions.IgnoreCase);
        }
        #endregion
    }
}
