<%@ Page Language="C#" Inherits="TallaTor.Pages.ABPage" %>
<%@ Import Namespace="TallaTor" %>
<%@ Import Namespace="TallaTor.Entity" %>
<% int count = 0; var images = Business.GetImagesList(System.Framework.Http.HttpHandler.GetInt("pageid", 1), ref count); %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Images - <%= PTitle %></title>
    <script type="text/javascript" src="../contents/scripts/jquery.js"></script>
    <script type="text/javascript" src="../contents/scripts/t.js"></script>
</head>
<body>
    <p><a href="../default.aspx">Home</a> | <a href="../login.aspx?option=logout">Log out</a></p>
    <h1>Images</h1>
    <p><%= GetTimeString(DateTime.MinValue) %></p>
    <h2>Slots</h2>
    <% foreach (ImageObjectInfo slot in ImageObject.GetCache()) { %>
    <form class="slot" data-guid="<%= slot.Guid %>" onsubmit="return upload(this);">
        <b><%: slot.Name %></b> (<%= slot.Type %> <%= slot.Width %>x<%= slot.Height %>)
        <input type="file" name="file" /> <input type="text" name="desc" placeholder="description" />
        <button type="submit">Upload</button> <span class="msg"></span>
    </form>
    <% } %>
    <h2>Stored images (<span id="count"><%= count %></span>)</h2>
    <table border="1" cellpadding="4">
        <tr><th>ID</th><th>Slot</th><th>Image</th><th>Size</th><th>Description</th><th></th></tr>
        <% foreach (ImageInfo image in images) { %>
        <tr class="image"><td><%= image.ID %></td><td><%: image.Name %></td><td><img src="<%= GetImagePath(image.Path) %>" alt="" /></td>
            <td><%= image.Width %>x<%= image.Height %></td><td><%= image.Desc %></td>
            <td><a href="javascript:del(<%= image.ID %>)">delete</a></td></tr>
        <% } %>
    </table>
    <script type="text/javascript">
        var post = '../tools/post.ashx?controller=adminuser&action=';
        function upload(form) {
            var data = new FormData(), msg = $(form).find('.msg');
            data.append('file', form.file.files[0]);
            $.ajax({ url: '../tools/UpImage.ashx', type: 'POST', data: data, processData: false, contentType: false, dataType: 'json',
                success: function (u) {
                    if (u.State != 1) { msg.text('Upload failed (' + u.State + ')'); return; }
                    _http({ url: post + 'addimg', data: { name: $(form).data('guid'), upimage: u.Path, desc: form.desc.value },
                        success: function (d) { if (d.State == 1) location.reload(); else msg.text(d.Msg || d); } });
                } });
            return false;
        }
        function del(id) {
            if (confirm('Delete image ' + id + '?'))
                _http({ url: post + 'deleteimage', data: { id: id }, success: function (d) { if (d.State == 1) location.reload(); else alert(d.Msg); } });
        }
    </script>
</body>
</html>
