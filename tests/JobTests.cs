using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GenericsPlus;
using Microsoft.Xna.Framework.Input;
using RGSS_XNA;
using Spyleaks_Xna;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Runs the game as Program.Main does, one RunOneFrame at a time, from the test output folder
	/// where the built Content is. A finished test's game is dropped with its fiber waiting, so
	/// that no step of it runs once the next game has started; none is let exit, as Exit aborts
	/// the fiber's pool thread, which a later fiber may be given.
	/// </summary>
	static class Play
	{
		public static Spyleaks_Game game;

		/// <summary>
		/// A fresh game with the default options, and a Save.rvdata holding level when it is given.
		/// </summary>
		public static void start(int? level = null)
		{
			File.Delete("Options.rvdata");
			File.Delete("Save.rvdata");
			if (level != null) File.WriteAllBytes("Save.rvdata", BitConverter.GetBytes(level.Value));
			RunParams.Setup();
			drop();
			game = new Spyleaks_Game();
			game.RunOneFrame();
		}

		/// <summary>
		/// Graphics would still draw the viewports of the scenes that a game left running.
		/// </summary>
		public static void drop()
		{
			((List<Viewport>)typeof(Graphics).GetField("viewports", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		}

		public static void frames(int n)
		{
			for (int i = 0; i < n; i++) game.RunOneFrame();
		}

		/// <summary>
		/// Advances frames until done holds, and fails with the scene it is in after max frames.
		/// Returns the frames it took.
		/// </summary>
		public static int until(Func<bool> done, string what, int max = 600)
		{
			for (int i = 0; i < max; i++)
			{
				if (done()) return i;
				game.RunOneFrame();
			}
			throw new Xunit.Sdk.XunitException("No " + what + " after " + max + " frames, in " + (Globals.scene == null ? "no scene" : Globals.scene.GetType().Name));
		}

		public static void scene<T>(int max = 600)
		{
			until(() => Globals.scene is T, typeof(T).Name, max);
		}

		/// <summary>
		/// Waits until the map scene runs its own frames, past its transition: the player counts
		/// the frames he stands still only then.
		/// </summary>
		public static void map()
		{
			scene<Scene_Map>();
			int last = -1;
			until(() => { int n = field<int>(Globals.game_player, "stop_count"); bool runs = last >= 0 && n != last; last = n; return runs; }, "running map");
		}

		/// <summary>
		/// Presses the keys for a frame polled by the game loop and one run by the script, then
		/// releases them the same way.
		/// </summary>
		public static void tap(params Keys[] keys)
		{
			foreach (Keys k in keys) Keyboard.press(k);
			frames(2);
			foreach (Keys k in keys) Keyboard.release(k);
			frames(2);
		}

		/// <summary>
		/// Waits for a message, then confirms until it is answered and closed or followed by the
		/// next. Returns its first line.
		/// </summary>
		public static string read()
		{
			until(() => Globals.game_message.busy, "message");
			string line = Globals.game_message.texts[0];
			for (int i = 0; i < 20 && Globals.game_message.busy && Globals.game_message.texts[0] == line; i++) tap(Keys.Z);
			until(() => !Globals.game_message.visible || Globals.game_message.busy, "closed message");
			return line;
		}

		/// <summary>
		/// Waits until the scene of type T takes input in its open command window.
		/// </summary>
		public static Window_Command menu<T>()
		{
			scene<T>();
			Window_Command w = null;
			until(() => (w = field<Window_Command>(Globals.scene, "command_window")) != null && w.openness == 255 && w.active, typeof(T).Name + " menu");
			frames(3);
			return w;
		}

		/// <summary>
		/// One tile step, or a turn when LeftShift (Look) is among the keys.
		/// </summary>
		public static void walk(params Keys[] keys)
		{
			tap(keys);
			until(() => !Globals.game_player.moving, "end of step");
		}

		public static Game_Event find(string name)
		{
			foreach (Game_Event e in Globals.game_map.events.Values)
				if (e.name == name) return e;
			return null;
		}

		/// <summary>
		/// A fresh game at the title, with a save of the first level, then its New Game on map 61
		/// once the map's first event has run.
		/// </summary>
		public static void new_game()
		{
			start(100);
			menu<Scene_Title>();
			tap(Keys.Up);
			tap(Keys.Z);
			map();
			until(() => Globals.game_self_switches[new SelfSwitchKey(61, 1, 'A')] && !Globals.game_map.interpreter.running, "end of the start event");
		}

		/// <summary>
		/// The sprite the scene's spriteset shows for a character.
		/// </summary>
		public static Sprite_Character sprite(Game_Character c)
		{
			return field<RList<Sprite_Character>>(field<object>(Globals.scene, "spriteset"), "character_sprites").Find(s => s.character == c);
		}

		public static T field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
		}
	}

	public class JobTests : IDisposable
	{
		public void Dispose()
		{
			Play.drop();
		}

		[Fact]
		public void First_start_plays_the_logos_loads_and_runs_the_intro_to_the_title_which_replays_it_when_idle()
		{
			Play.start();
			Assert.IsType<Scene_Logos>(Globals.scene);
			// Three logos held 60 frames each, with the slides between them.
			Assert.InRange(Play.until(() => Globals.scene is Scene_Intro, "intro"), 180, 599);
			// The loading thread leaves the scene change to the game's own frames.
			Play.until(() => Play.field<Sprite>(Globals.scene, "sprite") != null, "loading text");
			System.Threading.Thread.Sleep(1000);
			Assert.IsType<Scene_Intro>(Globals.scene);
			Play.map();
			Assert.Equal(84, Globals.game_map.map_id);
			Assert.Equal("Somewhere, a file has leaked.", Play.read());
			Play.scene<Scene_Title>();
			// 900 frames without a key start the intro again.
			Play.scene<Scene_Map>(1000);
			Assert.Equal(84, Globals.game_map.map_id);
			Assert.True(Globals.game_switches[5]);
		}

		[Fact]
		public void Title_with_a_save_skips_the_logos_and_offers_credits_level_select_and_full_screen()
		{
			Play.start(101);
			Keyboard.press(Keys.Escape);
			Assert.InRange(Play.until(() => Globals.scene is Scene_Intro, "intro"), 0, 60);
			Keyboard.release(Keys.Escape);
			Window_Command menu = Play.menu<Scene_Title>();
			Assert.Equal(1, menu.index);

			Play.tap(Keys.LeftAlt, Keys.Enter);
			Assert.True(Play.field<Microsoft.Xna.Framework.GraphicsDeviceManager>(Play.game, "graphics").IsFullScreen);

			Play.tap(Keys.Down);
			Play.tap(Keys.Z);
			Window_Base credits = Play.field<Window_Base>(Globals.scene, "credits_window");
			Assert.True(credits.visible && !menu.visible);
			Play.tap(Keys.Escape);
			Assert.True(!credits.visible && menu.active);

			// New Game with a save past level 100 opens the levels; cancel goes back to the menu.
			Play.tap(Keys.Up);
			Play.tap(Keys.Up);
			Play.tap(Keys.Z);
			Window_Command chapter = Play.field<RList<Window_Command>>(Globals.scene, "level_windows")[0];
			Assert.True(chapter.active && !menu.active);
			Play.tap(Keys.Escape);
			Assert.True(!chapter.visible && menu.active);
			Play.tap(Keys.Z);
			Play.tap(Keys.Down);
			Play.tap(Keys.Z);
			Play.map();
			Assert.Equal(36, Globals.game_map.map_id);
			Assert.Equal(15, Globals.game_player.x);
			Assert.Equal(11, Globals.game_player.y);
		}

		[Fact]
		public void Continue_resumes_the_saved_level_and_the_pause_menu_ends_to_the_title_which_shuts_down()
		{
			Play.start(101);
			Play.menu<Scene_Title>();
			Play.tap(Keys.Z);
			Play.map();
			Assert.Equal(36, Globals.game_map.map_id);
			Assert.Equal("Level 1-1.", Play.read());

			// Up wraps to the menu's last command, Game End, whose first command cancels.
			Play.tap(Keys.Escape);
			Play.menu<Scene_Menu>();
			Play.tap(Keys.Up);
			Play.tap(Keys.Z);
			Window_Command end = Play.menu<Scene_End>();
			Assert.Equal(0, end.index);
			Play.tap(Keys.Z);
			Play.menu<Scene_Menu>();
			Play.tap(Keys.Up);
			Play.tap(Keys.Z);
			Play.menu<Scene_End>();
			Play.tap(Keys.Down);
			Play.tap(Keys.Z);
			Window_Command menu = Play.menu<Scene_Title>();
			Assert.Equal(1, menu.index);

			Play.tap(Keys.Down);
			Play.tap(Keys.Down);
			// A null scene ends the game loop. No frame runs after it, as the next would exit.
			Keyboard.press(Keys.Z);
			Play.until(() => Globals.scene == null, "end of the game");
			Keyboard.release(Keys.Z);
		}

		[Fact]
		public void New_game_the_player_walks_looks_talks_with_a_choice_pushes_a_crate_and_the_exit_saves_the_next_level()
		{
			Play.new_game();
			Assert.Equal(new object[] { 61, "INTRO 1" }, new object[] { Globals.game_map.map_id, Globals.data_restart.name });
			Play.walk(Keys.Down);
			Play.walk(Keys.Right);
			Assert.Equal(new[] { 2, 2, 6 }, new[] { Globals.game_player.x, Globals.game_player.y, Globals.game_player.direction });
			Play.walk(Keys.LeftShift, Keys.Up);
			Assert.Equal(new[] { 2, 2, 8 }, new[] { Globals.game_player.x, Globals.game_player.y, Globals.game_player.direction });

			// The NPC is to the right: its question ends in a choice, and No takes the second branch.
			Play.walk(Keys.LeftShift, Keys.Right);
			Play.tap(Keys.Z);
			Window_Message box = Play.field<Window_Message>(Globals.scene, "message_window");
			Play.until(() => box.active && Play.field<int>(box, "wait_count") == 0, "choice");
			Assert.Equal(new[] { "Ready for the mission?", "Yes", "No" }, Globals.game_message.texts.ToArray());
			Play.tap(Keys.Down);
			Play.tap(Keys.Z);
			Assert.Equal("Take your time.", Play.read());

			// A line shown at once draws its icon in one frame; the gold code only takes its
			// padding away, so "A" follows the 24-pixel icon.
			Globals.game_message.texts.Add("\\>\\I[1]\\GA");
			Play.until(() => box.openness == 255, "open message");
			Play.frames(1);
			Assert.True(string.IsNullOrEmpty(Play.field<string>(box, "text")));
			Bitmap contents = box.contents;
			Assert.True(Enumerable.Range(0, 24 * 24).All(i => contents.get_pixel(i % 24, i / 24).alpha > 0), "icon");
			int right = Enumerable.Range(0, contents.width).Last(x => Enumerable.Range(0, 24).Any(y => contents.get_pixel(x, y).alpha > 0));
			Assert.InRange(right, 24, 24 + contents.text_size("A").width + 1);
			Play.read();

			// The crate stands at (7,2): confirm grabs it, and holding confirm pushes it.
			Game_Event crate = Play.find("CRATE");
			Play.walk(Keys.Down);
			for (int i = 0; i < 4; i++) Play.walk(Keys.Right);
			Play.walk(Keys.Up);
			Play.walk(Keys.LeftShift, Keys.Right);
			Keyboard.press(Keys.Z);
			Play.until(() => Globals.game_player.crate_event == crate, "grabbed crate");
			Play.walk(Keys.Right);
			Keyboard.release(Keys.Z);
			Play.frames(2);
			Assert.Equal(new[] { 8, 2 }, new[] { crate.x, crate.y });
			Assert.Equal(new[] { 7, 2 }, new[] { Globals.game_player.x, Globals.game_player.y });
			Assert.Null(Globals.game_player.crate_event);

			// The exit at (15,10) runs set_level(101) and leads to level 1-1, with the menu
			// disabled too.
			Globals.game_system.menu_disabled = true;
			for (int i = 0; i < 8; i++) Play.walk(Keys.Down);
			for (int i = 0; i < 8; i++) Play.walk(Keys.Right);
			Assert.Equal("Level 1-1.", Play.read());
			Assert.Equal(new object[] { 36, 15, 11, "LVL 1-1" }, new object[] { Globals.game_map.map_id, Globals.game_player.x, Globals.game_player.y, Globals.data_restart.name });
			Assert.Equal(101, BitConverter.ToInt32(File.ReadAllBytes("Save.rvdata"), 0));
		}

		[Fact]
		public void Ammo_shoots_a_guard_then_the_pause_menu_continues_game_over_restarts_the_level_and_so_does_the_menu()
		{
			Play.new_game();
			Play.walk(Keys.Down);
			Play.walk(Keys.Down);
			Play.walk(Keys.Down);
			Play.walk(Keys.Right);
			Assert.Equal("3 rounds. Shoot with the Shoot key.", Play.read());
			Assert.Equal(3, Globals.game_variables[41]);

			// The guard stands to the right, on the same row: the bullet flies until it hits him.
			Game_Event guard = Play.find("GUARD");
			Play.tap(Keys.X);
			Assert.Equal(2, Globals.game_variables[41]);
			Assert.NotNull(Play.find("BULLET"));
			Play.until(() => Globals.game_self_switches[new SelfSwitchKey(61, guard.id, 'D')], "guard hit");
			Play.until(() => Play.find("BULLET") == null, "bullet deleted");

			Play.tap(Keys.Escape);
			Play.menu<Scene_Menu>();
			Play.tap(Keys.Z);
			Play.map();
			Assert.Equal(new[] { 2, 4, 2 }, new[] { Globals.game_player.x, Globals.game_player.y, Globals.game_variables[41] });

			// The trap at (14,7) ends the game, which starts the level again at its start.
			for (int i = 0; i < 2; i++) Play.walk(Keys.Down);
			for (int i = 0; i < 11; i++) Play.walk(Keys.Right);
			Play.walk(Keys.Down);
			Play.walk(Keys.LeftShift, Keys.Right);
			Play.tap(Keys.Z);
			Assert.Equal("Caught!", Play.read());
			Play.map();
			Assert.Equal(new object[] { 61, 1, 1, 0, "INTRO 1" }, new object[] { Globals.game_map.map_id, Globals.game_player.x, Globals.game_player.y, Globals.game_variables[41], Globals.data_restart.name });
			Assert.True(Globals.game_switches[5]);

			Play.walk(Keys.Down);
			Play.tap(Keys.Escape);
			Play.menu<Scene_Menu>();
			Play.tap(Keys.Down);
			Play.tap(Keys.Z);
			Play.map();
			Assert.Equal(new object[] { 61, 1, 1, "INTRO 1" }, new object[] { Globals.game_map.map_id, Globals.game_player.x, Globals.game_player.y, Globals.data_restart.name });
		}

		[Fact]
		public void Signs_show_a_picture_screen_effects_a_timer_an_animation_and_a_balloon_and_a_script_line_is_evaluated()
		{
			Play.new_game();
			Game_Screen screen = Globals.game_map.screen;
			for (int i = 0; i < 5; i++) Play.walk(Keys.Down);
			Play.walk(Keys.Right);
			Play.walk(Keys.LeftShift, Keys.Down);
			Play.tap(Keys.Z);
			Play.until(() => screen.pictures[1].name == "Photo", "picture");
			Play.until(() => screen.pictures[1].x == 360 && screen.pictures[1].zoom_x == 150, "moved picture");
			Play.until(() => screen.pictures[1].name == "", "erased picture");

			Play.walk(Keys.Right);
			Play.walk(Keys.Right);
			Play.walk(Keys.LeftShift, Keys.Down);
			Play.tap(Keys.Z);
			Play.until(() => screen.tone.red == -68 && screen.tone.blue == 0, "dark tone");
			Play.until(() => screen.flash_color.alpha > 0, "flash");
			Play.until(() => screen.shake != 0, "shake");
			Play.until(() => screen.tone.isDefault && !Globals.game_map.interpreter.running, "tone back");

			Play.walk(Keys.Right);
			Play.walk(Keys.Right);
			Play.walk(Keys.LeftShift, Keys.Down);
			Play.tap(Keys.Z);
			Play.until(() => Globals.game_system.timer_working, "timer");
			int time = Globals.game_system.timer;
			Assert.InRange(time, 89 * 60, 90 * 60);
			Play.frames(60);
			Assert.Equal(time - 60, Globals.game_system.timer);

			// The animation plays on the sign, the balloon over the player.
			Play.walk(Keys.Right);
			Play.walk(Keys.Right);
			Play.walk(Keys.LeftShift, Keys.Down);
			Play.tap(Keys.Z);
			Sprite_Character sign = Play.sprite(Play.find("ANIMATION"));
			Sprite_Character player = Play.sprite(Globals.game_player);
			Play.until(() => sign.animation != null && sign.animation.id == 1, "animation");
			Play.until(() => Play.field<int>(player, "balloon_duration") > 0, "balloon");
			Play.until(() => sign.animation == null && Play.field<int>(player, "balloon_duration") == 0, "end of animation and balloon");
			// A sprite with no viewport centres a screen animation on the screen.
			var lone = new Sprite_Base(null);
			lone.start_animation(new RPG.Animation { position = 3, animation1_name = "Hit", timings = new RPG.Timing[0] });
			Assert.Equal(new[] { Globals.x_res / 2, Globals.y_res / 2 }, new[] { Play.field<int>(lone, "animation_ox"), Play.field<int>(lone, "animation_oy") });
			lone.dispose();

			// shoot_event_dir(64,2) is no word of the interpreter: the evaluator calls it, and the
			// bullet flies down from the sign.
			for (int i = 0; i < 5; i++) Play.walk(Keys.Up);
			for (int i = 0; i < 5; i++) Play.walk(Keys.Right);
			Play.walk(Keys.LeftShift, Keys.Right);
			Play.tap(Keys.Z);
			Game_Event bullet = null;
			Play.until(() => (bullet = Play.find("BULLET")) != null, "bullet");
			Assert.Equal(new[] { 14, 2 }, new[] { bullet.x, bullet.direction });
			Play.until(() => bullet.y > 1, "bullet flying down");
		}

		/// <summary>
		/// Continue from a save of level 106 starts map 101, whose first event turns it into the
		/// shooter stage. Its enemies come from map 106.
		/// </summary>
		static void shooter()
		{
			Play.start(106);
			Play.menu<Scene_Title>();
			Play.tap(Keys.Z);
			Play.scene<Scene_ShooteMap>(1000);
			Play.until(() => Globals.game_shootemap.events.Count > 1, "enemies");
			// The first row, the ring alone, comes by itself; the next rows follow at intervals.
			Play.frames(10);
			Assert.Equal(new[] { "RING" }, Globals.game_shootemap.events.Values.Where(e => e.name != "STAGE").Select(e => e.name));
		}

		/// <summary>
		/// The ring shooter that map 106 spawns first, above x 2688: the player moves under it,
		/// where its shots hit him and his hit it.
		/// </summary>
		static Game_Event_Shooter under_the_ring()
		{
			Game_Event_Shooter ring = null;
			Play.until(() => (ring = (Game_Event_Shooter)Globals.game_shootemap.events.Values.FirstOrDefault(e => e.name == "RING")) != null, "ring");
			int x = Globals.game_player.real_x;
			Keyboard.press(Keys.Left);
			Play.until(() => Globals.game_player.real_x <= ring.real_x, "player under the ring");
			Keyboard.release(Keys.Left);
			Assert.True(Globals.game_player.real_x < x);
			return ring;
		}

		[Fact]
		public void Shooter_player_moves_fires_the_laser_is_hit_shoots_an_enemy_restarts_and_dies_into_game_over()
		{
			shooter();
			Game_Actor hero = Globals.game_party.hero;
			// In the bullet field, an enemy shot 150 pixels above is out of reach of the short
			// laser, then in reach of the full one.
			Keyboard.press(Keys.Left);
			Play.until(() => Globals.game_player.real_x / 8 < 440, "player in the field");
			Keyboard.release(Keys.Left);
			Keyboard.press(Keys.LeftShift);
			Play.until(() => Globals.game_player.laser_length > 0, "laser");
			Globals.game_shootemap.add_enemy_bullet(Globals.game_player.real_x, Globals.game_player.real_y - 150 * 8, 0, 0);
			Game_Bullet shot = Globals.game_shootemap.bullets.Last();
			Play.frames(1);
			Assert.Contains(shot, Globals.game_shootemap.bullets);
			Play.until(() => Globals.game_player.laser_length == 360, "full laser");
			Assert.DoesNotContain(shot, Globals.game_shootemap.bullets);
			Keyboard.release(Keys.LeftShift);
			Assert.True(hero.mp < 1000 && hero.immune);
			Play.until(() => Globals.game_player.laser_length == 0, "laser off");

			Game_Event_Shooter ring = under_the_ring();
			Play.until(() => hero.hp == 4, "player hit");
			Assert.Equal(5, Play.sprite(Globals.game_player).animation.id);
			// One volley of two shots, one of which hits the ring; it takes more to destroy it.
			Play.tap(Keys.X);
			Assert.Equal(2, Globals.game_shootemap.bullets.FindAll(b => !b.is_enemy_bullet).Count);
			Play.until(() => ring.damage == 10, "enemy damage");

			// The stage's interpreter repeats a loop until it breaks at 3, then takes a branch on
			// a self switch.
			Func<int, int, object[], RPG.EventCommand> c = (code, indent, parameters) => new RPG.EventCommand { code = code, indent = indent, parameters = parameters };
			var script = new Game_Interpreter_Shooter(0, false);
			script.setup(new[]
			{
				c(112, 0, new object[0]),
				c(122, 1, new object[] { 50, 50, 1, 0, 1 }),
				c(111, 1, new object[] { 1, 50, 0, 3, 1 }),
				c(113, 2, new object[0]), c(0, 2, new object[0]), c(412, 1, new object[0]), c(0, 1, new object[0]),
				c(413, 0, new object[0]),
				c(111, 0, new object[] { 2, "A", 0 }),
				c(122, 1, new object[] { 51, 51, 0, 0, 1 }), c(0, 1, new object[0]), c(412, 0, new object[0]),
				c(0, 0, new object[0])
			}, 999);
			Globals.game_self_switches[new SelfSwitchKey(Globals.game_shootemap.map_id, 999, 'A')] = true;
			script.update();
			Assert.Equal(new[] { 3, 1 }, new[] { Globals.game_variables[50], Globals.game_variables[51] });

			// The pause menu's Restart, and later game over, start the level again as a map,
			// which starts the stage again with full HP.
			Play.tap(Keys.Escape);
			Play.menu<Scene_Menu>();
			Play.tap(Keys.Down);
			Play.tap(Keys.Z);
			Play.scene<Scene_Map>();
			Assert.False(Globals.game_temp.in_shooter);
			Play.scene<Scene_ShooteMap>();
			Assert.Equal(5, hero.hp);

			under_the_ring();
			Play.until(() => hero.hp == 0, "death", 1200);
			Play.scene<Scene_Map>(200);
			Assert.Equal(101, Globals.game_map.map_id);
			Assert.False(Globals.game_temp.in_shooter);
			Play.scene<Scene_ShooteMap>();
			Assert.Equal(5, hero.hp);
		}

		[Fact]
		public void Shooter_stage_ends_at_its_last_row_with_the_title()
		{
			shooter();
			Play.until(() => Globals.game_message.busy, "stage end", 1200);
			Assert.Equal("Stage clear!", Play.read());
			Play.scene<Scene_Title>();
		}
	}
}
