using System.Framework.Converter;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Framework;

namespace System.Framework.Security

{
    /// <summary>
    /// 退取md5加密签名
    /// </summary>
    public static class Cryptography
    {
        /// <summary>
        /// MD5SIGN is appended to the second argument in ToUserMD5 and ToUserMD501 before
        /// interleaving, so changing it changes every hash those methods produce.
        /// </summary>
        private const string MD5SIGN = "<md5-sign-placeholder>";

        /// <summary>
        /// '' 普通 md5加密
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        public static string ToMD5(this string str)
        {
            byte[] bytValue, bytHash;
            bytValue = System.Text.Encoding.UTF8.GetBytes(str);
            System.Security.Cryptography.MD5CryptoServiceProvider Md5CSP = new System.Security.Cryptography.MD5CryptoServiceProvider();
            bytHash = Md5CSP.ComputeHash(bytValue);
            string sTemp = "";
            for (int i = 0; i < bytHash.Length; i++)
            {
                // Format "x" prints one digit for values under 16, so PadLeft supplies the leading
                // zero: 10 becomes "0a". The 16-byte MD5 digest yields 32 characters.
                sTemp += bytHash[i].ToString("x").PadLeft(2, '0');
            }
            return sTemp;
        }

        /// <summary>
        /// '' 用户md5加密
        /// </summary>
        /// <param name="str1">字符串</param>
        /// <param name="str2">密码</param>
        /// <returns></returns>
		[Obsolete("不推荐使用",false)]
        public static string ToUserMD5(this string str1, string str2)
        {
            // The MD5 of str2+str1 is interleaved with str2+MD5SIGN, and that mixed string is
            // hashed again.
            string str = ToMD5(str2 + str1);
            string str01 = str2 + MD5SIGN;
            int max = Math.Max(str.Length, str01.Length);
            // The shorter string is left-padded to the longer length with its own middle
            // character: "abc" padded to 5 takes index 3/2=1, 'b', giving "bbabc".
            string str3 = str.PadLeft(max, str[str.Length / 2]);    //第一步   左边补 pwd
            string str4 = str01.PadLeft(max, str01[str01.Length / 2]);      //第一步 

            StringBuilder text = new StringBuilder();
            // The result alternates one character from each padded string, so "ab" and "xy" give
            // "axby", of length 2*max.
            for (int i = 0; i < max; i++)   //第二步
            {
                text.Append(str3[i]);
                text.Append(str4[i]);
            }
            return ToMD5(text.ToString());
        }
		//md5 加密方式替换
		public static string ToUserMD501(this string pwd, string str2)
		{
			string str01 = str2 + MD5SIGN;

			int max = Math.Max(pwd.Length, str01.Length);
			// Unlike ToUserMD5, pwd is used as given rather than first hashed, so the two methods
			// give different results for the same input. An empty pwd throws
			// IndexOutOfRangeException here because it has no index 0.
			string pwdValue = pwd.PadLeft(max, pwd[pwd.Length / 2]);    //第一步   左边补 pwd
			string str = str01.PadLeft(max, str01[str01.Length / 2]);      //第一步 

			StringBuilder text = new StringBuilder();
			for (int i = 0; i < max; i++)   //第二步
			{
				text.Append(pwdValue[i]);
				text.Append(str[i]);
			}
			return ToMD5(text.ToString());
		}

		[Obsolete("不推荐使用",false)]
        private static string _ToUserMD5(this string str)
        {
            string str2 = ToMD5(str);
            // str3 is the 32-character hash followed by the result of CharacterOperate.Reverse on
            // it.
            string str3 = str2 + CharacterOperate.Reverse(str2);

            byte[] result = Encoding.UTF8.GetBytes(str2);
            StringBuilder sb = new StringBuilder();

            // sb collects the decimal code of each UTF-8 byte of the hex hash: '0' (48) then 'a'
            // (97) give "4897".
            foreach (var item in result)
            {
                sb.Append(item.ToString());
            }

            string[] strs = new string[7];
            // str3 is cut into seven 10-character pieces. When fewer than 10 characters remain for
            // a piece, characters from str3 itself are appended to fill it.
            for (int i = 0; i < 7; i++)
            {
                int num = 10;
                if ((str3.Length - (i * 10)) < 10)
                {
                    num = str3.Length - (i * 10);
                    str3 += str3.Substring(str.Length > 54 ? 0 : str.Length, 10 - num);
                }
                strs[i] = str3.Substring(i * 10, 10);
            }

            // At most 64 characters are picked, one for each digit position in sb.
            int length = sb.Length > 64 ? 64 : sb.Length;
            int[] intArray = CharacterOperate.ToIntArrays(sb.ToString());

            StringBuilder sbd = new StringBuilder();
            int countIndex = 0;
            for (int i = 0; i < length; i++)
            {
                // The pieces are used in turn: pick i reads piece i mod 7 at the offset
                // intArray[i].
                sbd.Append(strs[countIndex].Substring(intArray[i], 1));
                countIndex++;
                if (countIndex >= strs.Length)
                {
                    countIndex = 0;
                }
            }

            return ToMD5(sbd.ToString());
        }

        #region  // Unicode 与 中文 互转

        /// <summary>
        /// 普通文本转Unicode编码
        /// </summary>
        /// <param name="text">要转换的字符串</param>
        /// <returns>转换后的Unicode编码</returns>
        public static string GBToUnicode(this string text)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            string returnStr = "";
            for (int i = 0; i < bytes.Length; i += 2)
            {
                returnStr += "\\u" + bytes[i + 1].ToString("x").PadLeft(2, '0') +
                  bytes[i].ToString("x").PadLeft(2, '0');
            }
            return returnStr;
        }

        /// <summary>
        /// Unicode转普通文本
        /// </summary>
        /// <param name="text">要转换的字符串</param>
        /// <returns>转换后的普通文本</returns>
        public static string UnicodeToGB(this string text)
        {
            //匹配由//u开头的16进制数字
            MatchCollection matches = Regex.Matches(text, @"\\u([0-9a-f]{2})([0-9a-f]{2})",
                RegexOptions.IgnoreCase | RegexOptions.Compiled);

            byte[] bytes = new byte[2];
            string revalue = "";
            foreach (Match match in matches)
            {
                bytes[0] = (byte)int.Parse(match.Groups[2].Value,
                  System.Globalization.NumberStyles.HexNumber);

                bytes[1] = (byte)int.Parse(match.Groups[1].Value,
                  System.Globalization.NumberStyles.HexNumber);

                revalue += Encoding.Unicode.GetString(bytes);
            }
            return revalue;
        }
        #endregion

        #region  de3 加密

        public static string DES3Encrypt(this string str, string baseKey)
        {
            try
            {
                // Only the first 24 characters of baseKey are used, and their UTF-8 bytes form the
                // key. A shorter baseKey makes Substring throw ArgumentOutOfRangeException, which
                // the CryptographicException handler does not catch.
                baseKey = baseKey.Substring(0, 24);

                byte[] key = System.Text.Encoding.UTF8.GetBytes(baseKey);
                // DES3Decrype uses this same IV array; both must change together or existing
                // ciphertext stops decrypting.
                byte[] IV = new byte[8] { 1, 2, 3, 4, 5, 6, 7, 8 };
                byte[] byValue = System.Text.Encoding.UTF8.GetBytes(str);
                MemoryStream ms = new MemoryStream();

                TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
                des.Mode = CipherMode.CBC;
                des.Padding = PaddingMode.PKCS7;

                CryptoStream cst = new CryptoStream(ms, des.CreateEncryptor(key, IV), CryptoStreamMode.Write);
                cst.Write(byValue, 0, byValue.Length);
                // FlushFinalBlock writes the last padded block before ToArray reads the stream.
                // With PKCS7, 5 input bytes give 8 output bytes and 8 input bytes give 16.
                cst.FlushFinalBlock();
                byte[] bit = ms.ToArray();
                cst.Close();
                ms.Close();
                return Convert.ToBase64String(bit);
            }
            catch (CryptographicException ex)
            {
                Log.WriteLog("3des加密错误:" + ex.Message + ",str:" + str, "log");
                return "";
            }
        }

        /// <summary>
        /// DE3加密时，如果长度不够 加多个固定字符串
        /// </summary>
        /// <param name="str">原值</param>
        /// <param name="baseKey">密钥</param>
        /// <param name="postfix">尾部数据</param>
        /// <returns></returns>
        public static string DES3EncryptPostfix(this string str,string baseKey, string postfix = "$")
        {
            // The postfix is appended before encryption, and DES3DecrypePostfix strips one
            // trailing copy of it.
            return DES3Encrypt(str + postfix,baseKey);
		}

		/// <summary>
		/// 3des 解密带有后缀的字符串
		/// </summary>
		/// <param name="str">原值</param>
		/// <param name="baseKey">密钥值</param>
		/// <param name="postfix">后缀符</param>
		/// <returns></returns>
        public static string DES3DecrypePostfix(this string str, string baseKey,string postfix ="$")
        {
            string value = DES3Decrype(str, baseKey);
            // Only one trailing postfix is removed. A failed decryption returns "", which does not
            // end with "$", so "" is returned unchanged.
            return value.EndsWith(postfix) ? value.Substring(0, value.Length - postfix.Length) : value;
		}

        /// <summary>
        /// DES3解密
        /// </summary>
        /// <param name="str">原文</param>
        /// <param name="baseKey">密钥</param>
        /// <returns></returns>
        public static string DES3Decrype(this string str, string baseKey)
        {
            try
            {
                baseKey = baseKey.Substring(0, 24);

                byte[] key = System.Text.Encoding.UTF8.GetBytes(baseKey);
                byte[] IV = new byte[8] { 1, 2, 3, 4, 5, 6, 7, 8 };
                // Input that is not valid Base64 throws FormatException, which is not a
                // CryptographicException and so leaves this method.
                byte[] byEnc = Convert.FromBase64String(str);
                MemoryStream ms = new MemoryStream(byEnc);

                TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
                des.Mode = CipherMode.CBC;
                des.Padding = PaddingMode.PKCS7;

                CryptoStream cst = new CryptoStream(ms, des.CreateDecryptor(key, IV), CryptoStreamMode.Read);
                // PKCS7 plaintext is never longer than its ciphertext, so a buffer of byEnc.Length
                // is enough. The loop reads until Read returns 0, and length counts the real
                // bytes.
                byte[] bit = new byte[byEnc.Length];
                int length = 0, read;
                while ((read = cst.Read(bit, length, bit.Length - length)) > 0) length += read;
                ms.Close();
                cst.Dispose();
                return System.Text.Encoding.UTF8.GetString(bit, 0, length);
            }
            catch (CryptographicException ex)
            {
                Log.WriteLog("3des解密错误:" + ex.Message + ",str:" + str, "log");
                return "";
            }
        }
        #endregion

        #region AES 加密

        public static string AESEncrypt(this string plainText, string strKey)
        {
            try
            {
                SymmetricAlgorithm rijndael = Rijndael.Create();
                byte[] inputByteArray = Encoding.UTF8.GetBytes(plainText);
                // The key is the UTF-8 bytes of strKey. Rijndael accepts only 16, 24 or 32 bytes,
                // so any other length throws and the catch returns "error".
                rijndael.Key = Encoding.UTF8.GetBytes(strKey);
                byte[] keyIV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF, 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
                rijndael.IV = keyIV;
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, rijndael.CreateEncryptor(), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();
                byte[] retByteArray = ms.ToArray();
                cs.Close();
                ms.Close();
                return Convert.ToBase64String(retByteArray);
            }
            catch (Exception ex)
            {
                LogTools.WriteEx(ex, "AES加密算法");
                return "error";
            }
        }

        public static string AESDecrypt(this string cipherText, string strKey)
        {
            try
            {
                byte[] keyIV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF, 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
                SymmetricAlgorithm rijndael = Rijndael.Create();
                rijndael.Key = Encoding.UTF8.GetBytes(strKey);
                rijndael.IV = keyIV;
                // This catch handles every exception type, so bad Base64 input also ends in
                // "error".
                byte[] inputByteArray = Convert.FromBase64String(cipherText);
                // As in DES3Decrype, the buffer is the size of the ciphertext, and length records
                // how many plaintext bytes were read.
                byte[] byte2 = new byte[inputByteArray.Length];
                MemoryStream ms = new MemoryStream(inputByteArray);
                CryptoStream cs = new CryptoStream(ms, rijndael.CreateDecryptor(), CryptoStreamMode.Read);
                int length = 0, read;
                while ((read = cs.Read(byte2, length, byte2.Length - length)) > 0) length += read;
                cs.Close();
                ms.Close();
                return Encoding.UTF8.GetString(byte2, 0, length);
            }
            catch (Exception ex)
            {
                LogTools.WriteEx(ex, "AES解密");
                return "error";
            }
        }
        #endregion

        /// <summary>
        /// 字符串 异或 加密
        /// </summary>
        /// <param name="str">字符值</param>
        /// <param name="encodeKey">加密的key</param>
        /// <returns></returns>
        public static string encodeXor(string str, string encodeKey)
        {
            // Empty text or an empty key returns "". A null value is not equal to string.Empty, so
            // it reaches GetBytes, which throws; the catch logs that and returns "".
            if (str == string.Empty || encodeKey == string.Empty)
            {
                return "";
            }

            byte[] strs = null;
            byte[] encodeKeys = null;

            try
            {
                strs = Encoding.UTF8.GetBytes(str);
                encodeKeys = Encoding.UTF8.GetBytes(encodeKey);
            }
            catch (Exception ex)
            {
                Log.WriteFormat("字符串异或加密 {0},{1}", str, ex.Message);
                return "";
            }

            int intLength = strs.Length;
            // j wraps at the key's character count, so for an ASCII key its bytes repeat: with key
            // "ab", data bytes 0, 1 and 2 are XORed with a, b, a.
            int intKeyLength = encodeKey.Length;

            byte[] newBytes = new byte[intLength];

            for (int i = 0, j = 0; i < intLength; i++, j++)
            {
                if (j == intKeyLength) j = 0;
                newBytes[i] = (byte)(strs[i] ^ encodeKeys[j]);
            }
            // Each byte becomes two hex digits, so the output is twice the UTF-8 byte length of
            // the input.
            return encodeHexs(newBytes,false);
        }

        //加密 十六进制
        private static string encodeHexs(byte[] bytes, bool b)
        {
            string request = string.Empty;

            if (bytes != null)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    // "X2" yields two uppercase digits, so 10 becomes "0A". decryptXor parses
                    // these pairs back.
                    sb.Append(bytes[i].ToString("X2"));
                }
                request = sb.ToString();
            }
            return request;
        }
        /// <summary>
        /// 解密  异或
        /// </summary>
        /// <param name="str">Hex 字符串</param>
        /// <param name="encodeKey">密钥</param>
        /// <returns></returns>
        public static string decryptXor(string str, string encodeKey)
        {
            //解析字符串
            byte[] data = new byte[str.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                // Each pair of hex digits becomes one byte; an odd last digit is dropped because
                // Length/2 rounds down. A non-hex pair throws FormatException, since this loop is
                // outside the try.
                data[i] = (byte)Convert.ToInt32(str.Substring(i * 2, 2), 16);
            }
            byte[] keys = null;
            byte[] dataStr = null;
            try
            {
                dataStr = data;
                keys = Encoding.UTF8.GetBytes(encodeKey);
            }
            catch (Exception ex)
            {
                Log.WriteLog("字符串异或解密:" + ex.Message, "log");
                return "";
            }
            int intLength = dataStr.Length;
            // The key wraps exactly as in encodeXor, and XOR undoes itself, (d^k)^k = d, so the
            // same key restores the original bytes.
            int intKeyLength = encodeKey.Length;

            byte[] newBytes = new byte[intLength];

            for (int i = 0, j = 0; i < intLength; i++, j++)
            {
                if (j == intKeyLength) j = 0;
                newBytes[i] = (byte)(dataStr[i] ^ keys[j]);
            }
            return Encoding.UTF8.GetString(newBytes);
        }



    }
}
