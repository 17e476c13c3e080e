using System.Reflection;
using GenericsPlus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RGSS_XNA;
using Spyleaks_Xna;
using Xunit;
using Color = RGSS_XNA.Color;

// Graphics, Input and the keyboard are static, shared by every test class.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public class RgssGraphicsTests
	{
		public RgssGraphicsTests()
		{
			var game = new Game();
			var manager = new GraphicsDeviceManager(game);
			Graphics.init(game.GraphicsDevice, manager, 64, 48);
			Graphics.SpriteBatch = new SpriteBatch(game.GraphicsDevice);
			game.Content.RootDirectory = "Content";
			Font.fonts = new[] { game.Content.Load<SpriteFont>("Graphics/Font/Gothic14") };
			Graphics.transition(0);
		}

		static Color screen_pixel(int x, int y)
		{
			Graphics.Draw();
			return Graphics.snap_to_bitmap().get_pixel(x, y);
		}

		static Sprite full_screen_sprite(Viewport viewport, Color color)
		{
			var sprite = new Sprite(viewport);
			sprite.bitmap = new Bitmap(64, 48);
			sprite.bitmap.fill_rect(0, 0, 64, 48, color);
			return sprite;
		}

		[Fact]
		public void Update_yields_the_fiber_once_a_frame_and_fades_darken_and_restore_the_drawn_screen()
		{
			Sprite sprite = full_screen_sprite(Graphics.defaultViewport, new Color(200, 100, 50));
			int start = Graphics.frame_count;
			var fiber = new Fiber(() => { Graphics.update(); Graphics.fadeout(2); Graphics.freeze(); Graphics.transition(2); }, "script");
			fiber.resume();
			Assert.Equal(start + 1, Graphics.frame_count);
			Assert.Equal(200, screen_pixel(5, 5).red);

			fiber.resume();
			Assert.Equal(new[] { start + 2, 127 }, new[] { Graphics.frame_count, Graphics.brightness });
			fiber.resume();
			Assert.Equal(0, Graphics.brightness);
			Assert.Equal(0, screen_pixel(5, 5).red);

			// The transition starts from the frozen black picture at full brightness.
			fiber.resume();
			Assert.Equal(255, Graphics.brightness);
			Assert.InRange(screen_pixel(5, 5).red, 90, 110);
			fiber.resume();
			Assert.Equal(200, screen_pixel(5, 5).red);
			fiber.resume();
			Assert.Equal(start + 5, Graphics.frame_count);
			sprite.dispose();

			// Scene_Intro fades out at once on its loading thread, which is no fiber.
			Graphics.fadeout(0);
			Assert.Equal(0, Graphics.brightness);
		}

		[Fact]
		public void A_viewport_tone_adds_its_positive_part_and_subtracts_its_negative_part()
		{
			var viewport = new Viewport("toned");
			Sprite sprite = full_screen_sprite(viewport, new Color(100, 100, 100));
			viewport.tone = new Tone(60, -40, 0);
			Color c = screen_pixel(10, 10);
			Assert.Equal(new float[] { 160, 60, 100, 255 }, new[] { c.red, c.green, c.blue, c.alpha });
			viewport.tone = new Tone(255, -255, 0, 0);
			c = screen_pixel(10, 10);
			Assert.Equal(new float[] { 255, 0, 100 }, new[] { c.red, c.green, c.blue });
			viewport.dispose();
		}

		[Fact]
		public void Bitmap_text_blt_fills_and_clears_land_in_its_own_pixels()
		{
			var bitmap = new Bitmap(64, 24);
			bitmap.font.color = new Color(255, 0, 0);
			bitmap.draw_text(new Rect(0, 0, 64, 24), "I", (int)Text.Alignment.Center);
			float left = (64 - bitmap.text_size("I").Size.X) / 2;
			int inked = 0;
			for (int x = 0; x < 64; x++)
				for (int y = 0; y < 24; y++)
					if (bitmap.get_pixel(x, y).alpha > 0)
					{
						inked++;
						Assert.InRange(x, (int)left - 1, (int)(64 - left) + 1);
						Assert.Equal(0, bitmap.get_pixel(x, y).green);
					}
			Assert.True(inked > 0);

			// Text wider than its box is squeezed into it.
			bitmap.clear();
			bitmap.draw_text(0, 0, 10, 24, "WWWWWW");
			for (int x = 11; x < 64; x++)
				for (int y = 0; y < 24; y++)
					Assert.Equal(0, bitmap.get_pixel(x, y).alpha);

			var source = new Bitmap(8, 8);
			source.fill_rect(0, 0, 8, 8, new Color(0, 0, 255));
			bitmap.blt(20, 4, source, new Rect(0, 0, 4, 4));
			bitmap.blt(30, 4, source, new Rect(0, 0, 4, 4), 128);
			Assert.Equal(new float[] { 255, 0 }, new[] { bitmap.get_pixel(23, 7).blue, bitmap.get_pixel(24, 7).alpha });
			Assert.InRange(bitmap.get_pixel(30, 4).alpha, 127, 129);

			// A rectangle reaching past the edge, as Window_Command clears, clears the part inside.
			bitmap.clear_rect(new Rect(22, 0, 100, 100));
			Assert.Equal(new float[] { 255, 0 }, new[] { bitmap.get_pixel(21, 5).blue, bitmap.get_pixel(22, 5).alpha });
		}

		[Fact]
		public void A_window_draws_its_skin_frame_while_opening_and_its_contents_once_open()
		{
			Window.windowskin = new Bitmap(128, 128);
			Window.windowskin.fill_rect(0, 0, 128, 128, new Color(0, 255, 0));
			var window = new Window();
			window.initialize(0, 0, 64, 48);
			window.contents = new Bitmap(40, 16);
			window.contents.fill_rect(0, 0, 40, 16, new Color(255, 0, 0));

			window.openness = 0;
			Assert.Equal(0, screen_pixel(32, 24).green);
			window.openness += 128;
			Assert.Equal(new float[] { 0, 255 }, new[] { screen_pixel(14, 18).red, screen_pixel(14, 18).green });
			Assert.Equal(0, screen_pixel(14, 2).green);
			window.openness += 128;
			Assert.Equal(255, window.openness);
			Assert.Equal(new float[] { 255, 0 }, new[] { screen_pixel(14, 18).red, screen_pixel(14, 18).green });
			Assert.Equal(255, screen_pixel(14, 2).green);
			window.dispose();
		}

		[Fact]
		public void A_held_key_presses_every_frame_triggers_once_and_repeats_every_fifteen_frames()
		{
			var repeats = new RList<int>();
			Keyboard.press(Keys.Z);
			for (int frame = 1; frame <= 31; frame++)
			{
				RGSS_XNA.Input.update(true);
				Assert.True(RGSS_XNA.Input.press(Command.C));
				Assert.Equal(frame == 1, RGSS_XNA.Input.trigger(Command.C));
				if (RGSS_XNA.Input.repeat(Command.C)) repeats.Add(frame);
			}
			Keyboard.release(Keys.Z);
			RGSS_XNA.Input.update(true);
			Assert.False(RGSS_XNA.Input.press(Command.C));
			Assert.Equal(new[] { 1, 16, 31 }, repeats);
		}

		[Fact]
		public void The_launcher_defaults_bind_the_commands_menus_messages_and_the_map_read()
		{
			System.IO.File.Delete("Options.rvdata");
			RunParams.Setup();
			typeof(Spyleaks_Game).GetMethod("ConfigureGame", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			var expected = new[]
			{
				new { key = Keys.Z, commands = new[] { Command.C, Command.CONFIRM } },
				new { key = Keys.Escape, commands = new[] { Command.B, Command.ESCAPE, Command.MENU, Command.ENTER } },
				new { key = Keys.LeftShift, commands = new[] { Command.DASH } },
				new { key = Keys.X, commands = new[] { Command.ACTION } },
				new { key = Keys.LeftControl, commands = new[] { Command.MOVE_THROUGH } },
			};
			foreach (var binding in expected)
			{
				Keyboard.press(binding.key);
				RGSS_XNA.Input.update(true);
				foreach (Command command in binding.commands)
					Assert.True(RGSS_XNA.Input.trigger(command), binding.key + " " + command);
				Assert.Equal(binding.key == Keys.Z, RGSS_XNA.Input.trigger(Command.C));
				Keyboard.release(binding.key);
				RGSS_XNA.Input.update(true);
			}
		}
	}
}
