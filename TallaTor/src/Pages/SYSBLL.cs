/*
 * Base class for page-processing handlers. It holds references to the current page, its page-value
 * dictionary, its own property dictionary and, when run inside a template, the template's HTML
 * builder and property values. AddPage or AddTemplagePage must run before any page value or system
 * value is read, because those lookups use the stored page and dictionary without null checks. The
 * typed getters return a stored object only when it already has the requested runtime type;
 * otherwise they return a default or set success to false. Output goes to the page through the
 * Add* writers or to the template builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Framework;
using System.Web;
using TallaTor.Entity;
using System.Framework.Http;
using System.Framework.Converter;

namespace TallaTor.Pages
{
    /// <summary>
    /// 情节处理类
    /// </summary>
    public class SYSBLL
    {
        #region 属性


        /// <summary>
        /// 动态文件已经结束标识
        /// </summary>
        public bool IsEndScript { get; private set; }
        #endregion

        #region 私有属性

        /// <summary>
        /// Page variables. They are assigned from the page or from SetItemPageValue and never
        /// created here, so this stays null until one of those runs.
        /// </summary>
        private Dictionary<string, object> PPageValue { get; set; }
        /// <summary>
        /// 模板页属性值
        /// </summary>
        private Dictionary<string, object> PTmpPagePropertyValue { get; set; }

        /// <summary>
        /// Default content type reported by GetContentType until SetContentType replaces it.
        /// </summary>
        private string mContentType = "application/json";
        #endregion

        #region 方法

        /// <summary>
        /// 添加页面方法
        /// object page：当前页面对象
        /// </summary>
        /// <param name="page"></param>
        public void AddPage(BPage page)
        {
            this.mPage = page;
            // Keeps the dictionary the page returned, so reads and writes here act on whatever
            // object the page exposes as PPageValue.
            this.PPageValue = page.PPageValue;

        }
        public void AddTemplagePage(TempletePage tmpPage)
        {
            // In template mode the output writers and system values target the template's parent
            // page. Page values, HTML and template properties come from the template itself.
            mPage = tmpPage.PFatherBage;
            PPageValue = tmpPage.PPageValue;
            // Only this path sets the template builder; after AddPage alone, WriteTemplateHtml
            // does nothing.
            mTemplateHtmlBuilder = tmpPage.PTemplateHtml;
            PTmpPagePropertyValue = tmpPage.PTmpPagePropertyValue;
        }

        /// <summary>
        /// 设置栏目页面变量到当前页面
        /// </summary>
        /// <param name="info"></param>
        public void SetItemPageValue(BInfo info)
        {
            Dictionary<string, object> obj = info.GetProperty();
            // Replaces the page-value dictionary outright, so later GetPageValue and SetPageValue
            // calls act on the item's properties instead of the page's.
            PPageValue = obj;
        }


        /// <summary>
        /// 将处理结果输出到客户端,只对当前数据处理有效，不处理数据请不要调用该方法，如果想整个处理都输出到客户端的方法：Response.End()
        /// </summary>
        protected void End()
        {
            // Only sets a flag for callers to read; unlike EndPage it does not stop the response.
            IsEndScript = true;
        }
        protected void EndPage()
        {
            // Response.End stops the whole HTTP response, not just this handler's output.
            HttpContext.Current.Response.End();
        }
        protected void AddBody(string html)
        {
            // All four writers forward to the stored page, so they need AddPage or AddTemplagePage
            // to have run first.
            this.mPage.WriteBody(html);
        }
        protected void AddCss(string css)
        {
            this.mPage.WriteCss(css);
        }
        protected void AddJsScript(string script)
        {
            this.mPage.WriteJsScript(script);
        }
        protected void AddHeadScript(string script)
        {
            this.mPage.WriteHeadScript(script);
        }

        protected object RJson(int status, string msg = "")
        {
            // Anonymous result with State and Msg members; for example RJson(0, "fail") serializes
            // as State 0 with Msg "fail".
            return new
            {
                State = status,
                Msg = msg
            };
        }
        protected object RJsonT(object value)
        {
            // Always reports State 1 and carries the payload under Value instead of Msg.
            return new
            {
                State = 1,
                Value = value
            };
        }
        #endregion

        #region 控件扩展
        /// <summary>
        /// 是否是控件
        /// </summary>
        public virtual bool IsControl { get; private set; }
        public virtual bool SetControl(ControlAttrValuePage control)
        {
            // The base handler accepts no control. The method is virtual, so a derived handler can
            // override it.
            return false;
        }

        #endregion

        #region 页面变量以及属性变量的值的存取


        /// <summary>
        /// 从模块获取值,避免与动态数据冲突，模块页面变量加“_Page”前缀,模板页面变量加“_Template”前缀
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public void AddPageValue<T>(string key, T value)
        {
            // Indexer assignment adds or overwrites, so a duplicate key keeps the last value;
            // AddPageValue and SetPageValue behave the same.
            PPageValue[key] = value;
        }
        public object GetPageValueObject(string key)
        {
            if (PPageValue.ContainsKey(key))
            {
                return PPageValue[key];
            }
            return null;
        }
        public T GetPageValue<T>(string key, T defValue)
        {
            if (PPageValue.ContainsKey(key))
            {
                object value = PPageValue[key];
                // Example: a boxed int asked for as long fails the is check and returns defValue,
                // and so does a stored null.
                if (value is T)
                {
                    return (T)value;
                }
            }
            return defValue;
        }
        public T GetPageValue<T>(string key, out bool success)
        {
            // success tells a real default value apart from a missing key or a value of the wrong
            // type.
            success = false;
            if (PPageValue.ContainsKey(key))
            {
                object value = PPageValue[key];
                if (value is T)
                {
                    success = true;
                    return (T)value;
                }
            }
            return default(T);
        }
        /// <summary>
        /// 设置PageValue的值，如果在BLL中设置某个变量值，后面的BLL将获取到设置的值。比如在FieldPage中调用 SetPageValue("title","标题") ,后面BLL将会是这个值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public void SetPageValue<T>(string key, T value)
        {
            PPageValue[key] = value;
        }


        /// <summary>
        /// 从属性值获取值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public T GetPropertyValue<T>(string key, T defValue)
        {
            // mProperty stays null until AddPropertyValue runs, so it is checked here, unlike the
            // page-value getters.
            if (mProperty != null && mProperty.ContainsKey(key))
            {
                object value = mProperty[key];
                if (value is T)
                {
                    return (T)value;
                }
            }
            return defValue;
        }
        /// <summary>
        /// 从属性获取值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public T GetPropertyValue<T>(string key,out bool success)
        {
            success = false;
            if (mProperty != null && mProperty.ContainsKey(key))
            {
                object value = mProperty[key];
                if (value is T)
                {
                    success = true;
                    return (T)value;
                }
            }
            return default(T);
        }

        /// <summary>
        /// 从模板页面属性变量获取值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public T GetTmpPagePropertyValue<T>(string key, T defValue)
        {
            // This dictionary is null outside template mode, where every lookup falls back to the
            // default.
            if (PTmpPagePropertyValue != null && PTmpPagePropertyValue.ContainsKey(key))
            {
                object value = PTmpPagePropertyValue[key];
                if (value is T)
                {
                    return (T)value;
                }
            }
            return defValue;
        }

        /// <summary>
        /// 从模板页面属性变量获取值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="success"></param>
        /// <returns></returns>
        public T GetTmpPagePropertyValue<T>(string key,out bool success)
        {

            success = false;
            if (PTmpPagePropertyValue != null && PTmpPagePropertyValue.ContainsKey(key))
            {
                object value = PTmpPagePropertyValue[key];
                if (value is T)
                {
                    success = true;
                    return (T)value;
                }
            }
            return default(T);
        }

        /// <summary>
        /// 添加页面属性值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public void AddPropertyValue<T>(string key, T value)
        {
            if (this.mProperty == null)
            {
                // Created lazily with case-insensitive keys, so "pageLength" and "PageLength" name
                // the same property.
                this.mProperty = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            }
            this.mProperty[key] = value;
        }

        /// <summary>
        /// 获取页面变量和页面属性子页面加“_Property”前缀
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> GetPropertys()
        {
            // Returns the live dictionary, or null when no property has been added yet.
            return this.mProperty;
        }

        /// <summary>
        /// 获取系统变量值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public T GetSysValue<T>(string key, T defValue)
        {
            // System values live in the page's PVarValue, so every handler sharing that page sees
            // values added through AddSysValue.
            if (mPage.PVarValue.ContainsKey(key))
            {
                object value = mPage.PVarValue[key];
                if (value is T)
                {
                    return (T)value;
                }
            }
            return defValue;
        }

        /// <summary>
        /// 获取系统变量值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public T GetSysValue<T>(string key,out bool success)
        {
            success = false;
            if (mPage.PVarValue.ContainsKey(key))
            {
                object value = mPage.PVarValue[key];
                if (value is T)
                {
                    success = true;
                    return (T)value;
                }
            }
            return default(T);
        }
        /// <summary>
        /// 添加系统变量
        /// 为所有页面添加变量
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public void AddSysValue(string key, object value)
        {
            // Overwrites any existing value under the same key.
            mPage.PVarValue[key] = value;
        }
        StringBuilder mTemplateHtmlBuilder;
        protected void WriteTemplateHtml(string html)
        {
            // Only AddTemplagePage sets the builder; otherwise the HTML is silently discarded.
            if (mTemplateHtmlBuilder != null)
            {
                mTemplateHtmlBuilder.Append(html);
            }
        }
        #endregion

        #region 页面属性
        /// <summary>
        /// Handler properties; null until the first AddPropertyValue call.
        /// </summary>
        Dictionary<string, object> mProperty;
        BPage mPage;
        /// <summary>
        /// 获取请求类型
        /// </summary>
        /// <returns></returns>
        public virtual string GetContentType()
        {
            return mContentType;
        }
        public void SetContentType(string contentType)
        {
            mContentType = contentType;
        }
        #endregion

        #region
        /// <summary>
        /// 是否写入了Json
        /// </summary>
        bool mEndWriteJson;
        public void SetEndWriteJson(bool v)
        {
            mEndWriteJson = v;
        }
        public virtual bool IsEndWriteJson()
        {
            // The flag is only stored and reported here. The method is virtual, so a derived
            // handler can report its own state.
            return mEndWriteJson;
        }
        #endregion
    }
}
