/*
 * Draws the countdown timer as mm:ss in a small translucent box near the top centre. It redraws
 * only when the whole-second value of game_system.timer changes, and its visibility follows
 * timer_working.
 */
using RGSS_XNA;

namespace Spyleaks_Xna
{
    class Sprite_Timer : Sprite
    {
        private int total_sec = 0;
        private Rect text_rect = new Rect(4, 2, 56, 24);
        private Color back_color = new Color(0, 0, 0, 156);

        public Sprite_Timer(Viewport viewport)
        {
            this.initialize(viewport);
            bitmap = new Bitmap(64, 28);
            bitmap.font.color = new Color(255, 255, 255, 255);
            // Centres the 64 pixel bitmap on a 640 pixel screen: (640 - 64) / 2 = 288.
            this.x = ((640 - bitmap.width) / 2);
            y = 4;
            z = 200;
            update();
        }

        public override void dispose()
        {
            bitmap.dispose();
            base.dispose();
        }

        public override void update()
        {
            base.update();
            visible = Globals.game_system.timer_working;
            // timer counts frames, so at 60 fps a value of 3720 is 62 seconds and is drawn as
            // 01:02.
            if (Globals.game_system.timer / Graphics.frame_rate != total_sec)
            {
                // The text turns red only when the previously shown value was above 60 and the new
                // one is 60 or less; nothing here resets it to white.
                if (Globals.game_system.timer / Graphics.frame_rate <= 60
                && this.total_sec > 60) 
                    bitmap.font.color = new Color(255, 32, 32, 255);
                bitmap.font.current_font = 2;
                bitmap.clear(back_color);
                total_sec = Globals.game_system.timer / Graphics.frame_rate;
                var min = total_sec / 60;
                var sec = total_sec % 60;
                string text = string.Format("{0:00}:{1:00}", min, sec);
                bitmap.draw_text(text_rect, text, 1);
            }
        }
    }
}
