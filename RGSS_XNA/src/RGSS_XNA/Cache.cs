/*
 * Loads game images through the XNA content manager and keeps one Bitmap per image path, so
 * repeated requests for the same name return the same instance. init must run first: it stores the
 * ContentManager, loads two sprite fonts into Font.fonts and loads the placeholder texture, and
 * every later load goes through that manager. Each public accessor fixes a folder under Graphics
 * and its own dictionary, then delegates to bitmap. bitmap builds the path, substitutes the
 * placeholder when no compiled .xnb file exists, and for hued requests keeps a separate entry per
 * hue. mask keeps derived mask textures keyed by texture name.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Bitmap = RGSS_XNA.Bitmap;
using Color = Microsoft.Xna.Framework.Color;

namespace RGSS_XNA
{
    public static class Cache
    {
        /// <summary>
        /// Null until init runs, so any load before that throws a NullReferenceException.
        /// </summary>
        private static ContentManager Content;
        /// <summary>
        /// TryLoadTexture returns this in place of any image whose .xnb file is absent, so several
        /// paths can share this one texture.
        /// </summary>
        private static Texture2D TextureMissing;

        private static Dictionary<string, Bitmap> Animations = new Dictionary<string, Bitmap>();
        private static Dictionary<string, Bitmap> System = new Dictionary<string, Bitmap>();
        private static Dictionary<string, Bitmap> Faces = new Dictionary<string, Bitmap>();
        private static Dictionary<string, Bitmap> Characters = new Dictionary<string, Bitmap>();
        private static Dictionary<string, Bitmap> Parallaxes = new Dictionary<string, Bitmap>();
        private static Dictionary<string, Bitmap> Pictures = new Dictionary<string, Bitmap>();
        private static Dictionary<string, Bitmap> Tilesets = new Dictionary<string, Bitmap>();
        private static Dictionary<string, Bitmap> Titles1 = new Dictionary<string, Bitmap>();
        private static Dictionary<string, Bitmap> Titles2 = new Dictionary<string, Bitmap>();
        private static Dictionary<string, Bitmap> Battlebacks1 = new Dictionary<string, Bitmap>();
        private static Dictionary<string, Bitmap> Battlebacks2 = new Dictionary<string, Bitmap>();
        private static Dictionary<string, Bitmap> Battlers = new Dictionary<string, Bitmap>();
        /// <summary>
        /// Keyed by Texture2D.Name, so textures that share a name also share one mask.
        /// </summary>
        private static Dictionary<string, Texture2D> Masks = new Dictionary<string, Texture2D>();

        public static void init(ContentManager content)
        {
            Content = content;
            Font.fonts = new SpriteFont[] { Content.Load<SpriteFont>("Graphics/Font/Gothic14"), Content.Load<SpriteFont>("Graphics/Font/Gothic48") };
            TextureMissing = Content.Load<Texture2D>("Graphics/Missing");
        }
        /// <summary>
        /// Passes straight to ContentManager.Load, so the type argument must match the type the
        /// asset was built as.
        /// </summary>
        public static T1 load_data<T1>(string path)
        {
            return Content.Load<T1>(path);
        }
        /// <summary>
        /// Returns the cached Bitmap for folder/name and creates it on the first request; the key
        /// includes a hue suffix only when delta_hue is nonzero.
        /// </summary>
        private static Bitmap bitmap(string name, string folder, Dictionary<string, Bitmap> cache_dict, int delta_hue)
        {
            // Null, empty or "nil" names get a fresh, uncached empty Bitmap on every call.
            if (name == null || name == "" || name == "nil")
                return new RGSS_XNA.Bitmap();
            // A hued request gets its own key: name X in Animations with hue 30 becomes
            // Graphics/Animations/X_30, stored next to the unhued Graphics/Animations/X.
            if (delta_hue != 0)
            {
                string path = "Graphics/" + folder + "/" + name;
                string suffix = "_" + delta_hue.ToString();
                if (!cache_dict.ContainsKey(path + suffix))
                {
                    // The texture is loaded by the unsuffixed path; only the Bitmap and its cache
                    // key carry the hue.
                    Texture2D t2d = TryLoadTexture(path);
                    Bitmap bmp = new Bitmap(t2d);
                    bmp.change_hue(delta_hue);
                    bmp.change_name(path + suffix);
                    cache_dict.Add(path + suffix, bmp);
                }
                return cache_dict[path + suffix];
            }
            string s = "Graphics/" + folder + "/" + name;
            if (!cache_dict.ContainsKey(s))
            {
                Texture2D t = TryLoadTexture(s);
                // Sets the name that mask later uses as its cache key.
                t.Name = s;
                cache_dict.Add(s, new Bitmap(t));
            }
            return cache_dict[s];
        }

        /// <summary>
        /// Checks for the compiled asset at Content/&lt;path&gt;.xnb, relative to the working
        /// directory, before loading, so a missing image yields the placeholder instead of a
        /// ContentLoadException.
        /// </summary>
        private static Texture2D TryLoadTexture(string path)
        {
            if (File.Exists(Path.Combine("Content", path + ".xnb")))
                return Content.Load<Texture2D>(path);
            return TextureMissing;
        }

        public static Bitmap system(string name)
        {
            return bitmap(name, "System", System, 0);
        }
        public static Bitmap face(string name)
        {
            return bitmap(name, "Faces", Faces, 0);
        }
        public static Bitmap character(string name)
        {
            return bitmap(name, "Characters", Characters, 0);
        }
        public static Bitmap parallax(string name)
        {
            return bitmap(name, "Parallaxes", Parallaxes, 0);
        }
        public static Bitmap picture(string name)
        {
            return bitmap(name, "Pictures", Pictures, 0);
        }
        public static Bitmap tileset(string name)
        {
            return bitmap(name, "Tilesets", Tilesets, 0);
        }
        public static Bitmap title1(string name)
        {
            return bitmap(name, "Titles1", Titles1, 0);
        }
        public static Bitmap title2(string name)
        {
            return bitmap(name, "Titles2", Titles2, 0);
        }
        /// <summary>
        /// Only animation and battler pass a hue through; every other accessor passes 0 and so uses
        /// the plain key.
        /// </summary>
        public static Bitmap animation(string name, int hue)
        {
            return bitmap(name, "Animations", Animations, hue);
        }
        public static Bitmap battleback1(string name)
        {
            return bitmap(name, "Battlebacks1", Battlebacks1, 0);
        }
        public static Bitmap battleback2(string name)
        {
            return bitmap(name, "Battlebacks2", Battlebacks2, 0);
        }
        public static Bitmap battler(string name, int hue)
        {
            return bitmap(name, "Battlers", Battlers, hue);
        }
        /// <summary>
        /// Returns null for a null or unnamed texture; otherwise it builds the mask with
        /// Graphics.texture_to_mask once per name and reuses it afterwards.
        /// </summary>
        internal static Texture2D mask(Texture2D tex)
        {
            if (tex == null || tex.Name == null || tex.Name == "")
                return null;
            if (!Masks.ContainsKey(tex.Name))
                Masks[tex.Name] = Graphics.texture_to_mask(tex);
            return Masks[tex.Name];
        }
    }
}
