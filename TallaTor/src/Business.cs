/*
 * Static layer between the controllers and the data classes. A static constructor creates one
 * TallaTor.DAL.Data and one TallaTor.DAL.AdminUser, and every method forwards to one of them. The
 * few rules added here are the duplicate-name check, the lock check at login, the once-per-IP
 * counter and a fixed page size of 15.
 */
namespace TallaTor
{
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Framework;
    using System.Framework.Http;
    using TallaTor.Entity;

    public static class Business
    {
        /// <summary>
        /// Both DAL objects are created once and shared by all callers for the life of the type.
        /// </summary>
        private static TallaTor.DAL.Data mData;
        private static TallaTor.DAL.AdminUser mAUser;

        static Business()
        {
            mData = new TallaTor.DAL.Data();
            mAUser = new TallaTor.DAL.AdminUser();
        }

        /// <summary>
        /// Increments a row's counter only once per IP. If the table/id/ip combination is not yet
        /// recorded, the counter is bumped and then the combination is recorded, so repeat calls
        /// from the same IP leave the count unchanged.
        /// </summary>
        public static void SetCount(string table, int id, string ip)
        {
            if (!mData.IsExistsUpdateCount(table, id, ip))
            {
                mData.UpdateCount(table, id);
                mData.UpdateExistsCount(table, id, ip);
            }
        }

        /// <summary>
        /// Returns -1 when the user name is taken, 0 when the insert changes no row, and 1 on
        /// success; the existence check and the insert are separate statements.
        /// </summary>
        public static int AddAdminUser(AdminUserInfo info)
        {
            if (mAUser.Exists(info.UserName))
            {
                return -1;
            }
            if (!mAUser.Add(info))
            {
                return 0;
            }
            return 1;
        }

        public static List<AdminUserInfo> GetAdminUserList(int pageID, ref int pageCount)
        {
            return mAUser.GetList(pageID, 15, ref pageCount);
        }

        public static bool EditAdminUser(AdminUserInfo info)
        {
            // A blank PassWord selects the update that leaves the stored password as it is.
            if (string.IsNullOrWhiteSpace(info.PassWord))
            {
                return mAUser.EditNoPassWord(info);
            }
            return mAUser.Edit(info);
        }

        public static AdminUserInfo GetAdminUserInfo(int id)
        {
            return mAUser.GetInfo(id);
        }

        public static bool UpdateAdminUserStatus(string ids, int value)
        {
            return mAUser.UpdateStatus(ids, value);
        }

        public static bool DeleteAdminUser(string ids)
        {
            return mAUser.Delete(ids);
        }

        /// <summary>
        /// A credentials match with Status 0 counts as locked: status becomes -1, null is returned,
        /// and the login count, times, GUID and IP are not updated. In every other case the
        /// caller's status is left unchanged.
        /// </summary>
        public static AdminUserInfo Login(string userName, string passWord, string guid, ref int status)
        {
            AdminUserInfo user = mAUser.Login(userName, passWord);
            if (user == null)
            {
                return null;
            }
            if (user.Status == 0)
            {
                status = -1;
                return null;
            }
            mAUser.UpdateLoginState(userName, guid, HttpHandler.GetIP());
            return user;
        }

        public static int GetAdminUserCount()
        {
            return mAUser.GetCount();
        }

        public static long GetSQLVersion()
        {
            return mData.GetSQLVersion();
        }

        public static void InsertSQLVersion()
        {
            mData.InsertSQLVersion();
        }

        public static bool UpdateVersion(long ver)
        {
            return mData.UpdateVersion(ver);
        }

        public static bool ExecSQL(string sql)
        {
            return mData.ExecSQL(sql);
        }

        public static bool DeleteImages(string ids)
        {
            return mData.DeleteImages(ids);
        }

        public static ImageInfo GetImageInfo(string guid)
        {
            return mData.GetImageInfo(guid);
        }

        /// <summary>
        /// Lookup by numeric id; the overload above looks up by GUID.
        /// </summary>
        public static ImageInfo GetImageInfo(int id)
        {
            return mData.GetImageInfo(id);
        }
       
        public static List<ImageInfo> GetImagesList(int pageID, ref int pageCount)
        {
            // Uses the same fixed page size of 15 as the admin user list.
            return mData.GetImagesList(pageID, 15, ref pageCount);
        }

        public static bool AddImage(ImageInfo info)
        {
            return mData.AddImage(info);
        }

        public static bool UpdateImage(ImageInfo info)
        {
            return mData.UpdateImage(info);
        }

    }
}
