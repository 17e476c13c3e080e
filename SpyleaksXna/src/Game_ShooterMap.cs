/*
 * Runs a vertically scrolling shooter stage. setup loads a map and a companion enemy map whose id
 * is 5 higher, then wraps their events as Game_Event_Shooter objects. Each update advances a
 * clock, eases the game speed toward a target, spawns rows of enemies from the enemy map on a
 * timer, and applies laser and bullet hits to events. Characters and bullets created or removed
 * here are queued in Globals lists (chars_to_add, chars_to_rem, new_bullets, remove_bullets) for
 * the sprite side to act on. Display and character "real" coordinates share one unit, 8 per pixel
 * (256 per 32-pixel tile).
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using RGSS_XNA;
using RPG;
using GenericsPlus;


namespace Spyleaks_Xna
{
    /// <summary>
    /// Holds a grid cell and an integer value; to_s formats all three for text output.
    /// </summary>
    class Node
    {
        public int x, y, value;
        public Node(int x, int y, int value)
        {
            this.x = x;
            this.y = y;
            this.value = value;
        }
        public string to_s()
        {
            return string.Format("N x:{0} y:{1} val:{2}", x, y, value);
        }
    }
    /// <summary>
    /// Owns the event dictionary, bullet list and scroll/parallax state of a shooter stage;
    /// initialize must run before setup, and setup before update, since update reads map data
    /// loaded by setup.
    /// </summary>
    class Game_ShooteMap
    {
        public   Game_Screen                 screen;            // screen
        public   Game_Interpreter_Shooter    interpreter;       // interpreter

        /// <summary>
        /// 256 units per tile, so dividing by 8 gives pixels, which is how the tilemap origin is
        /// derived.
        /// </summary>
        public   int                         display_x;                 // map display position, horizontal coordinate (*256)
        public   int                         display_y;                 // map display position, vertical coordinate (*256)
        public   string                      parallax_name;             // parallax file name
        public   Table                       passages;                  // passable table
        public   RDictionary<int, Game_Event_Shooter >       events;    // events
        public   int                         clock;                     // ticker
        public   int                         target_game_speed;
        public   bool                        need_refresh;              // refresh flag

        RPG.Map       map;                   // map data
        /// <summary>
        /// Rows of this map are read from the bottom row upward by add_new_line_of_events, one row
        /// per spawn interval.
        /// </summary>
        RPG.Map       enemy_map;             // map to spawn events
        int           _map_id;               // map ID
        public RList<Game_Bullet> bullets;

        int           scroll_direction;          // scroll direction
        int           scroll_rest;               // rest of scroll distance (*256)
        int           scroll_speed;              // scroll speed
        int           parallax_y;                // origin of the background, ordinate
        int           parallax_x;                // origin of the background, abscissa
        int           margin_x;                  // horizontal lap size of the display map
        int           margin_y;                  // y lap size of the displayed map
        bool          parallax_loop_x;           // loop background horizontally flag
        bool          parallax_loop_y;           // loop background vertically flag
        int           parallax_sx;               // degree the background moves left and right
        int           parallax_sy;               // degree the background moves up and down



        // ad-hoc events

        RDictionary<int, Game_Event_Shooter> events_to_add = new RDictionary<int, Game_Event_Shooter>();
        /// <summary>
        /// Ids gathered during an update and removed from events only after the event loop ends.
        /// </summary>
        RList<int>                           events_to_remove = new RList<int>();

        /// <summary>
        /// Each event copied or spawned takes this id and increments it, so ids stay unique within
        /// the events dictionary.
        /// </summary>
        int  next_id;            // id of next event to be added
        int  _game_speed = 20;

        /// <summary>
        /// One-based row of enemy_map to spawn next; starts at the map height and counts down, and
        /// at 0 no further rows spawn.
        /// </summary>
        int spawn_line;
        /// <summary>
        /// Frames between row spawns, 2400 / game_speed: speed 20 gives 120 frames, speed 1 gives
        /// 2400.
        /// </summary>
        int spawn_time;
        int spawn_timer;


        public Game_ShooteMap()
        {
            initialize();
            
        }

        /// <summary>
        /// Setting game_speed to 1 here goes through the setter, giving a 2400-frame spawn
        /// interval; with target 20, update_game_speed raises it by 2 every 5 frames (1, 3, ...,
        /// 19, 20), reaching 20 after 10 steps, or 50 frames.
        /// </summary>
        public void initialize()
        {
            this.screen = new Game_Screen();
            this.interpreter = new Game_Interpreter_Shooter(0, true);
            this._map_id = 0;
            this.display_x = 0;
            this.display_y = 0;
            this.bullets = new RList<Game_Bullet>();
            // The Globals lists are shared with the sprite set, which builds and disposes sprites
            // from them.
            Globals.new_bullets = new RList<Game_Bullet>();
            Globals.remove_bullets = new RList<Game_Bullet>();
            this.clock = 0;
            Globals.chars_to_add = new RList<Game_Character>();
            Globals.chars_to_rem = new RList<Game_Character>();
            this.game_speed = 1;
            this.target_game_speed = 20;
            this.next_id = 10;
            
        }

        /// <summary>
        /// Requires initialize to have created the Globals lists. Map id 3 loads "Data/Map003" as
        /// the stage and "Data/Map008" as its enemy map.
        /// </summary>
        public void setup(int map_id)
        {
            this._map_id = map_id;

            this.map = RGSS_XNA.Cache.load_data<RPG.Map>(string.Format("Data/Map{0:000}", this.map_id));
            this.enemy_map = RGSS_XNA.Cache.load_data<RPG.Map>(string.Format("Data/Map{0:000}", this.map_id + 5));
            // Starting at the height makes the first spawned row the bottom row of the enemy map.
            this.spawn_line = enemy_map.height;

            Globals.chars_to_add.Clear();
            Globals.chars_to_rem.Clear();
            this.bullets.Clear();
            Globals.new_bullets.Clear();
            Globals.remove_bullets.Clear();
            this.passages = Globals.data_system.passages;
            // These steps read the freshly loaded map; passages comes from the system data, not
            // the map.
            this.setup_events();
            this.setup_scroll();
            this.setup_parallax();

            this.need_refresh = false;
        }
        /// <summary>
        /// Wraps each editor event, then sets next_id above the largest existing key so copied
        /// events cannot collide with them.
        /// </summary>
        public void setup_events()
        {
            next_id = 1;
            events = new RDictionary<int, Game_Event_Shooter>();
            map.clear_temp();
            foreach (int key in map.events.Keys)
            {
                events[key] = new Game_Event_Shooter(map_id, map.events[key]);
            }
            // Max is skipped for an empty dictionary because Enumerable.Max throws
            // InvalidOperationException on an empty sequence; next_id then stays 1.
            if(map.events.Count > 0)
                next_id = map.events.Keys.Max<int>() + 1;

            for (int x = 0; x < map.width; ++x)
            {
                for (int y = 0; y < map.height; ++y)
                {
                    for (int i = 0; i < 3; ++i)
                    {
                        int id = map.data[x, y, i];
                        // Tile ids 256–511 in any of the three layers are read as template event
                        // indices (id 260 selects template 4), and the copy is placed in row 0 of
                        // its column.
                        if(id > 255 && id < 512)
                        {
                            copy_event_here(x, 0, Globals.data_templates.events[id - 256]);
                            next_id++;
                        }
                    }
                }
            }
        }
        public void setup_scroll()
        {
            scroll_direction = 2;
            scroll_rest = 0;
            scroll_speed = 4;
            // The screen spans 20×15 tiles; for a 30-tile-wide map this gives (30 - 20) * 256 / 2
            // = 1280.
            margin_x = (width - 20) * 256 / 2;
            margin_y = (height - 15) * 256 / 2;
        }
        public void setup_parallax()
        {
            parallax_name = map.parallax_name;
            parallax_loop_x = map.parallax_loop_x;
            parallax_loop_y = map.parallax_loop_y;
            parallax_sx = map.parallax_sx;
            parallax_sy = map.parallax_sy;
            parallax_x = 0;
            parallax_y = 0;

        }
        /// <summary>
        /// Adding one wrap length before the modulo keeps the result in [0, wrap*256) for inputs
        /// down to -wrap*256. With a 10-tile-wide map, wrap is 20 (5120 units), and x = -256 gives
        /// 4864. Parallax keeps the unwrapped value.
        /// </summary>
        public void set_display_pos(int x, int y)
        {
            int wrap_x = Math.Max(map.width, 20);
            int wrap_y = Math.Max(map.height, 15);

            display_x = (x + wrap_x * 256) % (wrap_x * 256);
            display_y = (y + wrap_y * 256) % (wrap_y * 256);
            parallax_x = x;
            parallax_y = y;
        }
        /// <summary>
        /// A looping parallax scrolls at a fixed 1/16 of the display units. Otherwise it scales the
        /// scrolled distance by how much wider the image is than the screen, relative to how much
        /// wider the map is. Example: an 800-pixel image on a 640 screen gives 160, a 40-tile map
        /// gives 1280 - 640 = 640, and parallax_x 2560 gives 2560 * 160 / 640 / 8 = 80. Division
        /// runs left to right in integers.
        /// </summary>
        public int calc_parallax_x(RGSS_XNA.Bitmap bitmap)
        {
            if (bitmap == null) return 0;
            if (parallax_loop_x) return parallax_x / 16;

            if (this.loop_horizontal)
                return 0;

            int wanted = bitmap.width - Globals.x_res;
            int have = this.map.width * 32 - Globals.x_res;



            // Zero or negative room means the image or the map fits the screen, so there is
            // nothing to scroll.
            if (wanted <= 0 || have <= 0)
                return 0;
            return parallax_x * wanted / have / 8;
        }
        /// <summary>
        /// Same scheme as calc_parallax_x, using heights and y_res.
        /// </summary>
        public int calc_parallax_y(RGSS_XNA.Bitmap bitmap)
        {
            if (bitmap == null) return 0;

            if (parallax_loop_y) return parallax_y / 16;

            if (this.loop_vertical)
                return 0;

            int wanted = bitmap.height - Globals.y_res;
            int have = this.map.height * 32 - Globals.y_res;



            if (wanted <= 0 || have <= 0)
                return 0;
            return parallax_y * wanted / have / 8;
        }

        public int map_id
        {
            get { return _map_id; }
        }
        public int width
        {
            get { return map.width; }
        }
        public int height
        {
            get { return map.height; }
        }
        /// <summary>
        /// Scroll types 2 and 3 loop horizontally; types 1 and 3 loop vertically.
        /// </summary>
        public bool loop_horizontal
        {
            get { return (this.map.scroll_type == 2 || this.map.scroll_type == 3); }
        }
        public bool loop_vertical
        {
            get { return (this.map.scroll_type == 1 || this.map.scroll_type == 3); }
        }
        public Table data
        {
            get { return this.map.data; }
        }
        /// <summary>
        /// Reads the events of Globals.game_map, not this object's events, collecting those whose
        /// pos matches the tile.
        /// </summary>
        public RList<Game_Event> events_xy(int x, int y)
        {
            RList<Game_Event> events = new RList<Game_Event>();
            foreach (Game_Event ev in Globals.game_map.events.Values)
            {
                if (ev.pos(x, y))
                    events.push(ev);
            }
            return events;
        }
        public void autoplay()
        {
            if (this.map.autoplay_bgm)
            {
                this.map.bgm.play();
            }
            if (this.map.autoplay_bgs)
            {
                this.map.bgs.play();
            }
        }
        /// <summary>
        /// Events refresh only when a map id above 0 is set; the flag is cleared in either case.
        /// </summary>
        public void refresh()
        {
            if (this.map_id > 0)
            {
                foreach (Game_Event_Shooter ev in events.Values)
                {
                    ev.refresh();
                }
            }
            this.need_refresh = false;
        }
        /// <summary>
        /// On a looping map the position wraps modulo the map height and the parallax moves by the
        /// full distance. Otherwise the position is clamped to (height - 15) * 256, so a 20-tile
        /// map stops at 1280, and the parallax moves only by the amount actually scrolled.
        /// </summary>
        public void scroll_down(int distance)
        {
            if (this.loop_vertical)
            {
                this.display_y += distance;
                this.display_y %= this.map.height * 256;
                this.parallax_y += distance;
            }
            else
            {
                int last_y = this.display_y;
                this.display_y = Math.Min(this.display_y + distance, (height - 15) * 256);
                this.parallax_y += this.display_y - last_y;
            }
        }
        /// <summary>
        /// Adding a full map width before the modulo keeps the wrapped position non-negative when
        /// distance is at most width * 256.
        /// </summary>
        public void scroll_left(int distance)
        {
            if (this.loop_horizontal)
            {
                this.display_x += this.map.width * 256 - distance;
                this.display_x %= this.map.width * 256;
                this.parallax_x -= distance;
            }
            else
            {
                int last_x = this.display_x;
                this.display_x = Math.Max(this.display_x - distance, 0);
                this.parallax_x += this.display_x - last_x;
            }
        }
        /// <summary>
        /// Clamps at (width - 20) * 256 when the map does not loop; the parallax follows the real
        /// change.
        /// </summary>
        public void scroll_right(int distance)
        {
            if (this.loop_horizontal)
            {
                this.display_x += distance;
                this.display_x %= this.map.width * 256;
                this.parallax_x += distance;
            }
            else
            {
                int last_x = this.display_x;
                this.display_x = Math.Min(this.display_x + distance, (width - 20) * 256);
                this.parallax_x += this.display_x - last_x;
            }
        }
        /// <summary>
        /// Mirror of scroll_left on the vertical axis.
        /// </summary>
        public void scroll_up(int distance)
        {
            if (this.loop_vertical)
            {
                this.display_y += this.map.height * 256 - distance;
                this.display_y %= this.map.height * 256;
                this.parallax_y -= distance;
            }
            else
            {
                int last_y = this.display_y;
                this.display_y = Math.Max(this.display_y - distance, 0);
                this.parallax_y += this.display_y - last_y;
            }

        }
        public bool valid(int x, int y)
        {
            return (x >= 0 && x < width && y >= 0 && y < height);
        }
        /// <summary>
        /// Distance is given in tiles and stored in 1/256 tile units.
        /// </summary>
        public void start_scroll(int direction, int distance, int speed)
        {
            this.scroll_direction = direction;
            this.scroll_rest = distance * 256;
            this.scroll_speed = speed;
        }
        public bool scrolling
        {
            get { return (this.scroll_rest > 0); }
        }
        /// <summary>
        /// The clock wraps every 3600 frames and game speed is eased on every 5th frame. The
        /// refresh flag is read from Globals.game_shootemap rather than this instance.
        /// update_scroll is not called from here.
        /// </summary>
        public void update()
        {
            this.clock = (this.clock + 1) % 3600;

            if (Globals.game_shootemap.need_refresh)
                refresh();

            if(clock % 5 == 0)
                update_game_speed();
            update_events();
            update_parallax();
            update_bullets();
            screen.update();
        }
        /// <summary>
        /// Each call moves 2^scroll_speed units: speed 4 moves 16, so one tile (256) takes 16
        /// calls. Directions follow the numeric keypad (2 down, 4 left, 6 right, 8 up). scroll_rest
        /// may end below 0, which scrolling still reads as finished.
        /// </summary>
        public void update_scroll()
        {
            if (this.scroll_rest > 0)
            {
                int distance = (int)Math.Pow(2, scroll_speed);
                switch (this.scroll_direction)
                {
                    case 2:  // down
                        scroll_down(distance);
                        break;
                    case 4:  // left
                        scroll_left(distance);
                        break;
                    case 6:  // right
                        scroll_right(distance);
                        break;
                    case 8:  // up
                        scroll_up(distance);
                        break;
                }
                this.scroll_rest -= distance;
            }
        }

        /// <summary>
        /// Moves the speed 2 toward the target and clamps at it, so an odd gap ends exactly on the
        /// target. Each change goes through the setter and restarts the spawn timer.
        /// </summary>
        public void update_game_speed(){
            if (_game_speed < target_game_speed)
            {
                game_speed = Math.Min( _game_speed + 2, target_game_speed);
            }

            if (_game_speed > target_game_speed)
            {
                game_speed = Math.Max(_game_speed - 2, target_game_speed);
            }

        }
        /// <summary>
        /// Also recomputes spawn_time and restarts the countdown. A value of 0 raises
        /// DivideByZeroException.
        /// </summary>
        public int game_speed{
            set{
                _game_speed = value;
                spawn_time = 2400 / _game_speed;
                spawn_timer = spawn_time;
            }
            get{ return _game_speed;}
        }
        /// <summary>
        /// Counts down the spawn timer and spawns a row at 0, then updates every event and applies
        /// laser damage. Events queued by spawn_event or erase_event during the loop are merged
        /// afterwards.
        /// </summary>
        public void update_events()
        {
            spawn_timer--;
            if (this.spawn_line_requested)
            {
                add_new_line_of_events();
                spawn_timer = spawn_time;
            }



            foreach (Game_Event_Shooter ev in events.Values)
            {
                ev.update(true);

                // check for intersection with the laser
                if (!ev.disabled && Globals.game_player.laser_length != 0 && (ev.real_x - Globals.game_player.real_x).abs() / 8 < Globals.game_player.width + ev.radius)
                {
                    // Positive y means the event lies above the player (smaller real_y). The check
                    // adds 4 damage on every frame the event stays in the beam.
                    int y = (Globals.game_player.real_y - ev.real_y) / 8;
                    if(y > 0 && y < Globals.game_player.height + Globals.game_player.laser_length)
                    {
                        ev.damage = ev.damage + 4;
                        ev.control_selfswitch('B', 0);
                    }
                }
            }

            // Adding or removing dictionary entries inside the foreach above would invalidate its
            // enumerator, hence the staging.
            if (this.events_to_add.Count > 0)
            {
                foreach (int id in this.events_to_add.Keys)
                    this.events[id] = this.events_to_add[id];
                this.events_to_add.Clear();
            }
            if (events_to_remove.Count > 0)
            {
                foreach (int id in this.events_to_remove)
                    this.events.Remove(id);
                this.events_to_remove.Clear();
            }
        }

        bool spawn_line_requested
        {
            get
            {
                return spawn_timer <= 0;
            }
        }
        /// <summary>
        /// Copies template events marked by tile ids 256–511 in the current enemy_map row, plus
        /// editor events placed on that row. All copies start at y 0, the top of the stage. Nothing
        /// happens once spawn_line falls to 0.
        /// </summary>
        public void add_new_line_of_events()
        {
            if(spawn_line > 0 && spawn_line <= enemy_map.height)
            {
                int y = spawn_line - 1;

                // search for decoration
                for (int x = 0; x < enemy_map.width; ++x)
                {
                    for (int i = 0; i < 3; ++i )
                    {
                        int id = enemy_map.data[x, spawn_line - 1, i];
                        if (id > 255 && id < 512)
                        {
                            this.copy_event_here(x, 0, Globals.data_templates.events[id - 256]);
                        }
                    }
                }

                // search for events
                foreach(RPG.Event ev in enemy_map.events.Values)
                {
                    if (ev.y == y)
                    {
                        this.copy_event_here(ev.x, 0, ev);
                    }
                }

                spawn_line--;
            }
        }


        //copies editor-stuff
        private void copy_event_here(int x, int y, RPG.Event value)
        {
            // Clones the source so later edits to the copy leave the template untouched. The copy
            // is tagged temp, which map.clear_temp uses in setup_events.
            map.events[next_id] = (RPG.Event)value.Clone();
            map.events[next_id].id = next_id;
            map.events[next_id].x = x;
            map.events[next_id].y = y;
            map.events[next_id].temp = true;
            this.events[next_id] = new Game_Event_Shooter(this.map_id, this.map.events[next_id]);
            // Centres the event in its tile column in real units: x = 3 gives (96 + 16) * 8 = 896.
            this.events[next_id].real_x = (x * 32 + 16) * 8;
            // Queued so the sprite set creates a Sprite_Character for it on its next update.
            Globals.chars_to_add.push(this.events[next_id]);
            next_id++;
        }
        /// <summary>
        /// Only looping parallaxes drift on their own, by sx*4 or sy*4 units per frame.
        /// </summary>
        public void update_parallax()
        {
            if (this.parallax_loop_x)
                this.parallax_x += (this.parallax_sx * 4);
            if (this.parallax_loop_y)
                this.parallax_y += (this.parallax_sy * 4);
        }
        /// <summary>
        /// Bullets leave play when outside pixels x 192–446 or y -16–432. Bullets in the laser
        /// column above the player are cancelled. Enemy bullets hit within 75% of the player's
        /// width and height and damage only if party member 0 is not immune. Player bullets add 10
        /// damage to any enabled event within its radius on both axes.
        /// </summary>
        public void update_bullets()
        {
            foreach(Game_Bullet b in bullets)
            {
                b.update();
                if (b.pos_y < -16 || b.pos_y > 432 || b.pos_x < 192 || b.pos_x > 446)
                {
                    Globals.remove_bullets.push(b);
                }
                else if (Globals.game_player.laser_length > 0 && (b.pos_x - (Globals.game_player.real_x / 8)).abs() < Globals.game_player.width && (Globals.game_player.real_y / 8) - b.pos_y > 0 && (Globals.game_player.real_y / 8) - b.pos_y < Globals.game_player.height + Globals.game_player.laser_length)
                {
                    Globals.remove_bullets.push(b);
                }
                else if (b.is_enemy_bullet)
                {
                    if((b.pos_y - (Globals.game_player.real_y / 8)).abs() < Globals.game_player.height * 0.75f && (b.pos_x - (Globals.game_player.real_x / 8)).abs() < Globals.game_player.width * 0.75f)
                    {
                        if(!Globals.game_party.members[0].immune)
                            Globals.game_player.on_bullet_hit();
                        Globals.remove_bullets.push(b);
                    }
                }
                else
                {
                    foreach (Game_Event_Shooter ev in events.Values)
                    {
                        if ( !ev.disabled && (b.pos_y - ev.real_y / 8).abs() < ev.radius && (b.pos_x - ev.real_x / 8).abs() < ev.radius)
                        {
                            ev.damage = ev.damage + 10;
                            ev.control_selfswitch('B', 0);
                            Globals.remove_bullets.push(b);
                        }

                    }
                }
            }
            // Removal happens after the loop because removing from bullets while enumerating it
            // would break the foreach.
            foreach (Game_Bullet b in Globals.remove_bullets)
            {
                bullets.Remove(b);
            }
        }
        /// <summary>
        /// Converts real units to pixels (÷8) for the bullet. The new_bullets entry lets the sprite
        /// side create its sprite.
        /// </summary>
        public void add_player_bullet(int real_x, int real_y, int speed_x, int speed_y)
        {
            Game_Bullet b = new Game_Bullet(false, real_x / 8, real_y / 8, speed_x, speed_y);
            this.bullets.push(b);
            Globals.new_bullets.push(b);
        }
        public void add_enemy_bullet(int real_x, int real_y, int speed_x, int speed_y)
        {
            Game_Bullet b = new Game_Bullet(true, real_x / 8, real_y / 8, speed_x, speed_y);
            this.bullets.push(b);
            Globals.new_bullets.push(b);
        }
        /// <summary>
        /// The data entry is dropped immediately, but the Game_Event_Shooter stays in events until
        /// the end of the next update_events, so it can still be updated in this frame.
        /// </summary>
        public void erase_event(Game_Event_Shooter @event)
        {
            Globals.chars_to_rem.push(@event);
            map.events.Remove(@event.base_event.id);
            this.events_to_remove.Add(@event.base_event.id);
        }
        /// <summary>
        /// Unlike copy_event_here, the new event is staged in events_to_add, so it may be called
        /// while events is being enumerated. Tile coordinates are real / 256, e.g. real_x 1000
        /// gives tile 3.
        /// </summary>
        public Game_Event_Shooter spawn_event(int template_id, int real_x, int real_y)
        {

            //copy new event template in map.events with given id
            map.events[this.next_id] = (RPG.Event)Globals.data_templates.events[template_id].Clone();
            map.events[this.next_id].id = next_id;
            map.events[this.next_id].x = real_x / 256;
            map.events[this.next_id].y = real_y / 256;
            map.events[this.next_id].temp = true;

            Game_Event_Shooter new_game_event = new Game_Event_Shooter(this.map_id, this.map.events[this.next_id]);


            //add it in events_to_add(id, game_event)
            this.events_to_add[this.next_id] = new_game_event;

            //call moveto_real 
            this.events_to_add[this.next_id].moveto_real(real_x, real_y); 

            //Sprite_Character newly created -> Globals chars_to_add
            Globals.chars_to_add.push(this.events_to_add[this.next_id]);

            this.next_id++;
            return new_game_event;
        }

        /// <summary>
        /// update_game_speed approaches this value gradually, 2 per step.
        /// </summary>
        public void set_target_game_speed(int val)
        {
            this.target_game_speed = val;
        }
    }
}
