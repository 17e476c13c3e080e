/*
 * Runs the map during play. Each frame it updates the map interpreter, the map, the player, the
 * system timer, the sprites and the message window. While no message is shown it then handles any
 * pending player transfer and the menu key. Last it carries out any scene request left in
 * game_temp.next_scene. A transfer rebuilds the spriteset around perform_transfer and fades only
 * when the screen is lit. A scene request replaces Globals.scene, which ends the Scene_Base loop,
 * and terminate then takes the background snapshot used by menus.
 */
using RGSS_XNA;
namespace Spyleaks_Xna
{
    internal class Scene_Map : Scene_Base
    {
        private Spriteset_Map spriteset;
        private Window_Message message_window;

        public override void start()
        {
            base.start();
            Globals.game_map.refresh();
            spriteset = new Spriteset_Map();
            message_window = new Window_Message();
            // The message window shares viewport3 of the spriteset; it has to be reassigned each
            // time the spriteset is rebuilt, as the transfer code does.
            message_window.viewport = spriteset.viewport3;
        }

        public override void perform_transition()
        {
            // A fully dark screen (for example after a transfer fade or a game over) is faded in
            // over 30 frames instead of using a transition.
            if (RGSS_XNA.Graphics.brightness == 0)
            {
                this.fadein(30);
                return;
            }
            RGSS_XNA.Graphics.transition(15);
        }
        public override void terminate()
        {
            base.terminate();
            // Taken before the spriteset is disposed, so the snapshot still shows the map for
            // create_menu_background.
            snapshot_for_background();
            spriteset.dispose();
            message_window.dispose();
        }
        /// <summary>
        /// Used inside fades; it keeps the map and sprites animating but does not run the
        /// interpreter, the player or the message window.
        /// </summary>
        public void update_basic()
        {
			RGSS_XNA.Graphics.update();
            RGSS_XNA.Input.update();
            Globals.game_map.update();
            spriteset.update();
        }
        public override void update()
        {
            base.update();
            Globals.game_map.interpreter.update();
            Globals.game_map.update();
            Globals.game_player.update();
            Globals.game_system.update();
            spriteset.update();
            message_window.update();

            // While a message is visible, transfers and the menu key are both held back; scene
            // requests are still checked below.
            if (!Globals.game_message.visible)
            {
                update_transfer_player();
                update_call_menu();
            }
            update_scene_change();
        }
        public void update_call_menu()
        {
			// Only records the request; the switch itself happens in update_scene_change in the
			// same frame, once the player is not moving.
			if(Input.trigger(Command.ESCAPE))
			{
                if (Globals.game_system.menu_disabled)
                {
                    return;
                }
                Globals.game_temp.menu_beep = true;
                Globals.game_temp.next_scene = "menu";
                Globals.game_temp.last_scene = "map";
			}
        }

        public void fadein(int duration)
        {
			RGSS_XNA.Graphics.transition (0);
            // Runs duration - 1 frames. With 30, brightness goes 0, 8, 17, and so on up to
            // 255*28/30 = 238 by integer division, and the line after the loop sets the full 255.
            for (int i = 0; i < duration - 1; i++)
            {
				RGSS_XNA.Graphics.brightness = 255 * i / duration;
                update_basic();
            }
			RGSS_XNA.Graphics.brightness = 255;
        }
        public void fadeout(int duration)
        {
			RGSS_XNA.Graphics.transition(0);
            for (int i = 0; i < duration - 1; i++)
            {
				// Mirrors fadein: with 30, brightness runs 255, 247, down to 255 - 238 = 17, then
				// is set to 0 after the loop.
				RGSS_XNA.Graphics.brightness = 255 - 255 * i / duration;
                update_basic();
            }
			RGSS_XNA.Graphics.brightness = 0;
        }

        public void update_transfer_player()
        {
            // A pending scene request takes priority; the transfer waits until the request has
            // been handled.
            if (Globals.game_temp.next_scene != null)
            {
                return;
            }
            if (!Globals.game_player.transfer)
            {
                return;
            }
            // Recorded before the transfer so the screen fades back in only if it was faded out
            // here; a transfer begun on a dark screen stays dark.
            bool checkFade = RGSS_XNA.Graphics.brightness > 0;
            if (checkFade)
            {
                this.fadeout(30);
            }
            // The old spriteset is disposed before the transfer and a new one is built only after
            // the new map has been set up and updated.
            this.spriteset.dispose();
            Globals.game_player.perform_transfer();
            Globals.game_map.autoplay();
            Globals.game_map.update();
            // Holds 15 frames with nothing drawn before the new spriteset appears.
            RGSS_XNA.Graphics.wait(15);
            this.spriteset = new Spriteset_Map();
            this.message_window.viewport = spriteset.viewport3;
            if (checkFade)
            {
                this.fadein(30);
            }
			RGSS_XNA.Input.update();
        }
        public void update_scene_change()
        {
            // A request made while the player is moving stays in next_scene and is acted on in a
            // later frame.
            if (Globals.game_player.moving)
            {
                return;
            }
            string next_scene;
            if ((next_scene = Globals.game_temp.next_scene) != null)
            {
                // Each known name calls a method that clears next_scene and returns; an unknown
                // name falls through to the line below and is dropped.
                switch (next_scene)
                {
                    case "menu":
                        this.call_menu();
                        return;
                    case "gameover":
                        this.call_gameover();
                        return;
                        case "shootemap":
                        this.call_shootemap();
                        return;
                    case "title":
                        this.call_title();
                        return;
                }
            }
            Globals.game_temp.next_scene = null;
        }
        public void call_menu()
        {
            // The decision sound plays only when update_call_menu set menu_beep, so menus opened
            // in other ways open silently.
            if (Globals.game_temp.menu_beep == true)
            {
                Sound.play_decision();
                Globals.game_temp.menu_beep = false;
            }
            Globals.game_temp.next_scene = null;
            RGSS_XNA.Sound.stop_BGM();
            Globals.scene = new Scene_Menu();
        }

        public void call_shootemap()
        {
            Globals.game_temp.next_scene = null;
            Globals.game_temp.in_shooter = true;
            // The shooter is set up with the current map id before perform_transfer moves the
            // player, so it reads the map the player is leaving.
            Globals.game_shootemap.setup(Globals.game_map.map_id);

            Globals.scene = new Scene_ShooteMap();
            Globals.game_player.perform_transfer();
        }

        public void call_gameover()
        {
            Globals.game_temp.next_scene = null;
            // Map, system, switches, variables and self switches are replaced with new instances
            // and the party members are reset, so all progress within the attempt is lost.
            Globals.game_map = new Game_Map();
            Globals.game_system = new Game_System();
            Globals.game_switches = new Game_Switches();
            Globals.game_variables= new Game_Variables();
            Globals.game_self_switches = new Game_SelfSwitches();
            Globals.game_party.setup_starting_members();

            // Restarts at Globals.data_restart when it is set, and otherwise at the database start
            // position.
            if (Globals.data_restart != null)
            {
                Globals.game_map.setup(Globals.data_restart.map_id);
                Globals.game_player.moveto(Globals.data_restart.start_x, Globals.data_restart.start_y);
            }
            else
            {
                Globals.game_map.setup(Globals.data_system.start_map_id);
                Globals.game_player.moveto(Globals.data_system.start_x, Globals.data_system.start_y);
            }
            Globals.game_player.refresh();
            Globals.scene = new Scene_Map();
            RPG.BGM.fade(60);
            // The music fades over 60 frames while this waits, and is then stopped outright.
            RGSS_XNA.Graphics.wait(60);
            RPG.BGM.stop();
            // Set only after the switches were replaced, so this flag survives the reset.
            Globals.game_switches[5] = true;
            Globals.game_map.autoplay();
        }

        public void call_title()
        {
            Globals.game_temp.next_scene = null;
            Globals.scene = new Scene_Title();
            // The new scene is already set, so after this 60-frame fade the main loop ends with
            // the screen dark.
            fadeout(60);
        }

        internal void refresh_spriteset()
        {
            // Only the tilemap is rebuilt; the other sprites and the viewports stay as they are.
            spriteset.dispose_tilemap();
            spriteset.create_tilemap();
        }
    }
}
