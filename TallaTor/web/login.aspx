<%@ Page Language="C#" Inherits="TallaTor.Pages.ADLogin" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= SiteName %></title>
    <script type="text/javascript" src="contents/scripts/jquery.js"></script>
    <script type="text/javascript" src="contents/scripts/t.js"></script>
</head>
<body>
    <h1 id="siteName"><%= SiteName %></h1>
    <form id="login" onsubmit="return login();">
        <p><label>User name <input type="text" name="userName" /></label></p>
        <p><label>Password <input type="password" name="passWord" /></label></p>
        <p><button type="submit">Log in</button> <span id="msg"></span></p>
    </form>
    <script type="text/javascript">
        function login() {
            _http({
                url: 'tools/post.ashx?controller=adminuser&action=login',
                data: $('#login').serialize(),
                success: function (d) {
                    if (d.State == 1) _toUrl('default.aspx');
                    else $('#msg').text(d.Msg);
                }
            });
            return false;
        }
    </script>
</body>
</html>
