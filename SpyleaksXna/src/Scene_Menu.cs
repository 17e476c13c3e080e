/*
 * Pause menu that shows a centered picture with a transparent three-item command window over it.
 * While the window is active, B or the first item goes back to the scene named by
 * Globals.game_temp.last_scene, the second item restarts the level and the third opens Scene_End.
 * The menu closes by replacing Globals.scene.
 */
using RGSS_XNA;
using GenericsPlus;
using Microsoft.Xna.Framework;

namespace Spyleaks_Xna
{
	class Scene_Menu:Scene_Base
	{
		Sprite command_sprite;
		Bitmap command_bitmap;
		Window_Command command_window;
		int menu_index;
		
		public void initialize()
		{
			this.menu_index = 0;
		}
		
		public override void start()
		{
			base.start();
			create_menu_background();
			create_command_window();
		}
		
		public override void terminate()
		{
			base.terminate();
			dispose_menu_background();
			command_sprite.bitmap.dispose();
			command_sprite.dispose();
			command_window.dispose();
		}
		
		public override void update()
		{
			base.update();
			update_menu_background();
			command_window.update();
			if(command_window.active)
				update_command_selection();
		}
		
		public void create_command_window()
		{
			string command_continue = Vocab.@continue;
			string command_restart = "RESTART";
			string command_exit = Vocab.game_end;
			command_bitmap = Cache.picture("Pause");
			this.command_sprite = new Sprite();
			this.command_sprite.bitmap = command_bitmap;
			// Centers the picture on a 640x360 screen; for example, a 320-pixel-wide picture gives
			// x = 160.
			this.command_sprite.x = (640 - command_bitmap.width) / 2;
			this.command_sprite.y = (360 - command_bitmap.height) / 2;
			this.command_sprite.z = 25;
			// The item order 0, 1, 2 must match the cases in update_command_selection.
			this.command_window = new Window_Command(160, new string[] { command_continue, command_restart, command_exit});
			this.command_window.x = this.command_sprite.x + 8;
			this.command_window.y = this.command_sprite.y + 16;
			this.command_window.index = 0;
			// Zero opacity hides the window frame, so only the text appears over the Pause
			// picture.
			this.command_window.opacity = 0;
			this.command_window.write_color = new RGSS_XNA.Color(0, 255, 250);
		}
		
		public void update_command_selection()
		{
			if (Input.trigger(RGSS_XNA.Command.B))
			{
				Sound.play_cancel();
				return_scene();
				return;
			}
			if (Input.trigger(RGSS_XNA.Command.C))
			{
				Sound.play_decision();
				switch (command_window.index)
				{
					case (0):
						Sound.play_cancel();
						return_scene();
						break;
					case (1):
						restart_level();
						break;
					case (2):
						Globals.scene = new Scene_End();
						break;
				}
			}
		}
		
		public void return_scene()
		{
			// Concatenating with "" turns last_scene into text and turns null into an empty key;
			// any key other than the two cases leaves Globals.scene unchanged, so the menu stays
			// open.
			string last_scene_key = "" + Globals.game_temp.last_scene;
			switch (last_scene_key)
			{
			case "map":
				Globals.scene = new Scene_Map();
				RGSS_XNA.Sound.bgm_replay();
				break;
			case "shootemap":
				Globals.scene = new Scene_ShooteMap();
				RGSS_XNA.Sound.bgm_replay();
				break;
			}
		}
		
		public void restart_level()
		{
			Sound.play_decision();
			Globals.game_temp.in_shooter = false;
			// Replaces the map, system, switch, variable and self-switch state with new objects
			// before the map is set up, so the level restarts from a clean state.
			Globals.game_map = new Game_Map();
			Globals.game_system = new Game_System();
			Globals.game_switches = new Game_Switches();
			Globals.game_variables = new Game_Variables();
			Globals.game_self_switches = new Game_SelfSwitches();
			Globals.game_party.setup_starting_members();
			if(Globals.data_restart != null)
			{
				Globals.game_map.setup(Globals.data_restart.map_id);
				Globals.game_player.moveto(Globals.data_restart.start_x, Globals.data_restart.start_y);
			}
			else
			{
				Globals.game_map.setup(Globals.data_system.start_map_id);
				Globals.game_player.moveto(Globals.data_system.start_x, Globals.data_system.start_y);
			}
			// Set on the new switch store after the reset above, so the reset does not clear it.
			Globals.game_switches[5] = true;
			Globals.game_player.refresh();
			Globals.scene = new Scene_Map();
			RPG.BGM.fade(60);
			RGSS_XNA.Graphics.fadeout(20);
			RGSS_XNA.Graphics.wait(40);
			RPG.BGM.stop();
			Globals.game_map.autoplay();
		}
	}
}
