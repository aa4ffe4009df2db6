/*
 * Converts loosely typed values, such as database fields, to numbers, dates, strings and enums,
 * and returns a caller-given default instead of throwing. The numeric and date methods all go
 * through one generic ChangeType helper that uses the invariant culture. A second group turns
 * strings into UTF-8 streams and turns streams back into bytes and text.
 */
using System.Globalization;
using System.IO;
using System.Text;

namespace System.Framework.Converter
{
    /// <summary>
    /// 类型转换：无法转换的值返回默认值
    /// </summary>
    public static class ConverterObjcet
    {
        private static T To<T>(object value, T defValue)
        {
            try
            {
                // Any failure, including null, DBNull or an unparsable string, returns defValue.
                // The string "12.5" to int fails parsing and gives 0, while the double 12.5 is
                // rounded to even and gives 12.
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch
            {
                return defValue;
            }
        }

        public static int ToInt(this object value, int defValue = 0)
        {
            return To(value, defValue);
        }

        public static long ToLong(this object value, long defValue = 0)
        {
            return To(value, defValue);
        }

        public static decimal ToDecimal(this object value, decimal defValue = 0)
        {
            return To(value, defValue);
        }

        public static float ToFloat(this object value, float defValue = 0)
        {
            return To(value, defValue);
        }

        public static double ToDouble(this object value, double defValue = 0)
        {
            return To(value, defValue);
        }

        public static DateTime ToDateTime(this object value, DateTime defValue)
        {
            return To(value, defValue);
        }

        public static DateTime ToDateTime(this object value)
        {
            // Without a default, a value that cannot be converted gives DateTime.MinValue.
            return To(value, DateTime.MinValue);
        }

        public static string ToNullString(this object value, string defValue = "")
        {
            // DBNull is treated like null, so both give defValue rather than the text
            // DBNull.ToString would give.
            if (value == null || value == DBNull.Value)
            {
                return defValue;
            }
            return value.ToString();
        }

        public static T ToEnum<T>(this object value, T defValue) where T : struct
        {
            T result;
            // TryParse also accepts numeric strings such as "7" that name no member, so IsDefined
            // is needed to send those to defValue. Names are matched ignoring case.
            if (value == null || value == DBNull.Value || !Enum.TryParse(value.ToString(), true, out result) || !Enum.IsDefined(typeof(T), result))
            {
                return defValue;
            }
            return result;
        }

        #region 流与字符串
        public static Stream ToStringStream(this string value)
        {
            return ToStringStream(value, Encoding.UTF8);
        }

        public static Stream ToStringStream(this string value, Encoding encoding)
        {
            // GetBytes writes no byte-order mark, so the stream holds only the encoded text.
            return new MemoryStream(encoding.GetBytes(value));
        }

        public static byte[] ToStreamBytes(this Stream stream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Rewinding copies the whole stream whatever its current position, so the stream
                // must be seekable.
                stream.Position = 0;
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public static string ToBytesString(this byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }
        #endregion
    }
}
