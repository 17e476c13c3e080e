// Stand-in for XNA 4.0's SpriteFont: System.Drawing renders and measures the glyphs of the font that a .spritefont file describes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Xml;

namespace Microsoft.Xna.Framework.Graphics
{
	public class SpriteFont
	{
		internal struct Glyph
		{
			public Texture2D texture;
			public float offset, advance;
		}

		readonly Font font;
		readonly Dictionary<char, Glyph> glyphs = new Dictionary<char, Glyph>();
		readonly GraphicsDevice device;
		internal readonly float line_height;

		public float Spacing { get; set; }

		/// <summary>
		/// Reads XNA's XML font description (FontName, Size in points at 96 dpi, Spacing, Style).
		/// </summary>
		internal SpriteFont(string path, GraphicsDevice device)
		{
			this.device = device;
			var xml = new XmlDocument();
			xml.Load(path);
			Func<string, string> get = tag => { var n = xml.GetElementsByTagName(tag); return n.Count > 0 ? n[0].InnerText.Trim() : null; };
			var style = FontStyle.Regular;
			foreach (var s in (get("Style") ?? "Regular").Split(','))
				style |= (FontStyle)Enum.Parse(typeof(FontStyle), s.Trim(), true);
			float size = float.Parse(get("Size"), CultureInfo.InvariantCulture) * 96f / 72f;
			font = new Font(get("FontName"), size, style, GraphicsUnit.Pixel);
			Spacing = float.Parse(get("Spacing") ?? "0", CultureInfo.InvariantCulture);
			line_height = (float)Math.Ceiling(font.GetHeight(96f));
		}

		/// <summary>
		/// Any character is measured, since glyph renders each one on demand; XNA's SpriteFont
		/// throws for a character outside its set when DefaultCharacter is null.
		/// </summary>
		public Vector2 MeasureString(string text)
		{
			float width = 0, line = 0;
			int lines = 1;
			foreach (char ch in text)
			{
				if (ch == '\r') continue;
				if (ch == '\n') { lines++; line = 0; continue; }
				if (line > 0) line += Spacing;
				line += glyph(ch).advance;
				width = Math.Max(width, line);
			}
			return new Vector2(width, lines * line_height);
		}

		/// <summary>
		/// Renders a character once, white with premultiplied coverage, and keeps it.
		/// </summary>
		internal Glyph glyph(char ch)
		{
			Glyph g;
			lock (glyphs)
			{
				if (glyphs.TryGetValue(ch, out g)) return g;
				var format = new StringFormat(StringFormat.GenericTypographic) { FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip };
				var text = ch.ToString();
				using (var probe = new Bitmap(1, 1))
				using (var pg = System.Drawing.Graphics.FromImage(probe))
					g.advance = pg.MeasureString(text, font, PointF.Empty, format).Width;
				// Room on both sides for overhangs (italics, bearings) beyond the advance.
				int pad = (int)Math.Ceiling(font.Size / 4), w = (int)Math.Ceiling(g.advance) + pad * 2, h = (int)line_height;
				g.offset = -pad;
				if (!char.IsWhiteSpace(ch) && w > 0 && h > 0)
					using (var bitmap = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
					{
						using (var bg = System.Drawing.Graphics.FromImage(bitmap))
						{
							bg.Clear(System.Drawing.Color.Transparent);
							bg.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
							bg.DrawString(text, font, Brushes.White, new PointF(pad, 0), format);
						}
						var pixels = new Color[w * h];
						for (int y = 0; y < h; y++)
							for (int x = 0; x < w; x++)
							{
								int a = bitmap.GetPixel(x, y).A;
								pixels[y * w + x] = new Color(a, a, a, a);
							}
						g.texture = new Texture2D(device, w, h);
						g.texture.SetData(pixels);
					}
				glyphs[ch] = g;
				return g;
			}
		}
	}
}
