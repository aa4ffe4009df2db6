/*
 * Wrapper around a 0-or-1 integer flag with conversions to and from int. Only TryParse restricts
 * the value; the implicit conversion from int accepts any number.
 */
using System.Framework.Converter;

namespace TallaTor
{
    /// <summary>
    /// 是非类型
    /// </summary>
    public class TFType
    {
        /// <summary>
        /// 值
        /// </summary>
        public int Value { get; set; }
        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static bool TryParse(string value, out TFType t)
        {
            // t is always assigned, so on failure the caller still gets an object whose Value is
            // 0.
            t = new TFType();
            int n = ConverterObjcet.ToInt(value, -1);
            // Any other number, including the -1 fallback, is rejected.
            if (n == 0 || n == 1)
            {
                t.Value = n;
                return true;
            }
            return false;

        }
        public static implicit operator TFType(int v)
        {
            return new TFType { Value = v };
        }
        
        public static implicit operator int(TFType v)
        {
            return v.Value;
        }
    }
}
