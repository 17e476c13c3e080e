/*
 * Ruby-style string and character helpers written as static extension methods, covering ASCII
 * uppercasing, first-match and all-match regex scans, plain replacement, and a callback for each
 * newline-separated line. None of them keeps any state.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using GenericsPlus;
namespace RGSS_XNA
{
    // The following extensions are targeted to work on text formatting
    public static class TextExtensions
    {
        public static char Upcase(this char character)
        {
            // Only ASCII a to z are shifted. For 'c' (99), subtracting 32 gives 'C' (67); digits
            // and accented letters come back unchanged.
            if (character >= 'a' && character <= 'z')
            {
                character = (char)(character - ('a' - 'A'));
            }
            return character;
        }

        public static string scan_one(this string text, string pattern)
        {
            Regex re = new Regex(pattern);
            var match = re.Match(text);
            // When nothing matches, Match.Value is the empty string.
            return match.Value;
        }

        public static string MyReplace(this string originale, string oldValue, string newValue)
        {
            return originale.Replace(oldValue, newValue);
        }

        public static RList<string> scan(this string text, string pattern)
        {
            Regex re = new Regex(pattern);
            MatchCollection col = re.Matches(text);
            RList<string> return_value = new RList<string>();
            foreach (Match match in col)
            {
                return_value.Add(match.Value);
            }
            return return_value;
        }
        public static void Each_line(this string text, Action<string> action)
        {
            // Splits only on "\n", so text with "\r\n" keeps a trailing "\r" on each line, and a
            // final newline yields one last empty line for the action.
            var list = text.Split(new[] { "\n" }, StringSplitOptions.None);
            foreach (var s in list)
            {
                action(s);
            }
        }
    }
}
