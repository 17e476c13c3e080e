/*
 * Wraps an XNA texture as a drawable bitmap that forwards text, fills, block transfers, blur,
 * clears and hue shifts to the Graphics and ImageTools helpers. Most calls pass the texture by
 * reference, so a helper can replace it with a new one. Bitmaps built with a size get a render
 * target that preserves its contents and is cleared at once. Bitmaps built from an existing
 * Texture2D are not render targets, so clear throws on them. Text that fits is centred; text that
 * doesn't is squeezed to fit, measured through the bitmap's Font.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;

namespace RGSS_XNA
{
	public class Bitmap {
		#region Variables
		public Font font;
		private Texture2D tex;
		/// <summary>
		/// Null until Sprite fills it through Cache.mask once a colour or tone is applied.
		/// </summary>
		public Texture2D mask = null;
		#endregion
		#region Properties
		public int width { get; set; }
		public int height { get; set; }
		public string text_name { get { if (tex == null) return "null"; return tex.Name; } }
		/// <summary>
		/// Built from the texture's own size rather than from width and height.
		/// </summary>
		public Rect rect { get { return new Rect(0, 0, tex.Width, tex.Height); } }
        #endregion
        #region Constructors
        public Bitmap() { width = 0; height = 0; font = new Font(); }
		public Bitmap(int width, int height) {
			this.width = width;
			this.height = height;
			font = new Font();
			// If either side is zero, no texture is made (0 x 32 gives none), and has_texture
			// stays false.
			if (width * height > 0) {
				tex = new RenderTarget2D(Graphics.Device, width, height, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
				clear();
			}
		}

		public void resize(int width, int height) {
			this.width = width;
			this.height = height;
			if (width * height > 0) {
				// Only a render target is disposed; a texture given through the Texture2D
				// constructor is replaced without being disposed. With a zero size, the old
				// texture stays while width and height change.
				if (tex is RenderTarget2D) tex.Dispose();
				tex = new RenderTarget2D(Graphics.Device, width, height, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
				clear();
			}
		}
		public Bitmap(Texture2D texture2D) {
			tex = texture2D;
			width = texture2D.Width;
			height = texture2D.Height;
			font = new Font();
		}
		#endregion
		#region Methods
		/// <summary>
		/// Lets a Bitmap go wherever a Texture2D is expected; it yields null while no texture
		/// exists.
		/// </summary>
		public static implicit operator Texture2D(Bitmap bitmap) { return bitmap.tex; }
		public void dispose() { }

		/// <summary>
		/// The padding multiplies only the horizontal centring offset: 0 draws at the left edge, 1
		/// centres and 2 right-aligns. For width 100 and text 40 wide, the offset is floor(60 / 2)
		/// = 30, so padding 1 draws at x + 30. The vertical offset is always centred. Text as wide
		/// as or wider than the box is scaled horizontally to the box width, with no vertical
		/// scaling.
		/// </summary>
		private void draw_text(int x, int y, int width, int height, string text, int padding) {
			Vector2 str_size = text_size(text).Size;
			Vector2 str_offset = Vector2.Zero;
			if (str_size.X < width) {
				str_offset = ((new Vector2(width, height) - str_size) / 2f).Floor();
				str_offset.X *= padding;
				Vector2 str_pos = new Vector2(x, y) + str_offset;
				Graphics.DrawText(ref tex, font, text, str_pos);
			}
			else {
				Vector2 str_size_naturale = text_size(text).Size;
				Vector2 final_scale = new Vector2(width / str_size_naturale.X, 1);
				Graphics.DrawText(ref tex, font, text, new Vector2(x, y), final_scale);
			}
		}
		public void draw_text(int x, int y, int width, int height, string text) { draw_text(x, y, width, height, text, 0); }
		public void draw_text(Rect rect, string text) { draw_text(rect, text, 0); }
		/// <summary>
		/// Same placement as the coordinate overload, except that wide text is also scaled down
		/// vertically when the rect is shorter than the text.
		/// </summary>
		public void draw_text(Rect rect, string text, int padding) {
			Vector2 str_size = text_size(text).Size;
			Vector2 str_offset = Vector2.Zero;
			if (str_size.X < rect.width) // Text is smaller than rect
			{
				str_offset = ((rect.Size - text_size(text).Size) / 2f).Floor();
				str_offset.X *= padding;
				Vector2 str_pos = rect.Pos + str_offset;
				Graphics.DrawText(ref tex, font, text, str_pos);
			}
			else {
				Vector2 str_size_naturale = text_size(text).Size;
				Vector2 final_scale = new Vector2(rect.width / str_size_naturale.X, 1);
				if (rect.height < str_size_naturale.Y) { final_scale.Y = rect.height / str_size_naturale.Y; }
				Graphics.DrawText(ref tex, font, text, rect.Pos, final_scale);
			}
		}
		/// <summary>
		/// Dispatches on the argument count: 2 or 3 take a Rect, 5 or 6 take coordinates, and any
		/// other count draws nothing. A wrongly typed element throws at its cast.
		/// </summary>
		public void draw_text(object[] args) {
			switch (args.Length) {
				case 2: draw_text((Rect)args[0], to_string(args[1]), 0); break;
				case 3: draw_text((Rect)args[0], to_string(args[1]), (int)args[2]); break;
				case 6: draw_text((int)args[0], (int)args[1], (int)args[2], (int)args[3], args[4].ToString(), (int)args[5]); break;
				case 5: draw_text((int)args[0], (int)args[1], (int)args[2], (int)args[3], to_string(args[4]), 0); break;
			}
		}
		private string to_string(object p) { if (p is string) { return (string)p; } return p.ToString(); }

		/// <summary>
		/// The SpriteFont measurement is multiplied by the font's scale, so the result matches the
		/// size the text is drawn at.
		/// </summary>
		public TextSize text_size(string str) {
			return new TextSize(font.spriteFont.MeasureString(str) * font.scale);
		}
		public Color get_pixel(int x, int y) {
			Microsoft.Xna.Framework.Color[] c = new Microsoft.Xna.Framework.Color[1];
			// Reads one texel back from the texture into a one-element array.
			tex.GetData<Microsoft.Xna.Framework.Color>(0, new Rectangle(x, y, 1, 1), c, 0, 1);
			return new Color(c[0]);
		}

        public void gradient_fill_rect(Rect rect, Color color1, Color color2, bool vertical) {
            Graphics.gradient_fill_rect(ref tex, rect, color1, color2, vertical);
        }
        public void gradient_fill_rect(Rect rect, Color color1, Color color2) { gradient_fill_rect(rect, color1, color2, false); }
        public void fill_rect(Rect rect, Color color) {
            Graphics.fill_rect(ref tex, rect, color, 0.5f);
        }


		public void gradient_fill_rect(int x, int y, int width, int height, Color color1, Color color2) { gradient_fill_rect(new Rect(x, y, width, height), color1, color2); }
        public void fill_rect(int x, int y, int width, int height, Color color) {
			fill_rect(new Rect(x, y, width, height), color);
		}
		public void blt(int x, int y, Bitmap bitmap, Rect rect, byte alpha) {
			Graphics.blt(ref tex, x, y, bitmap, rect, alpha);
		}
		public void blt(int x, int y, Bitmap bitmap, Rect rect) {
			Graphics.blt(ref tex, x, y, bitmap, rect, 255);
		}
		/// <summary>
		/// tex is replaced by what Graphics.blur returns, so a Texture2D taken earlier through the
		/// implicit conversion still holds the old texture.
		/// </summary>
		public void blur() {
			tex = Graphics.blur(tex, 1);
		}
		public void clear() {
			// Clearing goes through ClearAndSetRenderTarget, so it needs a render target; any
			// other texture throws.
			if (tex is RenderTarget2D) {
				RenderTarget2D rt2d = tex as RenderTarget2D;
				Graphics.ClearAndSetRenderTarget(rt2d, Microsoft.Xna.Framework.Color.Transparent);
			}
			else
				throw new Exception("Cannot clear a non rendertarget Bitmap");
		}
		public void clear(Color color) {
			if (tex is RenderTarget2D) {
				RenderTarget2D rt2d = tex as RenderTarget2D;
				Graphics.ClearAndSetRenderTarget(rt2d, (Microsoft.Xna.Framework.Color)color);
			}
			else
				throw new Exception("Cannot clear a non rendertarget Bitmap");
		}
		public void clear_rect(Rect rectangle) {
			Graphics.clear_rect(tex as RenderTarget2D, rectangle);
		}

        public void change_hue(int hue_delta) {
			// A zero delta skips the per-pixel pass. Any other delta makes ImageTools replace tex
			// with a plain Texture2D, after which clear throws on this bitmap.
			if (hue_delta != 0) {
				ImageTools.ModifyHue(hue_delta, ref tex, Graphics.Device);
			}
        }
        public bool has_texture {
			get { return tex != null; }
		}

        public void save(string path) {
			tex.SavePngShort(path);
        }

        public override string ToString() {
			if (tex != null)
				return tex.Name;
            return base.ToString();
        }

        public void change_name(string name) {
			tex.Name = name;
        }

        /// <summary>
        /// Each side passes when log2 of it has no fractional part: 64 gives 6 and passes, 48 gives
        /// about 5.58 and fails.
        /// </summary>
        internal bool is_pow2() {
			if (Math.Log(tex.Width, 2) % 1 != 0) { return false; }
			if (Math.Log(tex.Height, 2) % 1 != 0) { return false; }
			return true;
		}
		#endregion
    }

	/// <summary>
	/// Holds a measured string size; width truncates the X component toward zero.
	/// </summary>
	public struct TextSize {
		public Vector2 Size;

		public int width { get { return (int)Size.X; } }
		public TextSize(Vector2 size) {
			Size = size;
		}
	}
}
