/*
 * Runs the shooter map mode. Each frame it advances the event interpreter, the shooter map, the
 * player's shooter input, system state, sprites and the message window, then handles transfers,
 * scene changes and menu calls while no message is showing. Requests travel as strings through
 * Globals.game_temp.next_scene, and update_scene_change turns them into a scene switch. When the
 * whole party is dead, a countdown hides the player and then requests the game over path, which
 * rebuilds game state and returns to a normal map scene. fadein and fadeout block, calling
 * update_basic each frame so the map and sprites keep moving.
 */
using RGSS_XNA;

namespace Spyleaks_Xna
{
    class Scene_ShooteMap : Scene_Base
    {
        /// <summary>
        /// -1 means no game over is pending; once set to 90 it counts down one per frame and at 0
        /// triggers the game over scene.
        /// </summary>
        int gameover_timer = -1;
        private Spriteset_Shootemap spriteset;
        private Window_Message message_window;
        public override void start()
        {
            base.start();
            Globals.game_shootemap.refresh();
            spriteset = new Spriteset_Shootemap();
            message_window = new Window_Message();
            Globals.game_party.need_refresh = true;
        }

        public override void perform_transition()
        {
            // Coming from a black screen the scene runs its own fadein; otherwise it uses a
            // 15-frame Graphics.transition.
            if (Graphics.brightness == 0)
            {
                fadein(30);
            }
            else
            {
                Graphics.transition(15);
            }
        }
        //--------------------------------------------------------------------------
        // * Frame termination processing
        //--------------------------------------------------------------------------
        public override void terminate()
        {
            base.terminate();
            // Runs before the spriteset and message window are disposed, while they still exist.
            snapshot_for_background();
            spriteset.dispose();
            message_window.dispose();
        }
        //--------------------------------------------------------------------------
        // * Basic update processing
        //--------------------------------------------------------------------------
        public void update_basic()
        {
            // Advances only graphics, input, the map and sprites, not the interpreter, player or
            // messages, so no player or event logic runs during a blocking fade.
            Graphics.update();
            Input.update();
            Globals.game_shootemap.update();
            spriteset.update();
        }
        //--------------------------------------------------------------------------
        // * Frame update
        //--------------------------------------------------------------------------
        public override void update()
        {
            base.update();
            Globals.game_shootemap.interpreter.update();
            Globals.game_shootemap.update();
            if (gameover_timer < 0)
                Globals.game_player.update_shooter();
            Globals.game_system.update();
            spriteset.update();
            message_window.update();
            if (!Globals.game_message.visible)
            {
                update_transfer_player();
                update_scene_change();
                update_call_menu();
                // if there isn't a message window visible
            }
            // The timer is armed only from -1, so the party staying dead during the countdown does
            // not restart it; 90 frames pass before the game over request.
            if (gameover_timer < 0 && Globals.game_party.all_dead)
                gameover_timer = 90;
            else if (gameover_timer > 0)
            {
                // The player is hidden only once no animation is playing on it.
                if (Globals.game_player.animation_id == 0)
                    Globals.game_player.transparent = true;
                gameover_timer--;
            }
            else if (gameover_timer == 0)
            {
                Globals.game_temp.next_scene = "gameover";
                // Called directly because the earlier call in this frame is skipped while a
                // message is showing.
                update_scene_change();
            }
        }
        //--------------------------------------------------------------------------
        // * Menu Screen Call Determination
        //--------------------------------------------------------------------------
        public void update_call_menu()
        {
            if (Input.trigger(Command.MENU))
            {
                if (Globals.game_system.menu_disabled)
                    return;
                Globals.game_temp.menu_beep = true;
                Globals.game_temp.next_scene = "menu";
                Globals.game_temp.last_scene = "shootemap";
            }
        }
        //--------------------------------------------------------------------------
        // * Fade In
        //    duration : time
        //--------------------------------------------------------------------------
        public void fadein(int duration)
        {
            Graphics.transition(0);
            // Runs duration - 1 frames: with 30, brightness goes 0, 8, 17 and on up to 238 by
            // integer division, then is set to 255 after the loop.
            for (int i = 0; i < duration - 1; i++)
            {
                Graphics.brightness = 255 * i / duration;
                update_basic();
            }
            Graphics.brightness = 255;
        }
        //--------------------------------------------------------------------------
        // * Fade Out 
        //    duration : time
        //--------------------------------------------------------------------------
        public void fadeout(int duration)
        {
            Graphics.transition(0);
            for (int i = 0; i < duration - 1; i++)
            {
                // Mirror of fadein: with 30 frames brightness runs 255, 247 and on down to 17,
                // then is set to 0.
                Graphics.brightness = 255 - 255 * i / duration;
                update_basic();
            }
            Graphics.brightness = 0;
        }
        //--------------------------------------------------------------------------
        // * Player Place Move Call Determination
        //--------------------------------------------------------------------------
        public void update_transfer_player()
        {
            if (!Globals.game_player.transfer)
                return;
            // Once Fade Out and Terminate
            bool checkFade = Graphics.brightness > 0;
            if (checkFade) fadeout(30);
            // Disposed before the transfer and rebuilt afterwards, so the new Spriteset_Shootemap
            // reads the events and pictures of the new location.
            spriteset.dispose();
            // Perform Place Move
            Globals.game_player.perform_transfer();
            // Autorun for new map
            Globals.game_shootemap.autoplay();
            // Execute Update Map like to prevent freezing during draw
            Globals.game_shootemap.update();
            // For instance to prevent camera moving friction and allow transfer when the MessageOutOfFocus event was triggered
            Graphics.wait(15);
            // New Spriteset Map Creation
            spriteset = new Spriteset_Shootemap();
            // Once Fade In
            if (checkFade) fadein(30);
            // Polls input again after the blocking fades and wait.
            Input.update();
        }
        //--------------------------------------------------------------------------
        // * Scene Change Call Determination
        //--------------------------------------------------------------------------
        public void update_scene_change()
        {
            // Each known request dispatches and returns; any other value falls through and is
            // cleared so it cannot fire later.
            switch (Globals.game_temp.next_scene)
            {
                case "map":
                    call_map();
                    return;

                case "gameover":
                    call_gameover();
                    return;

                case "title":
                    call_title();
                    return;

                case "menu":
                    Globals.game_temp.last_scene = "shootemap";
                    call_menu();
                    return;
            }
            Globals.game_temp.next_scene = null;
        }
        //--------------------------------------------------------------------------
        // * Menu Screen Call
        //--------------------------------------------------------------------------
        public void call_menu()
        {
            // menu_beep is set by update_call_menu, so the decision sound plays once per menu
            // request before being cleared.
            if (Globals.game_temp.menu_beep)
            {
                Sound.play_decision();
                Globals.game_temp.menu_beep = false;
            }
            Globals.game_temp.next_scene = null;
            RGSS_XNA.Sound.stop_BGM();
            Globals.scene = new Scene_Menu();
        }

        private void call_map()
        {
            Globals.game_temp.next_scene = null;
            // Leaves shooter mode and sets up the normal map with the shooter map's id before
            // performing the player's pending transfer.
            Globals.game_temp.in_shooter = false;
            Globals.scene = new Scene_Map();
            Globals.game_map.setup(Globals.game_shootemap.map_id);
            Globals.game_player.perform_transfer();
            Globals.game_map.autoplay();
        }
        //--------------------------------------------------------------------------
        // * Game Over Screen Call
        //--------------------------------------------------------------------------
        public void call_gameover()
        {
            Globals.game_temp.next_scene = null;
            Globals.game_temp.in_shooter = false;
            // Replaces map, system, switch, variable and self-switch state with new objects and
            // resets the party to its starting members.
            Globals.game_map = new Game_Map();
            Globals.game_system = new Game_System();
            Globals.game_switches = new Game_Switches();
            Globals.game_variables = new Game_Variables();
            Globals.game_self_switches = new Game_SelfSwitches();
            Globals.game_party.setup_starting_members();
            // A restart point, when present, takes precedence over the system start map and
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
            // The BGM fades over 60 frames and 60 frames pass before a 60-frame screen fadeout,
            // after which the BGM stops.
            RPG.BGM.fade(60);
            Graphics.wait(60);
            Graphics.fadeout(60);
            RPG.BGM.stop();
            // Set after the switches were replaced, so this switch is on in the new state that the
            // map's autorun sees.
            Globals.game_switches[5] = true;
            Globals.game_map.autoplay();
        }
        //--------------------------------------------------------------------------
        // * Title Screen Call
        //--------------------------------------------------------------------------
        public void call_title()
        {
            Globals.game_temp.next_scene = null;
            // The 60-frame fadeout runs after the new scene is assigned and uses this scene's
            // update_basic.
            Globals.scene = new Scene_Title();
            fadeout(60);
        }
    }
}
