/*
 * Shared web helpers: dispatching AJAX actions to a controller and writing the JSON reply,
 * checking the admin login cookie, building the SQL update page and rendering pager HTML.
 * WriteAjax with a controller checks through IsAdminLogin whether an admin action may run, then
 * passes the result to the single-argument WriteAjax for serialization. The update page's script
 * posts to the adminuser controller's updatesql action again and again until the server reports
 * completion. GetPageList builds links that keep every current query parameter except pageid.
 */
using System;
using System.Collections.Generic;
using System.Framework;
using System.Framework.Converter;
using System.Framework.Http;
using System.Framework.Security;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using TallaTor.Entity;
using HtmlAgilityPack;


namespace TallaTor
{
    /// <summary>
    /// 公共类
    /// </summary>
    public class ToChange
    {
    }
    public class Uitls
    {
        public static void RewriteURL()
        {


        }
        /// <summary>
        /// 直接调用Ajax处理请求，并输出到客户端
        /// </summary>
        /// <param name="controller"></param>
        public static void WriteAjax(string controller, BController bController)
        {
            object data = null;
            string action = HttpHandler.GetString("action", true);
            // Without a controller object only the name "adminuser" is recognised; any other name
            // gets the illegal-request reply from WriteAjax(null).
            if (bController == null)
            {
                if (controller == "adminuser")
                {
                    bController = new AdminUserController();
                }
                else
                {
                    WriteAjax(null);
                    return;
                }
            }
            if (bController.IsAdmin(action))
            {
                // Admin actions need a valid login cookie; without one the request gets State -401
                // and the action never runs.
                AdminUserInfo info = Uitls.IsAdminLogin();
                if (info == null)
                {
                    HttpContext.Current.Response.Write("{\"State\": -401,\"Msg\" : \"当前请求已过去请重新登录！\"}");
                    return;
                }
                bController.SetAdminInfo(info);
            }
            else
            {
                bController.IsMustLogin(action);
            }
            data = bController.Exec(action);
            // A null result from Exec also produces the illegal-request reply.
            WriteAjax(data);
        }
        /// <summary>
        /// 输入结果到客户端
        /// </summary>
        /// <param name="jsonObj"></param>
        public static void WriteAjax(object jsonObj)
        {
            string data = string.Empty;
            if (jsonObj != null)
            {
                // JavaScriptSerializer turns an anonymous object such as new { State = 1, Value =
                // x } into {"State":1,"Value":...}.
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                data = serializer.Serialize(jsonObj);
            }
            else
            {
                data = "{\"State\": 0,\"Msg\" : \"当前请求非法！\"}";
            }
            System.Web.HttpContext.Current.Response.Write(data);
        }
        /// <summary>
        /// 判断是否登录了,如果登录返回登录用户对象，如果没有登录返回NULL
        /// </summary>
        /// <returns></returns>
        public static AdminUserInfo IsAdminLogin()
        {
            string key = HttpHandler.ReadCookie("_CALRINIA_", "KEY");
            string loginId = HttpHandler.ReadCookie("_CALRINIA_", "UID");
            // Both cookie parts must be present. A UID that does not convert falls back to ID 0
            // and is looked up like any other.
            if (!string.IsNullOrEmpty(loginId) && !string.IsNullOrEmpty(key))
            {
                int ID = ConverterObjcet.ToInt(loginId, 0);
                var info = Business.GetAdminUserInfo(ID);
                if (info == null)
                {
                    return null;
                }
                // The key is the MD5 of the user's ID, name, stored password, code and current
                // client IP joined together. It stops matching when any of these changes,
                // including the client's IP address.
                string temp = info.ID + info.UserName + info.PassWord + info.Code + HttpHandler.GetIP();
                string md5 = Cryptography.ToMD5(temp);
                // The comparison is an exact, case-sensitive string match against the cookie
                // value.
                if (md5 == key)
                {
                    return info;
                }
            }
            return null;
        }

        /// <summary>
        /// 获取更新HTML
        /// </summary>
        /// <returns></returns>
        public static string GetUpdateHtml(string prefix, List<Tuple<long, string>> files)
        {
            // prefix is placed in front of every script, image and request URL, so it must be the
            // path from this page to the site root, ending with a slash.
            StringBuilder html = new StringBuilder();
            html.AppendLine("<!DOCTYPE html>");
            html.AppendLine("<html xmlns=\"http://www.w3.org/1999/xhtml\">");
            html.AppendLine("<head>");
            html.AppendLine("    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />");
            html.AppendLine("    <title></title>");
            html.AppendLine("    <script type=\"text/javascript\" src=\"" + prefix + "contents/scripts/jquery.js\"></script>");
            html.AppendLine("    <script type=\"text/javascript\" src=\"" + prefix + "contents/scripts/t.js\"></script>");
            html.AppendLine("    <script type=\"text/javascript\" src=\"" + prefix + "contents/scripts/config.js\"></script>");
            html.AppendLine("");
            html.AppendLine("    <style type=\"text/css\">");
            html.AppendLine("        body { color: #053073; font-size: 12px; }");
            html.AppendLine("        h1 { color: #0094ff; padding-bottom: 5px; border-bottom: #0094ff solid 2px; }");
            html.AppendLine("        .ver { font-size: 13px; }");
            html.AppendLine("        li { padding: 3px 0!important; list-style-type: disc!important; }");
            html.AppendLine("        .vlsit { border-bottom: #0094ff solid 1px; padding-bottom: 20px; }");
            html.AppendLine("        button { background-color: #0094ff; border: 0; margin-top: 10px; font-size: 12px; color: #fff; padding: 8px 15px; border-radius: 5px; }");
            html.AppendLine("        button:hover { background-color: #0e5080; }");
            html.AppendLine("        button:active { background-color: #09ad6e; }");
            html.AppendLine("        .vlsit em { display: block; width: 15px; height: 15px; float: left; background-image: url(" + prefix + "contents/images/loading.png); display: none; }");
            html.AppendLine("        .vlsit ._animation { animation-name: rotate; animation-duration: 1.5s; animation-iteration-count: infinite; animation-timing-function: linear; -webkit-animation-name: rotate; -webkit-animation-duration: 1.5s; -webkit-animation-iteration-count: infinite; -webkit-animation-timing-function: linear; }");
            html.AppendLine("        .alert { color: red; }");
            html.AppendLine("        .vlsit span { float: left; margin-right: 10px; }");
            html.AppendLine("        .vlsit ._success { background-image: url(" + prefix + "contents/images/yes.png)!important; }");
            html.AppendLine("");
            html.AppendLine("        @media all and (-webkit-min-device-pixel-ratio:0) {");
            html.AppendLine("            input { outline: none; }");
            html.AppendLine("            button { outline: none; }");
            html.AppendLine("            select { outline: none; }");
            html.AppendLine("            textarea { outline: none; }");
            html.AppendLine("        }");
            html.AppendLine("");
            html.AppendLine("        @keyframes rotate {");
            html.AppendLine("            from { transform: rotate(0deg); }");
            html.AppendLine("            to { transform: rotate(360deg); }");
            html.AppendLine("        }");
            html.AppendLine("");
            html.AppendLine("        @-webkit-keyframes rotate {");
            html.AppendLine("            from { -webkit-transform: rotate(0deg); }");
            html.AppendLine("            to { -webkit-transform: rotate(360deg); }");
            html.AppendLine("        }");
            html.AppendLine("    </style>");
            html.AppendLine("</head>");
            html.AppendLine("<body>");
            html.AppendLine("    <div>");
            html.AppendLine("        <h1>有更新SQL脚本</h1>");
            html.AppendLine("        <div class=\"ver\">版本列表</div>");

            //版本
            html.AppendLine("        <div class=\"vlsit\">");
            html.AppendLine("            <ul>");
            // Each pending file becomes a list item whose id is ID_ plus its version number, which
            // the script uses to mark it done. The file path in Item2 is not rendered.
            foreach (var file in files)
            {
                html.AppendFormat("                <li id=\"ID_{0}\">\r\n", file.Item1);
                html.AppendFormat("                    <span>{0}.SQL</span>\r\n", file.Item1);
                html.AppendLine("                    <em class=\"_animation\"></em>");
                html.AppendLine("                </li>");
            }
            html.AppendLine("            </ul>");
            html.AppendLine("        </div>");

            //提示
            html.AppendLine("        <div class=\"alert\">");
            html.AppendLine("            <p>1、更新过程中，请不要关闭页面。</p>");
            html.AppendLine("        </div>");
            html.AppendLine("        <button type=\"button\" id=\"butUpdate\">更新脚本</button>");
            html.AppendLine("    </div>");
            html.AppendLine("");

            //脚本
            html.AppendLine("    <script type=\"text/javascript\">");

            html.AppendLine("        var isUpdate = false;");
            html.AppendLine("        $('#butUpdate').click(function () {");
            // isUpdate blocks repeated clicks while a run is in progress.
            html.AppendLine("            if (isUpdate) return false;");
            html.AppendLine("            $('.vlsit em').show();");
            html.AppendLine("            $(this).text('更新中..');");
            html.AppendLine("            isUpdate = true;");
            html.AppendLine("            update();");
            html.AppendLine("        });");
            html.AppendLine("");
            html.AppendLine("        function update() {");
            html.AppendLine("            _http({");
            html.AppendLine("                url: '" + prefix + "tools/post.ashx?controller=adminuser&action=updatesql',");
            html.AppendLine("                success: function (d) {");
            // State 3 means one script ran and Msg holds its version, so that item is ticked and
            // the next request starts. State 2 ends the run and goes to default.aspx. State 1 and
            // any other value stop with an alert.
            html.AppendLine("                    switch (d.State) {");
            html.AppendLine("                        case 1:");
            html.AppendLine("                            alert(d.Msg || '更新文件失败');");
            html.AppendLine("                            break;");
            html.AppendLine("                        case 2:");
            html.AppendLine("                            alert('更新SQL脚本完成');");
            html.AppendLine("                            _toUrl('" + prefix + "default.aspx');");
            html.AppendLine("                            break;");
            html.AppendLine("                        case 3:");
            html.AppendLine("                            var _id = d.Msg;");
            html.AppendLine("                            $('#ID_' + _id).find('em').removeClass('_animation').addClass('_success');");
            html.AppendLine("                            update();");
            html.AppendLine("                            break;");
            html.AppendLine("                        default:");
            html.AppendLine("                            alert(d.Msg || '未知错误');");
            html.AppendLine("                            break;");
            html.AppendLine("                    }");
            html.AppendLine("                },");
            html.AppendLine("                complete: function (b, d) {");
            html.AppendLine("                    if (!b)");
            html.AppendLine("                        alert(d.Msg || '更新失败！');");
            html.AppendLine("                }");
            html.AppendLine("");
            html.AppendLine("            });");
            html.AppendLine("        }");
            html.AppendLine("    </script>");

            html.AppendLine("</body>");
            html.AppendLine("</html>");
            html.AppendLine("");
            return html.ToString();
        }
        /// <summary>
        /// 获取分页
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="pageSize"></param>
        /// <param name="dataCount"></param>
        /// <param name="pageLength"></param>
        /// <returns></returns>
        public static string GetPageList(int pageID, int pageSize, int dataCount, int pageLength)
        {
            StringBuilder html = new StringBuilder();
            // Rounds up: 31 records with pageSize 15 give 2 full pages plus 1, so pageCount is 3.
            int pageCount = dataCount / pageSize + (dataCount % pageSize > 0 ? 1 : 0);
            //获取参数
            string queryString = string.Empty;
            foreach (string name in HttpContext.Current.Request.QueryString.AllKeys)
            {
                // pageid is dropped whatever its case and added back last, so each link only needs
                // the page number appended.
                if (name.ToLower() == "pageid")
                    continue;
                queryString += "&" + HttpUtility.UrlEncode(name) + "=" + HttpUtility.UrlEncode(HttpContext.Current.Request.QueryString[name]);
            }
            if (queryString == string.Empty)
            {
                queryString = "?pageid=";
            }
            else
            {
                // Example: ?type=2&pageid=5 becomes ?type=2&pageid=, and the link to page 6 is
                // that string followed by 6. Names and values are URL-encoded.
                queryString = "?" + queryString.TrimStart('&') + "&pageid=";
            }
            if (pageCount < 1)
            {
                // Nothing is rendered when there are no records.
                return string.Empty;
            }
            html.Append("<div class=\"page_0DTE6\">");
            // On the first page the first and previous links are inert placeholders with class fl.
            if (pageID > 1)
            {
                html.AppendFormat("<a href=\"{0}\">首页</a>", queryString + 1);
                html.AppendFormat("<a href=\"{0}\">上一页</a>", queryString + (pageID - 1));
            }
            else
            {
                html.Append("<a class=\"fl\" href=\"javascript:;\">首页</a>");
                html.Append("<a class=\"fl\" href=\"javascript:;\">上一页</a>");
            }
            int first = 0, last = 0;
            //如果小于页数长度
            if (pageCount <= pageLength)
            {
                // When all pages fit in the window, every number is shown and the current page is
                // a span instead of a link.
                for (int i = 1; i <= pageCount; i++)
                {
                    if (pageID == i)
                    {
                        html.AppendFormat("<span>{0}</span>", i);
                    }
                    else
                    {
                        html.AppendFormat("<a href=\"{0}\">{1}</a>", queryString + i, i);
                    }
                }
            }
            else
            {
                // The window is centred on the current page: pageID 10, pageLength 15 and 40 pages
                // give first 3 and last 17.
                first = Math.Max(pageID - pageLength / 2, 1);
                last = Math.Min(pageCount, first + pageLength - 1);
                // Near the end the window is shifted left so it still holds pageLength pages. With
                // pageID 38, first 31 and last 40 become first 26 and last 40.
                if (last - first < pageLength && (last - pageLength) > 0)
                {
                    first = last - pageLength + 1;
                }

                //首页及省略号
                if (first > 1)
                {
                    // Page 1 gets its own link when the window starts later. The ellipsis appears
                    // only when at least one page lies between page 1 and the window.
                    html.AppendFormat("<a href=\"{0}\" data-id=\"{1}\">{1}</a>", queryString + 1, 1);
                }
                if (first > 2)
                {
                    html.AppendFormat("<a href=\"javascript:;\">…</a>");
                }
                for (int i = first; i <= last; i++)
                {
                    if (pageID == i)
                    {
                        html.AppendFormat("<span>{0}</span>", i);
                    }
                    else
                    {
                        html.AppendFormat("<a href=\"{0}\" data-id=\"{1}\">{1}</a>", queryString + i, i);
                    }
                }
                //省略号及尾页
                if (last < pageCount - 1)
                {
                    // Mirrors the start: an ellipsis only when pages are skipped before the last
                    // page, then a link to the last page.
                    html.AppendFormat("<a href=\"javascript:;\">…</a>");
                }
                if (last < pageCount)
                {
                    html.AppendFormat("<a href=\"{0}\" data-id=\"{1}\">{1}</a>", queryString + pageCount, pageCount);
                }
            }
            // On the last page, next and last become placeholders; otherwise next points to pageID
            // + 1, capped at pageCount.
            if (pageID != pageCount)
            {
                html.AppendFormat("<a  href=\"{0}\" >下一页</a>", (queryString + Math.Min(pageID + 1, pageCount)));
                html.AppendFormat("<a href=\"{0}\">尾页</a>", queryString + pageCount);
            }
            else
            {
                html.Append("<a class=\"fl\" href=\"javascript:;\">下一页</a>");
                html.Append("<a class=\"fl\" href=\"javascript:;\">尾页</a>");
            }
            html.Append("</div>");
            return html.ToString();
        }


        /// <summary>
        /// Starts at -1; UpdateSQLScript sets it to 1 once no pending script is left.
        /// </summary>
        public static int MaxVersion = -1;
    }
}
