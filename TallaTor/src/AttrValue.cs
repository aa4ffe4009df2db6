/*
 * Builds an HTML attribute string from an object's public properties or from key and value pairs.
 * Keys are kept in a sorted dictionary, so the output order follows the keys, and a later write to
 * the same key replaces the earlier one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Framework.Converter;

namespace TallaTor
{
    /// <summary>
    /// 控件的属性值
    /// </summary>
    public class AttrValue
    {

        private SortedDictionary<string, string> _dictionary;

        public AttrValue(object value)
        {
            _dictionary = new SortedDictionary<string, string>();
            AddValues(value);
        }

        private void AddValues(object values)
        {
            if (values == null)
            {
                return;
            }
            // Reads the properties through TypeDescriptor, so an anonymous object such as new { Id
            // = "x", ClassName = "btn" } yields the keys id and classname.
            System.ComponentModel.PropertyDescriptorCollection props = System.ComponentModel.TypeDescriptor.GetProperties(values);
            foreach (System.ComponentModel.PropertyDescriptor descriptor in props)
            {
                object value = descriptor.GetValue(values);
                Add(descriptor.Name.ToLower(), value.ToNullString());
            }

        }


        public void Add(string key, string value)
        {
            _dictionary[key] = value;
        }


        /// <summary>
        /// Keys are copied as given, without the lowercasing that the object overload applies.
        /// </summary>
        public void AddValues(SortedDictionary<string, string> attr)
        {
            if (attr == null)
            {
                return;
            }
            foreach (var item in attr)
            {
                _dictionary[item.Key] = item.Value;
            }
        }

        /// <summary>
        /// key="a" id="b" runat="server"
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var dic in _dictionary)
            {
                string key = dic.Key;
                if (key == "classname")
                {
                    key = "class";
                }
                // The classname key is renamed only at output, so ordering uses the stored key;
                // the example above renders as class="btn" id="x".
                sb.AppendFormat("{0}=\"{1}\" ", key, dic.Value);
            }
            return sb.ToString().TrimEnd();
        }
    }
}
