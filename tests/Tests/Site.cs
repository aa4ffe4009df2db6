using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Script.Serialization;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

// The settings singletons (SecreteManager.Instance …) are shared by the in-process test classes: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestFramework("Tests.ReadConfigFirst", "Tests")]

namespace Tests
{
    /// <summary>
    /// A browser session (cookies kept, redirects not followed) against the site that run.sh started.
    /// </summary>
    public class Browser
    {
        public static readonly Uri Root = new Uri(Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8089/");
        public readonly CookieContainer Cookies = new CookieContainer();
        private readonly System.Net.Http.HttpClient mClient;

        public Browser()
        {
            mClient = new System.Net.Http.HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false }) { BaseAddress = Root, Timeout = TimeSpan.FromSeconds(120) };
        }

        public HttpResponseMessage Get(string path)
        {
            return mClient.GetAsync(path).Result;
        }

        public string Html(string path)
        {
            HttpResponseMessage response = Get(path);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        public string Post(string path, HttpContent content)
        {
            return mClient.PostAsync(path, content).Result.Content.ReadAsStringAsync().Result;
        }

        public Dictionary<string, object> Api(string action, params string[] form)
        {
            return Json(Post("tools/post.ashx?controller=adminuser&action=" + action, Form(form)));
        }

        public static FormUrlEncodedContent Form(params string[] form)
        {
            return new FormUrlEncodedContent(Enumerable.Range(0, form.Length / 2).Select(i => new KeyValuePair<string, string>(form[2 * i], form[2 * i + 1])));
        }

        public static Dictionary<string, object> Json(string json)
        {
            return (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(json);
        }

        public Dictionary<string, object> Login(string userName, string passWord)
        {
            return Api("login", "userName", userName, "passWord", passWord);
        }

        public Dictionary<string, object> Upload(byte[] file, string fileName, string query = "")
        {
            MultipartFormDataContent content = new MultipartFormDataContent();
            if (file != null) content.Add(new ByteArrayContent(file), "file", fileName);
            return Json(Post("tools/UpImage.ashx" + query, content));
        }

        public static byte[] Png(int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (MemoryStream stream = new MemoryStream())
            {
                graphics.Clear(Color.SteelBlue);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }

    /// <summary>
    /// The site on its new database: the first admin page and the SQL upgrade as they answered, then the
    /// shipped admin account logged in.
    /// </summary>
    public class SiteFixture
    {
        public static readonly string Dir = Environment.GetEnvironmentVariable("SITE_DIR") ?? "";
        public readonly Browser Admin = new Browser();
        public readonly string FirstAdminPage;
        public readonly Dictionary<string, object> FirstUpgrade, SecondUpgrade;

        public SiteFixture()
        {
            FirstAdminPage = Admin.Html("default.aspx");
            FirstUpgrade = Admin.Api("updatesql");
            SecondUpgrade = Admin.Api("updatesql");
            Admin.Login("admin", "admin888");
        }

        public string Uploaded(int width, int height)
        {
            Dictionary<string, object> answer = Admin.Upload(Browser.Png(width, height), "a.png");
            Assert.Equal(1, answer["State"]);
            return (string)answer["Path"];
        }

        public List<Dictionary<string, object>> Images()
        {
            return ((System.Collections.IEnumerable)Admin.Api("imglist", "pageid", "1")["data"]).Cast<Dictionary<string, object>>().ToList();
        }

        public Dictionary<string, object> Slot(string guid)
        {
            return Images().FirstOrDefault(i => (string)i["GUID"] == guid);
        }
    }

    /// <summary>
    /// The image slots of the site's App_Data/ImageObject.config.
    /// </summary>
    public static class Slots
    {
        public const string Logo = "4f1c2a9e7b3d4e5f8a6b1c2d3e4f5a6b", Banner = "9a8b7c6d5e4f4a3b2c1d0e9f8a7b6c5d", Thumbnail = "1b2c3d4e5f6a4b7c8d9e0f1a2b3c4d5e";
    }

    /// <summary>
    /// Under Mono, the first HttpUtility call (HttpSTO, the HTML filter) switches the process to the web configuration,
    /// which does not read Tests.dll.config: the data providers it registers are read before any test runs.
    /// </summary>
    public class ReadConfigFirst : XunitTestFramework
    {
        public ReadConfigFirst(IMessageSink messageSink) : base(messageSink)
        {
            DbProviderFactories.GetFactoryClasses();
        }
    }

    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }
}
