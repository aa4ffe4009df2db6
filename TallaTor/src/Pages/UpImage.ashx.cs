/*
 * HTTP handler that accepts one uploaded image from a logged-in administrator and checks its
 * extension and size against the ImageManager settings. It saves the image under ~/upload in a
 * dated folder and writes a JSON-like text reply. ProcessRequest calls UpLoad, and every outcome
 * passes through Return. Return shapes the reply for the editor when editorid is "content", and as
 * a State and Path pair otherwise.
 */
using System;
using System.IO;
using System.Framework;
using System.Framework.Http;
using System.Web;
using System.Web.SessionState;
using TallaTor;
using TallaTor.Config;

namespace TallaTor.Pages
{
    /// <summary>
    /// UpIamgeHandler 的摘要说明
    /// </summary>
    public class UpIamgeHandler : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/html";
            string html = UpLoad(context);
            context.Response.Write(html);
        }
        private string UpLoad(HttpContext context)
        {
            if (Uitls.IsAdminLogin() == null)
            {
                // -401 asks the caller to log in again; other failures use 0, -1, -2 and -3, and
                // success uses 1.
                return Return(-401, "当前登录状态已经过期，请重新登录");
            }
            HttpFileCollection Files = context.Request.Files;
            if (Files.Count == 0)
            {
                return Return(0, "请选择要上传的文件");
            }
            // Only the first file is processed; any others in the request are ignored.
            HttpPostedFile File = Files[0];
            // The name is a two-digit year, an unpadded month and day, and a 16-character id,
            // joined by slashes. The extension is passed separately to SaveImage.
            string filename = DateTime.Now.ToString("yy") + "/" + DateTime.Now.Month + "/" + DateTime.Now.Day + "/" + Utils.GetGuid(16);

            string FileExt = Path.GetExtension(File.FileName);
            // Wrapping both sides in commas makes this an exact list-entry match. With an ImgExt
            // of ".jpg,.png", ".jpg" passes but ".jp" does not. The test is case-sensitive, and
            // the extension includes its dot.
            if (!(("," + ImageManager.Instance.Info.ImgExt + ",").Contains("," + FileExt + ",")))
            {
                return Return(-1, "上传的文件格式不正确");
            }
            else if (File.ContentLength > ImageManager.Instance.Info.ImageMaxSize * 1024 * 1024)
            {
                // ImageMaxSize is in megabytes; a value of 2 allows up to 2,097,152 bytes.
                return Return(-2, "您上传的文件大小超过 “" + ImageManager.Instance.Info.ImageMaxSize + "M”");
            }
            string savePath = HChange.GetFileMapPath(new string[] { "~/upload"});
            int width = 0, height = 0;
            HttpPostedFileBase httpPostedFileBase = new HttpPostedFileWrapper(File);
            var item = ImageTools.SaveImage(httpPostedFileBase, savePath, ref width, ref height, filename, FileExt);

            if (item.Item1)
            {
                return Return(1, item.Item2);
            }
            return Return(-3, "");

        }
        private string Return(int status, string msg)
        {
            string editorId = HttpHandler.GetString("editorid", true);
            // The editor branch reports success as "SUCCESS" with a URL relative to the upload
            // folder, and puts the error text in state on failure. The other branch sends the
            // status code and puts either the saved path or the error message in Path.
            if (editorId.ToLower() == "content")
            {
                //编辑器
                string state = string.Empty, url = string.Empty;
                if (status == 1)
                {
                    state = "SUCCESS";
                    url = "../../upload/" + msg;
                }
                else
                {
                    state = msg;
                }
                return "{\"state\":\"" + state + "\",\"url\":\"" + url + "\"}";
            }
            else
            {
                return "{\"State\": " + status + ",\"Path\":\"" + msg + "\"}";
            }
        }
        public bool IsReusable
        {
            get
            {
                // false tells ASP.NET not to reuse this handler instance for later requests.
                return false;
            }
        }
    }
}
