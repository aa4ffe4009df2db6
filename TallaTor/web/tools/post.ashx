<%@ WebHandler Language="C#" Class="PostHandler" %>
using System.Web;
using System.Web.SessionState;

/// <summary>
/// AJAX entry of the admin site: tools/post.ashx?controller=adminuser&amp;action=...
/// </summary>
public class PostHandler : IHttpHandler, IRequiresSessionState
{
    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "application/json";
        TallaTor.Uitls.WriteAjax(System.Framework.Http.HttpHandler.GetString("controller", true), null);
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
