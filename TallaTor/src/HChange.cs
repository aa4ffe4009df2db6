/*
 * Static helpers for display and input handling: choosing a display name, checking membership,
 * mapping site paths to disk, writing checkbox markup, truncating text, formatting times, hashing
 * passwords and trimming image lists. SetAllowHtmlTag is the entry point to FilterHtml. It returns
 * FilterHtml's filtered HTML and hands back its image count and thumbnail paths through ref
 * parameters.
 */
using System;
using System.Linq;
using System.Text;
using System.Framework;
using System.Framework.Converter;
using System.Web;
using System.IO;
using TallaTor.Config;
using TallaTor.Entity;

namespace TallaTor
{
    public static class HChange
    {
        /// <summary>
        /// 得到显示名
        /// </summary>
        public static string GetRealName(string userName, string nickName)
        {
            // A null or empty nickname falls back to the user name.
            if (string.IsNullOrEmpty(nickName))
            {
                return userName;
            }
            return nickName;
        }

        /// <summary>
        /// 验证Value是否在Args中
        /// </summary>
        public static bool ValidValueInArray(int value, params int[] args)
        {
            if (args.IsNull())
            {
                return false;
            }
            return args.Contains(value);
        }

        /// <summary>
        /// 获取物理路径
        /// </summary>
        public static string GetFileMapPath(params string[] paths)
        {
            // An empty list throws. The first path is mapped through the current request, so a
            // request context is required.
            if (paths.Length == 0)
            {
                throw new Exception("请选择路径！");
            }

            string mapPath = HttpContext.Current.Server.MapPath(paths[0]);

            for (int i = 1; i < paths.Length; i++)
            {
                // Later parts are joined with Path.Combine, which drops everything before a part
                // that is rooted.
                mapPath = Path.Combine(mapPath, paths[i]);
            }
            return mapPath;
        }

        /// <summary>
        /// 得到Check 状态
        /// </summary>
        public static string WriteChecked(bool value)
        {
            return value ? "checked=\"checked\"" : "";
        }

        /// <summary>
        /// 设置只允许的HTML标签
        /// </summary>
        /// <param name="imageCount">图片数</param>
        /// <param name="imagePaths">截图的路径</param>
        public static string SetAllowHtmlTag(this string html, ref int imageCount, ref string imagePaths)
        {
            string[] allowTags = SecreteManager.Instance.Info.AllowHtmlTags;

            // When the HTML is empty or no allowed tags are configured, the input comes back
            // unchanged and both ref values keep what they held.
            if (string.IsNullOrEmpty(html) || allowTags.IsNull()) return html;

            FilterHtml fh = new FilterHtml(html);
            html = fh.GetHtml();
            imageCount = fh.ImageCount;

            // imagePaths is overwritten only when thumbnails were made, joined with | as in a|b.
            if (!fh.CutImagePaths.IsNull())
            {
                imagePaths = string.Join("|", fh.CutImagePaths);
            }

            return html;
        }

        /// <summary>
        /// 得到子字符串 末尾加...
        /// </summary>
        public static string GetSubString(this string str, int maxLength)
        {
            if (str.Length <= maxLength)
            {
                return str;
            }

            // The result can be up to maxLength + 3 characters long; with maxLength 5, 'abcdefg'
            // becomes 'abcde...'.
            return str.Substring(0, maxLength) + "...";
        }

        /// <summary>
        /// 得到显示的时间
        /// </summary>
        public static string GetShowTime(this DateTime dt)
        {
            string formatter = "yyyy-MM-dd";

            // Midnight prints the date only. A whole hour adds ' HH', so 9:00 adds ' 09', and any
            // minutes add ':mm' with the hour shown too, so 0:05 ends ' 00:05'.
            if (dt.Hour > 0 || dt.Minute > 0)
            {
                formatter += " HH";
            }
            if (dt.Minute > 0)
            {
                formatter += ":mm";
            }
            return dt.ToString(formatter);
        }

        /// <summary>
        /// 得到User表的PassWord
        /// </summary>
        public static string GetUserPassWord(string userName, string passWord)
        {
            // The user name is lower-cased, so the hash ignores its case but not the password's.
            string value = userName.ToLower() + passWord;
            string keyCode = SecreteManager.Instance.Info.PassWrodKeyCode;

            if (string.IsNullOrWhiteSpace(keyCode))
            {
                return System.Framework.Security.Cryptography.ToMD5(value);
            }

            // The characters of value and keyCode are interleaved, and the longer string's
            // remainder is appended; value 'ab' with key 'XYZ' gives 'aXbYZ'. Changing the key
            // therefore changes every resulting hash.
            int length = Math.Max(value.Length, keyCode.Length);

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < length; i++)
            {
                if (value.Length > i)
                {
                    sb.Append(value[i]);
                }

                if (keyCode.Length > i)
                {
                    sb.Append(keyCode[i]);
                }
            }

            return System.Framework.Security.Cryptography.ToMD5(sb.ToString());
        }

        /// <summary>
        /// 得到帖子的图片
        /// </summary>
        public static string GetContentImage(string images, int maxCount)
        {
            if (string.IsNullOrWhiteSpace(images))
            {
                return string.Empty;
            }

            var array = images.ToSplitStrings("|");

            // At or under the limit the original string is returned as it is. Otherwise the first
            // maxCount entries are rejoined, so 'a|b|c' with 2 gives 'a|b'.
            if (array.Length <= maxCount)
            {
                return images;
            }

            string[] newArray = new string[maxCount];

            Array.Copy(array, newArray, maxCount);

            return string.Join("|", newArray);
        }
    }
}
