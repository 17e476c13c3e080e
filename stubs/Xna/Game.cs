// Stand-in for XNA 4.0's Game, GraphicsDeviceManager, GameTime and GameComponent: a WinForms form shows the back buffer,
// and a timer calls Update and Draw about 60 times a second.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
	public class GameTime
	{
		public TimeSpan TotalGameTime { get; internal set; }
	}

	public class GameComponent
	{
		readonly Game game;
		public GameComponent(Game game) { this.game = game; }
		public virtual void Update(GameTime gameTime) { }
	}

	public class GraphicsDeviceManager
	{
		readonly Game game;
		internal readonly GraphicsDevice device;

		public GraphicsDeviceManager(Game game)
		{
			this.game = game;
			device = new GraphicsDevice(this);
			game.graphics = this;
		}

		public int PreferredBackBufferWidth { get; set; } = 800;
		public int PreferredBackBufferHeight { get; set; } = 480;
		public bool IsFullScreen { get; set; }

		public void ToggleFullScreen() { IsFullScreen = !IsFullScreen; ApplyChanges(); }
		public void ApplyChanges() { game.apply_window(); }
	}

	public class Game : IDisposable
	{
		internal GraphicsDeviceManager graphics;
		GameForm form;
		readonly Stopwatch clock = new Stopwatch();
		bool initialized, exiting, exited, in_frame;

		public Game() { Content = new ContentManager(this); }

		public ContentManager Content { get; private set; }
		public GraphicsDevice GraphicsDevice { get { return graphics == null ? null : graphics.device; } }
		public bool IsFixedTimeStep { get; set; } = true;

		protected virtual void Initialize() { LoadContent(); }
		protected virtual void LoadContent() { }
		protected virtual void UnloadContent() { }
		protected virtual void Update(GameTime gameTime) { }
		protected virtual void Draw(GameTime gameTime) { }
		protected virtual void OnExiting(object sender, EventArgs args) { }

		/// <summary>
		/// Initializes on the first call, then runs one Update and, unless Exit was called, one Draw.
		/// </summary>
		public void RunOneFrame()
		{
			if (!initialized)
			{
				initialized = true;
				clock.Start();
				Initialize();
			}
			var time = new GameTime { TotalGameTime = clock.Elapsed };
			in_frame = true;
			try
			{
				Update(time);
				if (!exiting) Draw(time);
			}
			finally { in_frame = false; }
			if (exiting && form == null) exit();
		}

		public void Run()
		{
			Exception error = null;
			using (form = new GameForm { Text = GetType().Name })
			using (var timer = new Timer { Interval = 16 })
			{
				timer.Tick += (sender, e) =>
				{
					try
					{
						RunOneFrame();
						if (!exiting) form.present(GraphicsDevice.BackBuffer);
					}
					catch (Exception ex) { error = ex; exiting = true; }
					if (exiting) { timer.Stop(); form.Close(); }
				};
				if (!initialized) RunOneFrame();
				apply_window();
				timer.Start();
				Application.Run(form);
				timer.Stop();
			}
			form = null;
			exit();
			if (error != null) throw new InvalidOperationException("The game failed: " + error.Message, error);
		}

		/// <summary>
		/// Ends Run after the current frame; without a running form the game exits after the frame, or at once outside one.
		/// </summary>
		public void Exit()
		{
			exiting = true;
			if (form == null && !in_frame) exit();
		}

		void exit()
		{
			if (exited) return;
			exited = true;
			OnExiting(this, EventArgs.Empty);
			UnloadContent();
		}

		internal void apply_window()
		{
			if (form == null || graphics == null) return;
			if (graphics.IsFullScreen)
			{
				// The screen's bounds rather than WindowState.Maximized, which needs a window manager.
				form.FormBorderStyle = FormBorderStyle.None;
				form.Bounds = Screen.FromControl(form).Bounds;
			}
			else
			{
				form.FormBorderStyle = FormBorderStyle.FixedSingle;
				form.ClientSize = new System.Drawing.Size(graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);
			}
		}

		public void Dispose() { if (form != null) form.Dispose(); }
	}

	/// <summary>
	/// Shows the back buffer scaled to its client area and passes its key events to the Keyboard.
	/// </summary>
	class GameForm : Form
	{
		System.Drawing.Bitmap frame;
		int[] argb = new int[0];

		public GameForm()
		{
			DoubleBuffered = true;
			BackColor = System.Drawing.Color.Black;
			KeyDown += (sender, e) => { Input.Keyboard.press(key(e.KeyCode)); e.Handled = true; };
			KeyUp += (sender, e) => { Input.Keyboard.release(key(e.KeyCode)); e.Handled = true; };
		}

		static Input.Keys key(Keys code)
		{
			switch (code)
			{
				case Keys.ShiftKey: return Input.Keys.LeftShift;
				case Keys.ControlKey: return Input.Keys.LeftControl;
				case Keys.Menu: return Input.Keys.LeftAlt;
				default: return (Input.Keys)(int)code;
			}
		}

		protected override bool IsInputKey(Keys keyData) { return true; }

		internal void present(Texture2D back_buffer)
		{
			int w = back_buffer.Width, h = back_buffer.Height;
			if (frame == null || frame.Width != w || frame.Height != h)
			{
				if (frame != null) frame.Dispose();
				frame = new System.Drawing.Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
				argb = new int[w * h];
			}
			var p = back_buffer.pixels;
			for (int i = 0; i < p.Length; i++) argb[i] = unchecked((int)0xFF000000) | p[i].R << 16 | p[i].G << 8 | p[i].B;
			var data = frame.LockBits(new System.Drawing.Rectangle(0, 0, w, h), System.Drawing.Imaging.ImageLockMode.WriteOnly, frame.PixelFormat);
			for (int y = 0; y < h; y++) Marshal.Copy(argb, y * w, data.Scan0 + y * data.Stride, w);
			frame.UnlockBits(data);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (frame == null) return;
			e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
			e.Graphics.DrawImage(frame, new System.Drawing.Rectangle(System.Drawing.Point.Empty, ClientSize));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && frame != null) frame.Dispose();
			base.Dispose(disposing);
		}
	}
}
