/*
 * Holds system-wide flags and a countdown timer that update lowers by one per call while
 * timer_working is set.
 */
using RGSS_XNA;
namespace Spyleaks_Xna
{
    internal class Game_System
    {
        public int timer;
        public bool timer_working;
        public int version_id;
        public bool menu_disabled;
        public Game_System()
        {
            timer = 0;
            timer_working = false;
            version_id = 0;
        }
        public void update()
        {
            // The timer stops at 0 and never goes negative: a working timer of 3 reaches 0 after
            // three updates and stays there.
            if (timer_working && timer > 0)
            {
                timer--;
            }
        }
    }
}
