/*
 * Static helpers that give Ruby-like behaviour to the port: truthiness and integer coercion of
 * boxed values, end-exclusive integer ranges, a seeded random source, and substring or regex
 * slicing and substitution, where each _ip variant takes the string by ref and writes the changed
 * text back to the caller's variable.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GenericsPlus;

namespace RGSS_XNA
{
    public static class GM
    {
        /// <summary>
        /// The fixed seed makes every run of the program draw the same sequence from both rand
        /// overloads.
        /// </summary>
        private static Random rangen = new Random(165165);

        /// <summary>
        /// Null is false, any non-null reference object (even an empty string) is true, and a boxed
        /// int or float is true when non-zero.
        /// </summary>
        public static bool to_bool(object o)
        {
            if (o == null) return false;
            Type type = o.GetType();
            if (type.IsClass)
            {
                return (o != null);
            }
            if (type.IsValueType)
            {
                if(o is int) return ((int)o !=0);
                if(o is float) return ((float)o !=0);
            }
            return false;
        }
        /// <summary>
        /// A float is truncated toward zero, so 2.7f gives 2 and -2.7f gives -2; any non-null
        /// reference object gives 1.
        /// </summary>
        public static int to_int(object o)
        {
            if (o == null) return 0;
            Type type = o.GetType();
            if (type.IsClass)
            {
                if (o == null) return 0;
                return 1;
            }
            if (type.IsValueType)
            {
                if (o is int) return (int)o ;
                if (o is float) return (int)(float)o;
            }
            return 0;
        }
        /// <summary>
        /// The end is exclusive: From_To(3, 6) yields 3, 4, 5, and From_To(4, 4) yields an empty
        /// list.
        /// </summary>
        public static RList<int> From_To(int start, int end)
        {
            if (end < start) throw new Exception("End must be bigger than start in fromto :-D");
            RList<int> list = new RList<int>(end - start);
            for (int i = start; i < end; i++)
            {
                list.Add(i);
            }
            return list;
        }
        public static float rand()
        {
            return (float)rangen.NextDouble();
        }
        public static int rand(int maxvalue)
        {
            return rangen.Next(maxvalue);
        }

        /// <summary>
        /// Cuts the characters from start up to but not including end out of text and returns them,
        /// so "abcdef" with 1 and 3 returns "bc" and leaves text as "adef".
        /// </summary>
        public static string slice_ip(ref string text, int start, int end)
        {
            string sliced = text.Substring(start, end - start);
            text = text.Remove(start, end - start);
            return sliced;
        }
        public static string slice_ip(ref string text, string pattern)
        {
            Regex regexp = new Regex(pattern);
            Match match = regexp.Match(text);
            // An empty match counts as no match, so text is left unchanged and null is returned.
            if (match.Value.Length > 0)
            {
                // A count of 1 removes only the first match, the same one that Match found.
                text = regexp.Replace(text, "", 1);
                return match.Value;
            }
            return null;
        }
        public static string slice(string text, int start, int end)
        {
            return text.Substring(start, end - start);
        }
        public static string slice(string text, string pattern)
        {
            Regex regexp = new Regex(pattern);
            Match match = regexp.Match(text);
            if (match.Value.Length > 0)
            {
                return match.Value;
            }
            return null;
        }
        public static void gsub_ip(ref string text, string pattern, string new_value)
        {
            Regex regex = new Regex(pattern);
            text = regex.Replace(text, new_value);
        }
        /// <summary>
        /// Each match is replaced by func applied to the first run of digits inside the matched
        /// text, so pattern "&lt;\d+&gt;" on "a&lt;12&gt;b" calls func(12); a match with no digits
        /// makes int.Parse throw a FormatException.
        /// </summary>
        public static void gsub_ip(ref string text, string pattern, Func<int, string> func)
        {
            Regex regex = new Regex(pattern);
            Regex int_finder = new Regex(@"(\d+)");
            text = regex.Replace(text, m =>func(int.Parse(int_finder.Match(m.Value).Value)));
        }
    }

    
}
