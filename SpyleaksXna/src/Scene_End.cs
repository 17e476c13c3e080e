/*
 * Shows the pause screen: a centred "Pause" picture with a two-entry command window over the
 * blurred map snapshot. The window opens in post_start and closes in pre_terminate, each in a
 * blocking loop that draws frames until the openness reaches its target. Choosing cancel or
 * pressing B returns to the menu scene, and choosing the second entry fades the audio and screen
 * and moves to the title scene.
 */
using RGSS_XNA;
namespace Spyleaks_Xna
{
    internal class Scene_End : Scene_Base
    {
        private Window_Command command_window;
        private RGSS_XNA.Sprite command_sprite;

        public override void start()
        {
            base.start();
            // The background is created before the command window, so it is drawn beneath the
            // window.
            create_menu_background();
            create_command_window();
        }
        public override void post_start()
        {
            base.post_start();
            // Opened only after the transition has finished, so the opening animation is seen.
            open_command_window();
        }
        public override void pre_terminate()
        {
            base.pre_terminate();
            close_command_window();
        }
        public override void terminate()
        {
            base.terminate();
            dispose_command_window();
            // The window is disposed before the background sprite; the background bitmap itself
            // belongs to game_temp and is not disposed here.
            dispose_menu_background();
        }
        public void return_scene()
        {
            Globals.scene = new Scene_Menu();
        }
        public override void update()
        {
            base.start();
            update_menu_background();
            command_window.update();
            // B is checked before C, so when both trigger in the same frame the scene returns to
            // the menu.
            if (Input.trigger(Command.B))
            {
                Sound.play_cancel();
                return_scene();
            }
            else if (Input.trigger(Command.C))
            {
                // Index 0 is the first entry (cancel) and index 1 the second (to title); any other
                // index does nothing.
                switch (command_window.index)
                {
                    case 0:
                        command_cancel();
                        break;
                    case 1:
                        command_to_title();
                        break;
                }
            }
        }
        public override void update_menu_background()
        {
            base.start();
            menuback_sprite.tone.set(0, 0, 0, 128);
        }
        public void create_command_window()
        {
            Bitmap img = Cache.picture("Pause");
            command_sprite = new Sprite();
            command_sprite.bitmap = img;
            // Centred on a 640 by 360 screen: a picture 200 wide and 120 high lands at x 220 and y
            // 120.
            command_sprite.x = (640 - img.width) / 2;
            command_sprite.y = (360 - img.height) / 2;
            // A z of 25 puts the pause picture above the menu background sprite.
            command_sprite.z = 25;
            string cancel_text = Spyleaks_Xna.Vocab.cancel;
            string to_title_text = Spyleaks_Xna.Vocab.to_title;
            command_window = new Window_Command(172, new string[]
            {
                cancel_text,
                to_title_text
            });
            // Offsets of 8 and 24 place the window inside the pause picture, so moving the picture
            // moves the window with it.
            command_window.x = command_sprite.x + 8;
            command_window.y = command_sprite.y + 24;
            // Starts fully closed so open_command_window can animate it from 0 to 255.
            command_window.openness = 0;
            // A zero opacity hides the window frame, so the pause picture behind it acts as the
            // frame.
            command_window.opacity = 0;
            command_window.write_color = new Color(0, 255, 250);
        }
        public void dispose_command_window()
        {
            command_sprite.bitmap.dispose();
            command_sprite.dispose();
            command_window.dispose();
        }
        public void open_command_window()
        {
            command_window.open();
            // Blocks in its own frame loop until fully open; if the window never reached 255 this
            // would never return.
            do
            {
                command_window.update();
				RGSS_XNA.Graphics.update();
            }
            while (command_window.openness != 255);
        }

        public void close_command_window()
        {
            command_window.close();
            do
            {
                command_window.update();
				RGSS_XNA.Graphics.update();
            }
            while (command_window.openness != 0);
        }
        public void command_to_title()
        {
            Sound.play_decision();
            RPG.BGM.fade(800);
            RPG.BGS.fade(800);
            RPG.ME.fade(800);
            // The new scene is set before closing and fading, so the main loop ends after this
            // update. pre_terminate then closes again, and since the openness is already 0 that
            // loop draws just one frame.
            Globals.scene = new Scene_Title();
            close_command_window();
            // Fades the screen out over 60 frames, so the title scene starts from black.
            RGSS_XNA.Graphics.fadeout(60);
        }
        public void command_shutdown()
        {
            Sound.play_decision();
            RPG.BGM.fade(800);
            RPG.BGS.fade(800);
            RPG.ME.fade(800);
            // Null differs from this scene, so the main loop ends without a next scene.
            Globals.scene = null;
        }
        public void command_cancel()
        {
            Sound.play_decision();
            return_scene();
        }
    }
}
