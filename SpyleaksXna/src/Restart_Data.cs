/*
 * Describes a restart point, which starts at position 0,0 on map id -1 with the name "--".
 */
using System;

namespace Spyleaks_Xna
{
    public class Restart_Data
    {
        public int start_x, start_y;
        public int map_id;
        public String name;
        public Restart_Data()
        {
            start_x = 0;
            start_y = 0;
            map_id = -1;
            name = "--";
        }
    }
}
