using System;
using System.Data;
using System.Data.Common;

namespace DataConnection
{
    /// <summary>
    /// 数据库操作类，用来构造数据库操作
    /// </summary>
    internal class DBHelper
    {
        /// <summary>
        ///  数据库提供者
        /// </summary>
        public DbProvider DBPROVIDER;
        /// <summary>
        /// 构造函数：初始化数据库提供者
        /// </summary>
        /// <param name="sqlName">数据库提供者名称</param>
        public DBHelper(string sqlName)
        {
            // The engine name is only checked when the factory is first needed.
            this.DBPROVIDER = new DbProvider(sqlName);
        }

        /// <summary>
        /// 链接字符串
        /// </summary>
        private string m_connectionstring = "";

        /// <summary>
        /// 链接添加
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return m_connectionstring;
            }
            set
            {
                m_connectionstring = value;
            }
        }
        /// <summary>
        /// 新建数据库链接
        /// </summary>
        public DbConnection DBConnection
        {
            // Every read of this property opens a new connection.
            get
            {
                DbConnection conn = this.DBPROVIDER.Factory.CreateConnection();
                conn.ConnectionString = ConnectionString;
                conn.Open();
                return conn;
            }
        }



        /// <summary>
        /// 获取数据集 DataSet
        /// </summary>
        /// <param name="commandType">sql类型</param>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandParameters">参数列表</param>
        /// <returns></returns>
        public DataSet ExecuteDataset(CommandType commandType, string commandText, params DbParameter[] commandParameters)
        {
            // A blank connection string throws before any connection is created.
            if (ConnectionString == null || ConnectionString.Length == 0)
                throw new ArgumentNullException("ConnectionString");
            //创建一个数据库连接
            using (DbConnection connection = this.DBPROVIDER.Factory.CreateConnection())
            {
                connection.ConnectionString = ConnectionString;
                connection.Open();
                // The using block disposes the connection even though the inner call may already
                // have closed it.
                return ExecuteDataset(connection, commandType, commandText, commandParameters);
            }
        }



        /// <summary>
        /// 获取数据集 DataSet
        /// </summary>
        /// <param name="commandType">sql类型</param>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandParameters">参数列表</param>
        /// <returns></returns>
        public DataSet ExecuteDataset(DbTransaction transaction, CommandType commandType, string commandText, DbParameter[] commandParameters = null)
        {
            if (transaction == null) throw new ArgumentNullException("transaction");

            return ExecuteDataset(transaction.Connection, commandType, commandText, commandParameters, transaction);

        }


        /// <summary>
        /// 获取DataSet
        /// </summary>
        /// <param name="connection">数据库链接</param>
        /// <param name="commandType">sql类型</param>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandParameters">参数</param>
        /// <param name="transaction">事物</param>
        /// <returns></returns>
        private DataSet ExecuteDataset(DbConnection connection, CommandType commandType, string commandText, DbParameter[] commandParameters, DbTransaction transaction = null)
        {
            if (connection == null) throw new ArgumentNullException("connection");

            // Create a command and prepare it for execution
            DbCommand cmd = this.DBPROVIDER.Factory.CreateCommand();

            // Only true when PrepareCommand opened the connection itself.
            bool mustCloseConnection = false;
            PrepareCommand(cmd, connection, transaction, commandType, commandText, commandParameters, out mustCloseConnection);

            // Create the DataAdapter & DataSet
            using (DbDataAdapter da = this.DBPROVIDER.Factory.CreateDataAdapter())
            {
                da.SelectCommand = cmd;
                DataSet ds = new DataSet();
                // Fill the DataSet using default values for DataTable names, etc.
                da.Fill(ds);
                // Detach the SqlParameters from the command object, so they can be used again.			
                cmd.Parameters.Clear();

                if (mustCloseConnection)
                    connection.Close();

                // Return the dataset
                return ds;
            }

        }

        /// <summary>
        /// 执行命令, 返回的是命令执行后影响的记录数
        /// </summary>
        /// <param name="commandType">执行的sql类型</param>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandParameters">参数</param>
        /// <returns></returns>
        public int ExecuteNonQuery(CommandType commandType, string commandText, DbParameter[] commandParameters = null)
        {
            //创建一个数据库连接
            using (DbConnection connection = this.DBPROVIDER.Factory.CreateConnection())
            {
                connection.ConnectionString = ConnectionString;
                connection.Open();
                return ExecuteNonQuery(connection, commandType, commandText, commandParameters);
            }
        }

        /// <summary>
        /// 执行命令, 返回的是命令执行后影响的记录数
        /// </summary>
        /// <param name="commandType">执行的sql类型</param>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandParameters">参数</param>
        /// <returns></returns>
        public int ExecuteNonQuery(DbTransaction transaction, CommandType commandType, string commandText, DbParameter[] commandParameters = null)
        {
            if (transaction == null) throw new ArgumentNullException("transaction");
            return ExecuteNonQuery(transaction.Connection, commandType, commandText, commandParameters, transaction);

        }

        /// <summary>
        /// 执行命令, 返回的是命令执行后影响的记录数
        /// </summary> 
        /// <param name="connection">数据库链接</param>
        /// <param name="commandType">执行的sql类型</param>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandParameters">参数</param>
        /// <param name="transaction">事物</param>
        /// <returns></returns>
        private int ExecuteNonQuery(DbConnection connection, CommandType commandType, string commandText, DbParameter[] commandParameters, DbTransaction transaction = null)
        {
            if (connection == null) throw new ArgumentNullException("connection");

            // Create a command and prepare it for execution
            DbCommand cmd = this.DBPROVIDER.Factory.CreateCommand();
            bool mustCloseConnection = false;
            PrepareCommand(cmd, connection, transaction, commandType, commandText, commandParameters, out mustCloseConnection);

            // Finally, execute the command
            int retval = cmd.ExecuteNonQuery();

            // Detach the SqlParameters from the command object, so they can be used again.
            cmd.Parameters.Clear();
            // A connection inside a transaction is never closed here, since that would end the
            // transaction.
            if (mustCloseConnection && transaction==null)
                connection.Close();
            return retval;
        }

        /// <summary>
        ///  执行一个sql语句获的返回执  参数中对应的值
        /// </summary>
        /// <param name="commandType">sql字符类型</param>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandParameters">参数</param>
        /// <param name="retSize">参数返回的位置，默认是最后一个参数</param>
        /// <returns></returns>
        public object ExecuteReturn(CommandType commandType, string commandText, DbParameter[] commandParameters, int retSize = -1)
        {
            // -1 means the last parameter, e.g. three parameters read index 2; an empty or null
            // array throws.
            if (retSize == -1)
            {
                retSize = commandParameters.Length - 1;
            }
            // Output values are only filled in after the command runs, so the read must come
            // after.
            ExecuteNonQuery(commandType, commandText, commandParameters);
            return commandParameters[retSize].Value;
        }

        /// <summary>
        ///  执行一个sql语句获的返回执  参数中对应的值
        /// </summary>
        /// <param name="commandType">sql字符类型</param>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandParameters">参数</param>
        /// <param name="retSize">参数返回的位置，默认是最后一个参数</param>
        /// <returns></returns>
        public object ExecuteReturn(DbTransaction transaction, CommandType commandType, string commandText, DbParameter[] commandParameters, int retSize = -1)
        {
            if (retSize == -1)
            {
                retSize = commandParameters.Length - 1;
            }
            ExecuteNonQuery(transaction, commandType, commandText, commandParameters);
            return commandParameters[retSize].Value;
        }


        /// <summary>
        /// 执行一个 DbDataReader
        /// </summary>
        /// <param name="commandType">类型</param>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandParameters">参数</param>
        /// <returns></returns>
        public DbDataReader ExecuteReader(CommandType commandType, string commandText, params DbParameter[] commandParameters)
        {
            // The connection is handed to the reader; on failure it is closed here and the
            // exception rethrown.
            if (ConnectionString == null || ConnectionString.Length == 0)
                throw new ArgumentNullException("ConnectionString");
            //创建一个数据库连接
            DbConnection connection = null;
            try
            {
                connection = this.DBPROVIDER.Factory.CreateConnection();
                connection.ConnectionString = ConnectionString;
                connection.Open();
                // Internal ownership makes the reader close the connection when the caller
                // disposes it.
                return ExecuteReader(connection, null, commandType, commandText, commandParameters, DbConnectionOwnership.Internal);
            }
            catch
            {
                //关闭连接,抛出异常
                if (connection != null) connection.Close();
                throw;
            }

        }

        /// <summary>
        /// 执行一个 DbDataReader
        /// </summary>
        /// <param name="commandType">类型</param>
        /// <param name="commandText">sql语句</param>
        /// <returns></returns>
        public DbDataReader ExecuteReader(CommandType commandType, string commandText)
        {
            return ExecuteReader(commandType, commandText, (DbParameter[])null);
        }


        /// <summary>
        /// 执行一个 object结果
        /// </summary>
        /// <param name="commandType">类型</param>
        /// <param name="commandText">sql语句</param>
        /// <returns></returns>
        public object ExecuteScalar(CommandType commandType, string commandText)
        {
            return ExecuteScalar(commandType, commandText, (DbParameter[])null);
        }

        /// <summary>
        /// 执行一个 object结果
        /// </summary>
        /// <param name="commandType">执行的sql类型</param>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandParameters">参数</param>
        /// <returns></returns>
        public object ExecuteScalar(CommandType commandType, string commandText, params DbParameter[] commandParameters)
        {
            if (ConnectionString == null || ConnectionString.Length == 0)
                throw new ArgumentNullException("ConnectionString");
            //创建一个数据库连接
            using (DbConnection connection = this.DBPROVIDER.Factory.CreateConnection())
            {
                connection.ConnectionString = ConnectionString;
                connection.Open();
                return ExecuteScalar(connection, commandType, commandText, commandParameters, null);
            }

        }

        /// <summary>
        /// 执行一个 object结果
        /// </summary>
        /// <param name="commandType">执行的sql类型</param>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandParameters">参数</param>
        /// <returns></returns>
        public object ExecuteScalar(DbTransaction dbtransaction, CommandType commandType, string commandText, params DbParameter[] commandParameters)
        {
            // A null transaction throws when its Connection is read.
            return ExecuteScalar(dbtransaction.Connection, commandType, commandText, commandParameters, dbtransaction);
        }


        /// <summary>
        /// 执行一个 object结果
        /// </summary>
        /// <param name="commandType">执行的sql类型</param>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandParameters">参数</param>
        /// <param name="transaction">事物</param>
        /// <returns></returns>
        public object ExecuteScalar(DbConnection connection, CommandType commandType, string commandText, DbParameter[] commandParameters, DbTransaction transaction)
        {
            if (connection == null) throw new ArgumentNullException("DbConnection");
            // Create a command and prepare it for execution
            DbCommand cmd = this.DBPROVIDER.Factory.CreateCommand();
            bool mustCloseConnection = false;
            PrepareCommand(cmd, connection, transaction, commandType, commandText, commandParameters, out mustCloseConnection);
            // Execute the command & return the results
            object retval = cmd.ExecuteScalar();

            // Detach the SqlParameters from the command object, so they can be used again.
            cmd.Parameters.Clear();

            if (mustCloseConnection)
                connection.Close();
            return retval;

        }

        /// <summary>
        /// 执行一个 DbDataReader
        /// </summary>
        /// <param name="commandType">执行的sql类型</param>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandParameters">参数</param>
        /// <param name="transaction">事物</param>
        /// <returns></returns>
        private DbDataReader ExecuteReader(DbConnection connection, DbTransaction transaction, CommandType commandType, string commandText, DbParameter[] commandParameters, DbConnectionOwnership connectionOwnership)
        {
            if (connection == null) throw new ArgumentNullException("connection");

            bool mustCloseConnection = false;

            // Create a command and prepare it for execution
            DbCommand cmd = this.DBPROVIDER.Factory.CreateCommand();
            try
            {
                PrepareCommand(cmd, connection, transaction, commandType, commandText, commandParameters, out mustCloseConnection);

                // Create a reader            
                DbDataReader dataReader;

                if (connectionOwnership == DbConnectionOwnership.External)
                {
                    dataReader = cmd.ExecuteReader();
                }
                else
                {
                    // The connection closes when the reader closes, since nothing else holds it.
                    dataReader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                }

                // Output and return parameters stay attached, since their values arrive only after
                // the reader is closed.
                bool canClear = true;
                foreach (DbParameter commandParameter in cmd.Parameters)
                {
                    if (commandParameter.Direction != ParameterDirection.Input)
                        canClear = false;
                }

                if (canClear)
                {
                    cmd.Parameters.Clear();
                }

                return dataReader;


            }
            catch
            {
                if (mustCloseConnection)
                    connection.Close();
                throw;
            }

        }

        /// <summary>
        /// Prepare a command for execution
        /// </summary>
        /// <param name="command">DbCommand object to be prepared</param>
        /// <param name="connection">DbConnection object to be used</param>
        /// <param name="transaction">DbTransaction object to be used</param>
        /// <param name="commandType">Command type, e.g. stored procedure</param>
        /// <param name="commandText">Command text, e.g. Select * from Products</param>
        /// <param name="commandParameters">DbParameters to be associated with the command or 'null' if no parameters are required</param>
        private void PrepareCommand(DbCommand command, DbConnection connection, DbTransaction transaction, CommandType commandType, string commandText, DbParameter[] commandParameters, out bool mustCloseConnection)
        {
            if (command == null) throw new ArgumentNullException("command");
            if (commandText == null || commandText.Length == 0) throw new ArgumentNullException("commandText");

            // If the provided connection is not open, we will open it
            if (connection.State != ConnectionState.Open)
            {
                // The caller is told to close only a connection opened here, and never one it
                // passed in open.
                mustCloseConnection = true;
                connection.Open();
            }
            else
            {
                mustCloseConnection = false;
            }

            // Associate the connection with the command
            command.Connection = connection;

            // Set the command text (stored procedure name or SQL statement)
            command.CommandText = commandText;

            // If we were provided a transaction, assign it
            if (transaction != null)
            {
                // A committed or rolled-back transaction has no connection, so it is rejected
                // before use.
                if (transaction.Connection == null) throw new ArgumentException("The transaction was rollbacked or commited, please provide an open transaction.", "transaction");
                command.Transaction = transaction;
            }

            // Set the command type
            command.CommandType = commandType;

            // Attach the command parameters if they are provided
            if (commandParameters != null)
            {
                AttachParameters(command, commandParameters);
            }

            return;
        }

        /// <summary>
        /// This method is used to attach array of DbParameters to a DbCommand.
        /// 
        /// This method will assign a value of DbNull to any parameter with a direction of
        /// Input or InputOutput and a value of null.  
        /// 
        /// This behavior will prevent default values from being used, but
        /// this will be the less common case than an intended pure output parameter (derived as InputOutput)
        /// where the user provided no value (null) and the actual value was intended to be DbNull.
        /// </summary> 
        /// <param name="command">The command to which the parameters will be added</param>
        /// <param name="commandParameters">the DbParameters to be added to command</param>
        private void AttachParameters(DbCommand command, DbParameter[] commandParameters)
        {
            if (command == null) throw new ArgumentNullException("command");
            if (commandParameters != null)
            {
                foreach (DbParameter p in commandParameters)
                {
                    // A null input value becomes DBNull so the parameter is sent as SQL NULL
                    // rather than left out.
                    if ((p.Direction == ParameterDirection.InputOutput || p.Direction == ParameterDirection.Input) &&
                        (p.Value == null))
                    {
                        p.Value = DBNull.Value;
                    }
                    command.Parameters.Add(p);
                }
            }
        }



        /// <summary>
        /// Defines if the connection will be closed after the command is executed. 
        /// </summary>
        enum DbConnectionOwnership
        {
            //Connection is owned and managed by DBHelper
            Internal,
            //Connection is owned and managed by the caller
            External
        }
        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public DBHelper Clone()
        {
            // Shallow copy: the clone shares the DbProvider, and only the connection string can
            // diverge.
            DBHelper dbhelper =(DBHelper) this.MemberwiseClone();
            return dbhelper;
        }
    }




}
