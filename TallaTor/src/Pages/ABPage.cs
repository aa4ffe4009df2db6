/*
 * Admin page base that adds display helpers. It formats a date with the Chinese year, month and
 * day markers, and it builds image URLs under the upload folder, using a default image for empty
 * paths.
 */
using System;
using System.Framework;
using System.Web;
using System.Web.UI;
using TallaTor;
using TallaTor.Config;
using TallaTor.Entity;
using TallaTor.Pages;

namespace TallaTor.Pages
{
    /// <summary>
    /// 后台处理页面基类
    /// </summary>
    public class ABPage : AdminListPage
    {
       
        /// <summary>
        /// 获取时间文本
        /// </summary>
        /// <returns></returns>
        protected string GetTimeString(DateTime de)
        {
            if (de == DateTime.MinValue)
            {
                // DateTime.MinValue, an unset date, is shown as today's date instead.
                return DateTime.Now.ToString("yyyy年MM月dd日");
            }
            return de.ToString("yyyy年MM月dd日");
        }

        /// <summary>
        /// 获取图片路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        protected string GetImagePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return "../../Images/default.png";
            }
            // Example: 2/a.jpg becomes ../../upload/2/a.jpg, resolved relative to the current
            // page.
            return "../../upload/" + path;
        }

    }
}
