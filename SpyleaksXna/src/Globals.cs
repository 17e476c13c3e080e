/*
 * Holds the game's shared state in static fields: the current game objects, the loaded data
 * tables, the screen resolution, and lists of bullets and characters. Nothing here is initialised,
 * so each field is null or zero until other code assigns it.
 */
using RGSS_XNA.RPG;
using RPG;
using GenericsPlus;
using RGSS_XNA;

namespace Spyleaks_Xna
{
    static class Globals
    {
        public static Game_Temp game_temp;
        public static Game_Message game_message;
        public static Game_System game_system;
        /// <summary>
        /// Game_Event reads game_switches, game_variables, game_self_switches, game_map and
        /// game_player from here, so these need values before events are refreshed or updated.
        /// </summary>
        public static Game_Switches game_switches;
        public static Game_Variables game_variables;
        public static Game_SelfSwitches game_self_switches;
        public static Game_Actors game_actors;
        public static Game_Party game_party;
        public static Game_Map game_map;
        public static Game_ShooteMap game_shootemap;
        public static Game_Player game_player;
        public static Scene_Base scene;

        public static RList<Game_Bullet> new_bullets;
        public static RList<Game_Bullet> remove_bullets;
        public static RList<Game_Character> chars_to_add;
        public static RList<Game_Character> chars_to_rem;

        public static int x_res;
        public static int y_res;

        public static RPG.Map data_templates;
        public static RPG.Actor[] data_actors;
        public static RPG.Item[] data_items;
        public static RPG.Animation[] data_animations;
        public static RPG.CommonEvent[] data_common_events;
        public static RGSS_XNA.RPG.System data_system;
        public static Restart_Data data_restart;

        public static int max_level_index;
        public static bool is_demo;
    }
}
