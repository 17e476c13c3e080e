/*
 * Describes text style and picks one of two shared SpriteFonts. Sizes above 14 use the second font
 * and smaller ones the first, and the requested size is reached by scaling that font's default
 * size.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace RGSS_XNA
{
	public class Font
	{
		public static SpriteFont[] fonts;
		public static int[] default_sizes = new int[2] { 14, 54 };
		public static int default_size = 14;
		public static Microsoft.Xna.Framework.Color fontColor = Microsoft.Xna.Framework.Color.White;
		private int cf = 0;
		public float scale = 1;
		public bool bold;
		public Color color = new Color(255, 255, 255);
		public bool italic;
		public string name;
		public bool shadow;


		public SpriteFont spriteFont { get { return fonts[cf]; } }
		/// <summary>
		/// Size 27 selects the second font (default 54) with scale 0.5; size 7 selects the first
		/// font (default 14), also with scale 0.5.
		/// </summary>
		public int size { get { return (int)(cf_default_size * scale); } set { cf = value > 14 ? 1 : 0; scale = (float)value / cf_default_size; } }
		public int cf_default_size { get { return default_sizes[cf]; } }
		public int current_font { set { cf = value; } }
    }
}
