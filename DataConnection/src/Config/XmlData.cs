/*
 * Reads the loaded dbconfig XML to supply provider names, named connections and
 * class-to-connection mappings. Each reader uses only the first matching section (dbname, dbconn
 * or classconn) and skips children that are not elements, such as comments. The XPath expressions
 * are absolute, so they search from the document root rather than from the stored node.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Web;
namespace DataConnection.Config
{
    /// <summary>
    /// xml配置文件
    /// </summary>
    internal class XmlData : IConfig
    {
        private XmlNode XMLNODE;
        public XmlData(XmlNode xmlnode)
        {
            XMLNODE = xmlnode;
        }
        public void SetDbTypeBLLName(Dictionary<string, string> bllNames)
        {
            // These entries override the built-in provider map. An existing key is removed before
            // the new one is added, so a type such as "SqlServer" can be pointed at another
            // invariant name. Both attributes are required: if one is missing, Attributes returns
            // null and reading .Value throws.
            XmlNodeList list = XMLNODE.SelectNodes("/dbconfig/dbname");
            if (list.Count > 0)
            {
                string type = null, invariantName = null;
                foreach (XmlNode node in list[0].ChildNodes)
                {
                    if (node.NodeType != XmlNodeType.Element) continue;
                    type = node.Attributes["type"].Value;
                    invariantName = node.Attributes["invariantName"].Value;
                    if (bllNames.ContainsKey(type))
                    {
                        bllNames.Remove(type);
                    }
                    bllNames.Add(type, invariantName);
                }
            }
        }

        /// <summary>
        /// Builds one DBHelper per child element of the first dbconn element; the first name wins on
        /// duplicates, and the last entry with default="true" (any case) becomes the default.
        /// </summary>
        public DBHelper DBHelpers(Dictionary<string, DBHelper> dbhelpers)
        {
            DBHelper defDbhelper = null;
            XmlNodeList list = XMLNODE.SelectNodes("/dbconfig/dbconn");
            if (list.Count > 0)
            {
                string name = null, type = null;
                DBHelper dbhelper = null;
                foreach (XmlNode node in list[0].ChildNodes)
                {
                    if (node.NodeType != XmlNodeType.Element) continue;
                    name = node.Attributes["name"].Value;
                    type = node.Attributes["type"].Value;
                    dbhelper = new DBHelper(type);
                    // {rootPath} placeholders are expanded before the string is stored on the
                    // helper.
                    dbhelper.ConnectionString = GetConnection(node.InnerText);
                    if (node.Attributes["default"]!=null && node.Attributes["default"].Value.ToLower()== "true")
                    {
                        defDbhelper = dbhelper;
                    }
                    // dbhelpers is the caller's table and is filled in place. A repeated name
                    // keeps the first helper, but a later duplicate can still become the default.
                    if (!dbhelpers.ContainsKey(name))
                    {
                        dbhelpers.Add(name, dbhelper);
                    }
                }
            }

            if (defDbhelper == null)
            {
                // When no entry is flagged default, the default comes from app settings, and that
                // throws if the connection string is missing.
                defDbhelper = Data.InitDefaultDBHelper();
            }
            return defDbhelper;
        }

        private string GetConnection(string connection)
        {
            // For example, "Data Source={rootPath}App_Data\db.sqlite" gets the application base
            // directory substituted wherever the placeholder occurs.
            if (connection.Contains("{rootPath}"))
            {
                connection = connection.Replace("{rootPath}", AppDomain.CurrentDomain.BaseDirectory);
            }
            return connection;
        }

        public Dictionary<string, string> BLLDBHelper()
        {
            Dictionary<string,string> bllDbHelpers = new Dictionary<string, string>();
            XmlNodeList list = XMLNODE.SelectNodes("/dbconfig/classconn");
            if (list.Count > 0)
            {
                string className = null;
                string dbconnection = null;
                foreach (XmlNode node in list[0].ChildNodes)
                {
                    if (node.NodeType != XmlNodeType.Element) continue;
                    className = node.Attributes["classname"].Value;
                    dbconnection = node.Attributes["dbconnection"].Value;
                    // The first mapping for a class name wins. The connection name is checked
                    // against the dbconn entries only later, in DBConfig.
                    if (!bllDbHelpers.ContainsKey(className))
                    {
                        bllDbHelpers.Add(className, dbconnection);
                    }
                }
            }

            return bllDbHelpers;
        }

    }



}
