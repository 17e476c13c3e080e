// Stand-in for XNA 4.0's input: the keyboard state comes from the game form's key events (or a test's own presses);
// no game pad is ever connected.
namespace Microsoft.Xna.Framework.Input
{
	/// <summary>
	/// Virtual-key codes, shared with System.Windows.Forms.Keys; saved as ints in the options file.
	/// </summary>
	public enum Keys
	{
		None = 0, Enter = 13, Escape = 27, Space = 32, PageUp = 33, PageDown = 34, Left = 37, Up = 38, Right = 39, Down = 40,
		A = 65, D = 68, Q = 81, S = 83, W = 87, X = 88, Z = 90, NumPad0 = 96, Add = 107, Subtract = 109,
		F5 = 116, F6 = 117, F7 = 118, F8 = 119, F9 = 120, LeftShift = 160, LeftControl = 162, LeftAlt = 164
	}

	public enum Buttons
	{
		DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16, RightStick = 128, LeftShoulder = 256, RightShoulder = 512,
		A = 4096, B = 8192, X = 16384, Y = 32768, RightTrigger = 4194304, LeftTrigger = 8388608
	}

	public struct KeyboardState
	{
		ulong keys0, keys1, keys2, keys3;

		internal KeyboardState(ulong[] keys) { keys0 = keys[0]; keys1 = keys[1]; keys2 = keys[2]; keys3 = keys[3]; }

		public bool IsKeyDown(Keys key)
		{
			int k = (int)key & 255;
			ulong word = k < 64 ? keys0 : k < 128 ? keys1 : k < 192 ? keys2 : keys3;
			return (word >> (k & 63) & 1) != 0;
		}
		public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
	}

	public static class Keyboard
	{
		static readonly ulong[] keys = new ulong[4];

		public static KeyboardState GetState() { lock (keys) return new KeyboardState(keys); }

		/// <summary>
		/// XNA has no press or release; in this stub only they change what GetState reports.
		/// </summary>
		public static void press(Keys key) { lock (keys) keys[((int)key & 255) >> 6] |= 1UL << ((int)key & 63); }
		public static void release(Keys key) { lock (keys) keys[((int)key & 255) >> 6] &= ~(1UL << ((int)key & 63)); }
	}

	public struct GamePadThumbSticks
	{
		public Vector2 Left { get; internal set; }
		public Vector2 Right { get; internal set; }
	}

	public struct GamePadState
	{
		/// <summary>
		/// Always false here, unlike XNA, which reports an attached controller.
		/// </summary>
		public bool IsConnected { get { return false; } }
		public GamePadThumbSticks ThumbSticks { get { return new GamePadThumbSticks(); } }
		public bool IsButtonDown(Buttons button) { return false; }
	}

	public static class GamePad
	{
		public static GamePadState GetState(PlayerIndex playerIndex) { return new GamePadState(); }
	}
}
