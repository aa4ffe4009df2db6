/*
 * Contract for a settings source: add provider names, fill the named helpers and return the
 * default one, and map class names to connection names.
 */
using System.Collections.Generic;
namespace DataConnection.Config
{
    /// <summary>
    /// 配置文件
    /// </summary>
    internal interface IConfig
    {
        void SetDbTypeBLLName(Dictionary<string, string> bllNames);
        DBHelper DBHelpers(Dictionary<string, DBHelper> dbhelpers);
        Dictionary<string, string> BLLDBHelper();
    }
}
