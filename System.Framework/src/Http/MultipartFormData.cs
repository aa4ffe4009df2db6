/*
 * Builds a multipart/form-data request body in memory with the fixed boundary A300x. Each Add call
 * appends one part to a shared byte list: a boundary line, a Content-Disposition header (plus
 * filename and octet-stream type for files), a blank line, the UTF-8 or raw content and a CRLF.
 * End appends the closing boundary once, and Buffer copies out everything written so far, so End
 * belongs before reading Buffer. The static ContentType carries the same boundary for the request
 * header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace System.Framework.Http
{
    /// <summary>
    /// 定义一个MultipartFormData 的序列工具。
    /// </summary>
    /// <remarks>
    /// 使用Post FromData 的情况下,REQUEST 的Content-Type 必须要改成MultipartFormData.ContentType
    /// 
    /// 多个表单的格式如下:
    /// POST / HTTP/1.1
    /// Connection: Keep-Alive
    /// Cache-Control: no-cache
    /// Content-Length: 732
    /// Content-Type: multipart/form-data; boundary=A300x
    /// 
    /// --A300x
    ///  Content-Disposition: form-data; name="a"
    /// 
    ///b
    /// --A300x
    /// Content-Disposition: form-data; name="c"; filename="c.txt"
    /// Content-Type: application/octet-stream
    /// ************文件大小********
    /// --A300x
    /// Content-Disposition: form-data; name="d"
    /// **********换行***********
    /// ***********文件*********
    /// --A300x--
    /// </remarks>
    public class MultipartFormData
    {
        /// <summary>
        /// Template for file parts: {0} is the field name, {1} the file name.
        /// </summary>
        private string headerStream = "--A300x\r\nContent-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n";  //数据头
        private string footerString = "--A300x--\r\n";  //数据尾
        /// <summary>
        /// Ends each part's content so the next boundary line starts on its own line.
        /// </summary>
        private string compart = "\r\n";  //分割符
        private string headerString = "--A300x\r\nContent-Disposition: form-data; name=\"{0}\"\r\n\r\n";  //数据头

        public MultipartFormData()
        {
            footerBytes = Encoding.UTF8.GetBytes(footerString);
            comparts = Encoding.UTF8.GetBytes(compart);
        }

        /// <summary>
        /// --A300x\r\nContent-Disposition: form-data; name="(name)"\r\n\r\n(T)\r\n
        /// --A300x--\r\n
        /// </summary>
        private List<byte> lists = new List<byte>();
        private byte[] footerBytes;
        private byte[] comparts;

        public byte[] Buffer
        {
            // Copies the list into a new array on each read.
            get { return lists.ToArray(); }
        }

        private bool IsEnd { get; set; }

        public void End()
        {
            // IsEnd keeps the closing boundary from being written twice; Add calls after End still
            // append after it.
            if (!IsEnd)
            {
                IsEnd = true;
                AddRanges(footerBytes);
            }
        }

        public void AddRanges(byte[] array)
        {
            foreach (var item in array)
                lists.Add(item);
        }
        public void Add(string content, string name)
        {
            // E.g. Add("b","a") appends --A300x, the header with name="a", an empty line, b and
            // CRLF; the content comes before the name in the parameters.
            var headers = System.Text.Encoding.UTF8.GetBytes(string.Format(headerString, name));
            AddRanges(headers);
            var contents = System.Text.Encoding.UTF8.GetBytes(content);
            AddRanges(contents);
            AddRanges(comparts);
        }
        public void Add(System.IO.Stream content, string name, string fileName)
        {
            var headers = System.Text.Encoding.UTF8.GetBytes(string.Format(headerStream, name, fileName));
            AddRanges(headers);
            // The array is sized from content.Length, so the stream must support Length; reading
            // starts at the current position and loops because Read can return fewer bytes than
            // asked.
            byte[] bytes = new byte[content.Length];
            int read = 0, n;
            while (read < bytes.Length && (n = content.Read(bytes, read, bytes.Length - read)) > 0) read += n;
            // Rewinds to the start afterwards so the caller can read the stream again.
            content.Seek(0, System.IO.SeekOrigin.Begin);
            AddRanges(bytes);
            AddRanges(comparts);
        }
        public void Add(byte[] content, string name, string fileName)
        {
            var headers = System.Text.Encoding.UTF8.GetBytes(string.Format(headerStream, name, fileName));
            AddRanges(headers);
            AddRanges(content);
            AddRanges(comparts);
        }

        /// <summary>
        /// Must carry the same boundary as the templates above; changing one without the others
        /// breaks parsing of the body.
        /// </summary>
        public static string ContentType = "multipart/form-data; boundary=A300x";
    }
}
