using System;

namespace RGSS_XNA {
	public static class Mathf {
		/// <summary>
		/// Clamps an integer to min..max; if min exceeds max, max wins.
		/// </summary>
		public static int Clamp(int value, int min, int max) { return Math.Min(Math.Max(value, min), max); }
	}
}
