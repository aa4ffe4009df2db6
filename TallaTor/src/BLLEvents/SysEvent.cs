/*
 * Template event handlers that work on the page values held by SYSBLL: one shortens a page value
 * to a set length, the other renders pager HTML into the template output. Both read their settings
 * from this handler's property values, so the defaults apply unless AddPropertyValue stored those
 * settings first. AddPage or AddTemplagePage must have supplied the page before either runs.
 */
using System.Framework;
using System.Framework.Http;
using TallaTor.Entity;
using TallaTor.Pages;
using System.Web;

namespace TallaTor.BLLEvents
{
    /// <summary>
    /// 系统事件类
    /// </summary>
    /// maxlength="15"
    /// @@if "@mp(name):@length(_title)>@mp(maxlength)"
    /// @mpset(@mp(name),@suffix(@_title,@mp(maxlength)))
    /// @@end
    public class SysEvent : SYSBLL
    {

        /// <summary>
        /// name:title,maxlength:15
        /// </summary>
        public void SubStringMaxLength()
        {
            var fieldName = GetPropertyValue("name", "title");
            // Property lookups only match when the stored value already has the requested type, so
            // a maxlength stored as the string "20" falls back to 15.
            var maxlength = GetPropertyValue("maxlength", 15);
            bool success = false;
            string fieldValue = GetPageValue<string>(fieldName,out success);
            // A missing key, a value that is not a string or a stored null all leave the page
            // value untouched.
            if (!success || fieldValue == null)
            {
                return;
            }
            // Example: a 20-character title with maxlength 15 becomes its first 15 characters plus
            // the suffix, "..." by default. The result is written back so later handlers read the
            // shortened value.
            if (fieldValue.Length > maxlength)
            {
                SetPageValue(fieldName, fieldValue.Substring(0, maxlength) + GetPropertyValue("suffix", "..."));
            }

        }

        /// <summary>
        /// 多页顺序为：首页,上一页,【..】,中间页,..】，下一页，尾页
        /// </summary>
        public void PageList()
        {
            int pageID = HttpHandler.GetInt("pageid", 1);
            int pageSize = GetSysValue<int>("pagesize", 15);
            // The pagecount system value is passed as the total record count, which GetPageList
            // divides by pageSize to get the number of pages.
            int dataCount = GetSysValue<int>("pagecount", 0);
            int pageLength = GetPropertyValue<int>("pageLength", 15);
            string html = Uitls.GetPageList(pageID, pageSize, dataCount, pageLength);
            bool success;
            string borderColor =  GetTmpPagePropertyValue<string>("borderColor",out success);
            // The border colour rule is added only when the template property exists as a string.
            // WriteTemplateHtml drops the HTML when no template builder was attached.
            if (success)
            {
                AddCss(".page_0DTE6 a{ border-color:" + borderColor + "}");
            }
            WriteTemplateHtml(html);
        }
    }
}
