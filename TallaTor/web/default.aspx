<%@ Page Language="C#" Inherits="TallaTor.AdminListPage" %>
<script runat="server">
    protected override string GetLoginUrl { get { return "login.aspx"; } }
    protected override string GetUpdatePrefix() { return ""; }
</script>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= PTitle %></title>
    <script type="text/javascript" src="contents/scripts/jquery.js"></script>
    <script type="text/javascript" src="contents/scripts/t.js"></script>
</head>
<body>
    <h1><%= PTitle %></h1>
    <p>Logged in as <b id="admin"><%= PAdminInfo.NickName %></b> | <a href="login.aspx?option=logout">Log out</a></p>
    <p><a href="admin/users.aspx">Accounts</a> | <a href="admin/images.aspx">Images</a> | <a href="admin/settings.aspx">Site settings</a></p>
    <table id="server">
        <tr><th>Admin accounts</th><td id="adminCount"><%= GetAdminUserCount() %></td></tr>
        <tr><th>Version</th><td><%= GetSysVersion() %></td></tr>
        <tr><th>Created</th><td><%= GetCreateTime() %></td></tr>
        <tr><th>Project path</th><td><%= GetProjectPath() %></td></tr>
        <tr><th>Operating system</th><td><%= GetSystemVersion() %></td></tr>
        <tr><th>.NET</th><td><%= GetDotNetVersion() %></td></tr>
        <tr><th>Web server</th><td><%= GetServerSoftware() %></td></tr>
        <tr><th>Database</th><td><%= GetDBType() %></td></tr>
        <tr><th>Cache entries</th><td id="cacheCount"><%= GetCacheCount() %></td></tr>
    </table>
    <button type="button" id="clearCache">Clear cache</button> <span id="msg"></span>
    <script type="text/javascript">
        $('#clearCache').click(function () {
            _http({
                url: 'tools/post.ashx?controller=adminuser&action=clearcache',
                success: function (d) { $('#msg').text(d.State == 1 ? 'Cache cleared' : d.Msg); }
            });
        });
    </script>
</body>
</html>
