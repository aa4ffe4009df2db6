/*
 * Base handler for AJAX requests that answers in JSON. ProcessRequest reads the required action
 * parameter in lowercase and passes GET requests to GetAsyn and every other method to PostAsyn;
 * both return null unless a subclass overrides them. The result is written with Uitls.WriteAjax,
 * unless the returned SYSBLL reports IsEndWriteJson, in which case only its content type is set.
 * The typed request getters mirror those in BPage.
 */
using System;
using System.Framework.Http;
using System.Web;
using System.Web.SessionState;
using TallaTor.Config;

namespace TallaTor.Pages
{
    public class HttpHandlerPage : IHttpHandler, IRequiresSessionState
    {


        public void ProcessRequest(HttpContext context)
        {
            // Read before the try block, so an exception here is not turned into the JSON error
            // response.
            string action = System.Framework.Http.HttpHandler.GetString("action", true).ToLower();
            object result = null;
            try
            {
                SYSBLL outBLL = null;
                if (context.Request.RequestType == "GET")
                {
                    result = GetAsyn(context, action, out outBLL);
                }
                else
                {
                    result = PostAsyn(context, action, out outBLL);
                }
                // When the SYSBLL has written its own response, only the content type is set and
                // the JSON writer is skipped.
                if (outBLL != null && outBLL.IsEndWriteJson())
                {
                    context.Response.ContentType = outBLL.GetContentType();
                    return;
                }
            }
            catch (Exception ex)
            {
                // Exceptions become a JsonBase with code -500 and the exception message.
                result = new JsonBase(-500, ex.Message);
            }

            context.Response.ContentType = "application/json";
            Uitls.WriteAjax(result);
        }

        protected virtual object GetAsyn(HttpContext context, string action, out SYSBLL outBLL)
        {
            outBLL = null;
            return null;
        }

        protected virtual object PostAsyn(HttpContext context, string action, out SYSBLL outBLL)
        {
            outBLL = null;
            return null;
        }


        protected T PostValue<T>(string key, T defValue, bool must = false)
        {
            return GetValue(key, "Request.Form", defValue, must, () => { return HttpContext.Current.Request.Form[key]; });//Request.Form
        }

        protected T GetValue<T>(string key, T defValue, bool must = false)
        {
            return GetValue(key, "Request.QueryString", defValue, must, () => { return HttpContext.Current.Request.QueryString[key]; });//Request.QueryString
        }

        protected T CookiesValue<T>(string key, T defValue, bool must = false)
        {
            return GetValue(key, "Cookies", defValue, must, () => { return HttpHandler.ReadCookie(BPage.COOKIESNAME, key); });
        }

        protected T SessionValue<T>(string key, T defValue, bool must = false)
        {
            return GetValue(key, "Sesstion", defValue, must, () => { return HttpContext.Current.Session[key]; });
        }

        private T GetValue<T>(string key, string getType, T defValue, bool must, Func<object> fun)
        {
            var value = fun.Invoke();
            if (value == null)
            {
                if (must)
                {
                    throw new Exception(getType + " 中不包含：" + key);
                }
                return defValue;
            }
            try
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
            catch
            {
                if (must)
                {
                    throw new Exception(string.Format("无法将：{0}转化为:{1}", value, typeof(T)));
                }
                return defValue;
            }
        }

        /// <summary>
        /// Returning false means ASP.NET does not reuse a handler instance, so instance state is
        /// not shared between requests.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }
    }
}
