/*
 * Tests the site's upload handler, the filling of image slots, the image list with delete, and
 * admin page access, all over HTTP through the shared SiteFixture and its logged-in Admin browser.
 * Upload maps a relative path returned by the site to the file under the site's upload folder, so
 * the tests can check what the server wrote to disk. The fixture's first upgrade call and login
 * happen before any test here runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Xunit;

namespace Tests
{
    [Collection("site")]
    public class ScreenTests
    {
        private const string Logo = Slots.Logo, Banner = Slots.Banner, Thumbnail = Slots.Thumbnail;
        private readonly SiteFixture mSite;

        public ScreenTests(SiteFixture site)
        {
            mSite = site;
        }

        private static string Upload(string path)
        {
            return Path.Combine(SiteFixture.Dir, "upload", path);
        }

        [Fact]
        public void UploadSavesImagesAndRefusesTheRest()
        {
            string path = mSite.Uploaded(40, 30);
            DateTime now = DateTime.Now;
            // Stored uploads go into a two-digit-year/month/day folder, with month and day
            // unpadded, under a name of 16 lowercase hex digits ending in .png.
            Assert.Matches("^" + now.ToString("yy") + "/" + now.Month + "/" + now.Day + "/[0-9a-f]{16}\\.png$", path);
            Assert.True(File.Exists(Upload(path)));

            // Each refusal has its own State: -1 for an extension that is not an image, -2 for 3
            // MB, -3 for text named .png, 0 for a request with no file, and -401 for a session
            // without the admin cookie.
            Assert.Equal(-1, mSite.Admin.Upload(Browser.Png(4, 4), "a.txt")["State"]);
            Assert.Equal(-2, mSite.Admin.Upload(new byte[3 * 1024 * 1024], "big.png")["State"]);
            Assert.Equal(-3, mSite.Admin.Upload(Encoding.UTF8.GetBytes("not an image"), "fake.png")["State"]);
            Assert.Equal(0, mSite.Admin.Upload(null, null)["State"]);
            Assert.Equal(-401, new Browser().Upload(Browser.Png(4, 4), "a.png")["State"]);
            // With editorid the handler answers in another shape: a lowercase "state" of "SUCCESS"
            // and a url relative to the editor's folder.
            Dictionary<string, object> editor = mSite.Admin.Upload(Browser.Png(4, 4), "a.png", "?editorid=content");
            Assert.Equal("SUCCESS", editor["state"]);
            Assert.StartsWith("../../upload/", (string)editor["url"]);
        }

        [Fact]
        public void AddingToASlotCutsByItsStyle()
        {
            string upload = mSite.Uploaded(400, 200);
            Assert.Equal(1, mSite.Admin.Api("addimg", "name", Banner, "upimage", upload, "desc", "banner")["State"]);
            // Filling a slot removes the uploaded file and stores the slot's own cut copy under a
            // new path.
            Assert.False(File.Exists(Upload(upload)));
            Dictionary<string, object> banner = mSite.Slot(Banner);
            // Banner cuts 400x200 to 300x100, Thumbnail cuts it to 120x60, and Logo keeps a 50x40
            // upload as it is, at its uploaded path.
            Assert.Equal(new[] { 300, 100 }, TallaTor.ImageTools.GetImageWidthHeiht(Upload((string)banner["Path"])));

            upload = mSite.Uploaded(400, 200);
            Assert.Equal(1, mSite.Admin.Api("addimg", "name", Thumbnail, "upimage", upload)["State"]);
            Assert.Equal(new[] { 120, 60 }, TallaTor.ImageTools.GetImageWidthHeiht(Upload((string)mSite.Slot(Thumbnail)["Path"])));

            upload = mSite.Uploaded(50, 40);
            Assert.Equal(1, mSite.Admin.Api("addimg", "name", Logo, "upimage", upload)["State"]);
            Assert.Equal(upload, mSite.Slot(Logo)["Path"]);
            Assert.True(File.Exists(Upload(upload)));

            // Filling an occupied slot replaces its row rather than adding one: the count stays
            // the same while the path and description change.
            int count = mSite.Images().Count;
            upload = mSite.Uploaded(400, 200);
            Assert.Equal(1, mSite.Admin.Api("addimg", "name", Banner, "upimage", upload, "desc", "again")["State"]);
            Assert.Equal(count, mSite.Images().Count);
            Assert.NotEqual(banner["Path"], mSite.Slot(Banner)["Path"]);
            Assert.Equal("again", mSite.Slot(Banner)["Desc"]);

            // An unknown slot gives State 0, a missing upimage gives a message, and a path that
            // leads out of the upload folder is refused with the file-not-found message.
            Assert.Equal(0, mSite.Admin.Api("addimg", "name", "no-such-slot", "upimage", upload)["State"]);
            Assert.Equal("请上传图片", mSite.Admin.Api("addimg", "name", Logo)["Msg"]);
            Assert.StartsWith("图片文件不存在", (string)mSite.Admin.Api("addimg", "name", Logo, "upimage", "../App_Data/tallator.db")["Msg"]);
        }

        [Fact]
        public void ImageListAndDelete()
        {
            mSite.Admin.Api("addimg", "name", Logo, "upimage", mSite.Uploaded(20, 20));
            Dictionary<string, object> logo = mSite.Slot(Logo);
            // The admin list links each image two folders up into upload, and after the delete the
            // slot is no longer listed at all.
            Assert.Contains("<img src=\"../../upload/" + logo["Path"] + "\"", mSite.Admin.Html("admin/images.aspx"));
            Assert.Equal(1, mSite.Admin.Api("deleteimage", "id", logo["ID"].ToString())["State"]);
            Assert.Null(mSite.Slot(Logo));
        }

        [Fact]
        public void PagesOpenForAnAdminAndSendOthersToTheLogin()
        {
            foreach (string page in new[] { "default.aspx", "admin/users.aspx", "admin/images.aspx", "admin/settings.aspx" })
            {
                // No page may contain the text "1.SQL" once the fixture has run updatesql, and a
                // session without cookies gets a 302 that points to login.aspx.
                Assert.DoesNotContain("1.SQL", mSite.Admin.Html(page));
                var response = new Browser().Get(page);
                Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
                Assert.EndsWith("login.aspx", response.Headers.Location.ToString());
            }
            Assert.Contains("Banner", mSite.Admin.Html("admin/images.aspx"));
        }
    }
}
