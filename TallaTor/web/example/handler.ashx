<%@ WebHandler Language="C#" Class="ExampleHandler" %>
using System;
using System.Web;
using System.Framework.Http;
using TallaTor.Pages;

/// <summary>
/// Example of HttpHandlerPage: GET example/handler.ashx?action=today, POST ?action=echo (text), GET ?action=fail.
/// </summary>
public class ExampleHandler : HttpHandlerPage
{
    protected override object GetAsyn(HttpContext context, string action, out SYSBLL outBLL)
    {
        outBLL = null;
        if (action == "today") return new JsonBase(1, DateTime.Today.ToString("yyyy-MM-dd"));
        if (action == "fail") throw new InvalidOperationException("failed on purpose");
        return null;
    }

    protected override object PostAsyn(HttpContext context, string action, out SYSBLL outBLL)
    {
        outBLL = null;
        if (action == "echo") return new JsonBase(1, PostValue("text", "", true));
        return null;
    }
}
