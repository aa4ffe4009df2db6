<%@ Page Language="C#" Inherits="TallaTor.AdminListPage" %>
<%@ Import Namespace="TallaTor.Config" %>
<% var info = SysManager.Instance.Info; %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Site settings - <%= PTitle %></title>
    <script type="text/javascript" src="../contents/scripts/jquery.js"></script>
    <script type="text/javascript" src="../contents/scripts/t.js"></script>
</head>
<body>
    <p><a href="../default.aspx">Home</a> | <a href="../login.aspx?option=logout">Log out</a></p>
    <h1>Site settings</h1>
    <form id="config" onsubmit="return save();">
        <p><label>Site name <input type="text" name="SiteName" value="<%: info.SiteName %>" /></label></p>
        <p><label>Site title <input type="text" name="SiteTitle" value="<%: info.SiteTitle %>" /></label></p>
        <p><label>Keywords <input type="text" name="KeyWord" value="<%: info.KeyWord %>" /></label></p>
        <p><label>Description <input type="text" name="Description" value="<%: info.Description %>" /></label></p>
        <p><label>Url <input type="text" name="Url" value="<%: info.Url %>" /></label></p>
        <p><label>Domain <input type="text" name="Domain" value="<%: info.Domain %>" /></label></p>
        <p><label>Images taken from a post <input type="text" name="ExtractTopicCount" value="<%: info.ExtractTopicCount %>" /></label></p>
        <p><label>Allowed image domains <input type="text" name="AllowImageSrcDomain" value="<%: info.AllowImageSrcDomain %>" /></label></p>
        <p><label>Allowed link domains <input type="text" name="AllowHrefDomain" value="<%: info.AllowHrefDomain %>" /></label></p>
        <p><label>Allowed embed domains <input type="text" name="AllowEmbedDomain" value="<%: info.AllowEmbedDomain %>" /></label></p>
        <p><label>Relative path <input type="text" name="RPath" value="<%: info.RPath %>" /></label></p>
        <p><button type="submit">Save</button> <span id="msg"></span></p>
    </form>
    <script type="text/javascript">
        function save() {
            _http({ url: '../tools/post.ashx?controller=adminuser&action=sysconfig', data: $('#config').serialize(),
                success: function (d) { $('#msg').text(d.State == 1 ? 'Saved' : d.Msg); } });
            return false;
        }
    </script>
</body>
</html>
