/*
 * Wraps one shared Random with a fixed seed, so each run yields the same sequence of values.
 */
using System;

namespace RGSS_XNA {
	public static class rand {
		static Random rangen = new Random(464);

		public static double Next() { return rangen.NextDouble(); }
		public static int Next(int max) { return rangen.Next(max); }
	}
}
