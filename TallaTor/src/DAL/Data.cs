/*
 * Reads and writes SQL Server tables through the base class helpers ExecuteScalar,
 * ExecuteNonQuery, ExecuteDataTable and PageList. It covers three areas: per-visitor view
 * counting, a one-value version table used alongside raw SQL execution, and image records. Query
 * results become entity lists through the ToList extension methods at the end, which map columns
 * by name. Values reach the SQL in one of two ways: as typed parameters from MakeInParam, or,
 * where the text is built by concatenation, as numbers or as a bracket-escaped table name.
 * GETDATE, DATEADD and bracket quoting tie the SQL text to SQL Server.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using System.Data.Common;
using System.Framework;
using System.Framework.Converter;
using TallaTor.Entity;

namespace TallaTor.DAL
{
    /// <summary>
    /// Data-access methods for counters, the version table and the image table. Each method builds
    /// its SQL text and hands it, with its parameters, to the base class helpers; the class
    /// declares no fields of its own.
    /// </summary>
    internal class Data : DataBase
    {
        /// <summary>
        /// 是否存在统计
        /// </summary>
        public bool IsExistsUpdateCount(string name, int id, string ip)
        {
            // Counts rows for this ID, name and IP added within the last day.
            // DATEADD(D,-1,GETDATE()) is the server clock minus 24 hours, so a row written 25
            // hours ago no longer counts and the method returns false again.
            string cmdText = "SELECT COUNT(*) FROM XY_Count WHERE ID = @ID AND TName = @Name AND IP = @IP AND AddTime > DATEADD(D,-1,GETDATE()) ";

            // ToInt turns the scalar COUNT into an int, and any value above zero means a recent
            // matching row exists.
            return ExecuteScalar(CommandType.Text, cmdText,
                MakeInParam("@ID", DbType.Int32, id),
                MakeInParam("@Name", DbType.String, 50, name),
                MakeInParam("@IP", DbType.String, 20, ip)).ToInt() > 0;
        }

        /// <summary>
        /// 更新统计
        /// </summary>
        public void UpdateExistsCount(string name, int id, string ip)
        {
            // Only ID, TName and IP are written. For the one-day window in IsExistsUpdateCount to
            // see this row, AddTime has to be filled by the table itself.
            string cmdText = "INSERT XY_Count (ID,TName,IP) VALUES(@ID,@Name,@IP)";

            ExecuteNonQuery(CommandType.Text, cmdText,
                MakeInParam("@ID", DbType.Int32, id),
                MakeInParam("@Name", DbType.String, 50, name),
                MakeInParam("@IP", DbType.String, 20, ip));
        }

        /// <summary>
        /// 更新计数
        /// </summary>
        public void UpdateCount(string name, int id)
        {
            // A table name cannot be a parameter, so it goes inside square brackets with each ']'
            // doubled; a name such as a]b stays the single identifier [a]]b]. Because id is an
            // int, formatting it adds only digits, and ISNULL lets a NULL count start from 0, so
            // it becomes 1.
            string cmdText = string.Format("UPDATE [{0}] set count = ISNULL(count,0) + 1 WHERE ID = {1}", (name ?? string.Empty).Replace("]", "]]"), id);

            ExecuteNonQuery(CommandType.Text, cmdText);
        }

        #region SQL同步

        /// <summary>
        /// 得到 版本号
        /// </summary>
        public long GetSQLVersion()
        {
            string cmdText = "SELECT TOP 1 value FROM XY_Version";
            // ExecuteScalar yields null when XY_Version has no rows, and -1 is handed to ToLong
            // alongside that scalar. A table seeded by InsertSQLVersion reads as 0.
            return ExecuteScalar(CommandType.Text, cmdText).ToLong(-1);
        }

        /// <summary>
        /// Seeds XY_Version with one row whose value is 0. UpdateVersion has no WHERE clause and
        /// reports success only when some row changed, so it returns false until this row exists.
        /// </summary>
        public void InsertSQLVersion()
        {
            string cmdText = "INSERT XY_Version(value) VALUES(0)";
            ExecuteNonQuery(CommandType.Text, cmdText);
        }

        /// <summary>
        /// 更新版本号
        /// </summary>
        public bool UpdateVersion(long ver)
        {
            // The long is appended as digits; for example, ver 5 gives UPDATE XY_Version SET value
            // = 5. With no WHERE clause, every row takes the new value.
            string cmdText = "UPDATE XY_Version SET value = " + ver;
            return ExecuteNonQuery(CommandType.Text, cmdText) > 0;
        }

        /// <summary>
        /// 执行SQL
        /// </summary>
        public bool ExecSQL(string sql)
        {
            // Runs whatever SQL text the caller passes. Any exception is caught and turned into
            // false, so callers learn success or failure but not the error.
            try
            {
                ExecuteNonQuery(CommandType.Text, sql);
                return true;
            }
            catch { return false; }
        }
        #endregion

        #region 图片管理
        /// <summary>
        /// 得到物品Model
        /// </summary>
        public ImageInfo GetImageInfo(int id)
        {
            // Since id is an int, concatenation adds only digits. FirstDefault is then applied to
            // the mapped list of matching rows.
            string cmdText = "SELECT * FROM XY_Images WHERE ID = " + id;

            return ExecuteDataTable(CommandType.Text, cmdText).ToImages().FirstDefault();
        }

        /// <summary>
        /// 删除图片
        /// </summary>
        public bool DeleteImages(string ids)
        {
            // Splits the comma list, trims each piece and keeps only the pieces that parse as
            // long, then rejoins them. For example, ' 3, x ,7' becomes '3,7', so only signed
            // digits reach the IN list.
            string safeIds = string.Join(",", (ids ?? string.Empty).Split(',')
                .Select(s => s.Trim())
                .Where(s => { long n; return long.TryParse(s, out n); }));
            // If no valid ID remains, IN () would be invalid SQL, so the method returns false
            // without touching the database.
            if (safeIds.Length == 0)
            {
                return false;
            }

            string cmdText = "DELETE FROM XY_Images WHERE ID IN (" + safeIds + ")";

            // True when at least one listed ID matched a row.
            return ExecuteNonQuery(CommandType.Text, cmdText) > 0;
        }

        /// <summary>
        /// 得到图片
        /// </summary>
        public ImageInfo GetImageInfo(string guid)
        {
            string cmdText = "SELECT * FROM XY_Images WHERE GUID = @GUID";

            return ExecuteDataTable(CommandType.Text, cmdText, MakeInParam("@GUID", DbType.String, 33, guid)).ToImages().FirstDefault();
        }

        /// <summary>
        /// 得到图片列表
        /// </summary>
        public List<ImageInfo> GetImagesList(int pageID, int pageSize, ref int pageCount)
        {
            // No filter text is given to PageList. pageCount is passed by ref straight through
            // from the caller.
            DataTable dt = PageList("XY_Images", pageID, pageSize, "", null, ref pageCount);

            return dt.ToImages();
        }

        public bool AddImage(ImageInfo info)
        {
            // Sizes 33, 50 and 60 set the declared lengths for GUID, for Name and Desc, and for
            // Path. UpdateImage builds the same parameter set.
            DbParameter[] param = new DbParameter[]{
                 MakeInParam("@GUID", DbType.String, 33, info.GUID),
                 MakeInParam("@Name",DbType.String,50,info.Name),
                 MakeInParam("@Path",DbType.String,60,info.Path),
                 MakeInParam("@Desc",DbType.String,50,info.Desc),
                 MakeInParam("@CutType",DbType.Int32,info.CutType),
                 MakeInParam("@Width",DbType.Int32,info.Width),
                 MakeInParam("@Height",DbType.Int32,info.Height)
            };
            // Desc is a SQL keyword, so it needs brackets in the column list. ID is not supplied
            // here, so it comes from the table.
            string cmdText = "INSERT INTO [XY_Images](GUID,Name,[Desc],CutType,Width,Height,[Path])" +
                "VALUES(@GUID,@Name,@Desc,@CutType,@Width,@Height,@Path)";

            return ExecuteNonQuery(CommandType.Text, cmdText, param) > 0;
        }

        /// <summary>
        /// 更新图库
        /// </summary>
        public bool UpdateImage(ImageInfo info)
        {
            DbParameter[] param = new DbParameter[]{
                 MakeInParam("@GUID", DbType.String, 33, info.GUID),
                 MakeInParam("@Name",DbType.String,50,info.Name),
                 MakeInParam("@Path",DbType.String,60,info.Path),
                 MakeInParam("@Desc",DbType.String,50,info.Desc),
                 MakeInParam("@CutType",DbType.Int32,info.CutType),
                 MakeInParam("@Width",DbType.Int32,info.Width),
                 MakeInParam("@Height",DbType.Int32,info.Height)
            };
            // Rows are located by GUID rather than ID, so info.GUID must match an existing row;
            // false means no row had that GUID.
            string cmdText = "UPDATE [XY_Images] SET Name = @Name,[Desc] = @Desc,CutType = @CutType,Width = @Width,Height = @Height,[Path] = @Path where GUID = @GUID";

            return ExecuteNonQuery(CommandType.Text, cmdText, param) > 0;
        }
        #endregion
    }

    /// <summary>
    /// Extension methods that turn a DataTable into entity lists through DataTableChangeList. Each
    /// entity has one lambda that reads every row's columns by name.
    /// </summary>
    internal static class ToList
    {
        /// <summary>
        /// 管理员集合转换
        /// </summary>
        public static List<AdminUserInfo> ToAdminUser(this DataTable dt)
        {
            // Every listed column must exist in the table, because the DataRow indexer throws for
            // an unknown name. A DBNull text column becomes an empty string through ToString.
            return dt.DataTableChangeList<AdminUserInfo>(dr => new AdminUserInfo()
            {
                ID = dr["ID"].ToInt(),
                UserName = dr["UserName"].ToString(),
                PassWord = dr["PassWord"].ToString(),
                Sex = dr["Sex"].ToInt(),
                NickName = dr["NickName"].ToString(),
                Status = dr["Status"].ToInt(),
                AddTime = dr["AddTime"].ToDateTime(),
                Code = dr["Code"].ToString(),
                EMail = dr["EMail"].ToString(),
                LastTime = dr["LastTime"].ToDateTime(),
                Count = dr["Count"].ToInt(),
                LoginTime = dr["LoginTime"].ToDateTime(),
                LoginIp = dr["LoginIp"].ToString(),
            });
        }

        /// <summary>
        /// 图片集转换
        /// </summary>
        public static List<ImageInfo> ToImages(this DataTable dt)
        {
            // Numeric and enum columns pass 0 to ToInt and ToEnum. NULL text columns such as Desc
            // and Path read as empty strings, since DBNull.ToString returns an empty string.
            return dt.DataTableChangeList<ImageInfo>(
                dr => new ImageInfo()
                {
                    GUID = dr["GUID"].ToString(),
                    Name = dr["Name"].ToString(),
                    Desc = dr["Desc"].ToString(),
                    CutType = dr["CutType"].ToEnum<CutImageType>(0),
                    Width = dr["Width"].ToInt(0),
                    Height = dr["Height"].ToInt(0),
                    ID = dr["ID"].ToInt(0),
                    Path = dr["Path"].ToString()
                });
        }
    }
}
