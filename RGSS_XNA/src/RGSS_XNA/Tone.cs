using System.IO;
using GenericsPlus;

namespace RGSS_XNA {
	/// <summary>
	/// RGSS tone: red, green and blue from -255 to 255 are added to or taken from the picture;
	/// gray from 0 to 255.
	/// </summary>
	public class Tone : IBinarizable {
		public int red, green, blue, gray;

		public Tone() { }
		public Tone(int red, int green, int blue) { set(red, green, blue, 0); }
		public Tone(int red, int green, int blue, int gray) { set(red, green, blue, gray); }

		public void set(int red, int green, int blue, int gray) {
			this.red = Mathf.Clamp(red, -255, 255);
			this.green = Mathf.Clamp(green, -255, 255);
			this.blue = Mathf.Clamp(blue, -255, 255);
			this.gray = Mathf.Clamp(gray, 0, 255);
		}

		public bool isDefault { get { return red == 0 && green == 0 && blue == 0 && gray == 0; } }

		/// <summary>
		/// Splits the tone into what the additive pass adds and what the subtractive pass takes
		/// away, e.g. (40, -30, 0) gives plus (40, 0, 0) and minus (0, 30, 0). Both leave alpha
		/// alone; gray has no pass.
		/// </summary>
		public void toColors(out Microsoft.Xna.Framework.Color plus, out Microsoft.Xna.Framework.Color minus) {
			plus = new Microsoft.Xna.Framework.Color(System.Math.Max(red, 0), System.Math.Max(green, 0), System.Math.Max(blue, 0), 0);
			minus = new Microsoft.Xna.Framework.Color(System.Math.Max(-red, 0), System.Math.Max(-green, 0), System.Math.Max(-blue, 0), 0);
		}

		public void binary_read(BinaryReader br) {
			set(br.ReadInt32(), br.ReadInt32(), br.ReadInt32(), br.ReadInt32());
		}
		public void binary_write(BinaryWriter bw) {
			bw.Write(red);
			bw.Write(green);
			bw.Write(blue);
			bw.Write(gray);
		}
	}
}
