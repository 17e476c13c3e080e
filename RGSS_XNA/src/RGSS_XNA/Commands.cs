using Microsoft.Xna.Framework.Input;

namespace RGSS_XNA
{
	public enum Command
	{
		DOWN = 0x2,
		LEFT = 0x4,
		RIGHT = 0x6,
		UP = 0x8,

		A = 0xb,
		B = 0xc,
		C = 0xd,
		X = 0xe,
		Y = 0xf,
		Z = 0x10,
		L = 0x11,
		R = 0x12,

		SHIFT = 0x15,
		CTRL = 0x16,
		ALT = 0x17,
		F5 = 0x18,
		F6 = 0x19,
		F7 = 0x1A,
		F8 = 0x1B,
		F9 = 0x1C,

		START = 0x1F,
		ADD = 0x20,
		SUBTRACT = 0x21,

		OPTION = 0x41,
		SCREEN = 0x42,

		USE = 0x43,
		ATTACK = 0x44,
		SHOOT = 0x45,
		Fullscreen_Toggle = 0x46,
		Fullscreen_Toggle_2 = 0x47,
		Kill_Line = 0x48,

		/// <summary>
		/// Other names of the codes above. EXIT and JUMP give B and C their keys until the
		/// launcher's apply: its A (Look), B (Cancel), C (Confirm/Use), X (Shoot) and START, so
		/// with its defaults CONFIRM is Z, ACTION is X, DASH is LeftShift, and MENU, ESCAPE and
		/// ENTER are the Start key (Escape).
		/// </summary>
		EXIT = B,
		JUMP = C,
		CONFIRM = C,
		ACTION = X,
		DASH = A,
		MENU = START,
		ESCAPE = START,
		ENTER = START,
		MOVE_THROUGH = CTRL,
		PAGE_UP = ADD,
		PAGE_DOWN = SUBTRACT,

		/// <summary>
		/// EMPTY is negative so it can never equal any of the positive command codes above.
		/// </summary>
		EMPTY = -1
	}

	public enum Sticks
	{
		LeftStickLeft = 0x0,
		LeftStickRight = 0x1,
		LeftStickUp = 0x2,
		LeftStickDown = 0x3,
		LeftStickResting = 0x4,
		RightStickLeft = 0x5,
		RightStickRight = 0x6,
		RightStickUp = 0x7,
		RightStickDown = 0x8,
		RightStickResting = 0x9,
		/// <summary>
		/// False is its own member after both sticks' resting states, so no stick direction shares
		/// its value.
		/// </summary>
		False = 0xa
	}
}
