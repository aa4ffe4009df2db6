using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Collections.Concurrent;


namespace DataConnection
{
    /// <summary>
    /// 数据库提供者
    /// </summary>
    internal class DbProvider
    {
        private static object lockObject = new object();
        /// <summary>
        /// 数据匡提供者类型
        /// </summary>
        public string SqlName { get; set; }

        /// <summary>
        /// 类型所对应的类
        /// </summary>
        private DbProviderFactory _factory;

        /// <summary>
        /// Built-in names are filled first so dbname entries in dbconfig.config can replace them.
        /// </summary>
        static DbProvider()
        {
            DbTypeBLLName.Add("SqlServer", "System.Data.SqlClient");//sqlserver数据库         
            DbTypeBLLName.Add("OleDb", "System.Data.OleDb");//OLEDB 数据库
            DbTypeBLLName.Add("ODBC", "System.Data.ODBC");//ODBC 数据库访问
            DbTypeBLLName.Add("Oracle", "Oracle.DataAccess.Client");//Oracle数据库
            DbTypeBLLName.Add("MySql", "MySql.Data.MySqlClient");//Mysql数据库
            DbTypeBLLName.Add("SQLite", "System.Data.SQLite");//sqlite数据库
            DbTypeBLLName.Add("Firebird", "FirebirdSql.Data.Firebird");//Firebird数据访问
            DbTypeBLLName.Add("PostgreSql", "Npgsql");//PostgreSql数据库
            DbTypeBLLName.Add("DB2", "IBM.Data.DB2.iSeries");//DB2数据库
            DbTypeBLLName.Add("Informix", "IBM.Data.Informix");//Informix数据库
            DbTypeBLLName.Add("SqlServerCe", "System.Data.SqlServerCe");//SqlServerCe数据库
            // Reading ICONFIG runs the Data static constructor, which loads the configuration
            // file.
            DataConnection.Config.Data.ICONFIG.SetDbTypeBLLName(DbTypeBLLName);
        }
        /// <summary>
        /// 程序中数据库枚举转换成 DbProviderFactory 的名称
        /// </summary>
        private static Dictionary<string, string> DbTypeBLLName=new Dictionary<string, string>();

        /// <summary>
        /// ado.net中 DbProviderFactory 的链接池
        /// </summary>
        private static ConcurrentDictionary<string, DbProviderFactory> DbProviderFactorys = new ConcurrentDictionary<string, DbProviderFactory>();

        /// <summary>
        /// 构造 
        /// </summary>
        /// <param name="sqlName">数据库类型</param>
        public DbProvider(string sqlName)
        {
            SqlName = sqlName;
        }

        /// <summary>
        /// 制定对应的DbProviderFactory
        /// </summary>
        public DbProviderFactory Factory
        {
            get
            {
                // Each instance caches its factory; the shared table avoids repeated lookups per
                // engine name.
                if (this._factory == null)
                {
                    if (DbProviderFactorys.ContainsKey(SqlName))
                    {
                        _factory = DbProviderFactorys[SqlName];
                    }
                    else
                    {
                        if (!DbTypeBLLName.ContainsKey(SqlName))
                        {
                            // Engine names are matched exactly with case.
                            throw new Exception("数据库配置错误！无法找到“" + SqlName + "” 对应的DLL类");
                        }
                        // The provider must be registered with ADO.NET under this invariant name,
                        // or GetFactory throws.
                        _factory = DbProviderFactories.GetFactory(DbTypeBLLName[SqlName]);
                        AddDbProvider(_factory, SqlName);
                    }
                }
                return this._factory;
            }
        }

        /// <summary>
        /// 添加 DbProviderFactory
        /// </summary>
        /// <param name="factory">DbProviderFactory</param>
        /// <param name="name">名称</param>
        public static void AddDbProvider(DbProviderFactory factory, string name)
        {
            // Checked again under the lock so two threads adding the same name do not both call
            // Add; the concurrent table lets reads elsewhere take no lock.
            if (!DbProviderFactorys.ContainsKey(name))
            {
                lock (lockObject)
                {
                    if (!DbProviderFactorys.ContainsKey(name))
                    {
                        DbProviderFactorys.TryAdd(name, factory);
                    }
                }        
            }
        }

    }
}
