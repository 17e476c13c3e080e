/*
 * Plays the four system sound effects by fixed index into Globals.data_system.sounds: cursor 0,
 * decision 1, cancel 2 and buzzer 3. The window classes call these on cursor moves, confirmations
 * and cancels.
 */
using RGSS_XNA;

namespace Spyleaks_Xna
{
    static class Sound
    {
        public static void play_cursor()
        {
             Globals.data_system.sounds[0].play();
        }

        public static void play_decision()
        {
            Globals.data_system.sounds[1].play();
        }

        public static void play_cancel()
        {
            Globals.data_system.sounds[2].play();
        }

        public static void play_buzzer()
        {
            Globals.data_system.sounds[3].play();
        }
    }
}
