/*
 * Rebuilds user-supplied HTML so that only whitelisted tags with a fixed set of re-encoded
 * attributes survive; everything else is written out as encoded text. The constructor parses the
 * markup once with HtmlAgilityPack. GetHtml then walks the tree depth first through SetChildNode,
 * which asks SetHtmlTagAttr to emit each allowed opening tag and then appends the returned closing
 * tag after the children. Links, images and embeds are kept only when GetUrlDomain and
 * IsValidDomain accept their address against the configured domain lists. Each accepted img source
 * also raises ImageCount and goes to CutImage, which makes thumbnails for local uploads and
 * collects their paths; the output builder and counters are not reset between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Framework;
using System.Web;
using System.IO;
using TallaTor.Config;

namespace TallaTor
{
    public class FilterHtml
    {
        private string _Html;

        /// <summary>
        /// Accumulates the filtered output, and every emitting method appends to it in document
        /// order.
        /// </summary>
        private StringBuilder _SBHtml;
        private HtmlAgilityPack.HtmlDocument _HDoc;
        /// <summary>
        /// Counts the thumbnails recorded in CutImagePaths and is checked against
        /// ExtractTopicCount.
        /// </summary>
        private int _CutImageCount;

        public FilterHtml(string html)
        {
            _Html = html;
            _SBHtml = new StringBuilder();
            _HDoc = new HtmlAgilityPack.HtmlDocument();
            _HDoc.LoadHtml(html);
        }

        /// <summary>
        /// Relative paths of the tm_ thumbnails. Stays null until the first thumbnail is recorded.
        /// </summary>
        public List<string> CutImagePaths { get; set; }

        /// <summary>
        /// Number of img tags with an accepted src; an img without src, or with a rejected one, is
        /// not counted.
        /// </summary>
        public int ImageCount { get; set; }

        /// <summary>
        /// 得到过滤后的Html
        /// </summary>
        public string GetHtml()
        {
            HtmlAgilityPack.HtmlNode docNode = _HDoc.DocumentNode;
            SetChildNode(docNode);
            return _SBHtml.ToString();
        }

        /// <summary>
        /// 设置子节点
        /// </summary>
        private void SetChildNode(HtmlAgilityPack.HtmlNode node)
        {
            string endTag = string.Empty;

            // The #document root writes no tag of its own: only its children are visited, and
            // endTag stays empty.
            if (node.Name != "#document")
            {
                if (node.Name == "#text")
                {
                    // Text nodes are copied as they appear in the source, entities included, with
                    // no further encoding.
                    _SBHtml.Append(node.InnerHtml);
                    return;
                }

                // A tag missing from AllowHtmlTags, compared in lower case, is written whole as
                // encoded text, children included, and the recursion stops there. Comment nodes
                // take this path too unless '#comment' is listed.
                if (!SecreteManager.Instance.Info.AllowHtmlTags.Contains(node.Name.ToLower()))
                {
                    _SBHtml.Append(HttpUtility.HtmlEncode(node.OuterHtml));
                    return;
                }

                // SetHtmlTagAttr returns false before writing anything when an address is
                // rejected. The node can then be written as encoded text without a half-written
                // opening tag in front of it.
                if (!SetHtmlTagAttr(node, out endTag))
                {
                    _SBHtml.Append(HttpUtility.HtmlEncode(node.OuterHtml));
                    return;
                }
            }

            // Children of an accepted tag land between its opening tag and endTag. A tag in
            // NoEndHtmlTags gets an empty endTag, so any children it had would follow the
            // self-closed tag.
            if (node.ChildNodes != null)
            {
                foreach (HtmlAgilityPack.HtmlNode item in node.ChildNodes)
                {
                    SetChildNode(item);
                }
            }

            if (!string.IsNullOrEmpty(endTag))
            {
                _SBHtml.Append(endTag);
            }
        }

        /// <summary>
        /// 设置开始标签的属性
        /// </summary>
        private bool SetHtmlTagAttr(HtmlAgilityPack.HtmlNode node, out string endTag)
        {
            StringBuilder sbAttr = new StringBuilder();

            // Only a, img and embed get tag-specific attributes; other allowed tags keep just the
            // common ones added below.
            switch (node.Name)
            {
                case "a":
                    string href = string.Empty;
                    // An a without href is kept, just with no href, while one whose href fails the
                    // domain check is rejected as a whole.
                    if (node.Attributes["href"] != null)
                    {
                        href = node.Attributes["href"].Value.ToString();
                        if (!IsValidDomain(href, SysManager.Instance.Info.AllowHrefDomains))
                        {
                            endTag = string.Empty;
                            return false;
                        }
                        // The accepted href is re-encoded rather than copied, so quotes inside it
                        // are written as entities within the attribute.
                        sbAttr.Append(" href=\"" + EncodeAttributeValue(href) + "\"");
                    }
                    SetHtmlTagAttrNameValue(sbAttr, node, "target");
                    break;
                case "img":
                    string src = string.Empty;
                    if (node.Attributes["src"] != null)
                    {
                        src = node.Attributes["src"].Value.ToString();
                        if (!IsValidDomain(src, SysManager.Instance.Info.AllowImageSrcDomains))
                        {
                            endTag = string.Empty;
                            return false;
                        }
                        sbAttr.Append(" src=\"" + EncodeAttributeValue(src) + "\"");
                        // ImageCount rises only for accepted sources. CutImage receives the raw
                        // attribute value, not the encoded one.
                        ImageCount++;
                        CutImage(src);
                    }
                    SetHtmlTagAttrNameValue(sbAttr, node, "alt");
                    break;
                case "embed":
                    string srcEmbed = string.Empty;
                    if (node.Attributes["src"] != null)
                    {
                        srcEmbed = node.Attributes["src"].Value.ToString();
                        if (!IsValidDomain(srcEmbed, SysManager.Instance.Info.AllowEmbedDomains))
                        {
                            endTag = string.Empty;
                            return false;
                        }
                        sbAttr.Append(" src=\"" + EncodeAttributeValue(srcEmbed) + "\"");
                    }
                    // The type is always written for embed, whatever the source said, even when
                    // there is no src.
                    sbAttr.Append(" type=\"application/x-shockwave-flash\"");
                    SetHtmlTagAttrNameValue(sbAttr, node, "width", "height", "allowfullscreen", "allowscriptaccess", "menu", "loop", "play", "wmode", "pluginspage");
                    break;
                default:
                    break;
            }

            // Tag-specific attributes from sbAttr come first, followed by id, class, style and
            // title written straight into _SBHtml.
            _SBHtml.Append("<" + node.Name);
            _SBHtml.Append(sbAttr.ToString());
            SetHtmlTagAttrNameValue(node, "id", "class", "style", "title");

            // Tags in NoEndHtmlTags close themselves with ' />' and return an empty endTag. Every
            // other tag returns its matching closing tag for SetChildNode to append after the
            // children.
            if (SecreteManager.Instance.Info.NoEndHtmlTags.Contains(node.Name))
            {
                _SBHtml.Append(" />");
                endTag = string.Empty;
            }
            else
            {
                endTag = "</" + node.Name + ">";
                _SBHtml.Append(">");
            }

            return true;
        }

        private void SetHtmlTagAttrNameValue(HtmlAgilityPack.HtmlNode node, params string[] attrNames)
        {
            SetHtmlTagAttrNameValue(_SBHtml, node, attrNames);
        }

        /// <summary>
        /// Copies each listed attribute the node has, in the order given, re-encoding its value;
        /// absent attributes are skipped.
        /// </summary>
        private void SetHtmlTagAttrNameValue(StringBuilder sbHtml, HtmlAgilityPack.HtmlNode node, params string[] attrNames)
        {
            if (attrNames.IsNull())
            {
                return;
            }

            foreach (var attrName in attrNames)
            {
                if (node.Attributes[attrName] != null)
                {
                    sbHtml.Append(" " + attrName + "=\"" + EncodeAttributeValue(node.Attributes[attrName].Value.ToString()) + "\"");
                }
            }
        }

        private static string EncodeAttributeValue(string value)
        {
            // Decoding first keeps already-encoded values from being encoded twice: 'a&amp;b'
            // decodes to 'a&b' and is written back as 'a&amp;b', not 'a&amp;amp;b'. A null value
            // becomes an empty string.
            return HttpUtility.HtmlAttributeEncode(HttpUtility.HtmlDecode(value ?? string.Empty));
        }

        /// <summary>
        /// 验证Url路径
        /// </summary>
        /// <param name="url">Url路径</param>
        /// <param name="domains">域名集合</param>
        /// <returns></returns>
        private bool IsValidDomain(string url, string[] domains)
        {
            // With no domain list, an address passes unless GetUrlDomain returns null. That
            // happens for another scheme, a //host form, a single-label host or an unparsable Uri.
            if (domains.IsNull())
            {
                return GetUrlDomain(url) != null;
            }

            string domain = GetUrlDomain(url);

            if (domain == null)
            {
                return false;
            }
            else if (domain == string.Empty)
            {
                // An empty domain marks localhost or a relative path, which passes whatever the
                // list holds.
                return true;
            }
            return domains.Contains(domain);
        }

        private string GetUrlDomain(string url)
        {
            try
            {
                // Entities are decoded and the text lower-cased first, so an encoded or upper-case
                // scheme is classified the same as a plain one.
                url = HttpUtility.HtmlDecode(url).ToLower();
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    Uri u = new Uri(url);
                    string domain = u.Host;
                    if (domain == "localhost")
                    {
                        return string.Empty;
                    }

                    // A host that is not IPv4-like is cut to its last two labels, so
                    // a.b.example.com becomes example.com. The pattern is unanchored, so any host
                    // containing four dotted digit groups is returned whole.
                    if (!Regexs.IsMatch(domain, @"\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}", false))//非ip地址
                    {
                        var parts = domain.Split('.');
                        if (parts.Length > 1)
                        {
                            domain = parts[parts.Length - 2] + "." + parts[parts.Length - 1];
                        }
                        else
                        {
                            // A host with no dot, other than localhost, yields null and is
                            // rejected.
                            return null;
                        }
                    }

                    return domain;
                }
                else if (Regexs.IsMatch(url, @"^[^/?#]*:|^[\x00-\x20]*[/\\]{2}", false))//其他协议或 //域名 的地址
                {
                    // A scheme before the first /, ? or # (such as ftp:) returns null. So does a
                    // leading pair of slashes or backslashes after optional control characters or
                    // spaces.
                    return null;
                }
                else//图片要本地化
                {
                    // Anything else is treated as a path on this site and returns the empty
                    // string.
                    return string.Empty;
                }
            }
            catch
            {
                // A Uri that cannot be parsed returns null, so the address is rejected.
                return null;
            }
        }


        ///<summary>
        ///为本站上传的图片生成缩略图
        ///</summary>
        ///<param name="url">图片地址</param>
        public void CutImage(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return;
            }

            // Stops once ExtractTopicCount thumbnails have been recorded; with a limit of 3, the
            // fourth local image gets none.
            if (this._CutImageCount >= SysManager.Instance.Info.ExtractTopicCount)
            {
                return;
            }

            string relPath = string.Empty;

            // An absolute address counts only when its host ends with the configured Domain, and
            // its path becomes relPath without surrounding slashes. A parse error leaves relPath
            // empty.
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                try
                {
                    Uri uri = new Uri(url);
                    if (uri.Host.ToLower().EndsWith(SysManager.Instance.Info.Domain.ToLower()))
                    {
                        relPath = uri.LocalPath.Trim('/');
                    }
                }
                catch
                {
                }
            }
            else
            {
                // Relative addresses lose their leading and trailing slashes, so both forms
                // compare alike against UploadDirectory.
                relPath = url.Trim('/');
            }

            // Only files under UploadDirectory, compared without case, are processed.
            if (string.IsNullOrWhiteSpace(relPath) ||
                !relPath.StartsWith(SecreteManager.Instance.Info.UploadDirectory, StringComparison.CurrentCultureIgnoreCase))
            {
                return;
            }

            // Path.Combine with a single argument returns it unchanged. The leading slash makes
            // GetMapPath start from the site root.
            string imgPath = Path.Combine(FileTools.GetMapPath("/" + relPath));

            if (!File.Exists(imgPath))
            {
                return;
            }

            string directory = Path.GetDirectoryName(imgPath);
            string fileName = Path.GetFileName(imgPath);
            // Thumbnails sit beside the original with a tm_ prefix, so a.jpg gets tm_a.jpg.
            string thumPath = Path.Combine(directory, "tm_" + fileName);

            try
            {
                // An existing thumbnail is reused rather than regenerated, so a changed size
                // setting affects only new ones.
                if (!File.Exists(thumPath))
                {
                    ImageTools.CreateThumbnail(imgPath, thumPath,
                          ImageManager.Instance.Info.TopicMinWidth,
                          ImageManager.Instance.Info.TopicMinHeight, ImageTools.ThumbnailStyle.Cut);
                }

                if (this.CutImagePaths == null)
                {
                    this.CutImagePaths = new List<string>();
                }

                // The recorded path swaps the file name in relPath, so upload/x/a.jpg becomes
                // upload/x/tm_a.jpg, with no leading slash.
                this.CutImagePaths.Add(relPath.Substring(0, relPath.Length - fileName.Length) + "tm_" + fileName);
                // The count rises only after success; if thumbnail creation throws, nothing is
                // recorded or counted.
                this._CutImageCount++;
            }
            catch { }
        }
    }
}
