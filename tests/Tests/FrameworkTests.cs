/*
 * Tests the System.Framework helper library and its TallaTor callers in-process, without the site.
 * They cover the converters and their fallbacks, string cutting, the settings singletons and the
 * daily log file, the HttpSTO client, the string ciphers, the HTML filter and the XML/JSON
 * serializer helpers. Only HttpSTOTests has shared plumbing: Serve starts a local HttpListener for
 * one request, lets the test send to it through HttpSTO, and returns the method and content type
 * that the listener saw, for the test to assert on.
 */
using System;
using System.Framework;
using System.Framework.Converter;
using System.Framework.Http;
using System.Framework.Security;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using TallaTor.Entity;
using Xunit;

namespace Tests
{
    public class ConverterTests
    {
        [Fact]
        public void ValuesThatDoNotConvertGiveTheDefault()
        {
            // Each converter takes a fallback for input that does not parse: "abc".ToInt(5) gives
            // 5, while "12" parses to 12.
            Assert.Equal(5, "abc".ToInt(5));
            Assert.Equal(12, "12".ToInt(5));
            Assert.Equal(7L, ((object)7).ToLong(-1));
            // A null object also gives the fallback, -1 here, rather than throwing.
            Assert.Equal(-1L, ((object)null).ToLong(-1));
            Assert.Equal(1.5m, "1.5".ToDecimal());
            Assert.Equal(0d, "x".ToDouble());
            DateTime def = new DateTime(1900, 1, 1);
            Assert.Equal(def, DBNull.Value.ToDateTime(def));
            // DBNull gives the passed default, or DateTime.MinValue when no default is passed.
            Assert.Equal(DateTime.MinValue, DBNull.Value.ToDateTime());
            Assert.Equal(new DateTime(2020, 5, 6), "2020-05-06".ToDateTime(def));
            Assert.Equal("", DBNull.Value.ToNullString());
            // ToEnum accepts a boxed long, so 2L maps to Cut_W, while "9" matches no member and
            // gives the fallback Cut_None.
            Assert.Equal(CutImageType.Cut_W, ((object)2L).ToEnum(CutImageType.Cut_None));
            Assert.Equal(CutImageType.Cut_None, "9".ToEnum(CutImageType.Cut_None));
        }

        [Fact]
        public void CallersOfTheConvertersKeepTheirDefaults()
        {
            Assert.Equal("ab****@x.com", "abc@x.com".HideMailString());
            Assert.Equal("abcdefg", "abcdefg".HideMailString());
            // Each entry that does not parse becomes 0 instead of failing the whole array, so
            // {"3","z"} gives {3,0}.
            Assert.Equal(new long[] { 3, 0 }, new[] { "3", "z" }.StringToLongs());
            TallaTor.TFType flag;
            // TryParse accepts "1" and rejects "2", so only the values the type defines are taken.
            Assert.True(TallaTor.TFType.TryParse("1", out flag));
            Assert.Equal(1, (int)flag);
            Assert.False(TallaTor.TFType.TryParse("2", out flag));
        }

        [Fact]
        public void CutsStayInsideTheString()
        {
            // The expected values fit the first argument as a length and the second as a start
            // index, with the length clipped at the end of the string: from index 7, five
            // characters become the three that remain, "890", and from index 2, three characters
            // give "345".
            Assert.Equal("890", "1234567890".CutString(5, 7));
            Assert.Equal("345", "1234567890".CutString(3, 2));
        }
    }

    public class FileToolsTests
    {
        [Fact]
        public void SettingsAndLogsMapUnderTheApplicationOutsideARequest()
        {
            // Both settings singletons load outside any HTTP request; the upload directory is
            // expected to be "upload" and the image extensions to include .png.
            Assert.Equal("upload", TallaTor.Config.SecreteManager.Instance.Info.UploadDirectory);
            Assert.Contains(".png", TallaTor.Config.ImageManager.Instance.Info.ImgExt);

            // A fresh GUID makes the line unique, so text left in the log by an earlier run cannot
            // satisfy the check.
            string message = "log line " + Guid.NewGuid();
            Log.WriteLog(message, "test");
            // The file name is the category followed by today's date as yyyyMMdd and ".log",
            // inside a log folder under the base directory; category "test" gives, for example,
            // "test" plus eight digits plus ".log".
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log", "test" + DateTime.Today.ToString("yyyyMMdd") + ".log");
            Assert.Contains(message, File.ReadAllText(file));
        }
    }

    public class HttpSTOTests
    {
        /// <summary>
        /// Answer is the target type for both the JSON and the XML replies, and its property names
        /// match the keys that the fake server writes.
        /// </summary>
        public class Answer
        {
            public int State { get; set; }
            public string Msg { get; set; }
        }

        /// <summary>
        /// Serves one request on 127.0.0.1 and answers with what it received.
        /// </summary>
        private static string Serve(Func<HttpListenerRequest, string, string> answer, Action<string> send)
        {
            // Random.Next leaves out its upper bound, so the port is in 20000..39999.
            int port = new Random().Next(20000, 40000);
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                // The listener waits on a worker task so that send can run on the calling thread;
                // GetContext blocks until the single request arrives.
                Task<string> server = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    // The body is read fully before the answer is written, and the request's
                    // method and content type are returned for the tests to compare.
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    byte[] bytes = Encoding.UTF8.GetBytes(answer(context.Request, body));
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                    return context.Request.HttpMethod + " " + context.Request.ContentType;
                });
                send("http://127.0.0.1:" + port + "/api");
                // Result blocks until the request has been served, so the listener is disposed
                // only after the exchange.
                return server.Result;
            }
        }

        [Fact]
        public void GetSendsTheValuesAsAQueryAndReadsJson()
        {
            Answer answer = null;
            // The fake server copies query values a and b into the JSON it answers with, so "x y"
            // coming back whole shows the space survived encoding on the way out and decoding at
            // the server.
            string seen = Serve((r, body) => "{\"State\":" + r.QueryString["a"] + ",\"Msg\":\"" + r.QueryString["b"] + "\"}", url =>
            {
                HttpSTO sto = new HttpSTO();
                sto.Add("a", "3");
                sto.Add("b", "x y");
                answer = sto.GetData<Answer>(url, System.Framework.Http.HttpMethod.Get);
            });
            Assert.StartsWith("GET", seen);
            Assert.Equal(3, answer.State);
            Assert.Equal("x y", answer.Msg);
        }

        [Fact]
        public void PostSendsAFormAndReadsXml()
        {
            Answer answer = null;
            // The XML answer wraps the raw request body in Msg, so the test sees the form exactly
            // as it was sent: "a&b" becomes name=a%26b.
            string seen = Serve((r, body) => "<Answer><State>1</State><Msg>" + body + "</Msg></Answer>", url =>
            {
                HttpSTO sto = new HttpSTO(HttpSerializerType.XML);
                sto.Add("name", "a&b");
                answer = sto.GetData<Answer>(url);
            });
            // Without a method argument, GetData posts the values as a url-encoded form.
            Assert.Equal("POST application/x-www-form-urlencoded", seen);
            Assert.Equal("name=a%26b", answer.Msg);
        }

        [Fact]
        public void FromDataPostsMultipartFields()
        {
            Answer answer = null;
            // The server answers State 1 only when the body holds the file part with its filename,
            // the file's contents, and the text field followed by the blank line that separates a
            // part's headers from its value.
            string seen = Serve((r, body) => SerializerHelp.JsonOTS(new JsonBase(body.Contains("name=\"f\"; filename=\"f.txt\"") && body.Contains("file body") && body.Contains("name=\"t\"\r\n\r\nfield") ? 1 : 0, "")), url =>
            {
                HttpSTO sto = new HttpSTO();
                sto.AddFormData("t", "field");
                sto.AddFormData("f", Encoding.UTF8.GetBytes("file body"), "f.txt");
                answer = sto.FromData<Answer>(url);
            });
            Assert.Equal("POST " + MultipartFormData.ContentType, seen);
            Assert.Equal(1, answer.State);
        }
    }

    public class CryptographyTests
    {
        /// <summary>
        /// The same 32-character key serves the DES3 and AES pairs.
        /// </summary>
        private const string Key = "0123456789abcdefghijklmnopqrstuv";

        [Fact]
        public void EncryptionsRoundTrip()
        {
            string text = "hello 你好";
            string des = text.DES3Encrypt(Key);
            Assert.NotEqual(text, des);
            Assert.Equal(text, des.DES3Decrype(Key));
            Assert.Equal(text, text.DES3EncryptPostfix(Key).DES3DecrypePostfix(Key));
            Assert.Equal("a$b", "a$b".DES3EncryptPostfix(Key).DES3DecrypePostfix(Key));
            string aes = text.AESEncrypt(Key);
            Assert.Equal(text, aes.AESDecrypt(Key));
            // encodeXor's output is upper-case hex digits only, and it decodes back with the same
            // key even for text that is not ASCII.
            string xor = Cryptography.encodeXor(text, "k3y");
            Assert.Matches("^[0-9A-F]+$", xor);
            Assert.Equal(text, Cryptography.decryptXor(xor, "k3y"));
        }

        [Fact]
        public void MD5AndBadInput()
        {
            // ToMD5 gives the digest as 32 lowercase hex digits.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", "abc".ToMD5());
            // Bad input does not throw: AESDecrypt answers "error" for text that is not base64,
            // and DES3Decrype answers an empty string for the base64 of 16 zero bytes.
            Assert.Equal("error", "not base64!".AESDecrypt(Key));
            Assert.Equal("", Convert.ToBase64String(new byte[16]).DES3Decrype(Key));
        }
    }

    public class HttpHandlerTests
    {
        [Fact]
        public void AllowedTagsCarryingScriptAreEncoded()
        {
            // p, a and b keep their markup only when they carry no script: an onclick attribute or
            // a javascript: href makes the filter encode that opening tag while its closing tag
            // stays, and a script element is encoded whole.
            string html = "<p onclick=\"x()\">a</p><a href=\"javascript:x()\">b</a><b title=\"t\">c</b><script>d</script>".FilterDangerousHtml();
            Assert.Equal("&lt;p onclick=&quot;x()&quot;&gt;a</p>&lt;a href=&quot;javascript:x()&quot;&gt;b</a><b title=\"t\">c</b>&lt;script&gt;d&lt;/script&gt;", html);
        }
    }

    public class SerializerHelpTests
    {
        [Fact]
        public void XmlAndJsonToAndFromFileAndString()
        {
            // Each property is set to a distinct value, so that each reading helper can be checked
            // on a different field.
            ImageObjectInfo info = new ImageObjectInfo { Guid = "g1", Name = "n", Type = CutImageType.Cut_H, Width = 3, Height = 4, DefaultPath = "p.png" };
            string xmlFile = Path.GetTempFileName(), jsonFile = Path.GetTempFileName();
            SerializerHelp.XmlOTF(info, xmlFile);
            Assert.Equal(CutImageType.Cut_H, SerializerHelp.XmlFTT<ImageObjectInfo>(xmlFile).Type);
            Assert.Equal("g1", ((ImageObjectInfo)SerializerHelp.XmlFTO(typeof(ImageObjectInfo), xmlFile)).Guid);
            string xml = SerializerHelp.XmlOTS(info);
            Assert.Contains("<Width>3</Width>", xml);
            Assert.Equal(4, SerializerHelp.XmlSTT<ImageObjectInfo>(xml).Height);
            Assert.Equal("p.png", ((ImageObjectInfo)SerializerHelp.XmlSTO(xml, typeof(ImageObjectInfo))).DefaultPath);
            string json = SerializerHelp.JsonOTS(new JsonBase(2, "m"));
            Assert.Equal(2, SerializerHelp.JsonSTT<JsonBase>(json).State);
            SerializerHelp.JsonOTF(new JsonBase(5, "f"), jsonFile);
            Assert.Equal("f", ((JsonBase)SerializerHelp.JsonFTO(new JsonBase(), jsonFile)).Msg);
            // Malformed JSON gives null rather than an exception.
            Assert.Null(SerializerHelp.JsonSTT<JsonBase>("{broken"));
        }
    }
}
