using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RGSS_XNA {
	/// <summary>
	/// RGSS window: a frame and background built from the windowskin, contents drawn 12 pixels in
	/// from the sides and 16 from the top, and a cursor inside the contents. Viewport.DrawWindows
	/// draws it.
	/// </summary>
	public class Window {
		#region Variables
		/// <summary>
		/// Read as on a 128×128 skin: background at (0, 0), its tiled pattern at (0, 64), frame at
		/// (64, 0), cursor at (64, 64), each 64 or 32 pixels square.
		/// </summary>
		public static Bitmap windowskin;
		public int x, y, z, width, height, ox, oy;
		public byte opacity = 255;
		public int back_opacity = 255;
		public Bitmap contents;
		public bool visible = true, active = true, pause, arrows_visible = true, hideCursor;
		public Rect cursor_rect = new Rect();
		public Texture2D backTex, cursTex;
		public float cursorAlpha = 255, cursorLayer;
		public Microsoft.Xna.Framework.Color cursorColor;
		private Viewport _viewport;
		private int _openness = 255;
		private int _contents_opacity = 255;
		private int cursor_count;
		private Point back_size, back_alpha, curs_size;
		#endregion

		#region Properties
		public bool IsDisposed { get; private set; }
		/// <summary>
		/// Clamped to 0..255, so openness steps land exactly on the ends.
		/// </summary>
		public int openness { get { return _openness; } set { _openness = Mathf.Clamp(value, 0, 255); } }
		public bool is_open { get { return _openness == 255; } }
		/// <summary>
		/// Reads 0 until the window is fully open, so the contents show only then.
		/// </summary>
		public int contents_opacity { get { return is_open ? _contents_opacity : 0; } set { _contents_opacity = Mathf.Clamp(value, 0, 255); } }
		/// <summary>
		/// The window as openness shows it: its full height at 255, shrunk about its middle below.
		/// </summary>
		public Rectangle current_rectangle {
			get {
				int h = height * _openness / 255;
				return new Rectangle(x, y + (height - h) / 2, width, h);
			}
		}
		public Vector2 pos { get { return new Vector2(x, current_rectangle.Y); } }
		public Vector2 contents_pos { get { return new Vector2(x + 12, y + 16); } }
		/// <summary>
		/// The part of the contents shown, from (ox, oy), at most 24 pixels narrower and 32 shorter
		/// than the window.
		/// </summary>
		public Rectangle contents_source {
			get { return new Rectangle(ox, oy, Math.Min(width - 24, contents.width - ox), Math.Min(height - 32, contents.height - oy)); }
		}
		/// <summary>
		/// Leaving the old viewport first keeps the window in one viewport's list.
		/// </summary>
		public virtual Viewport viewport {
			get { return _viewport; }
			set {
				if (_viewport != null) { _viewport.Remove(this); }
				_viewport = value;
				if (_viewport != null) { _viewport.Add(this); }
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// A new window starts in the default viewport; the field is set directly because
		/// subclasses override the viewport property.
		/// </summary>
		public Window() {
			_viewport = Graphics.defaultViewport;
			_viewport.Add(this);
		}

		public void initialize(int x, int y, int width, int height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// A viewport being disposed is left alone, as it is clearing its own list.
		/// </summary>
		public virtual void dispose() {
			if (_viewport != null && !_viewport.disposing) { _viewport.Remove(this); }
			IsDisposed = true;
		}

		/// <summary>
		/// The cursor of an active window pulses between 135 and 255 alpha every 40 frames.
		/// </summary>
		public virtual void update() {
			cursor_count = (cursor_count + 1) % 40;
			cursorAlpha = active ? 255 - Math.Abs(20 - cursor_count) * 6 : 255;
		}

		public virtual void refresh() { }

		/// <summary>
		/// Rebuilds the background and cursor textures when their size or opacity changed.
		/// </summary>
		public void prepare() {
			Rectangle r = current_rectangle;
			if (r.Height > 16 && (backTex == null || back_size != new Point(r.Width, r.Height) || back_alpha != new Point(opacity, back_opacity))) {
				back_size = new Point(r.Width, r.Height);
				back_alpha = new Point(opacity, back_opacity);
				Microsoft.Xna.Framework.Color back = Color.PreMultipliedWhite((byte)(opacity * back_opacity / 255));
				backTex = render(r.Width, r.Height, () => {
					Graphics.SpriteBatch.Draw(windowskin, new Rectangle(2, 2, r.Width - 4, r.Height - 4), new Rectangle(0, 0, 64, 64), back, 0, Vector2.Zero, SpriteEffects.None, 0);
					for (int tx = 2; tx < r.Width - 2; tx += 64)
						for (int ty = 2; ty < r.Height - 2; ty += 64)
							Graphics.SpriteBatch.Draw(windowskin, new Vector2(tx, ty), new Rectangle(0, 64, Math.Min(64, r.Width - 2 - tx), Math.Min(64, r.Height - 2 - ty)), back);
					draw_frame(new Rectangle(64, 0, 64, 64), 16, r.Width, r.Height, Color.PreMultipliedWhite(opacity), false);
				});
			}
			if (cursor_rect.width > 0 && cursor_rect.height > 0 && (cursTex == null || curs_size != new Point(cursor_rect.width, cursor_rect.height))) {
				curs_size = new Point(cursor_rect.width, cursor_rect.height);
				cursTex = render(curs_size.X, curs_size.Y, () => draw_frame(new Rectangle(64, 64, 32, 32), 8, curs_size.X, curs_size.Y, Color.White, true));
			}
		}

		private static Texture2D render(int w, int h, Action draw) {
			RenderTarget2D t = new RenderTarget2D(Graphics.Device, w, h, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
			Graphics.ClearAndSetRenderTarget(t, Color.Transparent);
			Graphics.SpriteBatch.Begin();
			draw();
			Graphics.SpriteBatch.End();
			return t;
		}

		/// <summary>
		/// Draws the skin rectangle src stretched to w×h by nine parts: its corners of side border
		/// keep their size (shrunk on a rectangle too small for them) and the rest stretches.
		/// </summary>
		private static void draw_frame(Rectangle src, int border, int w, int h, Microsoft.Xna.Framework.Color c, bool center) {
			int bx = Math.Min(border, w / 2), by = Math.Min(border, h / 2);
			int[] sx = { src.X, src.X + border, src.Right - border }, sw = { border, src.Width - 2 * border, border };
			int[] sy = { src.Y, src.Y + border, src.Bottom - border }, sh = { border, src.Height - 2 * border, border };
			int[] dx = { 0, bx, w - bx }, dw = { bx, w - 2 * bx, bx };
			int[] dy = { 0, by, h - by }, dh = { by, h - 2 * by, by };
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					if (center || i != 1 || j != 1)
						Graphics.SpriteBatch.Draw(windowskin, new Rectangle(dx[i], dy[j], dw[i], dh[j]), new Rectangle(sx[i], sy[j], sw[i], sh[j]),
							c, 0, Vector2.Zero, SpriteEffects.None, 0);
		}
		#endregion
	}
}
