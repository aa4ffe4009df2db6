/*
 * Base for entities that carry extra named values for page controls in a case-insensitive
 * dictionary. Every accessor goes through GetProperty, which builds the dictionary on first use
 * through the virtual SetProperty. The typed getters fall back to a default when a key is missing
 * or holds another type.
 */
using System;
using System.Collections.Generic;
using System.Framework.Converter;

namespace TallaTor.Entity
{
    /// <summary>
    /// 基类
    /// </summary>
    public class BInfo
    {

        public BInfo()
        {


        }
        #region 属性
        /// <summary>
        /// 页面控件需要用到的值
        /// </summary>
        protected Dictionary<string, object> PProperty { get; private set; }

        public Dictionary<string, object> GetProperty()
        {
            if (PProperty == null)
            {
                // PProperty has a private setter, so an override of SetProperty must call this
                // base version or GetProperty returns null.
                SetProperty();
            }
            return PProperty;
        }

        protected virtual void SetProperty()
        {
            // Keys ignore case, so Name and name refer to the same entry.
            PProperty = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 写入值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void AddPageValue<T>(string key, T value)
        {
            // Writing an existing key overwrites its value; this method and SetPageValue behave
            // the same way.
            GetProperty()[key] = value;
        }

        /// <summary>
        /// 写入值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetPageValue<T>(string key, T value)
        {
            GetProperty()[key] = value;
        }

        /// <summary>
        /// 获取关联key的值，只做读取，这些值可能是需要从数据库获取
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public object GetPageValueObject(string key)
        {
            if (GetProperty().ContainsKey(key))
            {
                return PProperty[key];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取关联key的值，只做读取
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public T GetPageValue<T>(string key, T defValue)
        {
            if (GetProperty().ContainsKey(key))
            {
                object oValue = PProperty[key];
                // The stored value must be of type T, either exactly or by inheritance. A stored
                // int read as long returns defValue, and so does a stored null.
                if (oValue is T)
                {
                    return (T)oValue;
                }
            }
            return defValue;
        }


        public T GetPageValue<T>(string key, out bool success)
        {
            // success tells a stored default value apart from a missing or mismatched key, since
            // both cases return default(T).
            success = false;
            if (GetProperty().ContainsKey(key))
            {
                object oValue = PProperty[key];
                if (oValue is T)
                {
                    success = true;
                    return (T)oValue;
                }

            }
            return default(T);

        }


        /// <summary>
        /// 获取关联key的值，只做读取
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetPageValue(string key)
        {
            if (GetProperty().ContainsKey(key))
            {
                // Converts the stored object to text with ToNullString, and a missing key gives an
                // empty string.
                return PProperty[key].ToNullString();
            }
            return string.Empty;
        }
        #endregion

    }

}
