/*
 * Dictionary that serializes through ISerializable as two parallel lists, "keys" and "values".
 * GetObjectData writes them in enumeration order, and the deserialization constructor rebuilds the
 * entries pair by pair.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
 
 
namespace Utils
{
	[Serializable]
	public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializable
	{

		public SerializableDictionary() : base() { }

		public SerializableDictionary(SerializationInfo info, StreamingContext context)
			: base()
		{
			List<TKey> keys = (List<TKey>)info.GetValue("keys", typeof(List<TKey>));
			List<TValue> values = (List<TValue>)info.GetValue("values", typeof(List<TValue>));
			// Mismatched counts throw with both numbers rather than pairing keys with the wrong
			// values.
			if (keys.Count != values.Count)
			{
				throw new Exception(string.Format("Found {0} keys and {1} values in deserialized dictinoary", 
				                                   keys.Count, values.Count));
			}
			for (int i = 0; i < keys.Count; i++)
			{
				// Add throws if the stored keys contain a duplicate.
				this.Add(keys[i], values[i]);
			}
		}
		/// <summary>
		/// Callers must hold serialization-formatter permission.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			var keys = new List<TKey>();
			var values = new List<TValue>();
			foreach (var item in this)
			{
				keys.Add(item.Key);
				values.Add(item.Value);
			}
			info.AddValue("keys", keys, typeof(List<TKey>));
			info.AddValue("values", values, typeof(List<TValue>));
		}
	}
}
