/*
 * Keeps a generic Dictionary behind a private lock object. Writes (indexer set, Add, Remove) run
 * under that lock, while reads (indexer get, ContainsKey, Get) reach the inner dictionary
 * directly. Add and Remove test the key before taking the lock and test it again inside, so they
 * lock only when a change looks needed.
 */
using System.Collections.Generic;

namespace System.Framework
{
	/// <summary>
	/// 安全字典
	/// </summary>
	/// <typeparam name="TKey"></typeparam>
	/// <typeparam name="TValue"></typeparam>
	public class CDictionary<TKey, TValue>
	{
		#region 索引器
		public TValue this[TKey key]
		{
			// The indexer throws KeyNotFoundException for a missing key, whereas Get returns a
			// fallback.
			get { return TDicts[key]; }
			set { lock (lockobject) TDicts[key] = value; }
		}
		#endregion

		#region 添加 存储
		/// <summary>
		/// 添加一个存储值
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		public void Add(TKey key, TValue value)
		{
			// isTrue records whether Monitor.Enter really took the lock, so finally releases only
			// a lock this call holds.
			bool isTrue = false;
			if (!TDicts.ContainsKey(key))
			{
				try
				{
					System.Threading.Monitor.Enter(lockobject, ref isTrue);
					// Another thread may add the key between the outer check and the lock; the
					// value is then overwritten, so Add acts as add-or-replace and never throws on
					// a duplicate key.
					if (!TDicts.ContainsKey(key))
					{
						TDicts.Add(key, value);
						// Returning inside try still runs finally, which releases the lock.
						return;
					}
					TDicts[key] = value;
				}
				finally
				{
					if (isTrue) System.Threading.Monitor.Exit(lockobject);
				}
			}
			else lock (lockobject) TDicts[key] = value;
		}


		public bool ContainsKey(TKey key)
		{
			return TDicts.ContainsKey(key);
		}

		/// <summary>
		/// 获取值
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public TValue Get(TKey key)
		{
			return Get(key, default(TValue));
		}

		/// <summary>
		/// 获取值
		/// </summary>
		/// <param name="key"></param>
		/// <param name="defValue"></param>
		/// <returns></returns>
		public TValue Get(TKey key, TValue defValue)
		{
			// A missing key yields defValue; on an empty dictionary Get("x", 5) returns 5, and
			// Get(key) returns default(TValue).
			if (!TDicts.ContainsKey(key)) return defValue;
			return TDicts[key];
		}

		/// <summary>
		/// 删除键和值
		/// </summary>
		/// <param name="key"></param>
		public void Remove(TKey key)
		{
			bool isTrue = false;
			// A missing key makes Remove do nothing, without locking.
			if (TDicts.ContainsKey(key))
			{
				try
				{
					System.Threading.Monitor.Enter(lockobject, ref isTrue);
					if (TDicts.ContainsKey(key)) TDicts.Remove(key);
				}
				finally
				{
					if (isTrue) System.Threading.Monitor.Exit(lockobject);
				}
			}
		}
		#endregion

		#region 字段
		private readonly object lockobject = new object();
		private Dictionary<TKey, TValue> TDicts = new Dictionary<TKey, TValue>();
		#endregion
	}
}
