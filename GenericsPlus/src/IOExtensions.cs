/*
 * Writes values, arrays and lists to a binary stream and reads them back, choosing the encoding by
 * element type at run time. The public Write and Read overloads put a presence flag first. They
 * route value types, strings and arrays to the value-array pair, and IBinarizable types to the
 * IBinarizable-array pair, where each element goes back through the single-element overload with a
 * flag of its own. Every array is an Int32 count followed by its elements, so reads must mirror
 * the writes in type and order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;

namespace GenericsPlus
{
	public static class IOExtensions
	{
		//> Writing any element into a file
		public static void Write<T>(this BinaryWriter bw, T element) where T : IBinarizable
		{
			// For a value-type T the null test never holds, so the flag is always true.
			if(element==null){
				bw.Write(false); // The element is null!
			}
			else{
				bw.Write(true);
				element.binary_write(bw);
			}
		}
		//< Reading any element from a file
		public static void Read<T>(this BinaryReader br, ref T element) where T : IBinarizable
		{
			// A non-null element is filled in place; only a null one is replaced by an instance
			// from the public parameterless constructor.
			if(br.ReadBoolean()){
				if(element==null){
					ConstructorInfo ci = typeof(T).GetConstructor(Type.EmptyTypes);
					if(ci==null) throw new Exception("The element requires a parameterless constructor to be correctly debinarized");
					element = (T)ci.Invoke(null);
				}
				element.binary_read(br);
			}
			else
			{
				element = default(T); // The element is null!
			}
	      
		}
		/// <summary>
		/// Example: a List&lt;int&gt; holding 5 and 7 becomes byte 1, Int32 2, then Int32 5 and 7,
		/// 13 bytes in all; a null list is the single byte 0.
		/// </summary>
		public static void Write<T>(this BinaryWriter bw, List<T> list)
		{
			if(list!=null)
			{
				bw.Write(true);
				// Value types, arrays and strings take the value-array path; only types it lists
				// are supported, others throw there. Other reference types throw here.
				if(typeof(T).IsValueType || typeof(T).IsArray || typeof(T)==typeof(string))
				{
					bw.WriteValueArray<T>(list.ToArray());
				}
				else if((typeof(T).GetInterface(typeof(IBinarizable).FullName, true))!=null)
				{
					bw.WriteIBinarizableArray<T>(list.ToArray());
				}
				else throw new Exception("Write is not supported for " + typeof(T).ToString() + " types");
			} 
			else
			{
				//The list was null
				bw.Write(false);
			}
		}
		/// <summary>
		/// Same layout as the list overload, so either form can be read back as the other.
		/// </summary>
		public static void Write<T>(this BinaryWriter bw, T[] array)
		{
			if(array!=null)
			{
				bw.Write(true);
				if(typeof(T).IsValueType || typeof(T).IsArray || typeof(T)==typeof(string))
				{
					bw.WriteValueArray<T>(array);
				}
				else if((typeof(T).GetInterface(typeof(IBinarizable).FullName, true))!=null)
				{
					bw.WriteIBinarizableArray<T>(array);
				}
				else throw new Exception("Write is not supported for " + typeof(T).ToString() + " types");
			} 
			else
			{
				//The array was null
				bw.Write(false);
			}
		}
		public static void Read<T>(this BinaryReader br, ref List<T> list)
		{
			if(br.ReadBoolean()) // If the list is not null
			{
				T[] array = new T[0];
				if(typeof(T).IsValueType || typeof(T).IsArray || typeof(T)==typeof(string))
				{
					br.ReadValueArray<T>(ref array);
				}
				else if((typeof(T).GetInterface(typeof(IBinarizable).FullName, true))!=null)
				{
					br.ReadIBinarizableArray<T>(ref array);
				}
				// A new list is assigned, so the caller's previous list object is replaced, not
				// refilled.
				list = new List<T>(array);
			}
			else
			{
				//The list was null
				list = null;
			}
		}
		public static void Read<T>(this BinaryReader br, ref T[] array)
		{
			// A false flag yields an empty array, so a null array comes back with length zero.
			if(br.ReadBoolean()){ //If the array is not null
				if(typeof(T).IsValueType || typeof(T).IsArray || typeof(T)==typeof(string))
				{
					br.ReadValueArray<T>(ref array);
				}
				else if((typeof(T).GetInterface(typeof(IBinarizable).FullName, true))!=null)
				{
					br.ReadIBinarizableArray<T>(ref array);
				}
			}else array = new T[0];
		}

		internal static void WriteIBinarizableArray<T>(this BinaryWriter bw, T[] array) // The list HAS to contain IBinarizable elements
		{
			bw.Write(array.Length);
			for(int i = 0; i < array.Length; i++){
				bw.Write<IBinarizable>(array[i] as IBinarizable);
			}
		}
		internal static void ReadIBinarizableArray<T>(this BinaryReader br, ref T[] array) // The list HAS to contain IBinarizable elements
		{
			// Looked up before the count is read, so a type without the constructor fails before
			// consuming any bytes.
			ConstructorInfo ci = typeof(T).GetConstructor(Type.EmptyTypes);
			if(ci==null) throw new Exception("The element requires a parameterless constructor to be correctly debinarized");
			int size = br.ReadInt32();
			array = new T[size];
			for(int i = 0; i < size; i++){
				// Read fills this instance in place, or sets it to null when the element's flag is
				// false.
				IBinarizable temp = ci.Invoke(null) as IBinarizable;
				br.Read<IBinarizable>(ref temp);
				array[i] = (T)temp;
			}
		}
		/// <summary>
		/// Takes the array as object so each branch can cast it to the concrete array type equal to
		/// T; types not listed, double among them, throw.
		/// </summary>
		internal static void WriteValueArray<T>(this BinaryWriter bw, object boxed_array)
		{
			if(typeof(T) == typeof(int))
			{
				int[] temp_array = boxed_array as int[];
				bw.Write(temp_array.Length);
				for(int i = 0; i < temp_array.Length; i++) bw.Write(temp_array[i]);
			}
			else if(typeof(T) == typeof(string))
			{
				string[] temp_array = boxed_array as string[];
				bw.Write(temp_array.Length);
				// A null string has no length prefix of its own, so it is written as empty.
				for(int i = 0; i < temp_array.Length; i++) bw.Write(temp_array[i] ?? "");
			}
			else if(typeof(T) == typeof(bool))
			{
				bool[] temp_array = boxed_array as bool[];
				bw.Write(temp_array.Length);
				for(int i = 0; i < temp_array.Length; i++) bw.Write(temp_array[i]);
			}
			else if(typeof(T) == typeof(long))
			{
				long[] temp_array = boxed_array as long[];
				bw.Write(temp_array.Length);
				for(int i = 0; i < temp_array.Length; i++) bw.Write(temp_array[i]);
			}
			else if(typeof(T) == typeof(float))
			{
				float[] temp_array = boxed_array as float[];
				bw.Write(temp_array.Length);
				for(int i = 0; i < temp_array.Length; i++) bw.Write(temp_array[i]);
			}
			else if((typeof(T).GetInterface(typeof(IBinarizable).FullName, true))!=null)
			{
				// Reached by IBinarizable value types, which the public overloads route here; each
				// element gets its own flag.
				T[] temp_array = boxed_array as T[];
				bw.Write(temp_array.Length);
				for(int i = 0; i < temp_array.Length; i++) bw.Write<IBinarizable>(temp_array[i] as IBinarizable);
			}
			else if(typeof(T) == typeof(string[]))
			{
				// Inner arrays get a count each but no presence flag.
				string[][] temp_array = boxed_array as string[][];
				bw.Write(temp_array.Length);
				for(int i = 0; i< temp_array.Length; i++) bw.WriteValueArray<string>(temp_array[i]);
			}
			else throw new Exception("WriteValueArray is not supported for " + typeof(T).ToString() + " types");
		}
		/// <summary>
		/// Each branch reads a count, fills a concretely typed array and casts it back to T[],
		/// which holds because T is exactly that type.
		/// </summary>
		internal static void ReadValueArray<T>(this BinaryReader br, ref T[] out_array)
		{
			if(typeof(T) == typeof(int))
			{
				int[] temp_array = new int[br.ReadInt32()];
				for(int i = 0; i < temp_array.Length; i++) temp_array[i] = br.ReadInt32();
				out_array = temp_array as T[];
			}
			else if(typeof(T) == typeof(string))
			{
				string[] temp_array = new string[br.ReadInt32()];
				for(int i = 0; i < temp_array.Length; i++) temp_array[i] = br.ReadString();
				out_array = temp_array as T[];
			}
			else if(typeof(T) == typeof(bool))
			{
				bool[] temp_array = new bool[br.ReadInt32()];
				for(int i = 0; i < temp_array.Length; i++) temp_array[i] = br.ReadBoolean();
				out_array = temp_array as T[];
			}
			else if(typeof(T) == typeof(long))
			{
				long[] temp_array = new long[br.ReadInt32()];
				for(int i = 0; i < temp_array.Length; i++) temp_array[i] = br.ReadInt64();
				out_array = temp_array as T[];
			}
			else if(typeof(T) == typeof(float))
			{
				float[] temp_array = new float[br.ReadInt32()];
				for(int i = 0; i < temp_array.Length; i++) temp_array[i] = br.ReadSingle();
				out_array = temp_array as T[];
			}
			else if((typeof(T).GetInterface(typeof(IBinarizable).FullName, true))!=null)
			{
				// Structs often declare no parameterless constructor, so GetConstructor would find
				// none; Activator.CreateInstance gives their default value instead. The boxed copy
				// is read into, then unboxed into the slot.
				if(typeof(T).IsValueType)
				{
					int size = br.ReadInt32();
					T[] temp_array = new T[size];
					for(int i = 0; i < size; i++)
					{
						IBinarizable temp = Activator.CreateInstance(typeof(T)) as IBinarizable;
						br.Read<IBinarizable>(ref temp);
						temp_array[i] = (T)temp;
					}
					out_array = temp_array;
				}else{
					
				ConstructorInfo ci = typeof(T).GetConstructor(Type.EmptyTypes);
				if(ci==null) throw new Exception("The element requires a parameterless constructor to be correctly debinarized");
				int size = br.ReadInt32();
				T[] temp_array = new T[size];
				for(int i = 0; i < size; i++){
					IBinarizable temp = ci.Invoke(null) as IBinarizable;
					br.Read<IBinarizable>(ref temp);
					temp_array[i] = (T)temp;
				}
				out_array = temp_array;
				}
				
				
			}
			else if(typeof(T) == typeof(string[]))
			{
				string[][] temp_array = new string[br.ReadInt32()][];
				for(int i = 0; i< temp_array.Length; i++) br.ReadValueArray<string>(ref temp_array[i]);
				out_array = temp_array as T[];
			}
			else throw new Exception("ReadValueArray is not supported for " + typeof(T).ToString() + " types");
		}
		/// <summary>
		/// Writes no presence flag, so it pairs with ReadValueList rather than with Read.
		/// </summary>
		internal static void WriteValueList<T>(this BinaryWriter bw, object boxed_list)
		{
			T[] boxed_array = (boxed_list as List<T>).ToArray();
			bw.WriteValueArray<T>(boxed_array);
		}
		internal static List<T> ReadValueList<T>(this BinaryReader br)
		{
			T[] array = new T[0];
			br.ReadValueArray<T>(ref array);
			return new List<T>(array);
		}
	}
}
