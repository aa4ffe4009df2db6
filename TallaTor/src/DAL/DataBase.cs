/*
 * Adds SQL Server style paging on top of the DBBase helpers. One batch counts the matching rows
 * into an output parameter and selects one page of rows numbered with ROW_NUMBER. The short
 * overload pages with the default order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace TallaTor.DAL
{
    /// <summary>
    /// 独立数据访问库，然后做一个抽象，之后其他模块就可以通过这个库来访问数据库
    /// </summary>
    public class DataBase : DataConnection.DBBase
    {

        /// <summary>
        /// 分页
        /// </summary>
        /// <param name="tableName">表名字</param>
        /// <param name="orderbystr">排序</param>
        /// <param name="pageIndex">页数</param>
        /// <param name="pageSize">条数</param>
        /// <param name="where">条件</param>
        /// <param name="commandParameters">条件参数</param>
        /// <param name="count">总条数</param>
        /// <returns></returns>
        public DataTable PageList(string tableName, string orderbystr, int pageIndex, int pageSize, string where, List<DbParameter> commandParameters, ref int count)
        {
            StringBuilder strSql = new StringBuilder();
            if (string.IsNullOrWhiteSpace(orderbystr))
            {
                // With no order given, rows are ordered by ID DESC, so the table must have an ID
                // column.
                orderbystr = "ID DESC";
            }
            // Row bounds are 1-based and inclusive: pageIndex 3 with pageSize 10 gives rows 21 to
            // 30, and pageIndex 1 gives rows 1 to 10.
            int minRow = (pageIndex - 1) * pageSize + 1;
            int maxRow = minRow + pageSize - 1;

            // tableName and where are placed into the SQL text as given, so where carries its own
            // WHERE keyword and refers to parameters in commandParameters.
            strSql.AppendFormat(" SELECT @COUNT = COUNT(0) FROM {0}  {1} ", tableName, where);

            strSql.Append(" SELECT *  FROM ");
            strSql.AppendFormat("(SELECT ROW_NUMBER() OVER(ORDER BY {0}) AS NEWROW, * FROM {1} {2}) AS T WHERE NEWROW BETWEEN {3} AND {4}",
                orderbystr, tableName, where, minRow, maxRow);

            if (commandParameters == null)
            {
                commandParameters = new List<DbParameter>();
            }
            // The output parameter is appended last to the caller's list, or to a new list, which
            // is why the count is read from the final element after execution.
            commandParameters.Add(MakeOutParam("@COUNT", DbType.Int32));//输出总条数字段
            DataTable page = ExecuteDataset(CommandType.Text, strSql.ToString(), commandParameters.ToArray()).Tables[0];
            count = int.Parse(commandParameters[commandParameters.Count - 1].Value.ToString());
            return page;
        }

        /// <summary>
        /// 简单分页
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="where"></param>
        public DataTable PageList(string tableName, int pageIndex, int pageSize, string where, List<DbParameter> commandParameters, ref int count)
        {
            return PageList(tableName, "", pageIndex, pageSize, where, commandParameters, ref count);
        }

    }
}
