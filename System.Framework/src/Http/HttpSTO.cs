/*
 * Sends an HTTP request through an HttpClient instance this object owns and turns the response
 * text into a T. Parameters and form parts are first collected on that client through Add and
 * AddFormData. GetData then sends them as GET or POST, or FromData posts them as form data,
 * passing the Https flag on each send. The serializer type chosen at construction, JSON by
 * default, decides how StringToT reads the response.
 */
using System;
using System.Framework.Func;
using System.Text;
using System.Web;
using System.Framework;

namespace System.Framework.Http
{
    /// <summary>
    /// 一个HTTP操作类
    /// </summary>
    public class HttpSTO
    {
        /// <summary>
        /// Fixed at construction; XML selects the XML reader, any other value the JSON one.
        /// </summary>
        private HttpSerializerType HSType;
        private HttpClient HClient;
        public HttpSTO() : this(HttpSerializerType.Json) { }
        public HttpSTO(HttpSerializerType type)
        {
            HSType = type;
            HClient = new HttpClient();
        }
        public void Add(string key, string value) { HClient.Add(key, value); }
        public bool Https { get; set; }
        /// <summary>
        /// Write-only: the value goes straight to the client and cannot be read back here.
        /// </summary>
        public System.Text.Encoding Encoding { set { HClient.Encoding = value; } }
        public void AddFormData(string key, string value) { HClient.AddFormData(value, key); }
        public void AddFormData(string key, System.IO.Stream value, string fileName) { HClient.AddFormData(key, value, fileName); }
        public void AddFormData(string key, byte[] value, string fileName) { HClient.AddFormData(key, value, fileName); }

        public T GetData<T>(string url, HttpMethod method = HttpMethod.Post)
        {
            string msg = "";
            switch (method)
            {
                case HttpMethod.Get: msg = HClient.GetSend(url, Https); break;
                case HttpMethod.Post: msg = HClient.PostSend(url, Https); break;
                // Any method other than Get is sent as a POST.
                default: msg = HClient.PostSend(url, Https); break;
            }
            return StringToT<T>(msg);
        }
        public T FromData<T>(string url)
        {
            string msg = HClient.PostFromData(url, Https);
            return StringToT<T>(msg);
        }

        private T StringToT<T>(string msg)
        {
            try
            {
                // Blank response text, a null deserialized object and any exception all end in
                // default(T); only the exception is logged, with its message.
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    object result = null;
                    if (HSType == HttpSerializerType.XML)
                    {
                        result = SerializerHelp.XmlSTT<T>(msg);
                    }
                    else
                    {
                        result = SerializerHelp.JsonSTT<T>(msg);
                    }
                    if (result != null)
                    {
                        return (T)result;
                    }
                    return default(T);
                }
                else
                {
                    return default(T);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog("将 string 序列化为 T:" + ex.Message);
                return default(T);
            }
        }
    }
}
