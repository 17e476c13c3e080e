/*
 * Integer rectangle with public fields; Pos and Size give its corner and extent as vectors.
 */
using Microsoft.Xna.Framework;

namespace RGSS_XNA {
	public class Rect {
		public int x, y, width, height;

		public Rect() { }
		public Rect(int x, int y, int width, int height) { set(x, y, width, height); }

		public Vector2 Pos { get { return new Vector2(x, y); } }
		public Vector2 Size { get { return new Vector2(width, height); } }

		public void set(int x, int y, int width, int height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
		public void set(Rectangle r) { set(r.X, r.Y, r.Width, r.Height); }
		/// <summary>
		/// Zeroes the position too, not only the size.
		/// </summary>
		public void empty() { set(0, 0, 0, 0); }

		/// <summary>
		/// Implicit, so a Rect passes wherever XNA expects a Rectangle.
		/// </summary>
		public static implicit operator Rectangle(Rect r) { return new Rectangle(r.x, r.y, r.width, r.height); }
	}
}
