/*
 * Holds the HTML attributes, text and visibility of one control identified by ID, plus lazily
 * created child entries keyed by index. Text and visibility live in the same attribute dictionary
 * under the reserved keys #text and #visible. ToString, GetAttr and SetAttr skip those keys, so
 * they never appear as HTML attributes. The class attribute is treated as a space-separated list
 * by HasClassName, AddClassName and RemoveClassName, and ToString renders the remaining entries as
 * name="value" pairs.
 */
using System;
using System.Collections.Generic;
using System.Framework.Converter;
using System.Linq;
using System.Text;

namespace TallaTor
{
    /// <summary>
    /// 标签属性
    /// </summary>
    public class ControlAttrValuePage
    {

        private const string mVisibleName = "#visible";
        private const string mTextName = "#text";

        /// <summary>
        /// 当前控件ID
        /// </summary>
        public string ID { get; private set; }
        /// <summary>
        /// id的索引值
        /// </summary>
        public int Index { get; private set; }

        public ControlAttrValuePage(string id)
        {
            ID = id;
            // -1 marks an entry that is not an indexed child; children receive their own index
            // from GetChindIndexControl.
            Index = -1;
        }
        /// <summary>
        /// id的每个索引值
        /// </summary>
        private Dictionary<int, ControlAttrValuePage> _IndexDictionary;

        /// <summary>
        /// 子控件
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public ControlAttrValuePage this[int index]
        {
            get
            {
                // A read-only lookup: a missing index returns null and nothing is created, unlike
                // GetChindIndexControl.
                if (_IndexDictionary != null && _IndexDictionary.ContainsKey(index))
                {
                    return _IndexDictionary[index];
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// 获取子控件
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public ControlAttrValuePage GetChindIndexControl(int index)
        {
            if (_IndexDictionary != null && _IndexDictionary.ContainsKey(index))
            {
                return _IndexDictionary[index];
            }
            else
            {
                // On a miss, a new child with the same ID and the requested index is created and
                // stored, so repeat calls with that index return the same object.
                ControlAttrValuePage control = new ControlAttrValuePage(ID);
                control.Index = index;
                Add(index, control);
                return control;
            }
        }

        private void Add(int index, ControlAttrValuePage control)
        {
            if (_IndexDictionary == null)
            {
                _IndexDictionary = new Dictionary<int, ControlAttrValuePage>();
            }
            // An index that is already present keeps its first entry.
            if (!_IndexDictionary.ContainsKey(index))
            {
                _IndexDictionary.Add(index, control);
            }
        }

        /// <summary>
        /// 这个属性为多个属性值
        /// </summary>
        private Dictionary<string, object> _dictionaryAttr = new Dictionary<string, object>();

        /// <summary>
        /// 添加属性
        /// </summary>
        /// <param name="value"></param>
        public void AddAttr(Dictionary<string, object> value)
        {
            // The caller's dictionary becomes the attribute store itself, so later changes on
            // either side are shared, and the store created in the field initializer is discarded.
            _dictionaryAttr = value;
        }

        /// <summary>
        /// 将属性转成html字符序
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (_dictionaryAttr != null)
            {
                foreach (KeyValuePair<string, object> keyV in _dictionaryAttr)
                {
                    // Reserved keys are matched ignoring case, but all other keys are written in
                    // their stored case.
                    string attr = keyV.Key.ToLower();
                    if (attr != mVisibleName && attr != mTextName)
                    {
                        sb.AppendFormat("{0}=\"{1}\" ", keyV.Key, keyV.Value);
                    }
                }
                return sb.ToString().TrimEnd();
            }
            return sb.ToString();
        }
        /// <summary>
        /// 获取文本内容
        /// </summary>
        /// <returns></returns>
        public string GetText()
        {
            if (_dictionaryAttr != null && _dictionaryAttr.ContainsKey(mTextName))
            {
                return _dictionaryAttr[mTextName].ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// 设置文字
        /// </summary>
        public void SetText(string value)
        {
            _dictionaryAttr[mTextName] = value;
        }
        /// <summary>
        /// 是否显示
        /// </summary>
        /// <param name="value"></param>
        public void SetVisible(bool value)
        {
            _dictionaryAttr[mVisibleName] = value;
        }
        /// <summary>
        /// 是否显示
        /// </summary>
        /// <returns></returns>
        public bool GetVisible()
        {
            if (_dictionaryAttr != null && _dictionaryAttr.ContainsKey(mVisibleName))
            {
                object oValue = _dictionaryAttr[mVisibleName];
                // A non-bool value under #visible is ignored and the control counts as visible, as
                // it does when the entry is missing.
                if (oValue is bool)
                {
                    return (bool)oValue;
                }
            }
            return true;
        }

        public string GetAttr(string name)
        {
            // The name is lowercased before lookup, so only keys stored in lowercase are found,
            // and the reserved keys always give an empty string here.
            name = name.ToLower();
            if (name == mVisibleName || name == mTextName)
            {
                return string.Empty;
            }
            if (_dictionaryAttr != null && _dictionaryAttr.ContainsKey(name))
            {
                return _dictionaryAttr[name].ToString();
            }
            return string.Empty;
        }
        public void SetAttr(string name, object value)
        {
            name = name.ToLower();
            // Writes to a reserved key are ignored here; text and visibility are set through
            // SetText and SetVisible.
            if (name == mVisibleName || name == mTextName)
            {
                return;
            }
            _dictionaryAttr[name] = value;
        }

        /// <summary>
        /// calss属性是个特殊的属性，他可以添加多个样式，所以需要判断。
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public bool HasClassName(string className)
        {
            if (_dictionaryAttr != null && _dictionaryAttr.ContainsKey("class"))
            {
                string oValue = _dictionaryAttr["class"].ToString();
                string[] arraystr = oValue.ToSplitStrings(" ");
                // Matches whole class tokens: with the class "btn btn-primary", "btn" is found but
                // "primary" is not.
                return arraystr.Contains(className);
            }
            return false;
        }

        /// <summary>
        /// 移除样式
        /// </summary>
        /// <param name="className"></param>
        public void RemoveClassName(string className)
        {
            if (_dictionaryAttr != null && _dictionaryAttr.ContainsKey("class"))
            {
                string oValue = _dictionaryAttr["class"].ToString();
                string[] arraystr = oValue.ToSplitStrings(" ");
                List<string> list = new List<string>();
                foreach (var item in arraystr)
                {
                    if (item != className)
                    {
                        list.Add(item);
                    }
                }
                // Example: the class "a b c" with "b" removed becomes "a c"; every matching token
                // is dropped.
                _dictionaryAttr["class"] = string.Join(" ", list);
            }
        }

        /// <summary>
        /// 添加样式
        /// </summary>
        /// <param name="className"></param>
        public void AddClassName(string className)
        {
            //判断是否已存在
            if (HasClassName(className))
            {
                return;
            }
            string value = string.Empty;
            if (_dictionaryAttr != null && _dictionaryAttr.ContainsKey("class"))
            {
                value = _dictionaryAttr["class"].ToString();
            }
            // Example: adding "c" to "a b" gives "a b c", while adding it to a missing or empty
            // class gives just "c".
            if (string.IsNullOrEmpty(value))
            {
                value = className;
            }
            else
            {
                value = value + " " + className;
            }

            _dictionaryAttr["class"] = value;
        }

        /// <summary>
        /// 移除属性
        /// </summary>
        /// <param name="attrName"></param>
        public void RemoveAttr(string attrName)
        {
            // The name is matched exactly as given, without the lowercasing that GetAttr and
            // SetAttr apply.
            if (_dictionaryAttr != null && _dictionaryAttr.ContainsKey(attrName))
            {
                _dictionaryAttr.Remove(attrName);
            }
        }
    }
}
