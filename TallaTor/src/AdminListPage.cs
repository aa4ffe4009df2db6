/*
 * Base for admin pages. During page init it loads the site title and the id query value, runs a
 * database script version check, and then requires a logged-in admin, redirecting to the login URL
 * otherwise. The version check compares the stored version with App_Data/VersionSQL/version.txt.
 * When scripts are pending, it stores the queue in session and replaces the page with an update
 * page. Subclasses change the relative login and update paths through two virtual members, and a
 * static group of helpers reports server, runtime and cache details for display.
 */
using System;
using System.Collections.Generic;
using System.Framework;
using System.Framework.Http;
using System.Web;
using System.Web.UI;
using TallaTor.Config;
using TallaTor.Pages;
using TallaTor.Entity;
using System.Framework.Converter;

namespace TallaTor
{
    /// <summary>
    /// 后台使用这个页面基类
    /// </summary>
    public class AdminListPage : SYSPage
    {
        /// <summary>
        /// 标题
        /// </summary>
        protected string PTitle { get; private set; }
        /// <summary>
        /// Id标识
        /// </summary>
        protected int _ID { get; private set; }
        /// <summary>
        /// 当前用户
        /// </summary>
        protected AdminUserInfo PAdminInfo { get; private set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            PTitle = SysManager.Instance.Info.SiteTitle;
            // _ID takes the id query value, with 0 passed as the default.
            _ID = HttpHandler.GetInt("id", 0);
            //是否检测数据库版本
            if (Uitls.MaxVersion < 0)
            {
                // The check runs only while Uitls.MaxVersion is negative. ValidSQLVersion sets it
                // to 1 once the stored version has caught up, so later requests skip the file and
                // database reads.
                ValidSQLVersion();
            }
            // A null result means no admin is logged in, and Response.Redirect then sends the
            // browser to GetLoginUrl, which subclasses can override.
            PAdminInfo = Uitls.IsAdminLogin();
            if (PAdminInfo == null)
            {
                Response.Redirect(GetLoginUrl);
            }
        }

        /// <summary>
        /// 验证SQL脚本版本
        /// </summary>
        protected void ValidSQLVersion()
        {
            string value = Utils.GetSettings("validsql");
            if (!string.IsNullOrWhiteSpace(value))
            {
                value = value.ToLower();
                // The validsql setting turns the check off when it reads false or 0 in any letter
                // case; an empty or missing setting leaves the check on.
                if (value == "false" || value == "0")
                {
                    return;
                }
            }
            long oldVer = Business.GetSQLVersion();
            // A stored version of -1 means the version table is absent, so it is created and the
            // comparison starts from version 0.
            if (oldVer == -1)
            {//表示表不存在
                Business.InsertSQLVersion();
                oldVer = 0;
            }
            string newVerFile = Server.MapPath("~/App_Data/VersionSQL/version.txt");
            if (System.IO.File.Exists(newVerFile))
            {
                long newVer = FileTools.Read(newVerFile, true).ToLong();
                // Example: a stored version of 5 against a version.txt holding 5 means nothing is
                // pending, so MaxVersion becomes 1 and the check stops for later requests. A
                // stored 3 against 5 falls through to the script comparison. If version.txt is
                // missing, the comparison always runs.
                if (oldVer >= newVer)
                {
                    //表示已经扫描完成
                    Uitls.MaxVersion = 1;
                    return;
                }
            }
            //开始对比
            List<Tuple<long, string>> queue = UpdateSQLScript.GetUpdateFile(oldVer);
            //如果队列存在，进行输出SQL脚本升级页面。
            if (queue.Count > 0)
            {
                // The queue of number and script pairs is kept in session under UpdateSQLFile, so
                // it stays available to later requests in the same session. Response.End then
                // stops the page so only the update HTML is sent. If the queue is empty, nothing
                // is written and MaxVersion stays negative, so the check repeats on the next
                // request.
                Session.Add("UpdateSQLFile", queue);
                string html = Uitls.GetUpdateHtml(GetUpdatePrefix(), queue);
                Response.Write(html);
                Response.End();
            }
        }

        /// <summary>
        /// 获取登录的URL
        /// </summary>
        protected virtual string GetLoginUrl
        {
            // A relative path, resolved against the URL of the current page.
            get { return "../login.aspx"; }
        }

        /// <summary>
        /// 输出错误
        /// </summary>
        /// <param name="error"></param>
        protected void WriteError(string error = "请求的页面发生错误")
        {
            Response.Write(error);
            Response.End();
        }

        protected virtual string GetUpdatePrefix()
        {
            // Passed to Uitls.GetUpdateHtml as the path prefix for the update page, and
            // overridable like GetLoginUrl.
            return "../";
        }
        #region 获取服务器信息
        /// <summary>
        /// 用户数
        /// </summary>
        /// <returns></returns>
        protected static int GetAdminUserCount()
        {
            return Business.GetAdminUserCount();
        }

        protected static string GetSysVersion()
        {
            return Utils.GetSettings("version");
        }
        protected static string GetCreateTime()
        {
            return Utils.GetSettings("createTime");
        }

        protected static string GetProjectPath()
        {
            return HttpContext.Current.Server.MapPath("~/");
        }

        /// <summary>
        /// 获取操作系统信息
        /// </summary>
        /// <returns></returns>
        public static string GetSystemVersion()
        {
            return System.Environment.OSVersion.ToString();
        }

        /// <summary>
        /// 获取正在运行的.net Framework版本
        /// </summary>
        /// <returns></returns>
        public static string GetDotNetVersion()
        {
            // Example: a runtime version of 4.0.30319.42000 produces CLR4.0.30319.42000.
            string version = "CLR"
                             + System.Environment.Version.Major.ToString() + "."
                             + System.Environment.Version.Minor.ToString() + "."
                             + System.Environment.Version.Build.ToString() + "."
                             + System.Environment.Version.Revision.ToString();
            return version;
        }
        /// <summary>
        /// 获取web服务器信息
        /// </summary>
        /// <returns></returns>
        public static string GetServerSoftware()
        {
            // Needs a current HTTP request; the value is read from that request's server
            // variables.
            return System.Web.HttpContext.Current.Request.ServerVariables["SERVER_SOFTWARE"];
        }
        public static string GetDBType()
        {
            // Returns fixed text; the database type is not detected.
            return "SQLSERVER";
        }

        public static int GetCacheCount()
        {
            // Counts every entry in the shared ASP.NET runtime cache, not only the entries added
            // through NetCache.
            return NetCache.Instance.GetCount;
        }
        #endregion

    }
}
