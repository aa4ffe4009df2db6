/*
 * Loads the image settings list from App_Data/ImageObject.config and keeps it in the shared cache
 * without expiry, both as the raw list and as a dictionary keyed by Guid. A missing file or failed
 * read yields null, which is not cached, so the file is read again on the next call.
 */
using System;
using System.Collections.Generic;
using System.Framework;
using System.Framework.Http;
using TallaTor.Entity;

namespace TallaTor
{
    public class ImageObject
    {

        #region 后台使用，保存的图片缓存

        public static Dictionary<string, ImageObjectInfo> GetMAPCache()
        {
            return NetCache.GetData("GetMAPCache", () => {

                List<ImageObjectInfo> list = GetImageData();
                if (list.IsNull())
                {
                    return null;
                }
                //转到缓存
                Dictionary<string, ImageObjectInfo> dic = new Dictionary<string, ImageObjectInfo>();
                foreach (var item in list)
                {
                    // Items with the same Guid overwrite each other, so the last one in the file
                    // wins.
                    dic[item.Guid] = item;
                }
                return dic;
            });

        }
        #endregion

        #region Action
         public static List<ImageObjectInfo> GetCache()
         {
             return NetCache.GetData("ImageObject", () =>
             {
                 return GetImageData();
             });
         }


        private static List<ImageObjectInfo> GetImageData()
         {
             string path = FileTools.GetMapPath(XmlPath);
             try
             {
                 if (System.IO.File.Exists(path))
                 {
                     //解析xml文件
                     List<ImageObjectInfo> list = SerializerHelp.XmlFTT<List<ImageObjectInfo>>(path);
                     return list;
                 }
             }
             catch (Exception e)
             {
                 // Read and parse errors are logged, and the method then returns null.
                 LogTools.WriteEx(e, "获取本地图片配置");
             }
             return null;
         }
        #endregion




        const string XmlPath = "~/App_Data/ImageObject.config";

    }
}
