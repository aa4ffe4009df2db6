// Site-wide script settings.
var _config = { post: 'tools/post.ashx', upload: 'tools/UpImage.ashx' };
