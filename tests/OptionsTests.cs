/*
 * Binds keys the way the launcher does, saves the options, resets them to defaults and loads them
 * back, checking that each binding and the full-screen flag survive. Without an options file,
 * configuring the game binds every action, and a pressed key then reaches Input.
 */
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using RGSS_XNA;
using Spyleaks_Xna;
using Xunit;

namespace Tests
{
	public class OptionsTests
	{
		[Fact]
		public void Launcher_bindings_and_full_screen_round_trip_through_the_options_file()
		{
			File.Delete("Options.rvdata");
			RunParams.Setup();
			RunParams.fullscreen = true;
			// The launcher passes WinForms key codes: 16, 17 and 18 are the generic Shift, Control and Alt.
			int[] actions = { RGSS_XNA.Input.X, RGSS_XNA.Input.A, RGSS_XNA.Input.B, RGSS_XNA.Input.C };
			Keys?[] pressed = { (Keys)16, (Keys)17, (Keys)18, Keys.Q };
			Keys[] stored = { Keys.LeftShift, Keys.LeftControl, Keys.LeftAlt, Keys.Q };
			for (int i = 0; i < actions.Length; i++)
			{
				RunParams.current_key = actions[i];
				// Set binds the key to the action chosen by current_key, storing each generic
				// modifier as its left-hand key.
				RunParams.Set(pressed[i]);
				Assert.Equal(stored[i], RunParams.Controls[actions[i]]);
			}
			Storage_Helper.try_save_options();

			RunParams.current_key = RGSS_XNA.Input.C;
			// Set with no key binds Escape.
			RunParams.Set(null);
			Assert.Equal(Keys.Escape, RunParams.Controls[RGSS_XNA.Input.C]);
			RunParams.SetToDefault();
			Assert.False(RunParams.fullscreen);
			Assert.Equal(Keys.X, RunParams.Controls[RGSS_XNA.Input.X]);

			Storage_Helper.try_load_options();
			// The file goes right after the load so that the next check starts without it.
			File.Delete("Options.rvdata");
			Assert.True(RunParams.fullscreen);
			for (int i = 0; i < actions.Length; i++)
				Assert.Equal(stored[i], RunParams.Controls[actions[i]]);
			Assert.Equal(Buttons.Start, RunParams.Buttons[RGSS_XNA.Input.START]);
		}

		[Fact]
		public void First_start_without_an_options_file_binds_every_action()
		{
			File.Delete("Options.rvdata");
			RunParams.Setup();
			// ConfigureGame is private and static, so it is called by reflection.
			typeof(Spyleaks_Game).GetMethod("ConfigureGame", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			Assert.Equal(9, RunParams.Controls.Count);
			Keyboard.press(Keys.X);
			RGSS_XNA.Input.update(true);
			Assert.True(RGSS_XNA.Input.press((Command)RGSS_XNA.Input.X));
			// Releasing X and polling again leaves the key up for whatever reads Input next.
			Keyboard.release(Keys.X);
			RGSS_XNA.Input.update(true);
		}
	}
}
