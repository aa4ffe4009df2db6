/*
 * Base page that holds per-request values and output fragments for the site's pages. OnInit reads
 * the query id and the site title, keywords, description and relative path, and copies the title,
 * keywords and description into the case-insensitive PVarValue store that GetSysValue reads. Page
 * code appends markup through WriteBody, WriteJsScript, WriteCss and WriteHeadScript, and
 * GetBodyScript and GetHeadScript wrap the collected text in script and style tags. Control
 * attributes go through SetControl, which also passes them to each SYSBLL added earlier with
 * AddSysBLL, so a SYSBLL must be registered before the SetControl calls it should affect.
 */
using System;
using System.Collections.Generic;
using System.Framework.Http;
using System.Text;
using System.Web;
using TallaTor.Config;
using TallaTor.Entity;

namespace TallaTor.Pages
{
    public class BPage : SYSPage
    {
        /// <summary>
        /// Name of the cookie whose sub-keys CookiesValue reads; HttpHandlerPage uses the same
        /// constant.
        /// </summary>
        public const string COOKIESNAME = "_BrireRaCookie_";
        /// <summary>
        /// Created on the first accepted AddSysBLL call and stays null if no SYSBLL is registered.
        /// </summary>
        List<SYSBLL> mControls = null;

        /// <summary>
        /// A separate case-insensitive store used by SetPageValue and GetPageValue, distinct from
        /// PVarValue.
        /// </summary>
        internal Dictionary<string, object> PPageValue
        {
            get;
            private set;
        }

        public Dictionary<string, object> PVarValue
        {
            get;
            private set;
        }

        protected string SiteName
        {
            get;
            private set;
        }

        protected string KeyWord
        {
            get;
            private set;
        }

        protected string Description
        {
            get;
            private set;
        }

        /// <summary>
        /// 相对页面路径
        /// </summary>
        protected string RPath
        {
            get;
            private set;
        }

        /// <summary>
        /// 系统当前时间
        /// </summary>
        protected DateTime Sys_DateTime
        {
            get;
            private set;
        }

        /// <summary>
        /// 数据源名称
        /// </summary>
        protected string Sys_SourceName
        {
            get;
            private set;
        }

        protected int _ID
        {
            get;
            private set;
        }

        /// <summary>
        /// 数据源主键
        /// </summary>
        protected int Sys_SourceID
        {
            get;
            private set;
        }
        /// <summary>
        /// body
        /// </summary>
        protected StringBuilder BodyHtml
        {
            get;
            private set;
        }

        /// <summary>
        /// css
        /// </summary>
        protected StringBuilder CssScript
        {
            get;
            private set;
        }

        /// <summary>
        /// head JS代码
        /// </summary>
        protected StringBuilder HeadScript
        {
            get;
            private set;
        }

        /// <summary>
        /// js
        /// </summary>
        protected StringBuilder JsScript
        {
            get;
            private set;
        }

        protected int f_index
        {
            get;
            set;
        }

        public static readonly DateTime PSQLMinTime = new System.DateTime(1753, 1, 1);

        /// <summary>
        /// BodyHtml and JsScript are created here and are never null; CssScript and HeadScript are
        /// created lazily, so code that reads them must check for null.
        /// </summary>
        public BPage()
        {
            this.PPageValue = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            this.PVarValue = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            this.BodyHtml = new StringBuilder();
            this.JsScript = new StringBuilder();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.Sys_DateTime = DateTime.Now;
            // The id query value, default 0, also becomes Sys_SourceID.
            this._ID = HttpHandler.GetInt("id", 0);
            this.Sys_SourceID = this._ID;
            this.SiteName = SysManager.Instance.Info.SiteTitle;
            this.KeyWord = SysManager.Instance.Info.KeyWord;
            this.Description = SysManager.Instance.Info.Description;
            this.RPath = SysManager.Instance.Info.RPath;
            // Stored under these keys, so GetSysValue("page_title") returns the site title.
            this.AddSysValue("page_title", SiteName);
            this.AddSysValue("page_keyword", KeyWord);
            this.AddSysValue("page_Description", Description);
        }

        /// <summary>
        /// 写错误
        /// </summary>
        /// <param name="error"></param>
        protected void WriteError(string error = "请求的页面发生错误")
        {
            // Response.End stops the request after writing, so code after a WriteError call does
            // not run.
            HttpContext.Current.Response.Write(error);
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// 计算浏览次数
        /// </summary>
        /// <param name="tableName">计算的表</param>
        /// <param name="id">计算的ID</param>
        protected void PageCount(string tableName, int id)
        {
            // Non-positive ids are ignored; otherwise the count is recorded together with the
            // client IP from HttpHandler.GetIP.
            if (id <= 0)
            {
                return;
            }
            Business.SetCount(tableName, id, HttpHandler.GetIP());
        }

        protected string GetImage(string txtImages, int index)
        {
            if (string.IsNullOrWhiteSpace(txtImages))
            {
                return string.Empty;
            }
            // Returns part number index of the |-separated list; empty input, or an index at or
            // past the part count, gives an empty string.
            var temps = System.Framework.Converter.CharacterOperate.ToSplitStrings(txtImages, "|");
            if (index < temps.Length)
            {
                return temps[index];
            }
            return string.Empty;
        }

        protected T PostValue<T>(string key, T defValue, bool must = false)
        {
            // Each typed getter passes a lambda that reads its own source; the source name appears
            // only in the error message.
            return GetValue(key, "Request.Form", defValue, must, () => { return HttpContext.Current.Request.Form[key]; });//Request.Form
        }

        protected T GetValue<T>(string key, T defValue, bool must = false)
        {
            return GetValue(key, "Request.QueryString", defValue, must, () => { return HttpContext.Current.Request.QueryString[key]; });//Request.QueryString
        }

        protected T CookiesValue<T>(string key, T defValue, bool must = false)
        {
            return GetValue(key, "Cookies", defValue, must, () => { return HttpHandler.ReadCookie(COOKIESNAME, key); });
        }

        protected T SessionValue<T>(string key, T defValue, bool must = false)
        {
            return GetValue(key, "Sesstion", defValue, must, () => { return HttpContext.Current.Session[key]; });
        }

        /// <summary>
        /// 根据键获取系统上下文值
        /// </summary>
        /// <param name="name">键</param>
        /// <param name="defaultValue">默认值</param>
        protected virtual T GetSysValue<T>(string name, T defaultValue)
        {
            // Returns the stored value only when it already is a T, with no conversion.
            // AddSysValue("id", _ID) stores an int, so the string overload GetSysValue("id")
            // returns the empty string.
            if (this.PVarValue.ContainsKey(name))
            {
                object value = PVarValue[name];
                if (value is T)
                {
                    return (T)value;
                }
            }
            return defaultValue;
        }

        protected virtual string GetSysValue(string name)
        {
            return GetSysValue<string>(name, string.Empty);
        }

        /// <summary>
        /// The success flag separates a stored default value such as 0 from a missing key; a stored
        /// null is not a T, so it also gives false.
        /// </summary>
        public virtual T GetSysValue<T>(string name, out bool success)
        {
            success = false;
            if (this.PVarValue.ContainsKey(name))
            {
                object value = PVarValue[name];
                if (value is T)
                {
                    success = true;
                    return (T)value;
                }
            }
            return default(T);
        }

        /// <summary>
        /// 添加系统上下文值
        /// </summary>
        /// <param name="name">键</param>
        /// <param name="value">值</param>
        public virtual void AddSysValue(string name, object value)
        {
            // Assigns through the indexer, so a repeated name replaces the earlier value instead
            // of throwing.
            this.PVarValue[name] = value;
        }

        private T GetValue<T>(string key, string getType, T defValue, bool must, Func<object> fun)
        {
            // Shared by the four getters: a null value returns defValue, or throws when must is
            // true; otherwise Convert.ChangeType converts it. For example, query page=abc with T
            // as int fails to convert and returns defValue unless must is set.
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

        protected string GetImagePath(string guid)
        {
            // A stored image gives "/upload/" plus its Path; otherwise the DefaultPath from the
            // ImageObject map cache for this guid is used, and failing both the result is an empty
            // string.
            ImageInfo image = Business.GetImageInfo(guid);
            if (image == null)
            {
                Dictionary<string, ImageObjectInfo> dict = ImageObject.GetMAPCache();
                if (dict != null && dict.ContainsKey(guid))
                {
                    return "/" + dict[guid].DefaultPath;
                }
                return "";
            }
            return "/upload/" + image.Path;
        }


        #region 操作代码方法

        public virtual void WriteBody(string html)
        {
            BodyHtml.Append(html);
        }

        public virtual void WriteCss(string css)
        {
            if (CssScript == null)
            {
                CssScript = new StringBuilder();
            }
            CssScript.Append(css);
        }

        public virtual void WriteJsScript(string script)
        {
            // AppendLine puts each script on its own line inside the one script block that
            // GetBodyScript emits.
            JsScript.AppendLine(script);
        }

        public virtual void WriteHeadScript(string script)
        {
            if (HeadScript == null)
            {
                HeadScript = new StringBuilder();
            }
            HeadScript.Append(script);
        }

        public string GetBodyScript()
        {
            StringBuilder result = new StringBuilder();
            // Body markup comes first, then one script block only when some JS was written; a page
            // with neither yields an empty string.
            if (BodyHtml.Length > 0)
            {
                result.Append(BodyHtml.ToString());
            }
            if (JsScript.Length > 0)
            {
                result.AppendLine("");
                result.AppendLine("<script type=\"text/javascript\">");
                result.AppendLine(JsScript.ToString());
                result.AppendLine("</script>");
            }
            return result.ToString();
        }

        public string GetHeadScript()
        {
            StringBuilder result = new StringBuilder();
            // Head script text comes before the style block, which appears only after at least one
            // WriteCss call.
            if (HeadScript != null)
            {
                result.Append(HeadScript.ToString());
            }
            if (CssScript != null)
            {
                result.Append("<style type=\"text/css\">");
                result.Append(CssScript);
                result.Append("</style>");
            }
            return result.ToString();
        }

        public void SetDataSourceName(string name)
        {
            // Also makes the name and the page id available to GetSysValue under "sourcename" and
            // "id".
            this.Sys_SourceName = name;
            this.AddSysValue("sourcename", name);
            this.AddSysValue("id", this._ID);
        }

        public string GetSublength(string str, int length, string suffix)
        {
            // Cuts the text to length characters and appends suffix only when it is longer:
            // ("abcdef", 3, "...") gives "abc...". Null, empty or short text is returned
            // unchanged.
            if (!string.IsNullOrEmpty(str) && str.Length > length)
            {
                return str.Substring(0, length) + suffix;
            }
            return str;
        }

        /// <summary>
        /// 添加系统配置控件
        /// </summary>
        /// <param name="bll"></param>
        protected void AddSysBLL(SYSBLL bll)
        {
            // Only non-null objects with IsControl set are kept; each later SetControl call passes
            // its control to all of them in registration order.
            if (bll == null || !bll.IsControl)
            {
                return;
            }
            if (System.Framework.Utils.IsNull<SYSBLL>(mControls))
            {
                mControls = new List<SYSBLL>();
            }
            mControls.Add(bll);
        }

        public Dictionary<string, ControlAttrValuePage> PControlValues
        {
            get;
            private set;
        }

        protected Tuple<string, string> Attr(string name, string value)
        {
            return Tuple.Create(name, value);
        }

        protected Tuple<string, string> Attr(string name, int value)
        {
            return Tuple.Create(name, value.ToString());
        }

        protected bool SetControl(string id, int index = -1, params Tuple<string, string>[] pars)
        {
            // Attributes from pars go into a case-insensitive dictionary, so when names repeat
            // (ignoring case) the last pair wins.
            Dictionary<string, object> dict = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (PControlValues == null)
            {
                PControlValues = new Dictionary<string, ControlAttrValuePage>();
            }
            ControlAttrValuePage ccv = null;
            // One ControlAttrValuePage is kept per id and reused across calls.
            if (this.PControlValues.ContainsKey(id))
            {
                ccv = this.PControlValues[id];
            }
            else
            {
                ccv = new ControlAttrValuePage(id);
                this.PControlValues.Add(id, ccv);
            }
            if (!System.Framework.Utils.IsNull<Tuple<string, string>>(pars))
            {
                foreach (Tuple<string, string> item in pars)
                {
                    dict[item.Item1] = item.Item2;
                }
            }
            // A non-negative index moves to the child entry through GetChindIndexControl, while -1
            // applies the attributes to the control itself.
            if (index > -1)
            {
                ccv = ccv.GetChindIndexControl(index);
            }
            ccv.AddAttr(dict);

            // Every registered SYSBLL receives the updated control before its visibility is read,
            // so each one can change it.
            if (!System.Framework.Utils.IsNull<SYSBLL>(mControls))
            {
                foreach (SYSBLL item in mControls)
                {
                    item.SetControl(ccv);
                }
            }
            // The bool comes from ccv.GetVisible() after the SYSBLL adjustments.
            return ccv.GetVisible();
        }

        protected string GetControlAttr(string id, int index = -1)
        {
            // Returns an empty string when SetControl has never run for this id.
            var cav = GetControl(id, index);
            if (cav == null)
            {
                return string.Empty;
            }
            return cav.ToString();
        }

        protected string GetControlText(string id, int index)
        {
            var cav = GetControl(id, index);
            if (cav == null)
            {
                return string.Empty;
            }
            return cav.GetText();
        }

        /// <summary>
        /// PControlValues is created only by SetControl; before any SetControl there is no control.
        /// </summary>
        private ControlAttrValuePage GetControl(string id, int index = -1)
        {
            ControlAttrValuePage cav = null;
            if (this.PControlValues != null && this.PControlValues.ContainsKey(id))
            {
                cav = this.PControlValues[id];
            }
            if (cav != null && index > -1)
            {
                // Children are read through the indexer here, while SetControl reaches them
                // through GetChindIndexControl.
                cav = cav[index];
            }
            return cav;
        }



        #endregion

        public string GetPageValue(string name)
        {
            if (PPageValue.ContainsKey(name))
            {
                // Returns the stored value converted by ToNullString with "" as the fallback; a
                // missing key also gives an empty string.
                return System.Framework.Converter.ConverterObjcet.ToNullString(PPageValue[name], "");
            }
            return string.Empty;
        }

        public void SetPageValue<T>(string key, T value)
        {
            PPageValue[key] = value;
        }
    }
}
