/*
 * Data access for the XY_AdminUser table, built on the DataBase base class. Each method runs one
 * SQL statement and either maps the rows through ToList.ToAdminUser or reports whether any row
 * changed. Text values go in as typed parameters, while the id lists for status and delete are
 * spliced into IN clauses only after matching Regexs.IDS. Login matches on the already hashed
 * password, and UpdateLoginState then records the count, times, GUID and IP for that user name.
 */
namespace TallaTor.DAL
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Framework;
    using System.Framework.Converter;
    using TallaTor.Entity;
   
    public class AdminUser : DataBase
    {
        /// <summary>
        /// AddTime comes from the application clock rather than the database, and Code is taken
        /// from info.Code. Returns true when at least one row was inserted.
        /// </summary>
        public bool Add(AdminUserInfo info)
        {
            string commandText = "INSERT INTO [XY_AdminUser](UserName,PassWord,Sex,NickName,AddTime,Code,EMail,Status)VALUES(@UserName,@PassWord,@Sex,@NickName,@AddTime,@Code,@EMail,@Status)";
            DbParameter[] commandParameters = new DbParameter[] { 
                base.MakeInParam("@UserName", DbType.String, 50, info.UserName), 
                base.MakeInParam("@PassWord", DbType.String, 32, info.PassWord),
                base.MakeInParam("@Sex", DbType.Int32, info.Sex),
                base.MakeInParam("@NickName", DbType.String, 50, info.NickName),
                base.MakeInParam("@Status", DbType.Int32, info.Status),
                base.MakeInParam("@AddTime", DbType.DateTime, DateTime.Now), 
                base.MakeInParam("@Code", DbType.String, 30, info.Code), 
                base.MakeInParam("@EMail", DbType.String, 60, info.EMail) };
            return (base.ExecuteNonQuery(CommandType.Text, commandText, commandParameters) > 0);
        }

        /// <summary>
        /// Leaves PassWord and UserName as stored; Business picks this update when the posted
        /// password is blank.
        /// </summary>
        public bool EditNoPassWord(AdminUserInfo info)
        {
            string commandText = "UPDATE [XY_AdminUser] SET Sex = @Sex,NickName = @NickName,Status = @Status,EMail = @EMail WHERE ID = @ID";
            DbParameter[] commandParameters = new DbParameter[] { 
                base.MakeInParam("@ID", DbType.Int32, info.ID),  
                base.MakeInParam("@Sex", DbType.Int32, info.Sex),
                base.MakeInParam("@NickName", DbType.String, 50, info.NickName), 
                base.MakeInParam("@Status", DbType.Int32, info.Status),
                base.MakeInParam("@EMail", DbType.String, 60, info.EMail) };
            return (base.ExecuteNonQuery(CommandType.Text, commandText, commandParameters) > 0);
        }

        /// <summary>
        /// Also replaces the password; UserName is not changed by either update.
        /// </summary>
        public bool Edit(AdminUserInfo info)
        {
            string commandText = "UPDATE [XY_AdminUser] SET Sex = @Sex,NickName = @NickName,Status = @Status,EMail = @EMail ,PassWord = @PassWord WHERE ID = @ID";
            DbParameter[] commandParameters = new DbParameter[] { 
                base.MakeInParam("@ID", DbType.Int32, info.ID), 
                base.MakeInParam("@PassWord", DbType.String, 32, info.PassWord),
                base.MakeInParam("@Sex", DbType.Int32, info.Sex), 
                base.MakeInParam("@NickName", DbType.String, 50, info.NickName), 
                base.MakeInParam("@Status", DbType.Int32, info.Status), 
                base.MakeInParam("@EMail", DbType.String, 60, info.EMail) };
            return (base.ExecuteNonQuery(CommandType.Text, commandText, commandParameters) > 0);
        }

        public AdminUserInfo GetInfo(int id)
        {
            // id is an int, so the concatenation adds only an optional minus sign and digits.
            // FirstDefault yields the first mapped row, or the default when there is none.
            string commandText = "SELECT * FROM XY_AdminUser WHERE ID = " + id;
            return ToList.ToAdminUser(base.ExecuteDataTable(CommandType.Text, commandText, new DbParameter[0])).FirstDefault<AdminUserInfo>();
        }

        public int GetCount()
        {
            // ToInt falls back to 0 when the scalar cannot be converted.
            return ConverterObjcet.ToInt(base.ExecuteScalar(CommandType.Text, "SELECT COUNT(*) FROM XY_AdminUser ", new DbParameter[0]), 0);
        }

        public bool UpdateStatus(string ids, int value)
        {
            // Checked again here because ids is placed into the SQL text; null, empty or
            // non-matching input returns false without running a query.
            if (string.IsNullOrEmpty(ids) || !Regexs.IsMatch(ids, Regexs.IDS, false))
            {
                return false;
            }
            // Writes the opposite of value: 0 sets Status to 1, and any other value, such as 1 or
            // 5, sets it to 0, which Business.Login treats as locked.
            string commandText = "UPDATE XY_AdminUser set [Status] = " + ((value == 0) ? 1 : 0) + " WHERE ID IN (" + ids + ")";
            return (base.ExecuteNonQuery(CommandType.Text, commandText) > 0);
        }

        public bool Delete(string ids)
        {
            // Same ids rule as UpdateStatus.
            if (string.IsNullOrEmpty(ids) || !Regexs.IsMatch(ids, Regexs.IDS, false))
            {
                return false;
            }
            string commandText = "DELETE FROM XY_AdminUser WHERE ID IN (" + ids + ")";
            return (base.ExecuteNonQuery(CommandType.Text, commandText) > 0);
        }

        public bool Exists(string userName)
        {
            string commandText = "SELECT COUNT(*) FROM [XY_AdminUser] WHERE UserName = @UserName";
            DbParameter[] commandParameters = new DbParameter[] { base.MakeInParam("@UserName", DbType.String, 50, userName) };
            // Any positive count means the name is taken.
            return (ConverterObjcet.ToInt(base.ExecuteScalar(CommandType.Text, commandText, commandParameters), 0) > 0);
        }

        public List<AdminUserInfo> GetList(int pageID, int pageSize, ref int pageCount)
        {
            // No filter: an empty condition and null parameters select all rows, and PageList
            // fills pageCount.
            DataTable dt = base.PageList("XY_AdminUser", pageID, pageSize, "", null, ref pageCount);
            return ToList.ToAdminUser(dt);
        }

        public AdminUserInfo Login(string userName, string passWord)
        {
            // Both the name and the hashed password must match; callers hash before calling.
            string commandText = "SELECT * FROM XY_AdminUser WHERE UserName = @UserName AND PassWord = @PassWord";
            DbParameter[] commandParameters = new DbParameter[] { base.MakeInParam("@UserName", DbType.String, 50, userName), base.MakeInParam("@PassWord", DbType.String, 32, passWord) };
            return ToList.ToAdminUser(base.ExecuteDataTable(CommandType.Text, commandText, commandParameters)).FirstDefault<AdminUserInfo>();
        }

        public bool UpdateLoginState(string userName, string guid, string ip)
        {
            // Within one UPDATE the right-hand sides see the row's prior values, so LastTime
            // receives the previous LoginTime before LoginTime becomes the database's current
            // time. A NULL Count is treated as 0, so the first login stores 1.
            string commandText = "UPDATE XY_AdminUser SET [Count] = ISNULL([Count],0) + 1 , LastTime = LoginTime,LoginTime = GetDate(),Code = @Guid,LoginIp = @LoginIp WHERE UserName = @UserName";
            DbParameter[] commandParameters = new DbParameter[] { base.MakeInParam("@Guid", DbType.String, 32, guid), base.MakeInParam("@UserName", DbType.String, 50, userName), base.MakeInParam("@LoginIp", DbType.String, 20, ip) };
            return (base.ExecuteNonQuery(CommandType.Text, commandText, commandParameters) > 0);
        }

    }
}
