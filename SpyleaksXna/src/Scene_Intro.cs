/*
 * Shows a centered LOADING label while a worker thread loads the game data, re-keys the event
 * templates by tile position, creates the global game objects and checks for a save. Each frame,
 * update polls the worker. Once it has finished, command_play frees the label and then goes one of
 * two ways. With a save it opens the title scene. Without one it starts the intro on map 84 with
 * an instant fade and no music.
 */
using GenericsPlus;
using RGSS_XNA;

namespace Spyleaks_Xna
{
    class Scene_Intro : Scene_Base
    {
        Sprite sprite;
        Window_Command command_window;
        System.Threading.Thread loader;
        public Scene_Intro() { }
        public override void main()
        {
            base.main();
        }
        public override void start()
        {
            base.start();
            sprite = new Sprite();
            // A 128x32 bitmap, four 32-pixel cells wide, holds the label. The x formula subtracts
            // half that width from the screen's center, and y places the label one cell below the
            // middle.
            sprite.bitmap = new Bitmap(32 * 4, 32);
            sprite.bitmap.draw_text(new Rect(0,0,32 * 4,32),"LOADING",(int)Text.Alignment.Center);
            sprite.x = Graphics.width / 2 - (32 * 4) / 2;
            sprite.y = Graphics.height / 2 + 32;
            // The database is loaded on a worker thread so the LOADING text can stay on screen.
            // update switches the scene on the game's own thread once the worker is done.
            loader = new System.Threading.Thread(() =>
            {
                load_database();
                RDictionary<int,RPG.Event> old_events = Globals.data_templates.events.Clone();
                Globals.data_templates.events = new RDictionary<int,RPG.Event>();
                foreach(int id in old_events.Keys)
                {
                    // Re-keys each event by its tile position: key = x % 8 + 8 * y + 128 * (x /
                    // 8). Each 8-column strip of the map therefore gets a block of 128 keys, 8 per
                    // row. For x = 10, y = 3: 2 + 8 * (3 + 1 * 16) = 154. Keys stay inside a
                    // strip's block only while y is below 16.
                    Globals.data_templates.events[old_events[id].x % 8 + 8 * (old_events[id].y + old_events[id].x / 8 * 16)] = old_events[id];
                }
                // create_game_objects and check_continue run after the data has loaded.
                // command_play reads continue_enabled and Globals.game_party, so they must be
                // ready before the worker ends.
                create_game_objects();
                check_continue();

            });
            loader.Start();
        }
        public override void update() {
            base.update();
            // IsAlive stays true until the lambda returns, so command_play never runs before all
            // of the worker's loading steps are done.
            if (!loader.IsAlive)
                command_play();
        }
        public override void perform_transition()
        {
            Graphics.transition(20);
        }

        public void load_database()
        {
            Globals.data_actors = Cache.load_data<RPG.Actor[]>("Data/Actors");
            Globals.data_templates = Cache.load_data<RPG.Map>("Data/Map001");
            Globals.data_animations = Cache.load_data<RPG.Animation[]>("Data/Animations");
            Globals.data_common_events = Cache.load_data<RPG.CommonEvent[]>("Data/CommonEvents");
            Globals.data_system = Cache.load_data<RGSS_XNA.RPG.System>("Data/System");
        }

        /// <summary>
        /// Writes item to a newly created file at name, replacing any existing file, and closes the
        /// writer and stream when done. The overload below does the same for an array.
        /// </summary>
        void Write<T>(T item, string name)  where T : IBinarizable
        {
            using(System.IO.FileStream fs = System.IO.File.Create(name))
            {
                using (System.IO.BinaryWriter w = new System.IO.BinaryWriter(fs))
                {
                    w.Write(item);
                }
            }
        }
        void Write<T>(T[] item, string name) where T : IBinarizable
        {
            using (System.IO.FileStream fs = System.IO.File.Create(name))
            {
                using (System.IO.BinaryWriter w = new System.IO.BinaryWriter(fs))
                {
                    w.Write(item);
                }
            }
        }


        //
        // #create_game_objects
        //
        public void create_game_objects()
        {
            Globals.game_temp = new Game_Temp();
            Globals.game_message = new Game_Message();
            Globals.game_system = new Game_System();
            Globals.game_switches = new Game_Switches();
            Globals.game_variables = new Game_Variables();
            Globals.game_self_switches = new Game_SelfSwitches();
            Globals.game_actors = new Game_Actors();
            Globals.game_party = new Game_Party();
            Globals.game_map = new Game_Map();
            Globals.game_shootemap = new Game_ShooteMap();
            Globals.game_player = new Game_Player();
        }

        public void command_play()
        {
            sprite.dispose();
            if (continue_enabled)
            {
                Globals.scene = new Scene_Title();
            }
            else
            {
                // With nothing to continue, the intro party starts on map 84 at tile (0, 0). The
                // screen is faded out at once and frame_count reset before autoplay starts the
                // map's automatic events.
                Globals.game_party.setup_intro();

                Globals.game_map.setup(84);
                Globals.game_player.moveto(0, 0);
                Globals.game_player.refresh();
                Globals.scene = new Scene_Map();
                Graphics.fadeout(0);
                Graphics.frame_count = 0;
                RPG.BGM.stop();
                Globals.game_map.autoplay();
            }
        }
    }
}
