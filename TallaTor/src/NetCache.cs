/*
 * Wraps the application-wide ASP.NET runtime cache behind a lazily created singleton. Entries are
 * added either without expiry or with an absolute expiry in hours, and can be tied to other cache
 * keys or to files. Entries are looked up, listed, counted or removed by key. GetData combines
 * lookup and load: on a miss it calls the supplied loader and caches a non-null result.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Collections.Generic;

namespace TallaTor
{
    public class NetCache
    {

        private static NetCache instance;

        /// <summary>
        /// 添加缓存
        /// </summary>
        /// <param name="key">缓存键</param>
        /// <param name="content">内容</param>
        /// <param name="timeOut">不填写永久缓存，填写单位为：小时</param>
        public void Add(string key, object content, int timeOut = 0)
        {
            // Empty keys and null content are ignored without error.
            if (string.IsNullOrWhiteSpace(key) || content == null)
            {
                return;
            }

            // 0 means no time-based expiry: NoAbsoluteExpiration with a zero sliding window keeps
            // the entry until it is removed or evicted. Otherwise, a timeOut of 2 sets an absolute
            // expiry two hours from now.
            if (timeOut == 0)
            {
                webCache.Insert(key, content, null,
                    Cache.NoAbsoluteExpiration, TimeSpan.Zero);
            }
            else
            {
                webCache.Insert(key, content, null,
                 DateTime.Now.AddHours(timeOut), Cache.NoSlidingExpiration);
            }
        }

        /// <summary>
        /// 添加缓存
        /// </summary>
        /// <param name="key">缓存键</param>
        /// <param name="content">内容</param>
        /// <param name="dependencyName">依赖数据键</param>
        /// <param name="timeOut">不填写永久缓存，填写单位为：小时</param>
        public void Add(string key, object content, string[] dependencyName, int timeOut = 0)
        {
            if (string.IsNullOrWhiteSpace(key) || content == null || dependencyName == null || dependencyName.Length == 0)
            {
                return;
            }

            // Passing null for the files and the names as cache keys makes this entry depend on
            // those other entries, so it is dropped when any of them changes or is removed.
            CacheDependency dep = new CacheDependency(null, dependencyName);
            AddDependency(key, content, dep, timeOut);
        }

        /// <summary>
        /// 使用缓存依赖项插入缓存
        /// </summary>
        /// <param name="key">缓存键</param>
        /// <param name="content">内容</param>
        /// <param name="dep">依赖值</param>
        /// <param name="timeOut">不填写永久缓存，填写单位为：小时</param>
        private void AddDependency(string key, object content, CacheDependency dep, int timeOut = 0)
        {
            if (timeOut == 0)
            {
                webCache.Insert(key, content, dep, Cache.NoAbsoluteExpiration, TimeSpan.Zero);
            }
            else
            {
                webCache.Insert(key, content, dep, DateTime.Now.AddHours(timeOut), Cache.NoSlidingExpiration);
            }
        }

        /// <summary>
        /// 判断缓存文件是否发生变化
        /// </summary>
        /// <param name="key">缓存键</param>
        /// <param name="content">内容</param>
        /// <param name="filePath">文件名称</param>
        /// <param name="timeOut">不填写永久缓存，填写单位为：小时</param>
        public void AddDependencyFile(string key, object content, string[] filePath, int timeOut = 0)
        {
            if (string.IsNullOrWhiteSpace(key) || content == null || filePath == null || filePath.Length==0)
            {
                return;
            }
            // The entry is removed when any of the listed files changes; the paths are passed to
            // CacheDependency as given.
            CacheDependency dep = new CacheDependency(filePath);
            AddDependency(key, content, dep, timeOut);
        }

        /// <summary>
        /// 清空指定键值缓存
        /// </summary>
        public void Remove(string key)
        {
            if (!string.IsNullOrWhiteSpace(key))
            {
                webCache.Remove(key);
            }
        }

        public object GetObject(string key)
        {
            return webCache.Get(key);
        }


        /// <summary>
        /// 清除全部缓存
        /// </summary>
        public void Clear()
        {
            System.Collections.IDictionaryEnumerator CacheEnum = webCache.GetEnumerator();
            while (CacheEnum.MoveNext())
            {
                // Removes every entry in the runtime cache, including entries added outside this
                // class.
                webCache.Remove(CacheEnum.Key.ToString());
            }
        }

        public List<string> GetList()
        {
            System.Collections.IDictionaryEnumerator CacheEnum = webCache.GetEnumerator();
            List<string> list = new List<string>();
            while (CacheEnum.MoveNext())
            {
                list.Add(CacheEnum.Key.ToString());
            }
            return list;
        }

        public int GetCount
        {
            get
            {
                return webCache.Count;
            }
        }

        public static NetCache Instance
        {
            get
            {
                // Double-checked locking: the outer test avoids taking the lock once the instance
                // exists, and the inner test stops two threads that both saw null from creating
                // two instances.
                if (instance == null)
                {
                    lock (lockObject)
                    {
                        if (instance == null)
                        {
                            instance = new NetCache();
                        }
                    }
                }
                return instance;

            }
        }

        /// <summary>
        /// HttpRuntime.Cache is shared by the whole application, so every NetCache member reads and
        /// writes one store.
        /// </summary>
        protected static volatile System.Web.Caching.Cache webCache = HttpRuntime.Cache;

        private static object lockObject = new object();

        /// <summary>
        /// 其它来获取缓存的方法，使用他，我们不需要去写添加缓存的方法啦。
        /// </summary>
        /// <param name="cacheName">缓存名称</param>
        /// <param name="outTime">超时时间</param>
        /// <param name="addCache">添加方法</param>
        /// <returns></returns>
        public static T GetData<T>(string cacheName,int outTime,Func<T> addCache) where T : class
        {
            object cache = Instance.GetObject(cacheName);
            if (cache == null)
            {
                // On a miss the loader runs, and a null result is returned without being cached,
                // so the loader runs again on the next call.
                var value = addCache();
                if (value == null)
                {
                    return null;
                }
                else
                {
                    Instance.Add(cacheName, value, outTime);
                    return value;
                }
            }
            else
            {
                // A cached object of another type comes back as null through the as cast.
                return cache as T;
            }
        }



        /// <summary>
        /// 其它来获取缓存的方法，使用他，我们不需要去写添加缓存的方法啦。
        /// </summary>
        /// <param name="cacheName">缓存名称</param>
        /// <param name="addCache">添加方法</param>
        /// <returns></returns>
        public static T GetData<T>(string cacheName, Func<T> addCache) where T : class
        {
            // 0 hours means the entry has no time-based expiry.
            return GetData<T>(cacheName, 0, addCache);
        }
    }
}
