/*
 * Login page base that sets the site title during init. When the option query value is logout, it
 * signs the user out by expiring a named cookie and the forms authentication ticket.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using TallaTor.Config;
using TallaTor.Entity;
using System.Framework.Http;
using System.Framework;
using TallaTor;

namespace TallaTor.Pages
{
    /// <summary>
    /// 登录页面
    /// </summary>
    public class ADLogin : System.Web.UI.Page
    {

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            SiteName = SysManager.Instance.Info.SiteTitle;
            if (HttpHandler.GetString("option", true) == "logout")
            {
                ClearCookies();
            }
        }

        protected string SiteName { get; private set; }


        protected void ClearCookies()
        {
            HttpCookie hc = new HttpCookie("_CALRINIA_");
            hc.Values.Clear();
            // An expiry in the past tells the browser to delete the cookie.
            hc.Expires = DateTime.Now.AddYears(-1);
            System.Web.HttpContext.Current.Response.AppendCookie(hc);
            FormsAuthentication.SignOut();
        }

    }
}
