/*
 * Holds one two-dimensional position, set at construction.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace RGSS_XNA {
	internal class FakeTouch {
		public Vector2 Position;
		public FakeTouch(Vector2 position) {
			Position = position;
		}
	}
}
