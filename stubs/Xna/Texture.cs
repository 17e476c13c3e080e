// Stand-in for XNA 4.0's graphics device and textures: a texture is a Color[] in memory, the device a current render target.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Graphics
{
	/// <summary>
	/// Textures keep their pixels in memory, and Clear fills whichever texture the device targets:
	/// the set render target, or else a back buffer rebuilt whenever the manager's preferred size
	/// changes.
	/// </summary>
	public enum SurfaceFormat { Color = 0 }
	public enum DepthFormat { None }
	public enum RenderTargetUsage { DiscardContents, PreserveContents, PlatformContents }

	public abstract class GraphicsResource : IDisposable
	{
		public string Name { get; set; }
		public GraphicsDevice GraphicsDevice { get; internal set; }
		/// <summary>
		/// Dispose does nothing in this stub, whereas in XNA it releases the resource and sets
		/// IsDisposed.
		/// </summary>
		public void Dispose() { }
	}

	public class Texture2D : GraphicsResource
	{
		internal Color[] pixels;
		public int Width { get; private set; }
		public int Height { get; private set; }

		public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
		{
			if (width <= 0 || height <= 0) throw new ArgumentOutOfRangeException(width <= 0 ? "width" : "height");
			GraphicsDevice = graphicsDevice;
			Width = width;
			Height = height;
			pixels = new Color[width * height];
		}
		public Texture2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat format) : this(graphicsDevice, width, height) { }

		public void GetData<T>(T[] data) where T : struct { GetData(0, null, data, 0, data.Length); }
		public void SetData<T>(T[] data) where T : struct { SetData(0, null, data, 0, data.Length); }
		/// <summary>
		/// The level argument is ignored and only Color arrays are accepted, while XNA also takes
		/// other struct types such as uint or byte.
		/// </summary>
		public void GetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct { copy(rect, as_colors(data), startIndex, elementCount, false); }
		public void SetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct { copy(rect, as_colors(data), startIndex, elementCount, true); }

		static Color[] as_colors<T>(T[] data)
		{
			var colors = data as Color[];
			if (colors == null) throw new NotSupportedException("Only Color data is supported");
			return colors;
		}
		void copy(Rectangle? rect, Color[] data, int start, int count, bool set)
		{
			var r = rect ?? new Rectangle(0, 0, Width, Height);
			if (r.X < 0 || r.Y < 0 || r.Width < 0 || r.Height < 0 || r.Right > Width || r.Bottom > Height)
				throw new ArgumentException("The rectangle is outside the texture");
			if (count != r.Width * r.Height || start < 0 || start + count > data.Length)
				throw new ArgumentException("The element count does not match the rectangle");
			for (int y = 0; y < r.Height; y++)
				if (set) Array.Copy(data, start + y * r.Width, pixels, (r.Y + y) * Width + r.X, r.Width);
				else Array.Copy(pixels, (r.Y + y) * Width + r.X, data, start + y * r.Width, r.Width);
		}

		public void SaveAsPng(Stream stream, int width, int height)
		{
			using (var bitmap = new System.Drawing.Bitmap(width, height))
			{
				for (int y = 0; y < height; y++)
					for (int x = 0; x < width; x++)
					{
						var c = pixels[y * Height / height * Width + x * Width / width];
						bitmap.SetPixel(x, y, System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B));
					}
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
			}
		}
	}

	public class RenderTarget2D : Texture2D
	{
		public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height) : base(graphicsDevice, width, height) { }
		public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat, int preferredMultiSampleCount, RenderTargetUsage usage)
			: base(graphicsDevice, width, height) { }
	}

	/// <summary>
	/// Holds the current render target; null means the back buffer, sized as the GraphicsDeviceManager prefers.
	/// </summary>
	public class GraphicsDevice
	{
		readonly GraphicsDeviceManager manager;
		RenderTarget2D target;
		Texture2D back_buffer;

		internal GraphicsDevice(GraphicsDeviceManager manager) { this.manager = manager; }

		public Rectangle ScissorRectangle { get; set; }

		internal Texture2D BackBuffer
		{
			get
			{
				if (back_buffer == null || back_buffer.Width != manager.PreferredBackBufferWidth || back_buffer.Height != manager.PreferredBackBufferHeight)
					back_buffer = new Texture2D(this, manager.PreferredBackBufferWidth, manager.PreferredBackBufferHeight);
				return back_buffer;
			}
		}
		internal Texture2D Target { get { return target ?? BackBuffer; } }

		public void SetRenderTarget(RenderTarget2D renderTarget) { target = renderTarget; }

		public void Clear(Color color)
		{
			var p = Target.pixels;
			for (int i = 0; i < p.Length; i++) p[i] = color;
		}
	}
}
