/*
 * Returns the first element matching the predicate, or default(T) when none matches.
 */
using System;
using System.Collections.Generic;

namespace GenericsPlus
{
	public static class ArrayExtensions
	{
		public static T Find<T>(this IEnumerable<T> array, Predicate<T> predicate)
		{
			foreach(T elm in array) if(predicate(elm)) return(elm);
			return(default(T));
		}
	}
}
