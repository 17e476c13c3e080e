/*
 * Shifts texture hue by converting each pixel to HSV, adding a delta in degrees to the hue and
 * converting back. The in-place overload replaces the given reference with a new Texture2D and
 * skips pixels whose alpha is 50 or below. The other overloads write into a separate output
 * texture. They cache each source's HSV values and a pixel buffer keyed by the texture object, so
 * later shifts of the same source skip the RGB-to-HSV pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RGSS_XNA {
	internal static class ImageTools {
		// METHODS:
		public static void ModifyHue(int delta, ref Texture2D immagine, GraphicsDevice device) {
			string immagine_name = immagine.Name;
			Microsoft.Xna.Framework.Color[] immagine_data = new Microsoft.Xna.Framework.Color[immagine.Width * immagine.Height];
			immagine.GetData(immagine_data);

			// Pixels with alpha 50 or less keep their original colour.
			for (int i = 0; i < immagine_data.Length; i++) {
				if (immagine_data[i].A > 50) {
					Microsoft.Xna.Framework.Color old = immagine_data[i];
					float[] hsv = RGBtoHSV(ref old);
					// The shifted hue may fall outside 0..360; HSVtoRGB wraps it into a sector.
					hsv[0] += delta;
					float[] rgb = HSVtoRGB(hsv);
					immagine_data[i] = new Microsoft.Xna.Framework.Color(rgb[0], rgb[1], rgb[2], old.A / 255f);
				}
			}

			// The new texture keeps the old name, so Bitmap's ToString and text_name still report
			// it.
			immagine = new Texture2D(device, immagine.Width, immagine.Height);
			immagine.Name = immagine_name;
			immagine.SetData(immagine_data);
		}
		public static Texture2D ModifyHue(int delta, Texture2D immagine, GraphicsDevice device) {
			Texture2D output = new Texture2D(device, immagine.Width, immagine.Height);

			ModifyHue(delta, immagine, ref output, device);

			return output;
		}

		/// <summary>
		/// This code only adds entries, so each cached source texture and its buffers stay held by
		/// these dictionaries.
		/// </summary>
		private static Dictionary<Texture2D, float[][]> tex2HSVmap = new Dictionary<Texture2D, float[][]>();
		private static Dictionary<Texture2D, Microsoft.Xna.Framework.Color[]> tex2emptydata = new Dictionary<Texture2D, Microsoft.Xna.Framework.Color[]>();
		public static void ModifyHue(int delta, Texture2D immagine, ref Texture2D output, GraphicsDevice device) {
			float[][] immagine_HSVdata;
			Microsoft.Xna.Framework.Color[] immagine_data;
			// The first call for a source builds and stores both buffers; later calls reuse them.
			if (!tex2HSVmap.ContainsKey(immagine)) {
				immagine_data = new Microsoft.Xna.Framework.Color[immagine.Width * immagine.Height];
				immagine_HSVdata = new float[immagine.Width * immagine.Height][];

				immagine.GetData(immagine_data);

				for (int i = 0; i < immagine_data.Length; i++) {
					Microsoft.Xna.Framework.Color old = immagine_data[i];
					immagine_HSVdata[i] = RGBtoHSV(ref old);
				}
				tex2HSVmap.Add(immagine, immagine_HSVdata);
				tex2emptydata.Add(immagine, immagine_data);
			}
			else {
				immagine_HSVdata = tex2HSVmap[immagine];
				immagine_data = tex2emptydata[immagine];
			}

			// The delta is added and then subtracted back, so the cached HSV stays the source's
			// own. Each call therefore shifts from the source rather than from the last result:
			// two calls with 30 both give a 30-degree shift.
			for (int i = 0; i < immagine_HSVdata.Length; i++) {

				immagine_HSVdata[i][0] += delta;
				float[] rgb = HSVtoRGB(immagine_HSVdata[i]);
				// Alpha is read from the same cached buffer that is being overwritten; each write
				// keeps that alpha, so it stays the source's value.
				immagine_data[i] = new Microsoft.Xna.Framework.Color(rgb[0], rgb[1], rgb[2], immagine_data[i].A / 255f);
				immagine_HSVdata[i][0] -= delta;
			}

			// output must have the same pixel count as the source for SetData to accept the
			// buffer.
			output.SetData(immagine_data);
		}


		private static float[] HSVtoRGB(float[] HSV) {
			// http://www.rapidtables.com/convert/color/hsv-to-rgb.htm
			// The sector is wrapped into 0..5, so a hue shifted below zero takes its sector too.
			int Hi = ((int)Math.Floor(HSV[0] / 60) % 6 + 6) % 6;
			// f is the hue's position within its 60-degree sector; because Floor is used, it stays
			// in 0..1 for negative hues too. For example, -30 gives sector 5 and f 0.5, the same
			// as 330.
			float f = (float)(HSV[0] / 60 - Math.Floor(HSV[0] / 60));
			float p = (float)(HSV[2] * (1 - (HSV[1])));
			float q = (float)(HSV[2] * (1 - (f * HSV[1])));
			float t = (float)(HSV[2] * (1 - ((1 - f) * HSV[1])));

			float[] rgb;
			//switch the RGB calculation
			switch (Hi) {
				case 0:
					rgb = new float[3] {
						HSV[2],
						t,
						p
					};
					break;
				case 1:
					rgb = new float[3] {
						q,
						HSV[2],
						p
					};
					break;
				case 2:
					rgb = new float[3] {
						p,
						HSV[2],
						t
					};
					break;
				case 3:
					rgb = new float[3] {
						p,
						q,
						HSV[2]
					};
					break;
				case 4:
					rgb = new float[3] {
						t,
						p,
						HSV[2]
					};
					break;
				default:
					rgb = new float[3] {
						HSV[2],
						p,
						q
					};
					break;
			}
			return rgb;
		}
		private static float[] RGBtoHSV(ref Microsoft.Xna.Framework.Color color) {
			// http://www.rapidtables.com/convert/color/rgb-to-hsv.htm
			float r = color.R / 255f, g = color.G / 255f, b = color.B / 255f;
			float max = Math.Max(Math.Max(r, g), b);
			float min = Math.Min(Math.Min(r, g), b);
			float d = max - min; // delta RGB value

			float H; // hue component [0, 360]
			// A grey pixel, with no spread between channels, gets hue 0, so the divisions below
			// never divide by zero. The smallest nonzero spread of byte channels is 1/255, far
			// above this threshold.
			if (d < 0.0000000000000000001f)
				H = 0;
			else if (r == max)
				H = (60 * (g - b) / d + 360) % 360;
			else if (g == max)
				H = 60 * (b - r) / d + 120;
			else
				H = 60 * (r - g) / d + 240;

			float S; // saturation component [0, 1]
			if (max == 0)
				S = 0;
			else
				S = 1 - min / max;

			float V = max; // value component [0, 1]

			if (float.IsNaN(H))
				H = 0;

			return new float[3] { H, S, V };
		}
	}
}
