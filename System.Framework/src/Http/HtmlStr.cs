/*
 * String extensions that strip HTML tags by regex and fill numbered {n} placeholders by plain text
 * replacement.
 */
using System;
using System.Text;

namespace System.Framework.Http
{
    /// <summary>
    /// HTML相关的操作类
    /// </summary>
    public static class HtmlStr
    {
        public static string ReplaceHtml(this string html,string repStr="")
        {
            // Non-greedy, so each tag goes on its own: "<b>x</b>" gives "x".
            return System.Text.RegularExpressions.Regex.Replace(html, "<.+?>", repStr);
        }
        public static string SetFormat(this string value, params string[] pars)
        {
            StringBuilder msg = new StringBuilder(value);
            for (int i = 0; i < pars.Length; i++)
            {
                // This is a literal replacement, unlike string.Format, so other braces and
                // unmatched {n} stay; e.g. "{0}-{1}" with "a","b" gives "a-b".
                msg.Replace("{" + i + "}", pars[i]);
            }
            return msg.ToString();
        }
    }
}
