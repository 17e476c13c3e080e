/*
 * Exercises the static Graphics, Input, Sound and Window layers of the RGSS port on a 64×48
 * screen, mostly by drawing a frame and reading back a pixel from a snapshot. Before each test,
 * the constructor builds a new device, sprite batch and font. Each test then sets up sprites,
 * viewports, bitmaps, tilemaps or simulated keys and checks the resulting pixels or input state.
 * The state is static and shared, so tests release the keys they press and dispose their
 * viewports. The sound and launcher tests reach private members through reflection.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GenericsPlus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RGSS_XNA;
using Spyleaks_Xna;
using Xunit;
using Color = RGSS_XNA.Color;
using Sound = RGSS_XNA.Sound;

// Graphics, Input and the keyboard are static, shared by every test class.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public class RgssGraphicsTests
	{
		/// <summary>
		/// Runs before every test, since xUnit makes a new instance for each one. The 64×48 size
		/// given to Graphics.init matches the full-screen bitmaps used below. The font loads from
		/// the Content directory, so Gothic14 must be present there.
		/// </summary>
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

		/// <summary>
		/// Draws a frame before snapping, so the pixel reflects sprite, tone and window changes
		/// made since the last draw.
		/// </summary>
		static Color screen_pixel(int x, int y)
		{
			Graphics.Draw();
			return Graphics.snap_to_bitmap().get_pixel(x, y);
		}

		/// <summary>
		/// The bitmap covers the whole 64×48 screen, so any screen pixel reads the fill colour
		/// unless something else is drawn over it.
		/// </summary>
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
			// Each resume runs the script until its next frame yield. The frames are one update,
			// two fadeout frames, freeze (which takes no frame), then two transition frames.
			var fiber = new Fiber(() => { Graphics.update(); Graphics.fadeout(2); Graphics.freeze(); Graphics.transition(2); }, "script");
			fiber.resume();
			Assert.Equal(start + 1, Graphics.frame_count);
			Assert.Equal(200, screen_pixel(5, 5).red);

			fiber.resume();
			// Halfway through the two-frame fadeout, brightness has dropped from 255 to 127.
			Assert.Equal(new[] { start + 2, 127 }, new[] { Graphics.frame_count, Graphics.brightness });
			fiber.resume();
			Assert.Equal(0, Graphics.brightness);
			Assert.Equal(0, screen_pixel(5, 5).red);

			// The transition starts from the frozen black picture at full brightness.
			fiber.resume();
			Assert.Equal(255, Graphics.brightness);
			// Halfway from black to red 200, the pixel is about 100, which allows for rounding.
			Assert.InRange(screen_pixel(5, 5).red, 90, 110);
			fiber.resume();
			Assert.Equal(200, screen_pixel(5, 5).red);
			fiber.resume();
			// Five frames in total: 1 update + 2 fadeout + 2 transition.
			Assert.Equal(start + 5, Graphics.frame_count);
			sprite.dispose();

			// A fadeout of no frames, as Scene_Intro's, darkens at once.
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
			// Tone (60, -40, 0) on grey 100 gives red 100+60=160, green 100-40=60, blue 100
			// unchanged; alpha stays opaque.
			Assert.Equal(new float[] { 160, 60, 100, 255 }, new[] { c.red, c.green, c.blue, c.alpha });
			viewport.tone = new Tone(255, -255, 0, 0);
			c = screen_pixel(10, 10);
			// Out-of-range results clamp: 100+255 becomes 255 and 100-255 becomes 0.
			Assert.Equal(new float[] { 255, 0, 100 }, new[] { c.red, c.green, c.blue });
			viewport.dispose();
		}

		[Fact]
		public void Bitmap_text_blt_fills_and_clears_land_in_its_own_pixels()
		{
			var bitmap = new Bitmap(64, 24);
			bitmap.font.color = new Color(255, 0, 0);
			bitmap.draw_text(new Rect(0, 0, 64, 24), "I", (int)Text.Alignment.Center);
			// left is the blank margin on each side of the centred glyph. Ink must fall between
			// left-1 and 64-left+1, which leaves one pixel of slack for rounding.
			float left = (64 - bitmap.text_size("I").Size.X) / 2;
			int inked = 0;
			for (int x = 0; x < 64; x++)
				for (int y = 0; y < 24; y++)
					if (bitmap.get_pixel(x, y).alpha > 0)
					{
						inked++;
						Assert.InRange(x, (int)left - 1, (int)(64 - left) + 1);
						// Green 0 on every inked pixel shows that the red font colour was used.
						Assert.Equal(0, bitmap.get_pixel(x, y).green);
					}
			Assert.True(inked > 0);

			// Text wider than its box is squeezed into it.
			bitmap.clear();
			// The box is 10 pixels wide, so after squeezing no pixel from x=11 onward may be
			// inked.
			bitmap.draw_text(0, 0, 10, 24, "WWWWWW");
			for (int x = 11; x < 64; x++)
				for (int y = 0; y < 24; y++)
					Assert.Equal(0, bitmap.get_pixel(x, y).alpha);

			var source = new Bitmap(8, 8);
			source.fill_rect(0, 0, 8, 8, new Color(0, 0, 255));
			// A 4×4 block at (20,4) covers x 20 to 23. So (23,7) is blue and (24,7) stays
			// transparent.
			bitmap.blt(20, 4, source, new Rect(0, 0, 4, 4));
			bitmap.blt(30, 4, source, new Rect(0, 0, 4, 4), 128);
			Assert.Equal(new float[] { 255, 0 }, new[] { bitmap.get_pixel(23, 7).blue, bitmap.get_pixel(24, 7).alpha });
			// Opacity 128 on the second blt gives an alpha of about 128.
			Assert.InRange(bitmap.get_pixel(30, 4).alpha, 127, 129);

			// A rectangle reaching past the edge, as Window_Command clears, clears the part inside.
			bitmap.clear_rect(new Rect(22, 0, 100, 100));
			// The cleared area starts at x=22, so pixel 21 of the first block keeps its blue.
			Assert.Equal(new float[] { 255, 0 }, new[] { bitmap.get_pixel(21, 5).blue, bitmap.get_pixel(22, 5).alpha });

			// The five-argument script form takes a number as its text.
			bitmap.clear();
			// Five elements: x, y, width, height, then the integer 7 as the text.
			bitmap.draw_text(new object[] { 0, 0, 64, 24, 7 });
			Assert.Contains(true, Enumerable.Range(0, 64 * 24).Select(i => bitmap.get_pixel(i % 64, i / 64).alpha > 0));

			// Red turned back by 120 degrees of hue is blue.
			var hue = new Bitmap(1, 1);
			hue.fill_rect(0, 0, 1, 1, new Color(255, 0, 0));
			hue.change_hue(-120);
			Color c = hue.get_pixel(0, 0);
			Assert.Equal(new float[] { 0, 0, 255 }, new[] { c.red, c.green, c.blue });
		}

		[Fact]
		public void A_new_bitmap_is_shown_whole_and_flashes_fade_over_their_whole_duration()
		{
			var viewport = new Viewport("flashed");
			Sprite sprite = full_screen_sprite(viewport, new Color(0, 200, 0));
			// This source rectangle selects only the lower-right quarter. The red top-left quarter
			// read at (5,5) proves that assigning a new bitmap resets src_rect to the whole
			// bitmap.
			sprite.src_rect.set(32, 24, 32, 24);
			sprite.bitmap = new Bitmap(64, 48);
			sprite.bitmap.fill_rect(0, 0, 64, 48, new Color(0, 0, 200));
			sprite.bitmap.fill_rect(0, 0, 32, 24, new Color(200, 0, 0));
			Assert.Equal(200, screen_pixel(5, 5).red);

			// The sprite's flash and the viewport's fade over all ten frames.
			sprite.flash(new Color(255, 255, 255, 200), 10);
			viewport.flash(new Color(255, 255, 255, 200), 10);
			for (int i = 0; i < 5; i++) { sprite.update(); viewport.update(); }
			// After 5 of 10 frames, each flash alpha has fallen from 200 to 100.
			Assert.Equal(new float[] { 100, 100 }, new[] { sprite.color.alpha, viewport.color.alpha });
			viewport.dispose();
		}

		[Fact]
		public void Autotile_edges_take_their_quarters_and_a_camera_jump_builds_the_blocks_it_lands_on()
		{
			// Each 16-pixel quarter of the 2×3-tile autotile block is red 10 × its number, 1 to 24.
			var sheet = new Bitmap(64, 96);
			// Quarter v sits at column (v-1)%4 and row (v-1)/4, each 16 pixels. For example, v=6
			// is filled at (16,16).
			for (int v = 1; v <= 24; v++)
				sheet.fill_rect((v - 1) % 4 * 16, (v - 1) / 4 * 16, 16, 16, new Color(v * 10, 0, 0));
			var viewport = new Viewport("tiles");
			// The map's characters keep its viewport alive while blocks are replaced.
			new Sprite(viewport);
			var tilemap = new Tilemap(viewport);
			tilemap.bitmaps[1] = sheet;
			tilemap.passages = new Table(8192);
			// An isolated tile (variant 47) and variant 46, then, two blocks on, variants 10 and 18.
			var data = new Table { sizex = 16, sizey = 8, sizez = 4, data = new int[512] };
			int[] variants = { 47, 46, 10, 18 }, columns = { 0, 1, 8, 10 };
			int[][] quarters = { new[] { 1, 2, 5, 6 }, new[] { 9, 12, 21, 24 }, new[] { 19, 4, 7, 14 }, new[] { 17, 18, 13, 8 } };
			// Each tile id in layer 0 of row 0 is 2816 plus the variant number.
			for (int i = 0; i < 4; i++) data[columns[i], 0, 0] = 2816 + variants[i];
			tilemap.map_data = data;
			for (int i = 0; i < 4; i++)
			{
				// The first two tiles are seen with ox 0. The last two jump the camera so their
				// column starts at screen x 0; for example, column 8 gives ox 256.
				tilemap.ox = i < 2 ? 0 : columns[i] * 32;
				tilemap.update();
				int x = columns[i] * 32 - tilemap.ox;
				// Samples the centre of each quarter, at (x+8,8), (x+24,8), (x+8,24) and
				// (x+24,24), and divides red by 10 to recover the quarter's number. For the
				// isolated tile this gives 1, 2, 5, 6.
				Assert.Equal(quarters[i], new[] { 8, 24 }.SelectMany(y => new[] { x + 8, x + 24 }.Select(qx => (int)screen_pixel(qx, y).red / 10)));
			}
			// No block from before the jump is left: column 11, beside the last tile, is empty.
			Assert.Equal(0, screen_pixel(40, 8).red);
			tilemap.dispose();
			viewport.dispose();
		}

		[Fact]
		public void An_ME_mutes_the_BGM_until_it_has_ended()
		{
			string root = Path.Combine(Path.GetTempPath(), "SoundTests");
			Directory.CreateDirectory(root);
			// Writes two XNB sound files: a 60-second theme and a 150 ms fanfare, each with its
			// length as the last value.
			foreach (var sound in new[] { new { name = "Theme", ms = 60000 }, new { name = "Fanfare", ms = 150 } })
				DataAndParserTests.WriteXnb(Path.Combine(root, sound.name + ".xnb"), "Microsoft.Xna.Framework.Content.SoundEffectReader",
					bw => { bw.Write(0); bw.Write(0); bw.Write(0); bw.Write(0); bw.Write(sound.ms); });
			var content = new Game().Content;
			content.RootDirectory = root;
			Sound.init(content);
			// BGM is a private static field, so reflection is the only way to read the playing
			// instance's volume.
			var bgm = typeof(Sound).GetField("BGM", BindingFlags.NonPublic | BindingFlags.Static);
			Sound.play_BGM("Theme", 100, 100);
			Sound.play_ME("Fanfare", 100, 100);
			Sound.update();
			// While the ME is playing, update holds the BGM at volume 0.
			Assert.Equal(0, ((Microsoft.Xna.Framework.Audio.SoundEffectInstance)bgm.GetValue(null)).Volume);
			// 300 ms is longer than the 150 ms fanfare, so the next update finds the ME ended and
			// restores MusicVolume/100.
			Thread.Sleep(300);
			Sound.update();
			Assert.Equal(Sound.MusicVolume / 100f, ((Microsoft.Xna.Framework.Audio.SoundEffectInstance)bgm.GetValue(null)).Volume);
			// Stops the 60-second theme so it does not keep playing into later tests.
			Sound.stop_BGM();
		}

		[Fact]
		public void A_window_draws_its_skin_frame_while_opening_and_its_contents_once_open()
		{
			// The skin is all green and the contents all red, so green marks the frame and red
			// marks the contents.
			Window.windowskin = new Bitmap(128, 128);
			Window.windowskin.fill_rect(0, 0, 128, 128, new Color(0, 255, 0));
			var window = new Window();
			window.initialize(0, 0, 64, 48);
			window.contents = new Bitmap(40, 16);
			window.contents.fill_rect(0, 0, 40, 16, new Color(255, 0, 0));

			window.openness = 0;
			Assert.Equal(0, screen_pixel(32, 24).green);
			// At openness 128, the pixel at (14,18) shows frame green rather than contents. The
			// top-edge pixel at (14,2) stays empty because the half-open window is shorter.
			window.openness += 128;
			Assert.Equal(new float[] { 0, 255 }, new[] { screen_pixel(14, 18).red, screen_pixel(14, 18).green });
			Assert.Equal(0, screen_pixel(14, 2).green);
			window.openness += 128;
			// 128 + 128 = 256 is clamped to 255.
			Assert.Equal(255, window.openness);
			Assert.Equal(new float[] { 255, 0 }, new[] { screen_pixel(14, 18).red, screen_pixel(14, 18).green });
			// Once fully open, the top edge at (14,2) is drawn from the skin.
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
				// Each update counts one frame for every key held down.
				RGSS_XNA.Input.update(true);
				Assert.True(RGSS_XNA.Input.press(Command.C));
				Assert.Equal(frame == 1, RGSS_XNA.Input.trigger(Command.C));
				if (RGSS_XNA.Input.repeat(Command.C)) repeats.Add(frame);
			}
			Keyboard.release(Keys.Z);
			RGSS_XNA.Input.update(true);
			Assert.False(RGSS_XNA.Input.press(Command.C));
			// repeat fires on the first frame and then every fifteen frames after: 1, 16 and 31.
			Assert.Equal(new[] { 1, 16, 31 }, repeats);

			// Eleven commands held together, each queried through repeat, are all counted.
			Keys[] held = { Keys.Up, Keys.Down, Keys.Left, Keys.Right, Keys.Q, Keys.W, Keys.F5, Keys.F6, Keys.F7, Keys.F8, Keys.F9 };
			Command[] commands = { Command.UP, Command.DOWN, Command.LEFT, Command.RIGHT, Command.L, Command.R, Command.F5, Command.F6, Command.F7, Command.F8, Command.F9 };
			foreach (Keys k in held) Keyboard.press(k);
			// All eleven commands repeat on frame 1, and none do on frames 2 or 3 because those
			// fall within the fifteen-frame wait.
			for (int frame = 1; frame <= 3; frame++)
			{
				RGSS_XNA.Input.update(true);
				foreach (Command command in commands)
					Assert.Equal(frame == 1, RGSS_XNA.Input.repeat(command));
			}
			foreach (Keys k in held) Keyboard.release(k);
			// Updates after the release so no command remains held for the next test using the
			// static Input.
			RGSS_XNA.Input.update(true);
			RGSS_XNA.Input.update(true);
		}

		[Fact]
		public void The_launcher_defaults_bind_the_commands_menus_messages_and_the_map_read()
		{
			// Deletes any saved options file so ConfigureGame applies the launcher defaults.
			System.IO.File.Delete("Options.rvdata");
			RunParams.Setup();
			// ConfigureGame is private and static, so it is invoked by reflection with no target
			// and no arguments.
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
				// Only Z binds to C, so every other key must leave C untriggered.
				Assert.Equal(binding.key == Keys.Z, RGSS_XNA.Input.trigger(Command.C));
				Keyboard.release(binding.key);
				// The update after the release clears this key before the next binding is pressed.
				RGSS_XNA.Input.update(true);
			}
		}
	}
}
