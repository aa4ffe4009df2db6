using System;
using System.Collections.Generic;
using System.Data;
using System.Configuration;
using System.Text;
using System.Text.RegularExpressions;
using System.Framework.Converter;

namespace System.Framework
{
	/// <summary>
	/// 与应用程序有关的辅助方法
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// 获取AppSettings中的配置字符串信息
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public static string GetSettings(string key)
		{
			return ConfigurationManager.AppSettings[key];
		}

		/// <summary>
		/// 生成GUID串
		/// </summary>
		/// <returns>GUID串</returns>
		public static string GetGuid()
		{
			return System.Guid.NewGuid().ToString().Replace("-", "");
		}

		public static string GetGuid(int length)
		{
			string str = GetGuid();
			if (str.Length < length) return str;
			return str.Substring(0, length);
		}

		/// <summary>
		/// 获取拼音首字母
		/// </summary>
		/// <param name="myChar"></param>
		/// <returns></returns>
		public static string GetSpell(string myChar)
		{
			if (myChar.Length == 0 || string.IsNullOrWhiteSpace(myChar)) return "";

			Regex reg = new Regex("^[a-zA-Z]");
			if (reg.IsMatch(myChar)) return myChar.Substring(0, 1);

			byte[] arrCN = Encoding.Default.GetBytes(myChar);
			if (arrCN.Length > 1)
			{
				int area = (short)arrCN[0];
				int pos = (short)arrCN[1];
				int code = (area << 8) + pos;
				int[] areacode = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614,
                           48119, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906,
                           51387, 51446, 52218, 52698, 52698, 52698, 52980, 53689, 54481 
				};
				for (int i = 0; i < 26; i++)
				{
					int max = 55290;
					if (i != 25) max = areacode[i + 1];
					if (areacode[i] <= code && code < max)
					{
						return Encoding.Default.GetString(new byte[] { (byte)(65 + i) });
					}
				}
				return "";
			}
			return myChar;
		}

		/// <summary>
		/// 获取字符长度
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static int GetLength(this string str)
		{
			return Encoding.Default.GetBytes(str).Length;
		}

		/// <summary>
		/// 字符串截取  
		/// </summary>
		/// <param name="str"></param>
		/// <param name="length">截取长度</param>
		/// <param name="startIndex">开始位置</param>
		/// <returns></returns>
		public static string CutString(this string str, int length, int startIndex = 0)
		{
			if (length >= str.Length) return str;

			if (startIndex > 0 && startIndex > str.Length) return "";

			return str.Substring(startIndex, Math.Min(length, str.Length - startIndex));
		}

		/// <summary>
		/// 验证为空  或者  标准 error string
		/// </summary>
		/// <param name="str">字符串</param>
		/// <param name="regex">正则</param>
		/// <returns></returns>
		public static bool IsNullOrEmptyError(this string str, string regex = "")
		{
			if (regex != "" && !string.IsNullOrWhiteSpace(str)) return !Regexs.IsMatch(str, regex, false);
			return string.IsNullOrWhiteSpace(str) || str == "error string";
		}

		/// <summary>
		///  标准 error string
		/// </summary>
		/// <param name="str">字符串</param>
		/// <param name="regex">正则</param>
		/// <returns></returns>
		public static bool IsError(this string str, string regex = "")
		{
			if (regex != "" && !string.IsNullOrWhiteSpace(str)) return !Regexs.IsMatch(str, regex, false);
			return str == "error string";
		}

		/// <summary>
		/// 字符串数组转为long[]
		/// </summary>
		/// <param name="array">字符串数组</param>
		/// <returns></returns>
		public static long[] StringToLongs(this string[] array)
		{
			if (array != null && array.Length > 0)
			{
				long[] whos = new long[array.Length];
				for (int i = 0; i < array.Length; i++)
				{
					whos[i] = ConverterObjcet.ToLong(array[i], 0L);
				}
				return whos;
			}
			return new long[0];
		}

		/// <summary>
		/// 验证通过正则表达式  字符串是否符合规则
		/// </summary>
		/// <param name="str"></param>
		/// <param name="reg">表达式</param>
		/// <returns></returns>
		public static bool IsRegex(this string str, string reg)
		{
			return Regex.IsMatch(str, reg);
		}

		/// <summary>
		/// 隐藏邮箱
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string HideMailString(this string str)
		{
			if (string.IsNullOrEmpty(str)) return str;
			var array = str.ToSplitStrings("@");
			if (array.Length == 2)
			{
				if (array[0].Length > 6)
				{
					return array[0].Substring(0, 2) + "****" + array[0].Substring(array[0].Length - 2, 2) + "@" + array[1];
				}
				return array[0].CutString(2) + "****@" + array[1];
			}
			return str;
		}

		/// <summary>
		/// 隐藏 手机号中间四位
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string HidePhoneString(this string str)
		{
			if (str.Length == 11)
			{
				return str.Substring(0, 3) + "****" + str.Substring(str.Length - 4, 4);
			}
			return str;
		}

		/// <summary>
		/// 取最大的时间
		/// </summary>
		/// <param name="time1"></param>
		/// <param name="time2"></param>
		/// <returns></returns>
		public static DateTime MaxTime(DateTime time1, DateTime time2)
		{
			if (time1 > time2) return time1;
			return time2;
		}

		/// <summary>
		/// 取最小的时间
		/// </summary>
		/// <param name="time1"></param>
		/// <param name="time2"></param>
		/// <returns></returns>
		public static DateTime MinTime(DateTime time1, DateTime time2)
		{
			if (time1 < time2) return time1;
			return time2;
		}

		// 该方法属于群集方法 包含判断

		/// <summary>
		/// 集合是否为空
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="list"></param>
		/// <returns></returns>
		public static bool IsNull<T>(this List<T> list)
		{
			return list == null || !(list.Count > 0);
		}

		/// <summary>
		/// 数组集合是否为空
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="array"></param>
		/// <returns></returns>
		public static bool IsNull<T>(this T[] array)
		{
			return array == null || !(array.Length > 0);
		}

		/// <summary>
		/// 获取数组集合的长度为int类型
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="array"></param>
		/// <param name="defValue">默认值</param>
		/// <returns></returns>
		public static int ToCount<T>(this T[] array, int defValue = 0)
		{
			if (array == null) return defValue;
			return array.Length;
		}

		/// <summary>
		/// 获取集合的长度为int类型
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="list"></param>
		/// <param name="defValue">默认值</param>
		/// <returns></returns>
		public static int ToCount<T>(this List<T> list, int defValue = 0)
		{
			if (list == null) return defValue;
			return list.Count;
		}

		/// <summary>
		/// 集合的第一项，没有则返回默认值
		/// </summary>
		public static T FirstDefault<T>(this List<T> list)
		{
			if (list.IsNull()) return default(T);
			return list[0];
		}

		/// <summary>
		/// DataTable 逐行转换为集合，null 返回空集合
		/// </summary>
		public static List<T> DataTableChangeList<T>(this DataTable dt, Func<DataRow, T> change)
		{
			List<T> list = new List<T>();
			if (dt == null) return list;
			foreach (DataRow dr in dt.Rows) list.Add(change(dr));
			return list;
		}

		/// <summary>
		/// 计算2进制
		/// </summary>
		/// <param name="arrays">几位的二进制</param>
		/// <returns></returns>
		public static int ToBINDEC(params int[] arrays)
		{
			string arrayNums = "1";
			foreach (var item in arrays) arrayNums += item;
			return Convert.ToInt32(arrayNums, 2);
		}
	}
}
