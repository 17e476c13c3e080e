/*
 * Holds temporary values for the current session, such as the next scene, saved map music and
 * sound, a pending common event id and naming limits. The constructor calls initialize, which
 * resets the fields it assigns to empty or zero defaults.
 */
using System;
using RGSS_XNA;

namespace Spyleaks_Xna
{
    class Game_Temp
    {
        public String next_scene;
        public RPG.BGM map_bgm;
        public RPG.BGS map_bgs;
        public int common_event_id;
        public bool in_shooter;
        public int name_actor_id;
        public int name_max_char;
        public bool menu_beep;
        public int last_file_index;
        public Bitmap background_bitmap;
        public String last_scene;

        public Game_Temp()
        {
            initialize();
        }
        public void initialize()
        {
         next_scene    = null;
         map_bgm = null;
         map_bgs    = null;
         common_event_id    = 0;
         in_shooter   = false;
         name_actor_id    = 0;
         name_max_char    = 0;
         menu_beep         = false;
         last_file_index   = 0 ;
         // A 1x1 bitmap keeps background_bitmap non-null until something replaces it.
         background_bitmap = new Bitmap(1,1);
        }
    }
}
