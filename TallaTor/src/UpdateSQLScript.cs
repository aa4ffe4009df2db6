/*
 * Applies pending SQL upgrade scripts one file per call and keeps the remaining list in the user's
 * session between calls. UpdateSQL serialises calls with a lock and turns exceptions into an error
 * message. UpdateSQLFile builds the list once from GetUpdateFile, runs the first file, records its
 * version, deletes the file and drops it from the list. The result is the version just applied, 0
 * on failure with error set, -1 when the session entry is not a list, or long.MaxValue when
 * nothing is left.
 */
using System;
using System.Collections.Generic;
using System.Framework;
using System.Framework.Converter;
using System.IO;
using System.Linq;
using System.Web;

namespace TallaTor
{
    public class UpdateSQLScript
    {
        static Object lockObject = new Object();
        public static long UpdateSQL(ref string error)
        {
            long ver = 0;
            try
            {
                // The static lock lets only one request in this process run a script at a time.
                lock (lockObject)
                {
                    ver = UpdateSQLFile(ref error);
                }

            }
            catch (Exception ex)
            {
                error = ex.Message;
                ver = 0;
            }
            return ver;
        }

        /// <summary>
        /// 更新SQL文件，返回版本号
        /// </summary>
        /// <returns></returns>
        private static long UpdateSQLFile(ref string error)
        {
            List<Tuple<long, string>> FileList = null;
            if (HttpContext.Current.Session["UpdateSQLFile"] != null)
            {
                FileList = HttpContext.Current.Session["UpdateSQLFile"] as List<Tuple<long, string>>;
            }
            else
            {

                var maxVer = Business.GetSQLVersion();
                // -1 means there is no version row yet, so one is inserted and every numbered
                // script file counts as pending.
                if (maxVer == -1)
                {
                    Business.InsertSQLVersion();
                    maxVer = 0;
                }
                FileList = GetUpdateFile(maxVer);
                // The list is cached per session, so later calls continue where the previous one
                // stopped without rescanning the folder.
                HttpContext.Current.Session.Add("UpdateSQLFile", FileList);
            }


            if (FileList == null)
            {
                return -1;
            }
            if (FileList.Count == 0)
            {
                Uitls.MaxVersion = 1;//防止并发
                HttpContext.Current.Session.Remove("UpdateSQLFile");

                return long.MaxValue;//全部更新完成
            }
            var first = FileList.First();
            string fileName = first.Item2;
            if (!File.Exists(fileName))
            {
                HttpContext.Current.Session.Remove("UpdateSQLFile");//列表已过期，下次重新读取
                error = "无法找到更新文件" + first.Item1 + ".sql";
                return 0;
            }
            // Leading and trailing semicolons are stripped, and the whole file is sent as one
            // batch.
            string sql = FileTools.Read(fileName, true).Trim(new char[] { ';' });
            // On failure the file stays first in the list, so the next call retries it.
            if (!Business.ExecSQL(sql))
            {
                error = "更新文件" + first.Item1 + ".sql 失败。";
                return 0;
            }
            if (!Business.UpdateVersion(first.Item1))
            {
                error = "更新版本失败！";
                return 0;
            }
            // The file is deleted only after both the script and the version update succeed.
            FileTools.Delete(fileName, true);
            FileList.RemoveAt(0);
            return first.Item1;
        }

        /// <summary>
        /// 没有更新的文件列表
        /// </summary>
        /// <param name="maxVer">当前最后数据库的版本</param>
        /// <returns></returns>
        public static List<Tuple<long, string>> GetUpdateFile(long maxVer)
        {
            List<Tuple<long, string>> list = new List<Tuple<long, string>>();
            string path = HttpContext.Current.Server.MapPath("~/App_Data/VersionSQL");
            string[] files = Directory.GetFiles(path);
            foreach (string file in files)
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(file);
                if (fi.Extension.Equals(".sql", StringComparison.OrdinalIgnoreCase))
                {
                    // The extension match ignores case, and the last four characters are cut to
                    // get the version. Example: with maxVer 3, files 3.sql, 4.sql and 10.sql give
                    // versions 4 and 10, sorted by number so 4 runs before 10. A name that does
                    // not convert falls back to 0 and is skipped whenever maxVer is 0 or more.
                    string name = fi.Name.Substring(0, fi.Name.Length - 4);
                    long ver = ConverterObjcet.ToLong(name, 0);
                    if (maxVer < ver)
                    {
                        list.Add(Tuple.Create<long, string>(ver, file));
                    }

                }
            }
            return list.OrderBy(F => F.Item1).ToList();
        }
    }
}
