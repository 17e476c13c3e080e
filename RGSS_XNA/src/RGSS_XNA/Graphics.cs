using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GenericsPlus;

namespace RGSS_XNA {
	/// <summary>
	/// The screen: the game script advances it one frame per update on its fiber, and Draw shows
	/// it on the main thread. Bitmaps, tilemaps and viewports draw through its helpers.
	/// </summary>
	public static class Graphics {
		#region Variables
		public static GraphicsDevice Device { get; private set; }
		public static SpriteBatch SpriteBatch { get; set; }
		public static int width, height;
		public static Viewport defaultViewport;
		/// <summary>
		/// One white texel, stretched over rectangles for fills and overlays.
		/// </summary>
		public static Texture2D mono;
		public static Vector2 _screen_offset = Vector2.Zero;
		/// <summary>
		/// 0 shows the screen black, 255 at full brightness.
		/// </summary>
		public static int brightness = 255;
		public static int frame_rate = 60;
		public static int frame_count;

		private static GraphicsDeviceManager manager;
		private static List<Viewport> viewports = new List<Viewport>();
		/// <summary>
		/// The composed picture of the last Draw, as the player sees it before it goes to the back
		/// buffer; freeze and snap_to_bitmap copy it.
		/// </summary>
		private static RenderTarget2D screen;
		private static Texture2D frozen;
		private static int frozen_alpha;
		private static RenderTarget2D current_target, previous_target;
		/// <summary>
		/// Scene_Intro loads on a worker thread that draws bitmaps and disposes a sprite while the
		/// main thread draws, so every use of the device, and Sprite.dispose, holds this lock.
		/// </summary>
		internal static object device_lock = new object();
		private static readonly Microsoft.Xna.Framework.Color black = new Microsoft.Xna.Framework.Color(0, 0, 0, 255);
		#endregion

		#region Screen
		public static void init(GraphicsDevice device, GraphicsDeviceManager graphics, int width, int height) {
			Device = device;
			manager = graphics;
			resize_screen(width, height);
			mono = new Texture2D(device, 1, 1);
			mono.SetData(new Microsoft.Xna.Framework.Color[] { Microsoft.Xna.Framework.Color.White });
			defaultViewport = new Viewport("default");
		}

		/// <summary>
		/// The back buffer takes the screen size, and the screen starts black.
		/// </summary>
		public static void resize_screen(int width, int height) {
			Graphics.width = width;
			Graphics.height = height;
			manager.PreferredBackBufferWidth = width;
			manager.PreferredBackBufferHeight = height;
			manager.ApplyChanges();
			screen = new RenderTarget2D(Device, width, height, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
			ClearAndSetRenderTarget(screen, black);
		}
		public static void toggle_fullscreen() { manager.ToggleFullScreen(); }
		public static void go_fullscreen() { if (!manager.IsFullScreen) toggle_fullscreen(); }

		public static void AddViewport(Viewport viewport) { lock (device_lock) viewports.Add(viewport); }
		public static void RemoveViewport(Viewport viewport) { lock (device_lock) viewports.Remove(viewport); }

		/// <summary>
		/// Each viewport, lowest z first, redraws its own target and is then laid on the screen. The
		/// screen is darkened by brightness, covered by the frozen picture while a transition runs,
		/// and drawn to the back buffer at _screen_offset.
		/// </summary>
		public static void Draw() {
			lock (device_lock) {
				Viewport[] list = viewports.ToArray();
				Array.Sort(list);
				foreach (Viewport viewport in list)
					viewport.prepare();
				target(screen);
				Device.Clear(black);
				foreach (Viewport viewport in list)
					viewport.draw_to_screen(Vector2.Zero, Vector2.One, 255);
				SpriteBatch.Begin();
				if (brightness < 255)
					SpriteBatch.Draw(mono, new Rectangle(0, 0, width, height), new Microsoft.Xna.Framework.Color(0, 0, 0, 255 - brightness));
				if (frozen != null)
					SpriteBatch.Draw(frozen, Vector2.Zero, Color.PreMultipliedWhite((byte)frozen_alpha));
				SpriteBatch.End();
				target(null);
				Device.Clear(black);
				SpriteBatch.Begin();
				SpriteBatch.Draw(screen, _screen_offset, Color.White);
				SpriteBatch.End();
			}
		}
		#endregion

		#region Frames
		/// <summary>
		/// Ends the game script's frame: must run on its fiber, which it yields once.
		/// </summary>
		public static void update() {
			frame_count++;
			Fiber.yield();
		}
		public static void wait(int frames) {
			for (int i = 0; i < frames; i++)
				update();
		}
		/// <summary>
		/// Frames are not timed here, so there is no timing to reset.
		/// </summary>
		public static void frame_reset() { }

		/// <summary>
		/// Keeps the screen as it is now; it stays shown until transition.
		/// </summary>
		public static void freeze() {
			lock (device_lock) frozen = copy(screen);
			frozen_alpha = 255;
		}
		/// <summary>
		/// Fades from the frozen picture to the live screen over duration frames, at full
		/// brightness; 0 shows the live screen at once.
		/// </summary>
		public static void transition(int duration) {
			brightness = 255;
			for (int i = duration - 1; i >= 0; i--) {
				frozen_alpha = 255 * i / duration;
				update();
			}
			frozen = null;
		}
		/// <summary>
		/// Lowers brightness to 0 over duration frames. With 0 it yields no frame, so it also runs
		/// off the fiber.
		/// </summary>
		public static void fadeout(int duration) {
			int start = brightness;
			for (int i = 1; i <= duration; i++) {
				brightness = start * (duration - i) / duration;
				update();
			}
			brightness = 0;
		}
		public static Bitmap snap_to_bitmap() {
			lock (device_lock) return new Bitmap(copy(screen));
		}
		#endregion

		#region Drawing helpers
		public static void SetRenderTarget(RenderTarget2D rt) {
			lock (device_lock) {
				previous_target = current_target;
				target(rt);
			}
		}
		/// <summary>
		/// Goes back to the target that the last SetRenderTarget replaced.
		/// </summary>
		public static void restoreRenderTarget() { lock (device_lock) target(previous_target); }
		public static void ClearAndSetRenderTarget(RenderTarget2D rt, Microsoft.Xna.Framework.Color color) {
			lock (device_lock) {
				target(rt);
				Device.Clear(color);
			}
		}
		private static void target(RenderTarget2D rt) {
			current_target = rt;
			Device.SetRenderTarget(rt);
		}

		/// <summary>
		/// Runs draw in a sprite batch on the texture, which is first replaced by a render-target
		/// copy if it is not one. The render target in use before is set again after.
		/// </summary>
		private static void draw_into(ref Texture2D texture, Action draw) {
			lock (device_lock) {
				RenderTarget2D rt = texture as RenderTarget2D ?? copy(texture);
				texture = rt;
				RenderTarget2D old = current_target;
				target(rt);
				SpriteBatch.Begin();
				draw();
				SpriteBatch.End();
				target(old);
			}
		}
		private static RenderTarget2D copy(Texture2D texture) {
			Microsoft.Xna.Framework.Color[] pixels = new Microsoft.Xna.Framework.Color[texture.Width * texture.Height];
			texture.GetData(pixels);
			RenderTarget2D rt = new RenderTarget2D(Device, texture.Width, texture.Height, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
			rt.SetData(pixels);
			rt.Name = texture.Name;
			return rt;
		}

		/// <summary>
		/// Draws with the font's colour, at its scale times scale.
		/// </summary>
		public static void DrawText(ref Texture2D target, Font font, string text, Vector2 pos) {
			DrawText(ref target, font, text, pos, Vector2.One);
		}
		public static void DrawText(ref Texture2D target, Font font, string text, Vector2 pos, Vector2 scale) {
			draw_into(ref target, () => draw_string(font.spriteFont, text, pos, font.color.xna_color, scale * font.scale, font.shadow));
		}
		/// <summary>
		/// Draws in the sprite batch already begun, with the first font, and keeps the colour in
		/// Font.fontColor.
		/// </summary>
		public static void DrawText(string text, Vector2 pos, Microsoft.Xna.Framework.Color color, bool shadow) {
			Font.fontColor = color;
			draw_string(Font.fonts[0], text, pos, color, Vector2.One, shadow);
		}
		private static void draw_string(SpriteFont font, string text, Vector2 pos, Microsoft.Xna.Framework.Color color, Vector2 scale, bool shadow) {
			if (shadow)
				SpriteBatch.DrawString(font, text, pos + Vector2.One, new Microsoft.Xna.Framework.Color(0, 0, 0, (int)color.A), 0, Vector2.Zero, scale, SpriteEffects.None, 0);
			SpriteBatch.DrawString(font, text, pos, color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
		}

		public static void fill_rect(ref Texture2D target, Rect rect, Color color, float depth) {
			draw_into(ref target, () => SpriteBatch.Draw(mono, rect, null, color.xna_color, 0, Vector2.Zero, SpriteEffects.None, depth));
		}
		/// <summary>
		/// Lines one pixel wide (rows when vertical) step from color1 to color2.
		/// </summary>
		public static void gradient_fill_rect(ref Texture2D target, Rect rect, Color color1, Color color2, bool vertical) {
			draw_into(ref target, () => {
				int n = vertical ? rect.height : rect.width;
				for (int i = 0; i < n; i++) {
					float k = n > 1 ? (float)i / (n - 1) : 0;
					Color c = new Color(color1.red + (color2.red - color1.red) * k, color1.green + (color2.green - color1.green) * k,
						color1.blue + (color2.blue - color1.blue) * k, color1.alpha + (color2.alpha - color1.alpha) * k);
					SpriteBatch.Draw(mono, vertical ? new Rectangle(rect.x, rect.y + i, rect.width, 1) : new Rectangle(rect.x + i, rect.y, 1, rect.height), c.xna_color);
				}
			});
		}
		public static void blt(ref Texture2D target, int x, int y, Bitmap src, Rect src_rect, byte opacity) {
			draw_into(ref target, () => SpriteBatch.Draw(src, new Vector2(x, y), src_rect, Color.PreMultipliedWhite(opacity)));
		}
		/// <summary>
		/// Makes the part of the rectangle inside the target transparent.
		/// </summary>
		public static void clear_rect(RenderTarget2D rt, Rect rect) {
			int left = Math.Max(rect.x, 0), top = Math.Max(rect.y, 0);
			int w = Math.Min(rect.x + rect.width, rt.Width) - left, h = Math.Min(rect.y + rect.height, rt.Height) - top;
			if (w <= 0 || h <= 0)
				return;
			Microsoft.Xna.Framework.Color[] pixels = new Microsoft.Xna.Framework.Color[w * h];
			lock (device_lock) rt.SetData(0, new Rectangle(left, top, w, h), pixels, 0, pixels.Length);
		}
		/// <summary>
		/// Each pixel becomes the average of the square of side 2 * amount + 1 around it, clamped
		/// at the edges.
		/// </summary>
		public static Texture2D blur(Texture2D texture, int amount) {
			int w = texture.Width, h = texture.Height;
			Microsoft.Xna.Framework.Color[] src = new Microsoft.Xna.Framework.Color[w * h], dst = new Microsoft.Xna.Framework.Color[w * h];
			lock (device_lock) texture.GetData(src);
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++) {
					int r = 0, g = 0, b = 0, a = 0, n = 0;
					for (int sy = Math.Max(y - amount, 0); sy <= Math.Min(y + amount, h - 1); sy++)
						for (int sx = Math.Max(x - amount, 0); sx <= Math.Min(x + amount, w - 1); sx++, n++) {
							Microsoft.Xna.Framework.Color c = src[sy * w + sx];
							r += c.R; g += c.G; b += c.B; a += c.A;
						}
					dst[y * w + x] = new Microsoft.Xna.Framework.Color(r / n, g / n, b / n, a / n);
				}
			RenderTarget2D result = new RenderTarget2D(Device, w, h, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
			lock (device_lock) result.SetData(dst);
			result.Name = texture.Name;
			return result;
		}
		/// <summary>
		/// The texture's silhouette: white, premultiplied by each pixel's alpha.
		/// </summary>
		public static Texture2D texture_to_mask(Texture2D texture) {
			Microsoft.Xna.Framework.Color[] pixels = new Microsoft.Xna.Framework.Color[texture.Width * texture.Height];
			Texture2D mask = new Texture2D(Device, texture.Width, texture.Height);
			lock (device_lock) {
				texture.GetData(pixels);
				for (int i = 0; i < pixels.Length; i++)
					pixels[i] = Color.PreMultipliedWhite(pixels[i].A);
				mask.SetData(pixels);
			}
			return mask;
		}
		#endregion
	}
}
