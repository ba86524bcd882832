/*
 * HashSet that serializes its items as one List under "setaslist" and rebuilds the set from it on
 * deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
 
namespace Utils
{
	[Serializable()]
	public class SerializableSet <T> : HashSet<T>, ISerializable
	{
		public SerializableSet() : base() {}
		
		public SerializableSet(SerializationInfo info, StreamingContext context) : base()
		{
			var aList = (List<T>)info.GetValue("setaslist", typeof(List<T>));
			// UnionWith drops duplicate items under the default comparer instead of throwing.
			this.UnionWith(aList);
		}
		
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("setaslist", new List<T>(this), typeof(List<T>));
		}
	}
}
