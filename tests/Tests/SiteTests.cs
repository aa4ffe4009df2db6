/*
 * Drives a running copy of the site over HTTP and checks the JSON answers, cookies, redirects and
 * files on disk that result. Every test shares one SiteFixture. It supplies a logged-in admin
 * Browser, the site folder, and pages and upgrade answers captured before any test ran. Fresh
 * Browser instances stand in for anonymous or other users. Because the database is shared, each
 * test adds accounts with names of its own and looks them up again through the admin list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The "site" collection has xUnit inject one shared SiteFixture, and tests in the same
    /// collection do not run in parallel with each other.
    /// </summary>
    [Collection("site")]
    public class SiteTests
    {
        private readonly SiteFixture mSite;

        public SiteTests(SiteFixture site)
        {
            mSite = site;
        }

        /// <summary>
        /// The direct cast throws if "State" is missing or was not deserialised as a boxed int, so
        /// a malformed answer fails the test.
        /// </summary>
        private static int State(Dictionary<string, object> answer) { return (int)answer["State"]; }

        private static string Msg(Dictionary<string, object> answer) { return (string)answer["Msg"]; }

        /// <summary>
        /// Only page 1 of the admin list is searched. The result is null when no row matches, which
        /// the deletion checks rely on.
        /// </summary>
        private Dictionary<string, object> FindUser(string userName)
        {
            Dictionary<string, object> list = mSite.Admin.Api("list", "pageid", "1");
            return ((IEnumerable)list["data"]).Cast<Dictionary<string, object>>().FirstOrDefault(u => (string)u["userName"] == userName);
        }

        [Fact]
        public void SqlUpgradeRunsTheScriptsOfANewDatabase()
        {
            Assert.Contains("<span>1.SQL</span>", mSite.FirstAdminPage);
            Assert.Contains("tools/post.ashx?controller=adminuser&action=updatesql", mSite.FirstAdminPage);
            // The captured upgrades expect State 3 with Msg "1" on the first run and State 2 on
            // the second run. The applied 1.sql must also be gone from VersionSQL.
            Assert.Equal(3, State(mSite.FirstUpgrade));
            Assert.Equal("1", Msg(mSite.FirstUpgrade));
            Assert.Equal(2, State(mSite.SecondUpgrade));
            Assert.False(File.Exists(Path.Combine(SiteFixture.Dir, "App_Data", "VersionSQL", "1.sql")));

            string script = Path.Combine(SiteFixture.Dir, "App_Data", "VersionSQL", "2.sql");
            // This script selects from a table that does not exist, so the next upgrade fails. The
            // file is deleted before any assert, so a failing assert cannot leave it behind for
            // later tests.
            File.WriteAllText(script, "SELECT * FROM [XY_NoSuchTable]");
            Browser other = new Browser();
            Dictionary<string, object> failed = other.Api("updatesql");
            File.Delete(script);
            Assert.Equal(1, State(failed));
            Assert.Contains("2.sql", Msg(failed));
            // Once 2.sql has failed and been deleted, the next call reports the missing file with
            // State 1. The call after that returns State 2.
            Dictionary<string, object> missing = other.Api("updatesql");
            Assert.Equal(1, State(missing));
            Assert.Equal("无法找到更新文件2.sql", Msg(missing));
            Assert.Equal(2, State(other.Api("updatesql")));
        }

        [Fact]
        public void LoginSetsTheCookiesAndLogoutClearsThem()
        {
            mSite.Admin.Api("add", "userName", "cookieuser", "passWrod", "pw123456", "nickName", "Cookie", "status", "1");
            Browser browser = new Browser();
            // Without a login cookie, default.aspx answers with a redirect.
            Assert.Equal(HttpStatusCode.Redirect, browser.Get("default.aspx").StatusCode);
            Assert.Equal(1, State(browser.Login("cookieuser", "pw123456")));
            // The _CALRINIA_ cookie must carry a KEY= part and a UID= part, and the UID must equal
            // the account's "root" value from the admin list.
            string cookie = browser.Cookies.GetCookies(Browser.Root)["_CALRINIA_"].Value;
            Assert.Contains("KEY=", cookie);
            Assert.Contains("UID=" + FindUser("cookieuser")["root"], cookie);
            Assert.Contains("Logged in as", browser.Html("default.aspx"));

            // Logging out must remove the cookie, after which default.aspx redirects to
            // login.aspx.
            browser.Html("login.aspx?option=logout");
            Assert.Null(browser.Cookies.GetCookies(Browser.Root)["_CALRINIA_"]);
            Assert.EndsWith("login.aspx", browser.Get("default.aspx").Headers.Location.ToString());
        }

        [Fact]
        public void LoginRefusesWrongEmptyAndLockedAccounts()
        {
            Browser browser = new Browser();
            Assert.Equal("用户名或密码不正确", Msg(browser.Login("admin", "wrong")));
            Assert.Equal("用户名或密码不能为空！", Msg(browser.Login("admin", "")));
            // Status "0" creates the account in a locked state. Its login must fail without
            // setting a cookie.
            Assert.Equal(1, State(mSite.Admin.Api("add", "userName", "lockeduser", "passWrod", "pw123456", "nickName", "Locked", "status", "0")));
            Assert.Equal("当前账号已经被管理员锁定！", Msg(browser.Login("lockeduser", "pw123456")));
            Assert.Null(browser.Cookies.GetCookies(Browser.Root)["_CALRINIA_"]);
        }

        [Fact]
        public void ADeletedAccountCountsAsLoggedOut()
        {
            Assert.Equal(1, State(mSite.Admin.Api("add", "userName", "goneuser", "passWrod", "pw123456", "nickName", "Gone", "status", "1")));
            Browser browser = new Browser();
            Assert.Equal(1, State(browser.Login("goneuser", "pw123456")));
            Assert.Equal(1, State(mSite.Admin.Api("delete", "id", FindUser("goneuser")["root"].ToString())));
            // The browser still holds its cookie, but once the account is deleted the answer is
            // -401, the same as having no login.
            Assert.Equal(-401, State(browser.Api("list")));
            Assert.EndsWith("login.aspx", browser.Get("default.aspx").Headers.Location.ToString());
        }

        [Fact]
        public void ActionsNeedALoginAndAKnownController()
        {
            Browser browser = new Browser();
            Assert.Equal(-401, State(browser.Api("list")));
            Assert.Equal(-401, State(browser.Api("clearcache")));
            // An unknown controller gives State 0 even to an anonymous browser rather than -401.
            // An unknown action gives State 0 even to the admin.
            Assert.Equal(0, State(Browser.Json(browser.Post("tools/post.ashx?controller=unknown&action=list", Browser.Form()))));
            Assert.Equal(0, State(Browser.Json(mSite.Admin.Post("tools/post.ashx?controller=adminuser&action=nothing", Browser.Form()))));
        }

        [Fact]
        public void AccountsOverTheApi()
        {
            Assert.Equal(1, State(mSite.Admin.Api("add", "userName", "apiuser", "passWrod", "first123", "nickName", "Api", "email", "a@x.com", "sex", "1", "status", "1")));
            // A duplicate userName and a missing nickName are each refused with their own message.
            Assert.Equal("用户名已经存在！请更换！", Msg(mSite.Admin.Api("add", "userName", "apiuser", "passWrod", "x", "nickName", "Api")));
            Assert.Equal("昵称不能为空", Msg(mSite.Admin.Api("add", "userName", "other", "passWrod", "x")));
            Dictionary<string, object> list = mSite.Admin.Api("list", "pageid", "1");
            Assert.Equal(1, State(list));
            // On page 1, "count" must equal the number of rows in "data".
            Assert.Equal(((object[])list["data"]).Length, (int)list["count"]);
            Dictionary<string, object> user = FindUser("apiuser");
            Assert.Equal("未登录", user["lastTime"]);
            string id = user["root"].ToString();

            Assert.Equal(1, State(mSite.Admin.Api("edit", "id", id, "userName", "apiuser", "nickName", "Renamed", "status", "1")));
            Assert.Equal("Renamed", FindUser("apiuser")["nickName"]);
            // The account logs in once with the first password. After the edit, the old password
            // fails and the new one works. A "count" of 2 matches the two successful logins.
            Assert.Equal(1, State(new Browser().Login("apiuser", "first123")));
            Assert.Equal(1, State(mSite.Admin.Api("edit", "id", id, "userName", "apiuser", "passWrod", "second123", "nickName", "Renamed", "status", "1")));
            Assert.Equal(0, State(new Browser().Login("apiuser", "first123")));
            Assert.Equal(1, State(new Browser().Login("apiuser", "second123")));
            Assert.Equal(2, FindUser("apiuser")["count"]);

            // Sending "value" "1" must leave the row's "state" at 0.
            Assert.Equal(1, State(mSite.Admin.Api("status", "id", id, "value", "1")));
            Assert.Equal(0, FindUser("apiuser")["state"]);
            Assert.Equal(1, State(mSite.Admin.Api("delete", "id", id)));
            Assert.Null(FindUser("apiuser"));
            // An id of "1 OR 1=1" must be refused with State 0.
            Assert.Equal(0, State(mSite.Admin.Api("delete", "id", "1 OR 1=1")));
        }

        [Fact]
        public void SiteSettingsAreSavedToTheSettingsFile()
        {
            // An 8-hex-digit suffix makes the title differ from one saved by an earlier run, so
            // the checks below cannot pass on stale contents.
            string title = "Title " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal(1, State(mSite.Admin.Api("sysconfig", "SiteName", "Name", "SiteTitle", title, "KeyWord", "k", "Description", "d",
                "Url", "http://localhost/", "Domain", "localhost", "ExtractTopicCount", "4", "AllowHrefDomain", "example.com", "RPath", "/")));
            string saved = File.ReadAllText(Path.Combine(SiteFixture.Dir, "App_Data", "configs", "SysManager.config"));
            Assert.Contains("<SiteTitle>" + title + "</SiteTitle>", saved);
            Assert.Contains("<AllowHrefDomain>example.com</AllowHrefDomain>", saved);
            Assert.Contains(title, new Browser().Html("login.aspx"));
            Assert.Contains("value=\"" + title + "\"", mSite.Admin.Html("admin/settings.aspx"));
        }

        [Fact]
        public void ClearCacheEmptiesTheCacheCount()
        {
            // Reads the number from the id="cacheCount" element on the admin home page. int.Parse
            // throws if the element is absent.
            Func<int> cacheCount = () => int.Parse(Regex.Match(mSite.Admin.Html("default.aspx"), "id=\"cacheCount\">(\\d+)<").Groups[1].Value);
            // Visiting the images page first must leave the count above 0, so clearing the cache
            // has something to remove.
            mSite.Admin.Html("admin/images.aspx");
            Assert.True(cacheCount() > 0);
            Assert.Equal(1, State(mSite.Admin.Api("clearcache")));
            Assert.Equal(0, cacheCount());
        }
    }
}
