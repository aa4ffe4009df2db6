/*
 * Small string helpers: split on a whole separator string, reverse the characters, and turn the
 * digit characters of a string into an int array.
 */
using System.Linq;

namespace System.Framework.Converter
{
    /// <summary>
    /// 字符串操作
    /// </summary>
    public static class CharacterOperate
    {
        public static string[] ToSplitStrings(this string value, string separator)
        {
            // None keeps empty pieces, so "a,,b" split on "," gives "a", "" and "b".
            return value.Split(new string[] { separator }, StringSplitOptions.None);
        }

        public static string Reverse(string value)
        {
            char[] array = value.ToCharArray();
            Array.Reverse(array);
            return new string(array);
        }

        /// <summary>
        /// 每个数字字符转为一个int
        /// </summary>
        public static int[] ToIntArrays(string value)
        {
            // Non-digits are dropped and each digit becomes its own value, so "a1b23" gives [1, 2,
            // 3].
            return value.Where(char.IsDigit).Select(c => c - '0').ToArray();
        }
    }
}
