/*
 * Builds a map and a common event list in memory, writes each to an XNB file that names a custom
 * reader, then loads them back through a Game's content manager and checks their fields and the
 * inlining of common event calls. It also runs ExpressionEvaluator against an Interpreter instance
 * and the static Globals type, checking its results and its error messages.
 */
using System;
using System.IO;
using GenericsPlus;
using Microsoft.Xna.Framework;
using RGSS_XNA;
using RPG;
using Xunit;

namespace Tests
{
	public class DataAndParserTests
	{
		public class Player { public bool moving = true; public int hp(int bonus) { return 40 + bonus; } }
		public static class Globals { public static Player game_player = new Player(); public static int level = 3; }
		public class Interpreter { public int shot; public void shoot_event(int id) { shot = id; } }

		[Fact]
		public void Map_and_common_events_load_from_XNB_and_inline_calls()
		{
			var map = new Map { width = 3, height = 2, scroll_type = 2, parallax_name = "Sky", autoplay_bgm = true };
			map.bgm.name = "Theme";
			// The table holds sizex * sizey * sizez = 3 * 2 * 4 = 24 cells, so [2, 1, 3] lies
			// inside it.
			map.data = new Table { sizex = 3, sizey = 2, sizez = 4, data = new int[24] };
			map.data[2, 1, 3] = 1536;
			var ev = new Event { id = 1, x = 2, y = 1, name = "GUARD" };
			// The common event is called twice, inside a branch.
			ev.pages[0].list = new[] { call(), call(), new EventCommand() };
			map.events[1] = ev;
			var script = new EventCommand { code = 355, indent = 0, strings = new RList<string> { "shoot_event(5)" }, types = new[] { 2 } };
			var common = new[] { new CommonEvent { name = "Shoot", trigger = 2, switch_id = 4, list = new[] { script, new EventCommand() } } };
			string root = Path.Combine(Path.GetTempPath(), "DataAndParserTests");
			Directory.CreateDirectory(Path.Combine(root, "Data"));
			WriteXnb(Path.Combine(root, "Data/Map002.xnb"), "RGSS_XNA.CustomReader_Map", bw => bw.Write(map));
			WriteXnb(Path.Combine(root, "Data/CommonEvents.xnb"), "RGSS_XNA.CustomReader_CommonEvents", bw => bw.Write(common));

			var content = new Game().Content;
			content.RootDirectory = root;
			Map loaded = content.Load<Map>("Data/Map002");
			CommonEvent[] loaded_common = content.Load<CommonEvent[]>("Data/CommonEvents");
			Assert.Equal(new object[] { 3, 2, 2, "Sky", true, "Theme" }, new object[] { loaded.width, loaded.height, loaded.scroll_type, loaded.parallax_name, loaded.autoplay_bgm, loaded.bgm.name });
			Assert.Equal(1536, loaded.getValue(2, 1, 3));
			// x 3 is one past width 3, and getValue reads it as -1.
			Assert.Equal(-1, loaded.getValue(3, 1, 0));
			Assert.Equal(new object[] { "Shoot", 2, 4 }, new object[] { loaded_common[0].name, loaded_common[0].trigger, loaded_common[0].switch_id });
			// Each call (code 117) becomes the common event's commands without their closing
			// code-0 command, so the page reads 355, 355, 0; each copy's indent is the call's 1
			// plus its own 0.
			loaded.OptimizeCommonEvents(loaded_common);
			EventCommand[] list = loaded.events[1].pages[0].list;
			Assert.Equal(new[] { 355, 355, 0 }, Array.ConvertAll(list, c => c.code));
			Assert.Equal(new[] { 1, 1, 0 }, Array.ConvertAll(list, c => c.indent));
			// The common event keeps indent 0, so the page holds shifted copies, not the shared
			// commands.
			Assert.Equal(0, loaded_common[0].list[0].indent);
			Assert.Equal("shoot_event(5)", list[0].parameters[0]);
			Assert.Equal("GUARD", loaded.events[1].name);
			loaded.events[2] = new Event { temp = true };
			loaded.clear_temp();
			Assert.Equal(new[] { 1 }, loaded.events.Keys);
		}

		[Fact]
		public void Evaluator_runs_script_lines_against_the_interpreter_and_Globals()
		{
			var interpreter = new Interpreter();
			Func<string, object> eval = line => ExpressionEvaluator.eval(line, interpreter, typeof(Globals));
			// A call to a void method yields 0; level is Globals.level, 3, so shoot_event gets 5.
			Assert.Equal(0, eval("shoot_event(level + 2)"));
			Assert.Equal(5, interpreter.shot);
			// The unary minus gives -(-5) = 5, and hp returns 40 + 5 = 45.
			Assert.Equal(45, eval("$game_player.hp(-(1 - 6))"));
			Assert.Equal(7, eval("1 + 2 * (7 - 4)"));
			Assert.Equal(3.5, eval("7 / 2.0"));
			// A trailing ? reads the field moving, and a boolean comes back as 1 or 0: true && 6
			// >= 6 gives 1.
			Assert.Equal(1, eval("$game_player.moving? && level * 2 >= 6"));
			Assert.Equal(0, eval("!$game_player.moving? || level != 3"));
		}

		[Fact]
		public void Evaluator_rejects_malformed_lines_with_its_messages()
		{
			Func<string, string> error = line => Assert.ThrowsAny<Exception>(() => ExpressionEvaluator.eval(line, new Interpreter(), typeof(Globals))).Message;
			Assert.Equal("Could not parse this expression: 'level +'", error("level +"));
			Assert.Equal("Mismatched parenthesis detected", error("(level + 1"));
			Assert.Equal("Undefined Variable 'lvl'", error("lvl * 2"));
			// shoot_event takes one argument, so a call with two is reported as no such function.
			Assert.Equal("No such function 'shoot_event' defined", error("shoot_event(1, 2)"));
		}

		/// <summary>
		/// A call command indented as inside a branch; its int parameter 0 is resolved to
		/// loaded_common[0] above.
		/// </summary>
		static EventCommand call()
		{
			return new EventCommand { code = 117, indent = 1, ints = new RList<int> { 0 }, types = new[] { 0 } };
		}

		internal static void WriteXnb(string path, string reader, Action<BinaryWriter> payload)
		{
			using (var bw = new BinaryWriter(File.Create(path)))
			{
				bw.Write("XNBw".ToCharArray());
				bw.Write(new byte[] { 5, 0, 0, 0, 0, 0, 1 });
				bw.Write(reader + ", RGSS_XNA");
				bw.Write(0);
				bw.Write(new byte[] { 0, 1 });
				payload(bw);
				// The four magic chars and two bytes come before offset 6, where four zero bytes
				// were written; the total length is known only once the payload is in, so the
				// writer seeks back and overwrites them.
				bw.Seek(6, SeekOrigin.Begin);
				bw.Write((uint)bw.BaseStream.Length);
			}
		}
	}
}
