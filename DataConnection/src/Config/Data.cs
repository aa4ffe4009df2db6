/*
 * Chooses, once per process, where database settings come from: a dbconfig.config file next to the
 * application selects the XML source, and otherwise the no-file source that uses only app
 * settings. The chosen source is kept in ICONFIG, which DBConfig and DbProvider read in their
 * static constructors. InitDefaultDBHelper supplies the fallback helper that both sources use.
 */
using System;
using System.IO;
using System.Xml;
using System.Configuration;
using System.Web;
namespace DataConnection.Config
{
    /// <summary>
    /// 配置文件
    /// </summary>
    internal class Data
    {
        /// <summary>
        /// xmlnode
        /// </summary>
        private static XmlNode XMLNODE;

        static Data()
        {
            // Resolved through GetMapPath, so during a web request the file is looked up under the
            // site root, and otherwise under the application base directory.
            string configFile = GetMapPath("~/dbconfig.config");
            if (File.Exists(configFile))
            {
                XmlDocument xml = new XmlDocument();
                xml.Load(configFile);


                XMLNODE = xml.SelectSingleNode("/dbconfig");
                ICONFIG=new XmlData(XMLNODE);
            }
            else
            {
                ICONFIG = new NoneData();
            }
        }
        /// <summary>
        /// 接口
        /// </summary>
        public static IConfig ICONFIG;


        /// <summary>
        /// 初始化默认的取数据库连接信息
        /// </summary>
        public static DBHelper InitDefaultDBHelper()
        {
            string connKey = ConfigurationManager.AppSettings["defconn"];
            string dbType = ConfigurationManager.AppSettings["dbType"];
            // A missing or empty setting falls back to a connectionStrings entry named
            // "connection" and the SqlServer provider key.
            if (String.IsNullOrEmpty(connKey))
            {
                connKey = "connection";
            }
            if (String.IsNullOrEmpty(dbType))
            {
                dbType = "SqlServer";
            }
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings[connKey];
            if (setting == null || String.IsNullOrEmpty(setting.ConnectionString))
            {
                throw new Exception("无法找到默认的数据库连接字符串:"+ connKey);
            }
            // Each call builds a new helper; nothing is cached here.
            DBHelper dbhelper = new DBHelper(dbType);
            dbhelper.ConnectionString = setting.ConnectionString;
            return dbhelper;
        }

        /// <summary>
        /// 路径处理
        /// </summary>
        /// <param name="strPath">需要解析完整路径的相对路径</param>
        /// <returns></returns>
        public static string GetMapPath(string strPath)
        {
            if (HttpContext.Current != null)
            {
                return HttpContext.Current.Server.MapPath(strPath);
            }
            strPath = strPath.TrimStart('~');
            strPath = strPath.Replace("/", "\\");
            // Leading backslashes are removed because Path.Combine returns a rooted second path
            // unchanged. For example, "~/dbconfig.config" becomes "dbconfig.config" and is then
            // joined to the base directory.
            if (strPath.StartsWith("\\"))
            {
                strPath = strPath.TrimStart('\\');
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strPath);
        }
    }
}
