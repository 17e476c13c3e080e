/*
 * Adds to SDictionary an indexer that returns default(TValue) for a missing key, removal by key or
 * value predicate, and a clone that copies values.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GenericsPlus 
{
	public class RDictionary<TKey,TValue> : SDictionary<TKey,TValue>, IBinarizable
	{
		public RDictionary() : base() { }
		public new TValue this[TKey key]
		{
			get
			{
				if(this.ContainsKey(key)) return base[key];
				else return default(TValue);
			}
			set
			{
				base[key]=value;
			}
		}

		public void Remove_if(Predicate<TValue> predicate)
		{
			// Keys are copied first because removing entries while enumerating Keys would
			// invalidate the enumerator.
			TKey[] tempkeys = new TKey[this.Keys.Count];
			this.Keys.CopyTo(tempkeys,0);
			foreach(TKey tempkey in tempkeys) if(predicate(this[tempkey])) this.Remove(tempkey);
		}
		public void Remove_if(Predicate<TKey> predicate)
		{
			TKey[] tempkeys = new TKey[this.Keys.Count];
			this.Keys.CopyTo(tempkeys,0);
			foreach(TKey tempkey in tempkeys) if(predicate(tempkey)) this.Remove(tempkey);
		}

		public RDictionary<TKey,TValue> Clone()
		{
			RDictionary<TKey,TValue> cln = new RDictionary<TKey, TValue>();
			// Keys are shared; each value is copied through ICloneable, so TValue must implement
			// it.
			foreach(TKey key in this.Keys) cln[key] = (TValue)(this[key] as ICloneable).Clone();
			return cln;
		}
		public override void binary_read(BinaryReader br)
		{
			base.binary_read(br);
		}

		public override void binary_write(BinaryWriter bw)
		{
			base.binary_write(bw);
		}
	}
}
