namespace RGSS_XNA {
	/// <summary>
	/// Game_Picture.origin values: any other value centres the picture on its position.
	/// </summary>
	public static class PictureOrigin {
		public const int topleft = 0;
	}
}
