/*
 * Builds, once per process, the mapping from data-access class names to DBHelper objects. First
 * the settings source fills a connection-name table and returns the default helper. Then each
 * class name is linked to the helper for its connection name. GetDBHelper returns the mapped
 * helper or the default, and the same object is handed to every caller.
 */
using System.Collections.Generic;
using System.Web;
using DataConnection.Config;

namespace DataConnection
{
    /// <summary>
    /// 数据库配置
    /// </summary>
    internal class DBConfig
    {
        /// <summary>
        /// 数据库链接池
        /// </summary>
        private static Dictionary<string, DBHelper> DBHelpers;
        /// <summary>
        /// 类名对应的数据库帮助类
        /// </summary>
        private static Dictionary<string, DBHelper> BLLDBHelper;
        /// <summary>
        /// 默认的值
        /// </summary>
        private static DBHelper DefaultDBHelper;


        static DBConfig()
        {
            DBHelpers = new Dictionary<string, DBHelper>();
            BLLDBHelper = new Dictionary<string, DBHelper>();
            DefaultDBHelper = Data.ICONFIG.DBHelpers(DBHelpers);
            Dictionary<string,string> bllNames= Data.ICONFIG.BLLDBHelper();
            if(bllNames!=null)
            foreach (KeyValuePair<string, string> item in bllNames)
            {
                // The first entry for a class wins. A class whose connection name is not in the
                // table is dropped and later receives the default helper.
                if (!BLLDBHelper.ContainsKey(item.Key) && DBHelpers.ContainsKey(item.Value))
                {
                    BLLDBHelper.Add(item.Key, DBHelpers[item.Value]);
                }
            }
            // The name table is needed only while building the map; after this point, lookups go
            // by class name alone.
            DBHelpers.Clear();
            DBHelpers = null;
        }


        /// <summary>
        /// 根据链接名称获取 DBHelper
        /// </summary>
        /// <param name="className">配置名称</param>
        /// <returns></returns>
        public static DBHelper GetDBHelper(string className)
        {
            if (BLLDBHelper.ContainsKey(className))
            {
                return BLLDBHelper[className];
            }
            return DefaultDBHelper;
        }


    }
}
