// Posts to the site's AJAX handlers and answers with the parsed JSON.
function _http(o) {
    $.ajax({
        url: o.url,
        type: 'POST',
        data: o.data || {},
        dataType: 'json',
        success: function (d) { if (o.success) o.success(d); },
        error: function (x) { if (o.complete) o.complete(false, { Msg: x.statusText }); },
        complete: function (x) { if (o.complete && x.status == 200) o.complete(true, x.responseJSON || {}); }
    });
}

function _toUrl(url) {
    window.location.href = url;
}
