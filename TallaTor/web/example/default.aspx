<%@ Page Language="C#" Inherits="TallaTor.Pages.BPage" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="TallaTor" %>
<%@ Import Namespace="TallaTor.BLLEvents" %>
<%@ Import Namespace="TallaTor.Entity" %>
<%@ Import Namespace="TallaTor.Pages" %>
<script runat="server">
    // Example of the page framework: BPage, TempletePage, SysEvent, a SYSBLL control hook and the HTML filter.
    const int ImagesPerPage = 2;

    /// <summary>
    /// A control hook: hides the "notice" control and marks it.
    /// </summary>
    class HideNotice : SYSBLL
    {
        public override bool IsControl { get { return true; } }

        public override bool SetControl(ControlAttrValuePage control)
        {
            if (control.ID != "notice") return false;
            control.SetVisible(false);
            control.AddClassName("hidden");
            return true;
        }
    }

    protected List<ImageInfo> PageImages;
    protected List<string> Titles = new List<string>();
    protected string Pager, Filtered, Thumbnails;
    protected int ImageCount;
    protected bool NoticeVisible, ShownVisible;

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        PageCount("XY_Images", _ID);
        int count = 0, pageId = GetValue("pageid", 1);
        List<ImageInfo> images = Business.GetImagesList(1, ref count);
        PageImages = images.Skip((pageId - 1) * ImagesPerPage).Take(ImagesPerPage).ToList();

        SysEvent cut = new SysEvent();
        cut.AddPage(this);
        cut.AddPropertyValue("name", "title");
        cut.AddPropertyValue("maxlength", 8);
        cut.AddPropertyValue("suffix", "…");
        foreach (ImageInfo image in PageImages)
        {
            SetPageValue("title", image.Desc);
            cut.SubStringMaxLength();
            Titles.Add(GetPageValue("title"));
        }

        AddSysValue("pagesize", ImagesPerPage);
        AddSysValue("pagecount", count);
        TempletePage template = new TempletePage();
        template.AddPage(this);
        template.AddPagePropertyValue("borderColor", "#f60");
        SysEvent pager = new SysEvent();
        pager.AddTemplagePage(template);
        pager.PageList();
        Pager = template.ToString();

        AddSysBLL(new HideNotice());
        NoticeVisible = SetControl("notice", -1, Attr("id", "notice"), Attr("class", "box"), Attr("#text", "Hidden by the hook"));
        ShownVisible = SetControl("shown", -1, Attr("id", "shown"), Attr("data-count", count), Attr("#text", "Shown"));

        if (IsPostBack || Request.HttpMethod == "POST")
        {
            string paths = string.Empty;
            Filtered = PostValue("html", "").SetAllowHtmlTag(ref ImageCount, ref paths);
            Thumbnails = paths;
        }
        WriteHeadScript("<meta name=\"description\" content=\"" + HttpUtility.HtmlAttributeEncode(Description) + "\" />");
        WriteBody("<p id=\"bodyScript\">Written through WriteBody</p>");
        WriteJsScript("document.getElementById('bodyScript').className = 'js';");
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= SiteName %></title>
    <%= GetHeadScript() %>
</head>
<body>
    <h1>Images</h1>
    <ul id="images">
        <% for (int i = 0; i < PageImages.Count; i++) { %>
        <li><img src="<%= GetImagePath(PageImages[i].GUID) %>" alt="" /> <span class="title"><%: Titles[i] %></span></li>
        <% } %>
    </ul>
    <%= Pager %>
    <h2>Slots</h2>
    <ul id="slots">
        <% foreach (ImageObjectInfo slot in ImageObject.GetCache()) { %>
        <li data-guid="<%= slot.Guid %>"><%: slot.Name %>: <%= GetImagePath(slot.Guid) %></li>
        <% } %>
    </ul>
    <!-- notice: <%= GetControlAttr("notice") %> -->
    <% if (NoticeVisible) { %><div <%= GetControlAttr("notice") %>><%= GetControlText("notice", -1) %></div><% } %>
    <% if (ShownVisible) { %><div <%= GetControlAttr("shown") %>><%= GetControlText("shown", -1) %></div><% } %>
    <h2>HTML filter</h2>
    <form method="post" action="default.aspx">
        <textarea name="html" rows="5" cols="60"></textarea>
        <button type="submit">Filter</button>
    </form>
    <div id="filtered"><%= Filtered %></div>
    <p>Images: <span id="imageCount"><%= ImageCount %></span>, thumbnails: <span id="thumbnails"><%: Thumbnails %></span></p>
    <%= GetBodyScript() %>
</body>
</html>
