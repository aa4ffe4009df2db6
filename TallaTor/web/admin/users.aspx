<%@ Page Language="C#" Inherits="TallaTor.AdminListPage" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Accounts - <%= PTitle %></title>
    <script type="text/javascript" src="../contents/scripts/jquery.js"></script>
    <script type="text/javascript" src="../contents/scripts/t.js"></script>
</head>
<body>
    <p><a href="../default.aspx">Home</a> | <a href="../login.aspx?option=logout">Log out</a></p>
    <h1>Accounts</h1>
    <table border="1" cellpadding="4">
        <thead><tr><th>ID</th><th>User name</th><th>Nickname</th><th>E-mail</th><th>Status</th><th>Logins</th><th>Last login</th><th>IP</th><th>Added</th><th></th></tr></thead>
        <tbody id="list"></tbody>
    </table>
    <p id="pager"></p>
    <h2 id="formTitle">Add an account</h2>
    <form id="user" onsubmit="return save();">
        <input type="hidden" name="id" value="0" />
        <p><label>User name <input type="text" name="userName" /></label></p>
        <p><label>Password <input type="password" name="passWrod" /></label> (left empty when editing: unchanged)</p>
        <p><label>Nickname <input type="text" name="nickName" /></label></p>
        <p><label>E-mail <input type="text" name="email" /></label></p>
        <p><label>Sex <select name="sex"><option value="1">male</option><option value="0">female</option></select></label></p>
        <p><label>Status <select name="status"><option value="1">active</option><option value="0">locked</option></select></label></p>
        <p><button type="submit">Save</button> <button type="button" onclick="reset()">New</button> <span id="msg"></span></p>
    </form>
    <script type="text/javascript">
        var post = '../tools/post.ashx?controller=adminuser&action=', users = {}, pageId = 1;
        function show(d) { $('#msg').text(d.State == 1 ? 'Done' : d.Msg); if (d.State == 1) load(pageId); }
        function load(p) {
            pageId = p;
            _http({ url: post + 'list', data: { pageid: p }, success: function (d) {
                var rows = '';
                $.each(d.data || [], function (i, u) {
                    users[u.root] = u;
                    rows += '<tr><td>' + u.root + '</td><td>' + $('<i>').text(u.userName).html() + '</td><td>' + $('<i>').text(u.nickName).html() +
                        '</td><td>' + $('<i>').text(u.email).html() + '</td><td>' + (u.state == 1 ? 'active' : 'locked') + '</td><td>' + u.count +
                        '</td><td>' + u.lastTime + '</td><td>' + u.ip + '</td><td>' + u.addTime + '</td><td><a href="javascript:edit(' + u.root +
                        ')">edit</a> <a href="javascript:status(' + u.root + ')">' + (u.state == 1 ? 'lock' : 'unlock') +
                        '</a> <a href="javascript:del(' + u.root + ')">delete</a></td></tr>';
                });
                $('#list').html(rows);
                var pages = Math.ceil(d.count / 15), html = 'Total ' + d.count + ': ';
                for (var i = 1; i <= pages; i++) html += i == p ? ' ' + i : ' <a href="javascript:load(' + i + ')">' + i + '</a>';
                $('#pager').html(html);
            } });
        }
        function save() {
            var id = $('#user [name=id]').val();
            _http({ url: post + (id == '0' ? 'add' : 'edit'), data: $('#user').serialize(), success: show });
            return false;
        }
        function edit(id) {
            var u = users[id], f = $('#user');
            f.find('[name=id]').val(id); f.find('[name=userName]').val(u.userName).prop('readonly', true);
            f.find('[name=passWrod]').val(''); f.find('[name=nickName]').val(u.nickName); f.find('[name=email]').val(u.email);
            f.find('[name=sex]').val(u.head); f.find('[name=status]').val(u.state);
            $('#formTitle').text('Edit ' + u.userName);
        }
        function reset() { $('#user')[0].reset(); $('#user [name=id]').val(0); $('#user [name=userName]').prop('readonly', false); $('#formTitle').text('Add an account'); }
        function status(id) { _http({ url: post + 'status', data: { id: id, value: users[id].state }, success: show }); }
        function del(id) { if (confirm('Delete ' + users[id].userName + '?')) _http({ url: post + 'delete', data: { id: id }, success: show }); }
        load(1);
    </script>
</body>
</html>
