/*
 * A page that renders into its own HTML buffer while passing body, CSS, script and system-value
 * work to a parent page. AddPage must set the parent before any forwarding member runs, since each
 * one dereferences PFatherBage. SYSBLL.AddTemplagePage takes the buffer, page values and template
 * properties from this object, so handlers running in the template write into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Framework;

namespace TallaTor.Pages
{
    /// <summary>
    /// 模板页
    /// </summary>
    public class TempletePage : BPage
    {
        /// <summary>
        /// 模板页
        /// </summary>
        public TempletePage()
        {
            // Both are created once here and their setters are private, so the builder and
            // dictionary handed to handlers stay the same objects for the page's life.
            PTemplateHtml = new StringBuilder();
            // Case-insensitive keys, so template property names match regardless of case.
            PTmpPagePropertyValue = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 模板页HTML输出
        /// </summary>
        public StringBuilder PTemplateHtml
        {
            get;
            private set;
        }
        /// <summary>
        /// 属性值
        /// </summary>
        public Dictionary<string, object> PTmpPagePropertyValue { get; private set; }

        public BPage PFatherBage { get;set; }

        public void AddPage(BPage fatherPage)
        {
            PFatherBage = fatherPage;
        }
        public override void WriteBody(string html)
        {
            PFatherBage.WriteBody(html);
        }
        public override void WriteCss(string css)
        {
            PFatherBage.WriteCss(css);
        }
        public override void WriteJsScript(string script)
        {
            PFatherBage.WriteJsScript(script);
        }

        public override void WriteHeadScript(string script)
        {
            PFatherBage.WriteHeadScript(script);
        }
        public override string ToString()
        {
            // Returns everything appended so far, through WriteTemplateHtml or by a handler
            // holding this builder.
            return PTemplateHtml.ToString();
        }

        public override void AddSysValue(string name, object value)
        {
            PFatherBage.AddSysValue(name, value);
        }

        /// <summary>
        /// Reads the parent's variables, so the template and its parent share one set of system
        /// values.
        /// </summary>
        protected override T GetSysValue<T>(string name, T defaultValue)
        {
            if (PFatherBage.PVarValue.ContainsKey(name))
            {
                object value = PFatherBage.PVarValue[name];
                if (value is T)
                {
                    return (T)value;
                }
            }
            return defaultValue;
        }

        public override T GetSysValue<T>(string name, out bool success)
        {
            success = false;
            if (PFatherBage.PVarValue.ContainsKey(name))
            {
                object value = PFatherBage.PVarValue[name];
                if (value is T)
                {
                    success = true;
                    return (T)value;
                }
            }
            return default(T);
        }


        public void WriteTemplateHtml(string html)
        {
            PTemplateHtml.Append(html);
        }
        public void AddPagePropertyValue(string key,object value)
        {
            PTmpPagePropertyValue[key] = value;
        }
    }
}
