namespace RGSS_XNA {
	public static class Text {
		/// <summary>
		/// Bitmap.draw_text multiplies the horizontal centring offset by the value.
		/// </summary>
		public enum Alignment { Left = 0, Center = 1 }
	}
}
