/*
 * Exercises the example page and handler of the running site over HTTP through the shared
 * SiteFixture, whose Admin browser has logged in. Store fills an image slot through the admin API
 * from a freshly uploaded 400x200 PNG and hands back that slot's row from the image list. Views
 * reads a row's view count straight from the site's database file under SiteFixture.Dir. The tests
 * cover cut titles and pager links, image paths and their fallback, view counting, control hooks,
 * HTML filtering with thumbnailing, and the handler's JSON answers. PageFrameworkTests checks page
 * framework objects in-process, without the site.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using SqlServerStandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Membership in the site collection makes xUnit pass in the one SiteFixture shared with
    /// ScreenTests, so slots filled by one test can still be filled when the next one runs.
    /// </summary>
    [Collection("site")]
    public class ExampleTests
    {
        private const string Logo = Slots.Logo, Banner = Slots.Banner, Thumbnail = Slots.Thumbnail;
        private readonly SiteFixture mSite;

        public ExampleTests(SiteFixture site)
        {
            mSite = site;
        }

        private Dictionary<string, object> Store(string slot, string desc)
        {
            // The State must be 1 before the slot is read back, so a failed store stops the test
            // here rather than at a later lookup on a null row; Slot gives the first listed image
            // whose GUID equals the slot name.
            Assert.Equal(1, mSite.Admin.Api("addimg", "name", slot, "upimage", mSite.Uploaded(400, 200), "desc", desc)["State"]);
            return mSite.Slot(slot);
        }

        private static long Views(object id)
        {
            // The count is read from the database file itself rather than through the site, so the
            // test sees what the page request wrote.
            using (StandInConnection connection = new StandInConnection { ConnectionString = "Data Source=" + SiteFixture.Dir + "App_Data/tallator.db" })
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "SELECT [Count] FROM XY_Images WHERE ID = " + id;
                return Convert.ToInt64(command.ExecuteScalar());
            }
        }

        [Fact]
        public void TitlesAreCutAndThePagerKeepsTheQuery()
        {
            // The three descriptions straddle the cut: "exactly8" has 8 characters and is kept
            // whole, while "a long description" is cut to its first 8 characters, "a long d",
            // followed by an ellipsis.
            Store(Banner, "a long description");
            Store(Thumbnail, "short");
            Store(Logo, "exactly8");
            // Both pages are fetched because each title may land on either page, and x=1 is added
            // to show that the pager keeps the rest of the query string.
            string page1 = mSite.Admin.Html("example/default.aspx?x=1"), page2 = mSite.Admin.Html("example/default.aspx?x=1&pageid=2");
            string titles = page1 + page2;
            Assert.Contains("<span class=\"title\">a long d…</span>", titles);
            Assert.Contains("<span class=\"title\">short</span>", titles);
            Assert.Contains("<span class=\"title\">exactly8</span>", titles);

            // On page 1 the first- and previous-page links are inert javascript:; links, the
            // current page is a bare span, and the link to page 2 keeps x=1 ahead of pageid.
            Assert.Contains("<a class=\"fl\" href=\"javascript:;\">首页</a><a class=\"fl\" href=\"javascript:;\">上一页</a><span>1</span><a href=\"?x=1&pageid=2\">2</a>", page1);
            Assert.Contains("<a href=\"?x=1&pageid=1\">首页</a>", page2);
            Assert.Contains("<span>2</span>", page2);
            Assert.Contains("<style type=\"text/css\">.page_0DTE6 a{ border-color:#f60}</style>", page1);
        }

        [Fact]
        public void ImagePathsComeFromTheStoredImageOrTheSlotDefault()
        {
            // Logo is stored and then deleted, so its slot has no image and the page must fall
            // back to the slot's default path, while Banner shows its stored file under /upload/.
            Dictionary<string, object> banner = Store(Banner, "b");
            Dictionary<string, object> logo = Store(Logo, "l");
            mSite.Admin.Api("deleteimage", "id", logo["ID"].ToString());
            // A new Browser carries no admin cookie, so the page renders as it would for an
            // anonymous visitor.
            string page = new Browser().Html("example/default.aspx");
            Assert.Contains("<li data-guid=\"" + Banner + "\">Banner: /upload/" + banner["Path"] + "</li>", page);
            Assert.Contains("<li data-guid=\"" + Logo + "\">Logo: /contents/images/default.png</li>", page);
        }

        [Fact]
        public void AViewIsCountedOncePerIpADay()
        {
            object id = Store(Banner, "viewed")["ID"];
            // Comparing with the earlier count rather than with zero keeps the test independent of
            // earlier requests for the same row.
            long before = Views(id);
            new Browser().Html("example/default.aspx?id=" + id);
            // The two requests come from separate sessions with no shared cookies but from the
            // same client address, and together they add exactly one view.
            new Browser().Html("example/default.aspx?id=" + id);
            Assert.Equal(before + 1, Views(id));
        }

        [Fact]
        public void ControlHookAndPageScripts()
        {
            string page = new Browser().Html("example/default.aspx");
            // The notice control renders as an HTML comment that lists its attributes, and the
            // hook's hidden text must not appear anywhere in the page.
            Assert.Contains("<!-- notice: id=\"notice\" class=\"box hidden\" -->", page);
            Assert.DoesNotContain("Hidden by the hook", page);
            Assert.Contains("<div id=\"shown\"", page);
            Assert.Contains(">Shown</div>", page);
            Assert.Contains("<meta name=\"description\"", page);
            Assert.Contains("<p id=\"bodyScript\">Written through WriteBody</p>", page);
            Assert.Contains("document.getElementById('bodyScript').className = 'js';", page);
        }

        [Fact]
        public void HtmlIsFiltered()
        {
            // The uploaded 400x300 file is the only image in the posted HTML that lives on the
            // site, which is why the page reports an image count of 1.
            string path = mSite.Uploaded(400, 300);
            // Each refused piece (the script block, the link to another host, the javascript: link
            // and the protocol-relative image) must come back fully encoded, while the allowed
            // link and span keep their tags, lose onclick and have their attributes rewritten with
            // double quotes.
            string html = "<p>ok <script>alert(1)</script><a href=\"http://evil.org/x\">bad</a><a href=\"javascript:alert(1)\">js</a><img src=\"//evil.org/i.png\"> <a href=\"http://www.example.com/y\" target=\"_blank\" onclick=\"x()\">good</a>"
                + " <span title='a&quot;b' onclick='x()'>t</span><img src=\"/upload/" + path + "\"></p>";
            string page = new Browser().Post("example/default.aspx", Browser.Form("html", html));
            Assert.Contains("&lt;script&gt;alert(1)&lt;/script&gt;", page);
            Assert.Contains("&lt;a href=&quot;http://evil.org/x&quot;&gt;bad&lt;/a&gt;", page);
            Assert.Contains("&lt;a href=&quot;javascript:alert(1)&quot;&gt;js&lt;/a&gt;", page);
            Assert.Contains("&lt;img src=&quot;//evil.org/i.png&quot;&gt;", page);
            Assert.Contains("<a href=\"http://www.example.com/y\" target=\"_blank\">good</a>", page);
            Assert.Contains("<span title=\"a&quot;b\">t</span>", page);
            Assert.Contains("<span id=\"imageCount\">1</span>", page);
            // GetDirectoryName gives backslashes on Windows, so they are turned into slashes to
            // match the page URL; for example "a/b/c.png" becomes "upload/a/b/tm_c.png".
            string thumbnail = "upload/" + Path.GetDirectoryName(path).Replace('\\', '/') + "/tm_" + Path.GetFileName(path);
            Assert.Contains(thumbnail, page);
            // The 400x300 source gives a 120x90 thumbnail, which keeps the 4:3 ratio at a width of
            // 120.
            Assert.Equal(new[] { 120, 90 }, TallaTor.ImageTools.GetImageWidthHeiht(Path.Combine(SiteFixture.Dir, thumbnail)));
        }

        [Fact]
        public void HandlerAnswersGetPostAndErrors()
        {
            Browser browser = new Browser();
            // The action name is sent in capitals and still reaches the date action, whose Msg is
            // today's date as yyyy-MM-dd.
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Browser.Json(browser.Html("example/handler.ashx?action=TODAY"))["Msg"]);
            Assert.Equal("hi", Browser.Json(browser.Post("example/handler.ashx?action=echo", Browser.Form("text", "hi")))["Msg"]);
            // A throwing action is answered as JSON with State -500 and the exception text in Msg;
            // Html would already have failed if the status were not 200.
            Dictionary<string, object> failed = Browser.Json(browser.Html("example/handler.ashx?action=fail"));
            Assert.Equal(-500, failed["State"]);
            Assert.Equal("failed on purpose", failed["Msg"]);
            // Posting echo without its text field also yields State -500.
            Assert.Equal(-500, Browser.Json(browser.Post("example/handler.ashx?action=echo", Browser.Form()))["State"]);
        }
    }

    public class PageFrameworkTests
    {
        [Fact]
        public void ControlsWithoutAttributesTakeTextVisibilityAndClasses()
        {
            // A control built from a name alone has no parsed attributes, yet the setters still
            // work, and ToString renders only what was set, with the attribute name lowercased and
            // class written after title.
            TallaTor.ControlAttrValuePage child = new TallaTor.ControlAttrValuePage("list").GetChindIndexControl(2);
            child.SetText("t");
            child.SetVisible(false);
            child.SetAttr("Title", "x");
            child.AddClassName("c");
            Assert.Equal("t", child.GetText());
            Assert.False(child.GetVisible());
            Assert.Equal("title=\"x\" class=\"c\"", child.ToString());
        }

        [Fact]
        public void NewInfoTakesPageValuesAndNullPropertiesGiveEmptyAttributes()
        {
            TallaTor.Entity.BInfo info = new TallaTor.Entity.BInfo();
            info.SetPageValue("a", 3);
            Assert.Equal(3, info.GetPageValue("a", 0));
            // The properties of an anonymous object become attributes in declaration order, and a
            // null value renders as an empty quoted attribute.
            Assert.Equal("id=\"x\" title=\"\"", new TallaTor.AttrValue(new { id = "x", title = (string)null }).ToString());
        }
    }
}
