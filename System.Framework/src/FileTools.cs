/*
 * Maps site-relative paths to disk paths and wraps common file and directory checks so each takes
 * either kind of path. Inside a web request the mapping goes through the server's MapPath;
 * otherwise it goes under the application's base directory. The isPhysical flag of each wrapper
 * decides whether GetMapPath runs first.
 */
using System.IO;
using System.Text;
using System.Web;

namespace System.Framework
{
    /// <summary>
    /// 文件操作
    /// </summary>
    public static class FileTools
    {
        /// <summary>
        /// 站点路径（~/x、/x、//x）转为物理路径；请求之外以应用程序目录为根
        /// </summary>
        public static string GetMapPath(string path)
        {
            // Leading '~' and slashes are dropped, so "~/a/b.txt", "/a/b.txt" and "//a/b.txt" all
            // become "a/b.txt".
            string relPath = path.TrimStart('~').TrimStart('/', '\\');
            string mapPath = HttpContext.Current != null
                ? HttpContext.Current.Server.MapPath("~/" + relPath)
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relPath.Replace('/', Path.DirectorySeparatorChar));
            // A trailing '/' in the input keeps a trailing separator on the result, which MapPath
            // or Combine may have dropped.
            if (path.EndsWith("/") && !mapPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                mapPath += Path.DirectorySeparatorChar;
            }
            return mapPath;
        }

        private static string ToPhysical(string path, bool isPhysical)
        {
            return isPhysical ? path : GetMapPath(path);
        }

        /// <summary>
        /// 目录是否存在，create 为 true 时不存在则创建
        /// </summary>
        public static bool IsDirectory(string path, bool isPhysical, bool create)
        {
            path = ToPhysical(path, isPhysical);
            if (Directory.Exists(path))
            {
                return true;
            }
            if (create)
            {
                // CreateDirectory also creates any missing parent folders, and the method then
                // reports true.
                Directory.CreateDirectory(path);
                return true;
            }
            return false;
        }

        public static string Read(string path, bool isPhysical)
        {
            // The file is always read as UTF-8.
            return File.ReadAllText(ToPhysical(path, isPhysical), Encoding.UTF8);
        }

        public static bool Exists(string path, bool isPhysical)
        {
            return File.Exists(ToPhysical(path, isPhysical));
        }

        public static void Delete(string path, bool isPhysical)
        {
            path = ToPhysical(path, isPhysical);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// 创建文件所在的目录
        /// </summary>
        public static void CreateDirectory(string filePath)
        {
            // filePath must include a folder. For a bare file name GetDirectoryName gives an empty
            // string, and CreateDirectory throws.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
        }
    }
}
