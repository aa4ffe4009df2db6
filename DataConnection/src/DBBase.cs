/*
 * Base for data-access classes. At construction, each instance fetches a DBHelper from DBConfig by
 * class name, then forwards queries, commands and parameter creation to it. Instances mapped to
 * the same connection share one helper object, which is why ChangeDBHelperConnection copies it
 * before changing it. Calls without a transaction open and close their own connection inside
 * DBHelper, except ExecuteReader, whose connection stays open until the reader is closed.
 * Transactional calls run on the transaction's connection, which ExecuteTran opens, commits or
 * rolls back, and closes.
 */
using System;
using System.Data.Common;
using System.Data;
namespace DataConnection
{
    public class DBBase
    {
        private string _className;

        /// <summary>
        /// 数据库帮助类
        /// </summary>
        internal DBHelper DBHELPER;

        /// <summary>
        /// 类名
        /// </summary>
        protected virtual string ClassName
        {
            get
            {
                // Unless ToString is overridden, it returns the full type name. For example, a
                // derived class MyApp.UserBLL resolves to "MyApp.UserBLL", which is the value
                // matched against classconn classname entries.
                if (String.IsNullOrWhiteSpace(_className))
                {
                    return this.ToString();
                }
                return _className;
            }
        }
        /// <summary>
        /// 默认构造，使用当前类名
        /// </summary>
        public DBBase():this(null) { }

        /// <summary>
        ///  获取sql类型
        /// </summary>
        public string GetSqlTypeName
        {
            get
            {
                // Returns the provider key the helper was built with, such as "SqlServer" from the
                // dbType setting or a dbconn type attribute.
                return DBHELPER.DBPROVIDER.SqlName;
            }
        }


        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="className">类的全名称</param>
        public DBBase(string className)
        {
            // Stored before the lookup below because ClassName reads it. The lookup runs inside
            // the base constructor, so an override of ClassName in a derived class executes before
            // that class's own constructor body has run.
            _className = className;
            //获取对象数据库操作类
            DBHELPER = DBConfig.GetDBHelper(ClassName);
        }
       
        /// <summary>
        /// 配置链接
        /// </summary>
        /// <param name="connectionString"></param>
        [Obsolete("请使用 ChangeDBHelperConnection ")]
        public void SetConnectionString(string connectionString)
        {
            // Sets the string on the object DBConfig returned, which every DBBase mapped to the
            // same connection also holds, so the change reaches all of them.
            DBHELPER.ConnectionString = connectionString;
        }

        /// <summary>
        /// 配置链接
        /// </summary>
        /// <param name="connection"></param>
        protected void ChangeDBHelperConnection(string connection)
        {
            if (DBHELPER != null)
            {
                // Clone is a memberwise copy: the copy shares the DbProvider but has its own
                // connection string field, so the next line affects only this instance.
                DBHELPER = DBHELPER.Clone();
                DBHELPER.ConnectionString = connection;
            }
            else
            {
                throw new Exception("connectionStrings中没有配置数据库连接");
            }
        }

        #region  获取对应的Sql操作对象

        /// <summary>
        /// 获取数据库链接
        /// </summary>
        protected  string ConnectionString
        {
            get
            {
                return DBHELPER.ConnectionString;
            }
        }
        /// <summary>
        ///  获取数据库链接
        /// </summary>
        protected DbConnection GetDBConnection
        {
            get
            {
                // Each read creates and opens a new connection, which the caller then owns and
                // must close.
                return DBHELPER.DBConnection;
            }
        }

        /// <summary>
        /// 在数据库上下文中执行指定的方法，失败则回滚。
        /// </summary>
        /// <typeparam name="T">返回的类型</typeparam>
        /// <param name="callback">执行的回调</param>
        /// <param name="errorT">错误的返回值</param>
        /// <param name="errorCallback">错误的执行回调</param>
        /// <returns></returns>
        protected T ExecuteTran<T>(Func<DbTransaction, T> callback, T errorT, Action<Exception> errorCallback = null)
        {
            // The transaction is bound to this freshly opened connection. Callbacks should pass
            // tran to the transactional overloads so their commands run inside it.
            var conn = GetDBConnection;
            using (var tran = conn.BeginTransaction())
            {
                try
                {
                    // The result is returned only after Commit succeeds; if Commit throws, control
                    // goes to the catch just as for a failure in the callback.
                    T t = callback(tran);
                    tran.Commit();
                    return t;
                }
                catch (Exception ex)
                {
                    // With an errorCallback, the error is handed to it, the transaction is rolled
                    // back explicitly and errorT is returned. Without one, the exception is
                    // rethrown here, and the two steps below run only in the callback case.
                    if (errorCallback != null)
                        errorCallback(ex);
                    else
                        throw ex;
                    tran.Rollback();
                    return errorT;
                }
                finally
                {
                    // Runs on every path, including a successful return, so the connection opened
                    // above is closed before the using block disposes the transaction.
                    if (conn.State != ConnectionState.Closed)
                        conn.Close();
                }
            }
        }


        /// <summary>
        ///  执行SQL语句，返回执行的记录数
        /// </summary>
        /// <param name="commandText">SQL语句</param>
        /// <returns>执行的记录数</returns>
        protected  int ExecuteNonQuery(DbTransaction dbtransaction, CommandType commandType, string commandText)
        {
            // With a transaction, the command runs on transaction.Connection, and DBHelper leaves
            // that connection open for the caller.
            return DBHELPER.ExecuteNonQuery(dbtransaction, commandType, commandText, (DbParameter[])null);
        }

        /// <summary>
        ///  执行SQL语句，返回执行的记录数
        /// </summary>
        /// <param name="commandText">SQL语句</param>
        /// <param name="commandParameters">参数</param>
        /// <returns>执行的记录数</returns>
        protected  int ExecuteNonQuery(DbTransaction dbtransaction, CommandType commandType, string commandText, DbParameter[] commandParameters)
        {
            // A null array attaches no parameters. Any Input or InputOutput parameter whose Value
            // is null is sent as DBNull.
            return DBHELPER.ExecuteNonQuery(dbtransaction, commandType, commandText, commandParameters);
        }


        /// <summary>
        /// 使用提供的参数执行命令并返回结果集中的第一行第一列的值。
        /// </summary>
        /// <param name="commandText">要执行的T-SQL命令或存储过程名称</param>
        /// <param name="commandParameters">执行命令所需要的参数</param>
        /// <returns>执行命令后返回的第一行第一列的值</returns>
        protected  object ExecuteScalar(DbTransaction dbtransaction, CommandType commandType, string commandText, DbParameter[] commandParameters)
        {
            // dbtransaction must not be null, because DBHelper reads its Connection directly.
            return DBHELPER.ExecuteScalar(dbtransaction, commandType, commandText, commandParameters);
        }


        /// <summary>
        /// 返回DataSet
        /// </summary>
        /// <param name="commandType"></param>
        /// <param name="commandText"></param>
        /// <returns></returns>
        protected  DataSet ExecuteDataset(CommandType commandType, string commandText)
        {
            // Opens and closes its own connection. Throws ArgumentNullException when the helper's
            // connection string is empty.
            return DBHELPER.ExecuteDataset(commandType, commandText, (DbParameter[])null);
        }
        /// <summary>
        /// 返回DataSet
        /// </summary>
        /// <param name="commandType"></param>
        /// <param name="commandText"></param>
        /// <returns></returns>
        protected  DataSet ExecuteDataset(CommandType commandType, string commandText, DbParameter[] commandParameters)
        {
            return DBHELPER.ExecuteDataset(commandType, commandText, commandParameters);
        }

        /// <summary>
        /// 返回DataSet
        /// </summary>
        /// <param name="tran">事物</param>
        /// <param name="commandType"></param>
        /// <param name="commandText"></param>
        /// <returns></returns>
        protected  DataSet ExecuteDataset(DbTransaction tran, CommandType commandType, string commandText, DbParameter[] commandParameters = null)
        {
            // Throws ArgumentNullException when tran is null. The connection is left open for the
            // transaction's owner.
            return DBHELPER.ExecuteDataset(tran, commandType, commandText, commandParameters);
        }

        /// <summary>
        /// 返回DataTable
        /// </summary>
        /// <param name="tran">事物</param>
        /// <param name="commandType"></param>
        /// <param name="commandText"></param>
        /// <returns></returns>
        protected  DataTable ExecuteDataTable(DbTransaction tran, CommandType commandType, string commandText, DbParameter[] commandParameters = null)
        {
            DataSet ds = ExecuteDataset(tran, commandType, commandText, commandParameters);
            // Only the first result table is returned and later result sets are dropped. When
            // there are no tables, the result is null rather than an empty table, so callers must
            // check for null.
            if (ds != null && ds.Tables.Count > 0)
            {
                return ds.Tables[0];
            }
            return null;
        }

        /// <summary>
        /// 返回DataTable
        /// </summary>
        /// <param name="commandType"></param>
        /// <param name="commandText"></param>
        /// <returns></returns>
        protected  DataTable ExecuteDataTable(CommandType commandType, string commandText, params DbParameter[] commandParameters)
        {
            // A call that passes no parameters binds to the two-argument overload below, because
            // C# prefers a method applicable in its normal form over one applicable only in
            // expanded params form.
            DataSet ds = ExecuteDataset(commandType, commandText, commandParameters);
            if (ds != null && ds.Tables.Count > 0)
            {
                return ds.Tables[0];
            }
            return null;
        }

        /// <summary>
        /// 返回DataTable
        /// </summary>
        /// <param name="commandType"></param>
        /// <param name="commandText"></param>
        /// <returns></returns>
        protected  DataTable ExecuteDataTable(CommandType commandType, string commandText)
        {
            DataSet ds = ExecuteDataset(commandType, commandText, (DbParameter[])null);
            if (ds != null && ds.Tables.Count > 0)
            {
                return ds.Tables[0];
            }
            return null;
        }



        /// <summary>
        ///  执行SQL语句，返回执行的记录数
        /// </summary>
        /// <param name="commandText">SQL语句</param>
        /// <returns>执行的记录数</returns>
        protected  int ExecuteNonQuery(CommandType commandType, string commandText)
        {
            // Opens and closes its own connection for the single command.
            return DBHELPER.ExecuteNonQuery(commandType, commandText, (DbParameter[])null);
        }

        /// <summary>
        /// 执行sq，返回对应的值
        /// </summary>
        /// <param name="commandType">执行类型</param>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandParameters">参数</param>
        /// <param name="retSize">参数的第几个是返回的</param>
        /// <returns></returns>
        protected  int ExecuteReturn(CommandType commandType, string commandText, DbParameter[] commandParameters, int retSize = -1)
        {
            // retSize is the index of the parameter whose Value is returned after the command
            // runs; -1 means the last one. For example, with three parameters and the output last,
            // -1 becomes index 2.
            object value = DBHELPER.ExecuteReturn(commandType, commandText, commandParameters, retSize);
            // A null Value converts to 0, while DBNull or a non-numeric value makes
            // Convert.ToInt32 throw.
            return Convert.ToInt32(value);
        }

        /// <summary>
        ///  执行SQL语句，返回执行的记录数
        /// </summary>
        /// <param name="commandText">SQL语句</param>
        /// <param name="commandParameters">参数</param>
        /// <returns>执行的记录数</returns>
        protected  int ExecuteNonQuery(CommandType commandType, string commandText, params DbParameter[] commandParameters)
        {
            return DBHELPER.ExecuteNonQuery(commandType, commandText, commandParameters);
        }

        /// <summary>
        ///  获取dataread
        /// </summary>
        /// <param name="commandText">SQL语句</param>
        /// <returns>有一个数据记录集的dataread</returns>
        protected  DbDataReader ExecuteReader(CommandType commandType, string commandText)
        {
            // The reader is opened with CommandBehavior.CloseConnection, so its connection closes
            // only when the caller closes or disposes the reader.
            return DBHELPER.ExecuteReader(commandType, commandText, (DbParameter[])null);
        }

        /// <summary>
        /// 获取dataread
        /// </summary>
        /// <param name="commandText">SQL语句</param>
        /// <param name="commandParameters">参数</param>
        /// <returns>有一个数据记录集的dataread</returns>
        protected  DbDataReader ExecuteReader(CommandType commandType, string commandText, DbParameter[] commandParameters)
        {
            // If any parameter is not plain Input, the parameters stay attached to the command
            // instead of being cleared.
            return DBHELPER.ExecuteReader(commandType, commandText, commandParameters);
        }

        /// <summary>
        ///  执行查询，返回查询结果集中的第一行第一列的值
        /// </summary>
        /// <param name="commandText">SQL语句</param>
        /// <param name="commandParameters">参数</param>
        /// <returns>查询结果集中的第一行第一列的值</returns>
        protected  object ExecuteScalar(CommandType commandType, string commandText, params DbParameter[] commandParameters)
        {
            // Opens and closes its own connection. Per ADO.NET, the result is null when no row
            // comes back and DBNull when the first cell is empty.
            return DBHELPER.ExecuteScalar(commandType, commandText, commandParameters);
        }

        /// <summary>
        ///  执行查询，返回查询结果集中的第一行第一列的值
        /// </summary>
        /// <param name="commandText">SQL语句</param>
        /// <returns>查询结果集中的第一行第一列的值</returns>
        protected  object ExecuteScalar(CommandType commandType, string commandText)
        {
            return DBHELPER.ExecuteScalar(commandType, commandText);
        }
        #endregion
        #region  创建对应的参数


        protected  DbParameter MakeInParam(string ParamName, DbType DbType, int Size, Object Value)
        {
            return MakeParam(ParamName, DbType, Size, ParameterDirection.Input, Value);
        }

        protected  DbParameter MakeInParam(string ParamName, DbType DbType, Object Value)
        {
            // Passes Size 0, which MakeParam treats as "leave the provider's default size".
            return MakeParam(ParamName, DbType, 0, ParameterDirection.Input, Value);
        }

        protected  DbParameter MakeInputOutPutParam(string ParamName, DbType DbType, int Size, Object Value)
        {
            return MakeParam(ParamName, DbType, Size, ParameterDirection.InputOutput, Value);
        }
        protected  DbParameter MakeInputOutPutParam(string ParamName, DbType DbType, Object Value)
        {
            return MakeParam(ParamName, DbType, 0, ParameterDirection.InputOutput, Value);
        }
        protected  DbParameter MakeOutParam(string ParamName, DbType DbType, int Size)
        {
            return MakeParam(ParamName, DbType, Size, ParameterDirection.Output, null);
        }
        protected  DbParameter MakeOutParam(string ParamName, DbType DbType)
        {
            return MakeParam(ParamName, DbType, 0, ParameterDirection.Output, null);
        }


        /// <summary>
        /// 创建返回值参数
        /// </summary>
        /// <param name="ParamName">在存储过程中定义的参数变量名</param>
        /// <param name="DbType"></param>
        /// <returns></returns>
        protected  DbParameter MakeRetParam(string ParamName, DbType DbType)
        {
            // A ReturnValue parameter receives the stored procedure's return code. Read it through
            // ExecuteReturn with that parameter's index.
            return MakeParam(ParamName, DbType, 0, ParameterDirection.ReturnValue, null);
        }

        protected  DbParameter MakeRetParam(string ParamName, DbType DbType, int Size)
        {
            return MakeParam(ParamName, DbType, Size, ParameterDirection.ReturnValue, null);
        }
        //通用
        private  DbParameter MakeParam(string ParamName, DbType DbType, Int32 Size, ParameterDirection Direction, Object Value)
        {
            DbParameter dbParameter = GetDbParameter;
            dbParameter.ParameterName = ParamName;
            dbParameter.DbType = DbType;
            // Only a positive Size is applied; 0, as passed by the overloads without a size,
            // leaves the default.
            if (Size > 0)
            {
                dbParameter.Size = Size;
            }
            dbParameter.Direction = Direction;
            // An Output parameter with a null value keeps the new parameter's default Value. Every
            // other direction is assigned even when null, and AttachParameters later turns null
            // into DBNull for Input and InputOutput.
            if (!(Direction == ParameterDirection.Output && Value == null))
                dbParameter.Value = Value;
            return dbParameter;
        }

        protected  DbParameter GetDbParameter
        {
            get
            {
                // Each read creates a new parameter from the provider factory, so parameter types
                // match the configured database. DbProvider resolves the factory on first use and
                // throws if the type name is unknown.
                return DBHELPER.DBPROVIDER.Factory.CreateParameter();
            }
        }
        #endregion

    }
}
