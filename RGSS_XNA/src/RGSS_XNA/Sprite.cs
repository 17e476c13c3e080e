/*
 * Represents a drawable sprite that belongs to a Viewport. Setting viewport moves it from the old
 * viewport's list to the new one, and changing y or z asks the viewport to re-sort it. Sprites
 * order by z, then y, then a creation counter, so a later sprite sorts after an earlier one at
 * equal z and y. update is to be called each frame to advance a flash fade and to create the
 * bitmap's mask once a colour or tone is in effect.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using XInput = Microsoft.Xna.Framework.Input;

namespace RGSS_XNA {
	public class Sprite : IComparable {
		/// <summary>
		/// Values of blend_type; Viewport draws every type other than Normal as Add.
		/// </summary>
		public static class BlendTypes {
			public const int Normal = 0, Add = 1;
		}
		
		#region Global Variables
		public int x;
		private int _y;
		private int _z;
		public int angle;
		public int bush_depth;
		private Bitmap _bitmap;
		public SpriteEffects xna_effect;
		public int blend_type;
		internal bool tone_changed;
		public Vector2 oPos;
		public int wave_amp;
		public int wave_length;
		public int wave_speed;
		private Viewport _viewport;
		/// <summary>
		/// Shared by all sprites and incremented on each construction, giving every sprite an
		/// increasing priority for tie-breaks.
		/// </summary>
		static int max_priority = 0;
		public int priority;
		Color flash_color_start;
		private int flash_duration;
		private int flash_timer;
		private bool flash_hide;
		#endregion
		
		#region Properties
		/// <summary>
		/// Setting the same value skips the re-sort.
		/// </summary>
		public int y { get { return _y; } set { if (_y != value) { _y = value; if (viewport != null) { viewport.sort_sprites(this); } } } }
		public int z { get { return _z; } set { if (_z != value) { _z = value; if (viewport != null) { viewport.sort_sprites(this); } } } }
		/// <summary>
		/// Divides z by 512: z 256 gives 0.5.
		/// </summary>
		public float depth { get { return z / 512f; } }
		public Bitmap bitmap {
			get { return _bitmap; }
			set {
				_bitmap = value;
				// Assigning a bitmap resets the source rect to its whole width and height;
				// assigning null empties it.
				if (bitmap == null) {
					src_rect.empty();
				}
				else {
					src_rect.set(0, 0, _bitmap.width, _bitmap.height);
				}
			}
		}
		public Rect src_rect = new Rect();
		public float zoom_x { get { return zoom.X; } set { zoom.X = value; } }
		public float zoom_y { get { return zoom.Y; } set { zoom.Y = value; } }
		public Vector2 zoom = Vector2.One;
		private bool _visible = true;
		/// <summary>
		/// False while a flash hides the sprite, and also when there is no bitmap or no texture,
		/// whatever was assigned.
		/// </summary>
		public bool visible { get { return _visible && !flash_hide && bitmap != null && bitmap.has_texture; } set { _visible = value; } }
		public bool mirror { get { return xna_effect == SpriteEffects.FlipHorizontally; } set { xna_effect = value ? SpriteEffects.FlipHorizontally : SpriteEffects.None; } }
		private byte _opacity = 255;
		public Color color = new Color(0f, 0f, 0f, 0f);
		/// <summary>
		/// Out-of-range values are clamped before the byte cast: 300 becomes 255 and -5 becomes 0.
		/// </summary>
		public int opacity { get { return _opacity; } set { _opacity = (byte)Mathf.Clamp(value, 0, 255); } }
		private Tone _tone = new Tone();
		public Tone tone {
			get { return _tone; }
			set {
				_tone = value;
				if (!_tone.isDefault) {
					tone_changed = true;
				}
				else {
					tone_changed = false;
				}
				// The mask is made once, on the first non-default tone, and then kept on the
				// bitmap.
				if (tone_changed && bitmap != null && bitmap.mask == null) {
					bitmap.mask = Cache.mask(bitmap);
				}
			}
		}

		public int ox { get { return (int)oPos.X; } set { oPos.X = value; } }
		public int oy { get { return (int)oPos.Y; } set { oPos.Y = value; } }
		public int height { get { return src_rect.height; } }
		public int width { get { return src_rect.width; } }
		public Viewport viewport { 
			get { return _viewport; }
			set { 
				// Removing from the old viewport before adding to the new one keeps the sprite in
				// a single list.
				if (_viewport != null) { _viewport.Remove(this); }
				_viewport = value;
				if (_viewport != null) { _viewport.Add(this); }
			}
		}
		#endregion

		#region Constructors
		public Sprite() {
			// Both fields end up holding the incremented counter.
			priority = max_priority = ++max_priority;
			initialize();
		}
		public Sprite(Viewport viewport) {
			priority = max_priority = ++max_priority;
			initialize(viewport);
		}
		#endregion

		#region Methods
		public virtual void initialize() { viewport = Graphics.defaultViewport; }
		public virtual void initialize(Viewport viewport) {
			this.viewport = viewport;
		}

		public virtual void dispose() { dispose(true); }
		public void dispose(bool bitmap_disposable) {
			// Skipped while the viewport is itself disposing. An emptied viewport other than the
			// default one is disposed along with the sprite.
			if (viewport != null && !viewport.disposing) {
				viewport.Remove(this);
				if (viewport.empty && viewport != Graphics.defaultViewport) {
					viewport.dispose();
				}
			}
			if (bitmap_disposable && bitmap != null) { bitmap.dispose(); }
		}

		public virtual void update() {
			// Alpha fades in step with the remaining time. With duration 10 and start alpha 200,
			// the first update leaves 9 ticks and alpha 180. At zero, alpha is reset to 0 and
			// hiding ends.
			if (flash_timer > 0) {
				flash_timer--;
				if (!flash_hide) { color.alpha = (flash_color_start.alpha * ((float)flash_timer / (float)flash_duration)); }
				if (flash_timer == 0) { flash_hide = false; color.alpha = 0; }
			}
			if (color.alpha != 0 || tone_changed) {
				if (bitmap != null && bitmap.mask == null) {
					bitmap.mask = Cache.mask(bitmap);
				}
			}
		}

		/// <summary>
		/// Offsets the position for rotation about the point half the height below oy. Angle 0
		/// gives (x, y); angle 90 with height 32 and oy 0 gives (x + 16, y + 16).
		/// </summary>
		public Vector2 draw_pos { get { 
			return new Vector2(x + (-oPos.Y + height / 2) * (float)Math.Sin(rotation), y + (-oPos.Y + height / 2) * (float)(1 - Math.Cos(rotation))); 
		} }
		public float rotation { get { return angle / 180f * (float)Math.PI; } }

		public void flash(Color color, int duration) {
			// A null colour makes the flash hide the sprite for the duration instead of tinting
			// it.
			// The current colour is a copy, so the fade leaves the start colour as it was given.
			if (color == null) { flash_hide = true; }
			else { flash_hide = false; this.color = color.Clone; flash_color_start = color; }
			flash_duration = duration;
			flash_timer = duration;
		}
		public void prepare() { }
		public override string ToString() {
			if (bitmap != null) {
				return base.ToString() + string.Format(" x:{0} y:{1} z:{2} t:{3}", x, y, z, bitmap.text_name);
			}
			return base.ToString() + string.Format(" x:{0} y:{1} z:{2}", x, y, z);
		}
		#endregion


		#region Comparison
		public int CompareTo(object obj) {
			// Casts without checking, so comparing with anything but a Sprite throws.
			Sprite other = (Sprite)obj;
			if (z != other.z) { return z.CompareTo(other.z); }
			if (y != other.y) { return y.CompareTo(other.y); }
			return priority.CompareTo(other.priority);
		}
		#endregion

	}
}
