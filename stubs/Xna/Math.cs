// Stand-in for XNA 4.0's math types (Vector2, Vector4, Point, Rectangle, Color, MathHelper): only the members the project calls.
using System;

namespace Microsoft.Xna.Framework
{
	public enum PlayerIndex { One, Two, Three, Four }

	public static class MathHelper
	{
		public const float Pi = (float)Math.PI;
		public const float TwoPi = (float)(Math.PI * 2);
		public static float Lerp(float value1, float value2, float amount) { return value1 + (value2 - value1) * amount; }
		public static float Min(float value1, float value2) { return Math.Min(value1, value2); }
		public static float Max(float value1, float value2) { return Math.Max(value1, value2); }
	}

	public struct Vector2
	{
		public float X, Y;
		public static readonly Vector2 Zero = new Vector2(0, 0), One = new Vector2(1, 1);
		public Vector2(float x, float y) { X = x; Y = y; }
		public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
		public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.X * b.X, a.Y * b.Y); }
		public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
		public static Vector2 operator /(Vector2 a, float s) { return new Vector2(a.X / s, a.Y / s); }
		public override string ToString() { return "{X:" + X + " Y:" + Y + "}"; }
	}

	public struct Vector4
	{
		public float X, Y, Z, W;
		public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
		public static Vector4 operator *(Vector4 a, float s) { return new Vector4(a.X * s, a.Y * s, a.Z * s, a.W * s); }
		public static Vector4 operator /(Vector4 a, float s) { return new Vector4(a.X / s, a.Y / s, a.Z / s, a.W / s); }
	}

	public struct Point
	{
		public int X, Y;
		public static readonly Point Zero = new Point(0, 0);
		public Point(int x, int y) { X = x; Y = y; }
		public static bool operator ==(Point a, Point b) { return a.X == b.X && a.Y == b.Y; }
		public static bool operator !=(Point a, Point b) { return !(a == b); }
		public override bool Equals(object obj) { return obj is Point && (Point)obj == this; }
		public override int GetHashCode() { return X * 31 + Y; }
	}

	public struct Rectangle
	{
		public int X, Y, Width, Height;
		public static readonly Rectangle Empty = new Rectangle();
		public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
		public int Left { get { return X; } }
		public int Top { get { return Y; } }
		public int Right { get { return X + Width; } }
		public int Bottom { get { return Y + Height; } }
		public void Offset(int offsetX, int offsetY) { X += offsetX; Y += offsetY; }
		public override string ToString() { return "{X:" + X + " Y:" + Y + " Width:" + Width + " Height:" + Height + "}"; }
	}

	/// <summary>
	/// Four bytes in R, G, B, A order, as the texel arrays of GetData/SetData hold them.
	/// </summary>
	public struct Color
	{
		public byte R, G, B, A;
		public static readonly Color White = new Color(255, 255, 255, 255), Transparent = new Color(0, 0, 0, 0);
		public Color(int r, int g, int b, int a) { R = clamp(r); G = clamp(g); B = clamp(b); A = clamp(a); }
		public Color(float r, float g, float b, float a) : this(to_byte(r), to_byte(g), to_byte(b), to_byte(a)) { }
		public Vector4 ToVector4() { return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f); }
		static byte clamp(int v) { return (byte)(v < 0 ? 0 : v > 255 ? 255 : v); }
		static int to_byte(float v) { return (int)Math.Round(Math.Max(0f, Math.Min(1f, v)) * 255f); }
		public override string ToString() { return "{R:" + R + " G:" + G + " B:" + B + " A:" + A + "}"; }
	}
}
