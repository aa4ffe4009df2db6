/*
 * Handles admin back-office requests. Exec maps an action name to a handler, and each handler
 * reads posted form fields through HttpHandler, calls the static Business layer or a config
 * singleton, and replies through RJson or RJsonT, usually with 1 for success and a message string
 * for failure. The user handlers share GetInfo for form parsing and HChange.GetUserPassWord for
 * hashing, so added, edited and login passwords are hashed the same way from user name and
 * password. The image handlers copy or thumbnail files under ~/upload/ and record them by GUID.
 * IsAdmin and IsMustLogin are overrides that say, for each action, whether admin rights or a login
 * are required.
 */
namespace TallaTor
{
    using System;
    using System.Collections.Generic;
    using System.Framework;
    using System.Framework.Http;
    using System.IO;
    using System.Linq;
    using TallaTor.Config;
    using TallaTor.Entity;

    public class AdminUserController : BController
    {

        /// <summary>
        /// Unknown actions fall through and return null instead of a JSON reply. "editimg" and
        /// "addimg" share AddImg, which decides between add and update by GUID.
        /// </summary>
        public override object Exec(string action)
        {
            switch (action)
            {
                case "add":
                    return this.Add();
                case "list":
                    return this.List();
                case "edit":
                    return this.Edit();
                case "status":
                    return this.Status();
                case "delete":
                    return this.Delete();
                case "login":
                    return this.Login();
                case "sysconfig":
                    return this.SysConfig();
                case "updatesql":
                    return this.UpdateSQL();
                case "imglist":
                    return ImgList();
                case "editimg":
                case "addimg":
                    return AddImg();
                case "deleteimage":
                    return DeleteImages();
                case "clearcache":
                    return ClearCache();
            }
            return null;
        }

        /// <summary>
        /// Builds an AdminUserInfo from posted fields and returns null with error set at the first
        /// failed check; callers test error rather than the return value. With mustPassWord false
        /// (the edit case), user name and password may be blank, but the nickname is required in
        /// both modes. Missing fields default to id 0, sex -1 and status 0.
        /// </summary>
        public static AdminUserInfo GetInfo(bool mustPassWord, ref string error)
        {
            AdminUserInfo info = new AdminUserInfo();
            info.ID = HttpHandler.PostInt("id", 0);
            info.UserName = HttpHandler.ToHtmlDecode(HttpHandler.PostString("userName", false));
            // The password is read from the form field "passWrod", while Login reads "passWord";
            // clients must post each name exactly as spelled here.
            info.PassWord = HttpHandler.ToHtmlDecode(HttpHandler.PostString("passWrod", false));
            info.EMail = HttpHandler.PostString("email", false);
            info.NickName = HttpHandler.ToHtmlDecode(HttpHandler.PostString("nickName", false));
            info.Sex = HttpHandler.PostInt("sex", -1);
            info.Status = HttpHandler.PostInt("status", 0);
            if (mustPassWord && string.IsNullOrWhiteSpace(info.UserName))
            {
                error = "用户名不能为空";
                return null;
            }
            if (mustPassWord && string.IsNullOrWhiteSpace(info.PassWord))
            {
                error = "密码不能为空";
                return null;
            }
            if (string.IsNullOrWhiteSpace(info.NickName))
            {
                error = "昵称不能为空";
                return null;
            }
            return info;
        }

        public object Add()
        {
            string error = string.Empty;
            AdminUserInfo info = GetInfo(true, ref error);
            if (!string.IsNullOrEmpty(error))
            {
                return this.RJson(error);
            }

            // Hashed from user name and plain password before storage with the same call Login
            // makes, so the stored value matches what Login later compares.
            info.PassWord = HChange.GetUserPassWord(info.UserName, info.PassWord);
            // Business.AddAdminUser returns -1 when the user name exists, 1 on insert, and 0 when
            // no row was inserted; 0 falls through to the generic failure message.
            int result = Business.AddAdminUser(info);
            if (result == -1)
            {
                return this.RJson("用户名已经存在！请更换！");
            }
            if (result == 1)
            {
                return this.RJson(1);
            }
            return this.RJson("添加用户失败");
        }




        public object List()
        {
            // The page size is fixed at 15 inside Business; pageCount is filled by reference and
            // sent along with the rows.
            int pageID = HttpHandler.PostInt("pageid", 1);
            int pageCount = 0;
            List<AdminUserInfo> list = Business.GetAdminUserList(pageID, ref pageCount);
            // Login times earlier than this cutoff are shown with the not-logged-in label instead
            // of a date; an unset DateTime always falls below it.
            DateTime minTime = new DateTime(2019, 1, 1);
            // Projects rows to the field names the client reads: ID goes out as root and Sex as
            // head.
            IEnumerable<object> rows = from n in list
                                       select new
                                       {
                                           root = n.ID,
                                           userName = n.UserName,
                                           head = n.Sex,
                                           nickName = n.NickName,
                                           state = n.Status,
                                           email = n.EMail,
                                           count = n.Count,
                                           lastTime = (n.LastTime < minTime) ? "未登录" : n.LastTime.ToString("yyyy/MM/dd"),
                                           ip = n.LoginIp,
                                           addTime = n.AddTime.ToString("yyyy/MM/dd")
                                       };
            return this.RJsonT(rows, pageCount);
        }

        public object Edit()
        {
            string error = string.Empty;
            AdminUserInfo info = GetInfo(false, ref error);
            if (!string.IsNullOrEmpty(error))
            {
                return this.RJson(error);
            }

            // A blank password means keep the current one. It stays blank, and
            // Business.EditAdminUser then picks the update that leaves the PassWord column alone.
            if (!string.IsNullOrWhiteSpace(info.PassWord))
            {
                // Hashed with the posted user name, since neither DAL update changes UserName.
                info.PassWord = HChange.GetUserPassWord(info.UserName, info.PassWord);
            }
            if (Business.EditAdminUser(info))
            {
                return this.RJson(1);
            }
            return this.RJson("编辑用户失败");
        }

        public object Status()
        {
            // ids is a comma list that the DAL splices into an SQL IN clause, so it must match
            // Regexs.IDS; on a mismatch null is returned with no JSON message.
            string ids = HttpHandler.PostString("id", false);
            if (!Regexs.IsMatch(ids, Regexs.IDS, false))
            {
                return null;
            }
            // The DAL writes the opposite of value (0 becomes 1, anything else becomes 0), so this
            // action toggles the status the client last saw.
            int value = HttpHandler.PostInt("value", 0);
            if (Business.UpdateAdminUserStatus(ids, value))
            {
                return this.RJson(1);
            }
            return this.RJson("修改状态失败");
        }

        public object Delete()
        {
            // Same ids rule as Status; the DAL checks the pattern again before building the
            // DELETE.
            string ids = HttpHandler.PostString("id", false);
            if (!Regexs.IsMatch(ids, Regexs.IDS, false))
            {
                return null;
            }
            if (Business.DeleteAdminUser(ids))
            {
                return this.RJson(1);
            }
            return this.RJson("删除用户失败");
        }

        public object Login()
        {
            // A fresh GUID per login goes to Business.Login, which stores it on the user row
            // together with the client IP when the account is active.
            string guid = Utils.GetGuid();
            string userName = HttpHandler.ToHtmlDecode(HttpHandler.PostString("userName", false));
            string passWord = HttpHandler.ToHtmlDecode(HttpHandler.PostString("passWord", false));
            if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrWhiteSpace(passWord))
            {
                return this.RJson("用户名或密码不能为空！");
            }
            // Hashed exactly as in Add so it can match the stored value.
            passWord = HChange.GetUserPassWord(userName, passWord);
            int status = 0;
            AdminUserInfo info = Business.Login(userName, passWord, guid, ref status);
            if (info == null)
            {
                // Business.Login sets status to -1 only for a matching account whose Status is 0;
                // a wrong name or password leaves status at 0.
                if (status == -1)
                {
                    return this.RJson("当前账号已经被管理员锁定！");
                }
                return this.RJson("用户名或密码不正确");
            }
            // Dashes are stripped only here, after Business.Login has already stored the GUID in
            // its original form.
            guid = guid.Replace("-", "");
            // The session key is an MD5 of ID, user name, stored password hash, dash-free GUID and
            // client IP concatenated in that order. For example, ID 7 and user "admin" start the
            // input with "7admin", so changing any part, including the IP, yields a different key.
            string key = System.Framework.Security.Cryptography.ToMD5(info.ID.ToString() + info.UserName + info.PassWord + guid + HttpHandler.GetIP());
            HttpHandler.WriteCookie("_CALRINIA_", "KEY", key, 0, "");
            HttpHandler.WriteCookie("_CALRINIA_", "UID", info.ID.ToString(), 0, "");
            // The head cookie carries Sex and gets int.MaxValue as its expiry argument, while KEY
            // and UID get 0.
            HttpHandler.WriteCookie("_CALRINIA_", "_User_HEAD", info.Sex.ToString(), int.MaxValue, "");
            return this.RJson(1);
        }


        public override bool IsAdmin(string action)
        {
            // "login" and "updatesql" are the only actions reported as not needing admin rights;
            // every other name, unknown ones included, returns true.
            if (action == "login" || action == "updatesql")
            {
                return false;
            }
            return true;
        }

        public override bool IsMustLogin(string action)
        {
            // No action is reported as requiring login.
            return false;
        }

        public object SysConfig()
        {
            // Writes posted values straight into the shared SysManager settings. A field missing
            // from the form replaces the setting with whatever PostString returns for it, except
            // ExtractTopicCount, which falls back to 4. Assigning the three Allow…Domain strings
            // also rebuilds their split arrays through the setters.
            SysManager.Instance.Info.SiteName = HttpHandler.ToHtmlDecode(HttpHandler.PostString("SiteName", false));
            SysManager.Instance.Info.SiteTitle = HttpHandler.ToHtmlDecode(HttpHandler.PostString("SiteTitle", false));
            SysManager.Instance.Info.KeyWord = HttpHandler.ToHtmlDecode(HttpHandler.PostString("KeyWord", false));
            SysManager.Instance.Info.Description = HttpHandler.ToHtmlDecode(HttpHandler.PostString("Description", false));
            SysManager.Instance.Info.Url = HttpHandler.ToHtmlDecode(HttpHandler.PostString("Url", false));
            SysManager.Instance.Info.Domain = HttpHandler.ToHtmlDecode(HttpHandler.PostString("Domain", false));
            SysManager.Instance.Info.ExtractTopicCount = HttpHandler.PostInt("ExtractTopicCount", 4);
            SysManager.Instance.Info.AllowImageSrcDomain = HttpHandler.ToHtmlDecode(HttpHandler.PostString("AllowImageSrcDomain", false));
            SysManager.Instance.Info.AllowHrefDomain = HttpHandler.ToHtmlDecode(HttpHandler.PostString("AllowHrefDomain", false));
            SysManager.Instance.Info.AllowEmbedDomain = HttpHandler.ToHtmlDecode(HttpHandler.PostString("AllowEmbedDomain", false));
            SysManager.Instance.Info.RPath = HttpHandler.ToHtmlDecode(HttpHandler.PostString("RPath", false));
            // Save on Info serializes that settings object to the path its own constructor
            // computed.
            SysManager.Instance.Info.Save();
            return this.RJson(1);
        }

        public object UpdateSQL()
        {
            string error = string.Empty;
            // The result maps to reply codes: long.MaxValue gives 2, any other positive version
            // gives 3 with that version, and zero or less gives 1 with the error text.
            long ver = UpdateSQLScript.UpdateSQL(ref error);
            if (ver == long.MaxValue)
            {
                return this.RJson(2);
            }
            if (ver > 0L)
            {
                return this.RJson(3, ver.ToString());
            }
            return this.RJson(1, error);
        }

        public object ImgList()
        {
            int pageID = HttpHandler.PostInt("pageid", 1);
            int pageCount = 0;
            // Page size 15 comes from Business; ImageInfo objects are returned without projection.
            List<ImageInfo> list = Business.GetImagesList(pageID, ref pageCount);
            return this.RJsonT(list, pageCount);
        }

        public object AddImg()
        {
            // name must be a key of the image map cache; otherwise null is returned without a
            // message.
            string name = HttpHandler.PostString("name", false);
            Dictionary<string, ImageObjectInfo> mapCache = ImageObject.GetMAPCache();
            if (!mapCache.ContainsKey(name))
            {
                return null;
            }
            // upimage is a path relative to ~/upload/ that points to a file uploaded earlier.
            string paths = HttpHandler.PostString("upimage", false);
            if (string.IsNullOrWhiteSpace(paths))
            {
                return this.RJson("请上传图片");
            }
            string uploadRoot = FileTools.GetMapPath("~/upload/");
            string path = uploadRoot + paths;
            // IsInsideFolder rejects a path that resolves outside the upload root, for example
            // through ".." segments, before the existence check.
            if (!IsInsideFolder(uploadRoot, path) || !File.Exists(path))
            {
                return this.RJson("图片文件不存在：" + paths);
            }
            ImageObjectInfo info = mapCache[name];
            // For any cut type other than Cut_None, the upload is replaced by a thumbnail at a new
            // path and the original is deleted. With Cut_None, the uploaded file and its posted
            // path are recorded as they are.
            if (info.Type != CutImageType.Cut_None)
            {
                string ext = Path.GetExtension(path);
                // The new relative path is a two-digit year, then unpadded month and day folders,
                // then a 16-character GUID name that keeps the source extension, in the form
                // yy/M/d/name.ext.
                paths = DateTime.Now.ToString("yy") + "/" + DateTime.Now.Month + "/" + DateTime.Now.Day + "/" + Utils.GetGuid(16) + ext;
                string thumbnailPath = FileTools.GetMapPath("~/upload/") + paths;
                FileTools.CreateDirectory(thumbnailPath);
                try
                {
                    // Cut is the fallback for any type not listed below.
                    ImageTools.ThumbnailStyle style = ImageTools.ThumbnailStyle.Cut;
                    switch (info.Type)
                    {
                        case CutImageType.Cut_H:
                            style = ImageTools.ThumbnailStyle.H;
                            break;

                        case CutImageType.Cut_W:
                            style = ImageTools.ThumbnailStyle.W;
                            break;

                        case CutImageType.Cut_WH:
                            style = ImageTools.ThumbnailStyle.HW;
                            break;
                    }
                    ImageTools.CreateThumbnail(path, thumbnailPath, info.Width, info.Height, style);
                    // Runs only after CreateThumbnail returns; if that throws, the original file
                    // is kept and the exception message is returned.
                    File.Delete(path);
                }
                catch (Exception exception)
                {
                    return this.RJson(exception.Message);
                }
            }

            // GUID, name, cut type and size come from the map entry, so each map entry has at most
            // one image record.
            ImageInfo image = new ImageInfo();
            image.GUID = info.Guid;
            image.Name = info.Name;
            image.CutType = info.Type;
            image.Width = info.Width;
            image.Path = paths;
            image.Height = info.Height;
            // desc is HTML-encoded before storage, whereas the user fields above are HTML-decoded.
            image.Desc = HttpHandler.ToHtmlEncode(HttpHandler.PostString("desc", false));
            bool saved = false;
            // An existing record with this GUID is updated, so both add and edit end here.
            if (Business.GetImageInfo(image.GUID) == null)
            {
                saved = Business.AddImage(image);
            }
            else
            {
                saved = Business.UpdateImage(image);
            }
            if (saved)
            {
                return this.RJson(1);
            }
            return "添加/编辑图片失败！";
        }


        public object DeleteImages()
        {
            string ids = HttpHandler.PostString("id", false);
            // Same ids rule as Status and Delete.
            if (!Regexs.IsMatch(ids, Regexs.IDS, false))
            {
                return null;
            }
            if (Business.DeleteImages(ids))
            {
                return this.RJson(1);
            }
            return this.RJson("删除图片失败");
        }


        /// <summary>
        /// Resolves both paths to absolute form and checks that the target starts with the root,
        /// ignoring case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            try
            {
                string root = Path.GetFullPath(baseFolder);
                // The trailing separator stops a sibling such as "upload2" from passing as a
                // prefix of "upload".
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                {
                    root += Path.DirectorySeparatorChar;
                }
                string full = Path.GetFullPath(path);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any exception from GetFullPath, for example on a malformed path, counts as
                // outside.
                return false;
            }
        }

        public object ClearCache()
        {
            // Empties the whole NetCache, not only image or user entries.
            NetCache.Instance.Clear();
            return this.RJson(1);
        }

    }
}
