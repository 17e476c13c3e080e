using System;
using System.IO;
using Microsoft.Xna.Framework;
using GenericsPlus;

namespace RGSS_XNA {
	/// <summary>
	/// RGSS colour: red, green, blue and alpha from 0 to 255. It converts to XNA's colour channel
	/// by channel; xna_color gives it premultiplied, as the sprite batch draws.
	/// </summary>
	public class Color : IBinarizable {
		public float red, green, blue, alpha;

		public static readonly Microsoft.Xna.Framework.Color White = Microsoft.Xna.Framework.Color.White;
		public static readonly Microsoft.Xna.Framework.Color Transparent = Microsoft.Xna.Framework.Color.Transparent;

		public Color() { }
		public Color(int red, int green, int blue) { set(red, green, blue, 255); }
		public Color(int red, int green, int blue, int alpha) { set(red, green, blue, alpha); }
		public Color(float red, float green, float blue, float alpha) { set(red, green, blue, alpha); }
		/// <summary>
		/// Channels from 0 to 1, as Vector4s of XNA colours hold them.
		/// </summary>
		public Color(Vector4 v) { set(v.X * 255, v.Y * 255, v.Z * 255, v.W * 255); }
		public Color(Microsoft.Xna.Framework.Color c) { set(c.R, c.G, c.B, c.A); }

		/// <summary>
		/// Each channel is clamped to 0..255.
		/// </summary>
		public void set(float red, float green, float blue, float alpha) {
			this.red = clamp(red);
			this.green = clamp(green);
			this.blue = clamp(blue);
			this.alpha = clamp(alpha);
		}
		static float clamp(float value) { return Math.Min(Math.Max(value, 0), 255); }

		public Color Clone { get { return new Color(red, green, blue, alpha); } }

		public Microsoft.Xna.Framework.Color xna_color {
			get { return new Microsoft.Xna.Framework.Color(red * alpha / 65025f, green * alpha / 65025f, blue * alpha / 65025f, alpha / 255f); }
		}

		public static Microsoft.Xna.Framework.Color PreMultipliedWhite(byte alpha) {
			return new Microsoft.Xna.Framework.Color(alpha, alpha, alpha, alpha);
		}

		public static implicit operator Microsoft.Xna.Framework.Color(Color c) {
			return new Microsoft.Xna.Framework.Color((int)c.red, (int)c.green, (int)c.blue, (int)c.alpha);
		}

		public void binary_read(BinaryReader br) {
			set(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
		}
		public void binary_write(BinaryWriter bw) {
			bw.Write(red);
			bw.Write(green);
			bw.Write(blue);
			bw.Write(alpha);
		}
	}
}
