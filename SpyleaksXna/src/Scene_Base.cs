/*
 * Runs the lifecycle of a scene and gives subclasses hooks into it. main calls start, the
 * transition and post_start, then repeats the graphics update, the input update and update until
 * some code points Globals.scene at another object. After the loop it calls pre_terminate, freezes
 * the screen and calls terminate. The menu background helpers use the blurred snapshot kept in
 * game_temp, so snapshot_for_background must have run before create_menu_background.
 */
using RGSS_XNA;
using Microsoft.Xna.Framework;
namespace Spyleaks_Xna
{
    internal class Scene_Base
    {
        protected RGSS_XNA.Sprite menuback_sprite;
        protected bool continue_enabled;
        public virtual void main()
        {
            start();
            perform_transition();
            post_start();
			RGSS_XNA.Input.update();
            do
            {
				RGSS_XNA.Graphics.update ();
				RGSS_XNA.Input.update();
                update();
            }
            while (Globals.scene == this);
			RGSS_XNA.Graphics.update ();
            pre_terminate();
			// Frozen after pre_terminate, so closing animations drawn there are still shown before
			// the picture is held for the next scene's transition.
			RGSS_XNA.Graphics.freeze ();
            terminate();
        }

        public virtual void start()
        {
        }

        public virtual void perform_transition()
        {
            // The default transition lasts 2 frames; Scene_Map overrides it.
            RGSS_XNA.Graphics.transition(2);
        }

        public virtual void post_start()
        {
        }
        public virtual void check_continue()
        {
            // Continue is enabled exactly when the save file exists; its contents are not checked.
            continue_enabled = Storage_Helper.continue_enabled();
        }
        public virtual void update()
        {
        }
        public virtual void pre_terminate()
        {
        }
		public virtual void terminate()
		{
		}
        public void snapshot_for_background()
        {
            // The previous snapshot is disposed before it is replaced, so only one background
            // bitmap is kept at a time.
            if (Globals.game_temp.background_bitmap != null)
            {
                Globals.game_temp.background_bitmap.dispose();
            }
            Globals.game_temp.background_bitmap = RGSS_XNA.Graphics.snap_to_bitmap();
            // Blurred once when taken, so every menu that reuses it shows the same blurred image.
            Globals.game_temp.background_bitmap.blur();
        }

        public void create_menu_background()
        {
            menuback_sprite = new RGSS_XNA.Sprite();
            menuback_sprite.bitmap = Globals.game_temp.background_bitmap;
            // Blends a half-strength dark grey into the snapshot behind menu windows.
            menuback_sprite.color.set(16, 16, 16, 128);
            update_menu_background();
        }

        public void dispose_menu_background()
        {
            menuback_sprite.dispose();
        }

        public virtual void update_menu_background()
        {
        }
    }
}
