/*
 * Extends List<T> with a forgiving indexer and helpers, most of which return new RList copies.
 * Shift, unshift, push, pop, rotate and Compact change the list in place. Out-of-range reads yield
 * default(T), and writes past the end pad with default(T). Binary serialization stores the items
 * as a flagless value array, so only element types the value-array readers and writers list can be
 * stored.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace GenericsPlus
{
	public class RList<T> : List<T>, IBinarizable
	{
		public RList() : base() {}
		public RList(IEnumerable<T> collection) : base(collection) {}
		public RList(int count) : base(count) {}
		public bool empty
		{
			get { return(this.Count == 0); }
		}
		/// <summary>
		/// Hides List's indexer for RList-typed references. Example: with Count 2, list[4] = x adds
		/// default(T) at 2 and 3, then appends x, giving Count 5.
		/// </summary>
		public T this[int i]
		{	get{
				if(i<this.Count && i>=0) return base[i];
				else return default(T);
			}
			set{
				while (i>this.Count) this.Add(default(T));
				if(i==this.Count) this.Add(value);
				else base[i]=value;
			}
		}
		public RList<T> RemoveAll_Ch(Predicate<T>	predicate)
		{
			RList<T> nl = new RList<T>(this);
			nl.RemoveAll(predicate);
			return(nl);
		}
		/// <summary>
		/// Moves the first item to the end and returns it; needs a non-empty list, as RemoveAt(0)
		/// throws otherwise.
		/// </summary>
		public T rotate(bool front_to_back = true)
		{
			T temp = this[0];
			this.RemoveAt(0);
			this.Add(temp);
			return(temp);
		}
		/// <summary>
		/// Strict comparison keeps the first of equal maxima. On an empty list, index stays -1 and
		/// the forgiving getter returns default(T).
		/// </summary>
		public T Max_by(Func<T,long> action)
		{
			int index = -1;
			long Val = long.MinValue;
			for(int i = 0; i < this.Count; i++)
			{
				long retVal = action(this[i]);
				if(retVal > Val)
				{
					index = i;
					Val = retVal;
				}
			}
			return(this[index]);
		}
		public T Min_by(Func<T,int> action)
		{
			int index = -1;
			int Val = int.MaxValue;
			for(int i = 0; i < this.Count; i++)
			{
				int retVal = action(this[i]);
				if(retVal < Val)
				{
					index = i;
					Val = retVal;
				}
			}
			return(this[index]);
		}
		/// <summary>
		/// Duplicates already in this list stay; an item of other is appended only if Contains does
		/// not find it.
		/// </summary>
		public RList<T> Union(RList<T> other)
		{
			RList<T> temp = new RList<T>(this);
			foreach(T ot in other)
			if(!temp.Contains(ot)) temp.Add(ot);
			return(temp);
		}

		public void Each_with_index(Action<T, int> action)
		{
			for(int i = 0; i < this.Count(); i++)
				action(this[i], i);
		}
		/// <summary>
		/// Stops at the first item for which action returns true.
		/// </summary>
		public void EachWithIndexBreak(Func<T,int,bool> action)
		{	
			int index =  0;
			foreach(T t in this)
			{
				if(action(t,index))	break;
				index++;
			}
		}

		public void Each_index(Action<int> action)
		{
			for(int i = 0; i < this.Count(); i++)
				action(i);
		}
		public bool Any(Func<T,bool> function)
		{
			foreach(T t in this)
				if(function(t)) return(true);
			return(false);
		}
		/// <summary>
		/// Compares with object.Equals, so a null item matches a null argument.
		/// </summary>
		public int FindIndex(T item)
		{
			for(int i = 0; i < this.Count;i++)
			if(Equals(this[i], item)) return(i);
			return(-1);
		}

		public int FindIndex(Predicate<T> test)
		{
			for(int i = 0; i < this.Count;i++)
			if(test(this[i])) return(i);
			return(-1);
		}

		/// <summary>
		/// count becomes an exclusive end clamped to Count: with Count 5, From_To(3, 4) gives end 5
		/// and returns items 3 and 4.
		/// </summary>
		public RList<T> From_To(int startindex, int count)
		{
			RList<T> temp = new RList<T>();
			count = Math.Min(startindex + count, this.Count);
			for(int i = startindex; i < count; i++) temp.Add(this[i]);
			return(temp);
		}
		public void unshift(T data)
		{
			this.Insert(0, data);
		}
		/// <summary>
		/// Null items are skipped; returns this list so calls can be chained.
		/// </summary>
		public RList<T> push(T data)
		{
			if(data!=null)  
				{
				this.Add(data);
				return(this);
				}
			else return(this);
		}
		public RList<T> push(RList<T> data)
		{
			if(data!=null)  
				{
				this.AddRange(data);
				return(this);
				}
			else return(this);
		}
		public RList<T> uniq
		{
			get
			{
				RList<T> temp = new RList<T>();
				foreach(T t in this)
					if(!temp.Contains(t)) temp.Add(t);
				return(temp);
			}
		}
		public RList<T> reverse
		{
			get
			{
				RList<T> temp = new RList<T>(this.Count);
				for(int i=this.Count-1; i>=0; i--)
				{
					temp.Add(this[i]);
				}
				return(temp);
			}
		}
		public RList<T> Concat(RList<T> b)
		{
			RList<T> temp = new RList<T>(this);
			temp.AddRange(b);
			return(temp);
		}
		public RList<T> Concat(T b)
		{
			RList<T> temp = new RList<T>(this);
			temp.Add(b);
			return(temp);
		}
		public T shift()
		{
			if(this.Count>0)
			{
				T temp = this[0];
				base.Remove(temp);
				return(temp);
			}
			else return(default(T));
		}
		/// <summary>
		/// Example: [null, a, null, b] becomes [a, null, null, b] at i = 0, then [a, b, null, null]
		/// at i = 1; Count does not change.
		/// </summary>
		public void Compact()
		{
			if(this.Count>0)
			for(int i = 0; i < this.Count - 1; i++)
				if(this[i] == null)
				{
					for(int j = i + 1; j < this.Count;j++)
						if(this[j] != null)
						{
							// The item moves down into the gap, which leaves the nulls at the end.
							this[i] = this[j];
							this[j] = default(T);
							break;
						}
				}
		}
		public RList<T1> Collect<T1>(Func<T,T1> function)
		{
			RList<T1> temp = new RList<T1>();
			foreach(T t in this)
				temp.Add(function(t));
			return(temp);
		}
		public RList<T> Select(Func<T,bool> function)
		{
			RList<T> temp = new RList<T>();
			foreach(T t in this)
				if(function(t)) temp.Add(t);
			return(temp);
		}
		public T Max_by(Func<T,float> action)
		{
			int index = -1;
			float Val = float.MinValue;
			for(int i = 0; i < this.Count; i++)
			{
				float retVal = action(this[i]);
				if(retVal > Val)
				{
					index = i;
					Val = retVal;
				}
			}
			return(this[index]);
		}
		public T pop()
		{
			if(this.Count>0)
			{
				T temp = this[this.Count-1];
				this.RemoveAt(this.Count-1);
				return(temp);
			}
			else return(default(T));
		}
		public override string ToString()
		{
			return(base.ToString());
		}

		/// <summary>
		/// The layout is WriteValueArray's count and elements, with no presence flag, and
		/// binary_read reads it back.
		/// </summary>
		public void binary_write(BinaryWriter bw)
		{
 			bw.WriteValueArray<T>(this.ToArray());
		}
		public void binary_read(BinaryReader br)
		{
			// Cleared first so the list holds only the items read.
			this.Clear();
			T[] temp = new T[0];
			br.ReadValueArray<T>(ref temp);
			this.AddRange(temp);
		}
	}
}
