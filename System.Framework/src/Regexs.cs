/*
 * Named regular-expression patterns for checking input strings, plus thin helpers that apply a
 * pattern and small checks for 0/1 flag values. The patterns are plain strings, so they can be
 * passed to the regex overloads of PostString and GetString or to IsMatch here. Most are anchored
 * at both ends, so the whole input must fit.
 */
using System.Text.RegularExpressions;

namespace System.Framework
{
    public class Regexs
    {
        /// <summary>
        /// Digits and commas, starting and ending with a digit: "7", "1,2,3" and "1,,2" match, "1,"
        /// does not.
        /// </summary>
        public const string IDS = @"^\d[0-9,]*\d$|^\d$";
        /// <summary>
        /// 数字
        /// </summary>
        public const string Num = "^[0-9]+$";
        /// <summary>
        /// 负整数与整数
        /// </summary>
        public const string Num1 = "^-?\\d+$";
        /// <summary>
        /// 字母
        /// </summary>
        public const string Letters = "^[a-zA-Z]+$";
        /// <summary>
        /// 字母与数字
        /// </summary>
        public const string LetterAndNum = "^[a-zA-Z0-9]+$";
        /// <summary>
        /// 字母、数字与点
        /// </summary>
        public const string LetterAndDecimal = @"^[a-zA-Z0-9.]+$";
        /// <summary>
        /// 0或1
        /// </summary>
        public const string Bit = "^(0|1)$";
        /// <summary>
        /// 为0或正整数
        /// </summary>
        public const string NUMBER = @"^[0-9]*$";

        /// <summary>
        /// One to eleven digits, so a match can still exceed int.MaxValue (2147483647).
        /// </summary>
        public const string UINT = @"^([0-9]){1,11}$";

        /// <summary>
        /// Only the start is anchored: the string passes when its first two or more characters fall
        /// in the set, whatever follows.
        /// </summary>
        public const string NamsStr2 = @"^[0-9a-zA-Z_.+\u4E00-\u9FA5\uF900-\uFA2D]{2,}";
        /// <summary>
        /// 姓名的两位验证，必须是中文
        /// </summary>
        public const string CName = "^[\u4E00-\u9FA5\uF900-\uFA2D]{2,4}$";
        /// <summary>
        /// 邮箱
        /// </summary>
        public const string EMail = @"^[\w.-]+\@[0-9a-zA-Z-]+\.[comntcrgeifsbiv.]+$";
        /// <summary>
        /// 电话
        /// </summary>
        public const string Phone = @"^(13|15|18|14)[0-9]{9}$";
        /// <summary>
        /// 字母
        /// </summary>
        public const string Letter = "^[a-zA-Z]+$";
        /// <summary>
        /// 用户昵称
        /// </summary>
        public const string UserName = @"^[0-9a-zA-Z_.@+\u4E00-\u9FA5\uF900-\uFA2D]{6,20}$";
        /// <summary>
        /// 密码验证
        /// </summary>
        public const string PassWord = @"^.{6,30}$";
        /// <summary>
        /// 电话或手机
        /// </summary>
        public const string PhoneTel = @"(^(13|15|18|14)[0-9]{9}$)|(^[0-9\-\/()（）]{7,18}$)";
        /// <summary>
        /// 电话
        /// </summary>
        public const string Tel = @"^[0-9\-\/()（）]{7,18}$";
        /// <summary>
        /// 二维码图片
        /// </summary>
        public const string QRcode = @"^\.\./upload/code/[0-9]{4}/[0-9]{1,2}/[0-9]{1,2}/[0-9]*\.png$";
        /// <summary>
        /// 正浮点数和负浮点数
        /// </summary>
        public const string Decimal = @"^-?([1-9]\d*\.?\d*|0\.\d*[0-9]\d*)$|^0$";
        #region IsMatch
        /// <summary>
        /// 查找字符串中正则匹配的内容
        /// </summary>
        /// <param name="str">匹配字符串</param>
        /// <param name="reg">正则</param>
        /// <param name="defValue">默认返回值</param>
        /// <returns></returns>
        public static string Match(string str, string reg, string defValue = null)
        {
            // Returns str itself, not the matched part, when the pattern occurs anywhere in it (or
            // fits it whole, for an anchored pattern); otherwise defValue. A null str makes
            // Regex.IsMatch throw.
            if (Regex.IsMatch(str, reg)) { return str; }
            return defValue;
        }
        public static bool IsMatch(string str,string regex,bool defValue=false)
        {
            // Null, empty or whitespace input returns defValue without running the pattern, so
            // patterns that accept "", such as NUMBER, still give false by default.
            if (string.IsNullOrWhiteSpace(str)) return defValue;
            return Regex.IsMatch(str, regex);
        }
        #endregion

        public static string Replace(string input,string pattern,string replacement)
        {
            // Replaces every match; replacement may use $1-style group references.
            return Regex.Replace(input, pattern, replacement);
        }

        #region 正则验证
        public static bool UVaildBit(int v)
        {
            // Accepts -1 as well as 0 and 1; IsBit accepts only 0 and 1.
            return v == 0 || v == 1 || v == -1;
        }
        public static bool IsBit(int v)
        {
            return v == 0 || v == 1;
        }
        #endregion
    }
}
