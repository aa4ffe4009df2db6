/*
 * Base page for the site; its init override only calls the framework's own init.
 */
using System;
using System.Web.UI;

namespace TallaTor.Pages
{
    /// <summary>
    /// 页面基类
    /// </summary>
    public class SYSPage : System.Web.UI.Page
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }
    }
}
