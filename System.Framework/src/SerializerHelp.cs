/*
 * Converts objects to XML or JSON and back, either through files opened with FileStream or through
 * in-memory strings. XmlSerializer and DataContractJsonSerializer are built for the runtime type
 * of the object being written, or for the requested type when reading. File methods rethrow any
 * failure after closing the stream in finally. String methods log through WriteEx and return null,
 * default(T) or an empty string, except JsonOTS, which has no catch and lets exceptions reach the
 * caller.
 */
using System;
using System.Web;
using System.IO;
using System.Xml.Serialization;
using System.Framework.Converter;
using System.Text;
using System.Runtime.Serialization.Json;

namespace System.Framework
{
	/// <summary>
	/// 序列化 帮助类 和 释放类
	/// </summary>
	public class SerializerHelp
	{
		public static object XmlFTO(Type objType, string path)
		{
			FileStream fs = null;
			try
			{
				XmlSerializer objSerializer = new XmlSerializer(objType);
				// FileMode.Open throws when the file is missing. FileShare.ReadWrite lets other
				// handles read or write the file while it is deserialized.
				fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				object obj = objSerializer.Deserialize(fs);
				return obj;
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				// fs stays null if the FileStream constructor threw, and the check keeps finally
				// from failing on it.
				if (fs != null) fs.Close();
			}
		}

		/// <summary>
		/// 将xml文件序列化为对象   返回对象
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="path"></param>
		/// <returns></returns>
		public static T XmlFTT<T>(string path)
		{
			FileStream fs = null;
			try
			{
				XmlSerializer objSerializer = new XmlSerializer(typeof(T));
				fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				return (T)objSerializer.Deserialize(fs);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (fs != null) fs.Close();
			}
		}

		/// <summary>
		/// 将对象序列化为xml文件
		/// </summary>
		/// <param name="obj">保存的对象</param>
		/// <param name="path">xml文件地址</param>
		public static void XmlOTF(object obj, string path)
		{
			FileStream fs = null;
			try
			{
				// The serializer comes from obj.GetType(), so a null obj fails here, before the
				// file is opened.
				XmlSerializer objSerializer = new XmlSerializer(obj.GetType());
				// FileMode.Create truncates an existing file, so a serialization error can leave
				// it empty or partly written.
				fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				objSerializer.Serialize(fs, obj);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (fs != null) fs.Close();
			}
		}

		/// <summary>
		/// 将xml 字符串 转化为 object
		/// </summary>
		/// <param name="xml"></param>
		/// <param name="objType"></param>
		/// <returns></returns>
		public static object XmlSTO(string xml, Type objType)
		{
			try
			{
				XmlSerializer objSerializer = new XmlSerializer(objType);
				// XmlSTO passes Encoding.UTF8 to ToStringStream explicitly, whereas XmlSTT relies
				// on that extension's default.
				return objSerializer.Deserialize(xml.ToStringStream(Encoding.UTF8));
			}
			catch (Exception e)
			{
				e.WriteEx("将 xml 字符串 转化为 object ");
				return null;
			}
		}

		/// <summary>
		/// 将xml 字符串 转化为 object
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="xml"></param>
		/// <returns></returns>
		public static T XmlSTT<T>(string xml)
		{
			try
			{
				XmlSerializer objSerializer = new XmlSerializer(typeof(T));
				return (T)objSerializer.Deserialize(xml.ToStringStream());
			}
			catch (Exception e)
			{
				e.WriteEx("将 xml 字符串 转化为 object ");
				return default(T);
			}
		}

		/// <summary>
		/// 将 object 类型 转化为 xml 字符串
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static string XmlOTS(object obj)
		{
			try
			{
				XmlSerializer objSerializer = new XmlSerializer(obj.GetType());
				MemoryStream Stream = new MemoryStream();
				objSerializer.Serialize(Stream, obj);
				return Stream.ToStreamBytes().ToBytesString();
			}
			catch (Exception e)
			{
				e.WriteEx("将 object 类型 转化为 xml 字符串");
				return string.Empty;
			}
		}


		//将对象序列化为json字符串
		public static string JsonOTS(object obj)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				DataContractJsonSerializer ser = new DataContractJsonSerializer(obj.GetType());
				ser.WriteObject(ms, obj);
				// The serializer writes UTF-8 into the MemoryStream, which is decoded with UTF-8
				// to form the string.
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		public static T JsonSTT<T>(string jsonStr)
		{
			try
			{
				// Null, empty or whitespace input returns default(T) without parsing: null for a
				// reference type, 0 for int.
				if (!string.IsNullOrWhiteSpace(jsonStr))
				{
					using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonStr)))
					{
						DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
						return (T)ser.ReadObject(ms);
					}
				}
				return default(T);
			}
			catch (Exception e)
			{
				e.WriteEx("将 json 字符串 序列化");
				return default(T);
			}
		}

		/// <summary>
		/// 将对象序列化为json格式文件
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="path"></param>
		public static void JsonOTF(object obj, string path)
		{
			FileStream fs = null;
			try
			{
				var ser = new DataContractJsonSerializer(obj.GetType());
				// FileMode.Create truncates an existing file before the JSON is written.
				fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				ser.WriteObject(fs, obj);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (fs != null) fs.Close();
			}
		}

		/// <summary>
		/// json格式文件序列化为对象
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="path"></param>
		/// <returns></returns>
		public static object JsonFTO(object obj, string path)
		{
			FileStream fs = null;
			try
			{

				// Only obj's runtime type is used, to choose the serializer. ReadObject returns a
				// new instance and leaves obj unchanged.
				var ser = new DataContractJsonSerializer(obj.GetType());
				fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				return ser.ReadObject(fs);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (fs != null) fs.Close();
			}
		}
	}
}
