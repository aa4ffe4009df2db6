/*
 * Builds and sends one HTTP request with HttpWebRequest and returns the response body as text.
 * Values added with Add feed both the query string of GetSend and the url-encoded body of
 * PostSend. AddFormData parts go only into the multipart body of PostFromData. The Encoding
 * property url-encodes the values, encodes the posted form and decodes the response.
 */
using System.Collections.Generic;
using System.Framework.Http;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace System.Framework.Func
{
    /// <summary>
    /// HTTP 请求：GET 以查询串、POST 以表单或 multipart/form-data 发送添加的值，返回响应内容
    /// </summary>
    public class HttpClient
    {
        /// <summary>
        /// Kept as a list of pairs, so a key added twice is sent twice.
        /// </summary>
        private List<KeyValuePair<string, string>> mValues = new List<KeyValuePair<string, string>>();
        private MultipartFormData mFormData = new MultipartFormData();

        public HttpClient()
        {
            Encoding = Encoding.UTF8;
        }

        public Encoding Encoding { get; set; }

        public void Add(string key, string value)
        {
            mValues.Add(new KeyValuePair<string, string>(key, value));
        }

        public void AddFormData(string content, string name)
        {
            mFormData.Add(content, name);
        }

        public void AddFormData(string name, Stream value, string fileName)
        {
            mFormData.Add(value, name, fileName);
        }

        public void AddFormData(string name, byte[] value, string fileName)
        {
            mFormData.Add(value, name, fileName);
        }

        private string GetValues()
        {
            // Keys and values are url-encoded, so Add("q", "a b") and Add("n", "1") give
            // "q=a+b&n=1".
            return string.Join("&", mValues.Select(v => HttpUtility.UrlEncode(v.Key, Encoding) + "=" + HttpUtility.UrlEncode(v.Value, Encoding)));
        }

        public string GetSend(string url, bool https)
        {
            string query = GetValues();
            if (query.Length > 0)
            {
                url += (url.Contains("?") ? "&" : "?") + query;
            }
            return Send(url, https, "GET", null, null);
        }

        public string PostSend(string url, bool https)
        {
            return Send(url, https, "POST", "application/x-www-form-urlencoded", Encoding.GetBytes(GetValues()));
        }

        public string PostFromData(string url, bool https)
        {
            // The form data is closed with End right before its Buffer is sent.
            mFormData.End();
            return Send(url, https, "POST", MultipartFormData.ContentType, mFormData.Buffer);
        }

        private string Send(string url, bool https, string method, string contentType, byte[] body)
        {
            if (https)
            {
                // The |= adds TLS 1.2 to the protocols of the whole process without dropping
                // others, and it stays set for later requests.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            // GET passes no body, so no content type is set and no request stream is opened.
            if (body != null)
            {
                request.ContentType = contentType;
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            // GetResponse throws WebException for error status codes, so those reach the caller as
            // exceptions, not text. The body is decoded with Encoding, whatever charset the
            // response names.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
