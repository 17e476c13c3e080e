/*
 * Extension helpers covering string and list utilities, integer and float math, sequence folds and
 * min/max, angle arithmetic in radians, colour parsing, and texture cropping, filling and PNG
 * dumps. A set of ContentTypeReader classes follows that loads RPG data records. A null existing
 * instance is filled through ContentReader.Read(ref ...) and returned. The map reader instead
 * always starts from a new map. The angle helpers all reduce inputs with the % operator, which
 * keeps the sign of the dividend, and then shift the result into the needed range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GenericsPlus;
using System.IO;

namespace RGSS_XNA
{
    public static class Extensions
    {
        /// <summary>
        /// Forwards Next to RGSS_XNA.rand, so code inside Extensions that writes rand.Next binds to
        /// this nested class first.
        /// </summary>
        public static class rand { public static int Next(int max) { return RGSS_XNA.rand.Next(max); } }
        /// <summary>
        /// Joins the strings in list order with no separator, and an empty list returns "". Each +=
        /// builds a new string, so the cost grows with the square of the total length.
        /// </summary>
        public static string merge(this RList<string> list)
        {
            string merged = "";
            foreach (string str in list)
            {
                merged += str;
            }
            return merged;
        }
        /// <summary>
        /// Splits on "\n" only, so a "\r" stays on the line and a trailing newline yields a final
        /// empty line.
        /// </summary>
        public static void Each_line(this string text, Action<string> action)
        {
            string[] lines = text.Split(new[]{"\n"}, StringSplitOptions.None);
            foreach (string line in lines)
            {
                action(line);
            }
        }
        /// <summary>
        /// Casting to int truncates toward zero, so -1.5 becomes -1, not -2.
        /// </summary>
        public static Vector2 Floor(this Vector2 vec)
        {
            return new Vector2((int)vec.X, (int)vec.Y);
        }
        /// <summary>
        /// Pos and Size split a rectangle into its corner and its extent as vectors, e.g.
        /// (3,4,10,20) gives (3,4) and (10,20).
        /// </summary>
        public static Vector2 Pos(this Rectangle rect)
        {
            return new Vector2(rect.X, rect.Y);
        }
        public static Vector2 Size(this Rectangle rect)
        {
            return new Vector2(rect.Width, rect.Height);
        }

        // Math
        public static int abs(this int value)
        {
            return Math.Abs(value);
        }
        public static float abs(this float value)
        {
            return Math.Abs(value);
        }
        /// <summary>
        /// Math.Round defaults to round-half-to-even, so 2.5 becomes 2 and 3.5 becomes 4 before the
        /// cast.
        /// </summary>
        public static int round(this double value)
        {
            return (int)Math.Round(value);
        }
        /// <summary>
        /// Linear scan that stops at the first match; an empty array returns false.
        /// </summary>
        public static bool Contains(this int[] values, int value)
        {
            foreach (var item in values)
            {
                if (item == value) return true;
            }
            return false;
        }
        /// <summary>
        /// A count of zero or less runs the action zero times.
        /// </summary>
        public static void Times(this int max, Action action)
        {
            if(max >0)for (int i = 0; i < max; i++) action();
        }
        /// <summary>
        /// Passes the index 0 to max-1 to the action; a count of zero or less runs no iterations.
        /// </summary>
        public static void Times(this int max, Action<int> action)
        {
            for (int i = 0; i < max; i++) action(i);
        }
        /// <summary>
        /// Copies the keys into an array and sorts it ascending through SortOut, e.g. keys {5,1,3}
        /// give [1,3,5].
        /// </summary>
        public static RList<int> Sort(this Dictionary<int,int>.KeyCollection coll)
        {
            int[] values = new int[coll.Count];
            coll.CopyTo(values, 0);
            return SortOut(values);
        }
        /// <summary>
        /// Builds the list 0 to max-1, e.g. 3 gives [0,1,2]; zero or negative gives an empty list.
        /// </summary>
        public static RList<int> Times(this int max)
        {
            RList<int> list = new RList<int>();
            for (int i = 0; i < max; i++)
            {
                list.Add(i);
            }
            return list;
        }
        /// <summary>
        /// Boxing check, so value types are never null and always return one.
        /// </summary>
        public static T1 Or<T1>(this T1 one, T1 other)
        {
            return (object)one != null ? one : other;
        }
        /// <summary>
        /// -1 is the "unset" marker for ints, unlike the null test above.
        /// </summary>
        public static int Or(this int one, int other)
        {
            return one != -1 ? one : other;
        }
        /// <summary>
        /// Builds a new RList from the sequence and sorts that list, returning it.
        /// </summary>
        public static RList<T1> SortOut<T1>(this IEnumerable<T1> a) where T1 : IComparable<T1>
        {
            RList<T1> list = new RList<T1>(a);
            list.Sort();
            return list;
        }
        public static void Each<T1>(this IEnumerable<T1> a, Action<T1> action)
        {
            // A null sequence is skipped silently instead of throwing.
            if (a != null)
            {
                foreach (T1 item in a)
                {
                    action(item);
                }
            }
        }

        /// <summary>
        /// Left fold: each item is combined with the running value, e.g. {1,2,3} from 0 with
        /// addition gives 6; an empty sequence returns startingValue.
        /// </summary>
        public static T2 Inject<T1,T2>(this IEnumerable<T1> a, T2 startingValue, Func<T2, T1, T2> function)
        {
            T2 value = startingValue;
            foreach (var item in a)
            {
                value = function(value, item);
            }
            return value;
        }
        /// <summary>
        /// Empty input returns 0 rather than int.MinValue; the input is enumerated twice.
        /// </summary>
        public static int Max(this IEnumerable<int> a)
        {
            if (a.Count() == 0) return 0;
            int value = int.MinValue;
            foreach (var item in a)
            {
                if (item > value) value = item;
            }
            return value;
        }
        /// <summary>
        /// Mirrors the int Max: empty input returns 0, and {4,-2,7} gives -2.
        /// </summary>
        public static int Min(this IEnumerable<int> a)
        {
            if (a.Count() == 0) return 0;
            int value = int.MaxValue;
            foreach (var item in a)
            {
                if (item < value) value = item;
            }
            return value;
        }
        /// <summary>
        /// Unlike the int overloads, empty input returns float.MinValue, not 0.
        /// </summary>
        public static float Max(this IEnumerable<float> a)
        {
            // float.MinValue is the most negative finite float, so any finite item replaces it;
            // NaN items fail the comparison and are skipped.
            float value = float.MinValue;
            foreach (var item in a)
            {
                if (item > value) value = item;
            }
            return value;
        }
        /// <summary>
        /// Empty input returns float.MaxValue.
        /// </summary>
        public static float Min(this IEnumerable<float> a)
        {
            float value = float.MaxValue;
            foreach (var item in a)
            {
                if (item < value) value = item;
            }
            return value;
        }
        /// <summary>
        /// Null and "" count as empty; a string of spaces does not.
        /// </summary>
        public static bool empty(this string s)
        {
            return s == null || s.Length == 0;
        }
        /// <summary>
        /// Angles are first reduced to [0, 2π); when the range then wraps past zero, e.g. min 5.5
        /// and max 0.5, the test becomes an OR.
        /// </summary>
        public static bool IsBetween(this float value, float minAngle, float maxAngle)
        {
            // Checked before wrapping, so min must be numerically below max as given.
            if (minAngle >= maxAngle) throw new Exception();
            // The remainder keeps the sign, so -1 becomes -1 and then about 5.28 after adding 2π.
            value %= (float)(2 * Math.PI);
            if (value < 0) value += (float)(2 * Math.PI);
            minAngle %= (float)(2 * Math.PI);
            if (minAngle < 0) minAngle += (float)(2 * Math.PI);
            maxAngle %= (float)(2 * Math.PI);
            if (maxAngle < 0) maxAngle += (float)(2 * Math.PI);

            // Bounds are exclusive here, e.g. min 1, max 2: 1.5 passes, 1 does not.
            if (minAngle < maxAngle)
            {
                return value < maxAngle && value > minAngle;
            }
            else
            {
                // Bounds are inclusive in this branch. Min 0 and max 2π both reduce to 0, which
                // lands here and makes every value pass.
                return value <= maxAngle || value >= minAngle;
            }
        }
        /// <summary>
        /// Result lies in [-π, π]: 0.1 minus 6.2 is -6.1, then plus 2π gives about 0.18.
        /// </summary>
        public static float SubtractAngle(this float value, float angle)
        {
            // Both angles are reduced to [0, 2π) first, so their difference lies in (-2π, 2π) and
            // one correction of 2π is enough.
            value %= (float)(2 * Math.PI);
            if (value < 0) value += (float)(2 * Math.PI);
            angle %= (float)(2 * Math.PI);
            if (angle < 0) angle += (float)(2 * Math.PI);

            float diff = value - angle;
            if (diff > Math.PI) diff = diff - (float)(2 * Math.PI);
            if (diff < -Math.PI) diff = diff + (float)(2 * Math.PI);
            return diff;
        }
        /// <summary>
        /// Maps to [-π, π] using the sign of the remainder, so 4 becomes about -2.28.
        /// </summary>
        public static float WrapAngle(this float angle)
        {
            angle = angle % MathHelper.TwoPi;
            // Only magnitudes past π are shifted, so -4 becomes about 2.28 while 3 stays 3.
            if (Math.Abs(angle) > MathHelper.Pi)
            {
                angle -= Math.Sign(angle) * 2 * MathHelper.Pi;
            }
            return angle;
        }

        /// <summary>
        /// Expects text like "{r,g,b,a}": the first character is dropped from red and "}" removed
        /// from alpha; out-of-range parts throw.
        /// </summary>
        public static Color Parse(this Color color, string value)
        {
            // Fewer than four comma-separated parts makes the indexing throw. byte.Parse accepts
            // surrounding whitespace, so "{1, 2, 3, 4}" parses.
            string[] rgba = value.Split(new[]{','});

            // Remove(0,1) drops the first character whatever it is, so the opening brace must be
            // exactly one character.
            color.red = byte.Parse(rgba[0].Remove(0,1));
            color.green = byte.Parse(rgba[1]);
            color.blue = byte.Parse(rgba[2]);
            color.alpha = byte.Parse(rgba[3].Replace("}",""));
            return color;
        }
        /// <summary>
        /// Margins are trimmed from each side; they must leave a positive size inside the source.
        /// </summary>
        public static Texture2D Crop(this Texture2D source, GraphicsDevice device,int left, int top, int right, int bottom)
        {
            // New size is the source minus both margins, e.g. 100x80 with left 10, top 5, right
            // 20, bottom 5 gives 70x70 read from (10,5).
            Texture2D cropped = new Texture2D(device, source.Width - left - right, source.Height - top - bottom);
            Microsoft.Xna.Framework.Color[] img = new Microsoft.Xna.Framework.Color[cropped.Width * cropped.Height];
            // Reads that rectangle from mip level 0 into the buffer, which SetData then writes to
            // the new texture.
            source.GetData(0, new Rectangle(left, top, cropped.Width, cropped.Height), img, 0, img.Length);
            cropped.SetData(img);
            return cropped;
        }
        /// <summary>
        /// The rectangle must fit inside the texture or SetData throws.
        /// </summary>
        public static void fill_rect(this Texture2D tex, int x, int y, int width, int height, Color color)
        {
            // Builds a width*height buffer of one colour and writes it to level 0 inside the
            // rectangle, leaving the rest of the texture unchanged.
            int size = width * height;
            var rect = new Rectangle(x, y, width, height);
            Microsoft.Xna.Framework.Color[] pixdata = new Microsoft.Xna.Framework.Color[size];
            for (int i = 0; i < pixdata.Length; i++)
			{
                pixdata[i] = color;
			}
            tex.SetData(0, rect, pixdata, 0, size);
        }
        // Just for debugging
        public static void SaveChannels(this Texture2D source)
        {
            // Writes red.png, green.png, blue.png and alpha.png with paths relative to the current
            // directory.
            SaveChannelPng(source, 0, "red");
            SaveChannelPng(source, 1, "green");
            SaveChannelPng(source, 2, "blue");
            SaveChannelPng(source, 3, "alpha");
        }
        /// <summary>
        /// Channel 4 writes the image unchanged; 0 to 3 write that channel as opaque grey.
        /// </summary>
        public static void SaveChannelPng(this Texture2D source, short channel, String filename)
        {
            if (channel < 0 || channel > 4) throw new ArgumentOutOfRangeException("channel");
            // The copy matches the source size, with no mipmaps and Color format, so it can hold
            // the edited pixels.
            Texture2D newimage = new Texture2D(source.GraphicsDevice, source.Width, source.Height, false, SurfaceFormat.Color);
            Microsoft.Xna.Framework.Color[] img = new Microsoft.Xna.Framework.Color[source.Width * source.Height];
            source.GetData(img);

            // Channel 4 skips the loop, so the source pixels are saved unchanged.
            if (channel != 4)
            {
                for (int i = 0; i < img.Length; i++)
                {
                    byte component;
                    switch (channel)
                    {
                        case 0: component = img[i].R; break;
                        case 1: component = img[i].G; break;
                        case 2: component = img[i].B; break;
                        case 3: default: component = img[i].A; break;
                    }
                    img[i].R = component;
                    img[i].G = component;
                    img[i].B = component;
                    // Alpha is forced to 255 so the grey value stays visible where the source
                    // pixel was transparent.
                    img[i].A = 255;
                }
            }

            newimage.SetData(img);
            // FileMode.Create overwrites an existing file of the same name.
            FileStream stream = new FileStream(filename + ".png", FileMode.Create);
            newimage.SaveAsPng(stream, newimage.Width, newimage.Height);
            stream.Close();
            // Only the temporary copy is disposed; the source texture stays with the caller.
            newimage.Dispose();
        }
        public static void SavePngShort(this Texture2D source, String filename)
        {
            // Saves the source texture directly without a copy; the file is overwritten if it
            // exists.
            FileStream stream = new FileStream(filename + ".png", FileMode.Create);
            source.SaveAsPng(stream, source.Width, source.Height);
            stream.Close();
        }
    }

    /// <summary>
    /// Loads an array of records through ContentReader; an existing instance is returned untouched.
    /// </summary>
    public class CustomArrayReader<T> : Microsoft.Xna.Framework.Content.ContentTypeReader<T[]> where T : GenericsPlus.IBinarizable, new()
    {
        /// <summary>
        /// When the existing instance is null, ContentReader.Read(ref ...) fills that variable, and
        /// the same variable is returned.
        /// </summary>
        protected override T[] Read(Microsoft.Xna.Framework.Content.ContentReader input, T[] existingInstance)
        {
            if (existingInstance == null) input.Read(ref existingInstance);
            return existingInstance;
        }
    }
    
    /// <summary>
    /// Each subclass fixes the generic array reader to one record type, giving a non-generic reader
    /// class per data array.
    /// </summary>
    public class CustomReader_Actors : CustomArrayReader<global::RPG.Actor>{ }
    public class CustomReader_Items : CustomArrayReader<global::RPG.Item>{ }
    public class CustomReader_Enemies : CustomArrayReader<global::RPG.Enemy>{ }
    public class CustomReader_Animations : CustomArrayReader<global::RPG.Animation>{ }
    public class CustomReader_Armors : CustomArrayReader<global::RPG.Armor>{ }
    public class CustomReader_Classes : CustomArrayReader<global::RPG.Class>{ }
    public class CustomReader_Troops : CustomArrayReader<global::RPG.Troop>{ }
    public class CustomReader_Weapons : CustomArrayReader<global::RPG.Weapon>{ }
    public class CustomReader_MapInfos : CustomArrayReader<global::RPG.MapInfos>{ }
    public class CustomReader_Skills : CustomArrayReader<global::RPG.Skill>{ }
    public class CustomReader_States : CustomArrayReader<global::RPG.State>{ }
    /// <summary>
    /// Single-object counterpart of CustomArrayReader with the same rule: an existing instance is
    /// returned untouched.
    /// </summary>
    public class CustomReader<T> : Microsoft.Xna.Framework.Content.ContentTypeReader<T> where T : GenericsPlus.IBinarizable, new()
    {
        protected override T Read(Microsoft.Xna.Framework.Content.ContentReader input, T existingInstance)
        {
            if (existingInstance == null) input.Read(ref existingInstance);
            return existingInstance;
        }
    }
    /// <summary>
    /// System comes from the RGSS_XNA.RPG namespace, while the other readers use the global RPG
    /// namespace.
    /// </summary>
    public class CustomReader_System : CustomReader<RGSS_XNA.RPG.System> { }
    public class CustomReader_CommonEvents : CustomArrayReader<global::RPG.CommonEvent> { }
    /// <summary>
    /// Always builds a fresh map, ignoring any existing instance.
    /// </summary>
    public class CustomReader_Map : CustomReader<global::RPG.Map> 
    {
        protected override global::RPG.Map Read(Microsoft.Xna.Framework.Content.ContentReader input, global::RPG.Map existingInstance)
        {
            // The map is created before Read, so Read receives a non-null instance to fill.
            global::RPG.Map map = new global::RPG.Map();
            input.Read(ref map);
            return map;
        }
    }
}
