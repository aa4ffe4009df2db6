/*
 * Settings source used when no dbconfig.config exists: it adds no provider names and no class
 * mappings, so every class gets the default helper built from app settings.
 */
using System.Collections.Generic;
using System.Web;
namespace DataConnection.Config
{
    /// <summary>
    /// 无配置文件
    /// </summary>
    internal class NoneData : IConfig
    {
        public void SetDbTypeBLLName(Dictionary<string, string> bllNames)
        {

        }

        public DBHelper DBHelpers(Dictionary<string, DBHelper> dbhelpers)
        {
          
            return Data.InitDefaultDBHelper();
        }

        public Dictionary<string, string> BLLDBHelper()
        {
            return null;
        }
    }
}
