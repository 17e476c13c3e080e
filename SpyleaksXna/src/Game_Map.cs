/*
 * Holds the state of the current map: the loaded RPG.Map data, the Game_Event objects built from
 * it, the horizontal scroll position and the parallax offset. setup loads a map by id and has to
 * run before most other members, because width, height and the passability checks read the loaded
 * map. update runs once per frame. It refreshes if flagged, advances any scripted scroll, updates
 * the events and then applies the events queued by spawn_event and delete_event, moves looping
 * parallax, and updates the screen. Positions such as display_x use 256 units per tile, which is
 * 32 pixels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GenericsPlus;
using RGSS_XNA;
using RPG;

namespace Spyleaks_Xna
{
    internal class Game_Map
    {
        public Game_Screen screen;

        internal Game_Interpreter interpreter;

        public int display_x;

        public int display_y;

        public string parallax_name;

        public int _map_id;

        /// <summary>
        /// Passage flags from data_system, indexed by tile id and read by passable, visible, bush
        /// and counter.
        /// </summary>
        internal Table passages;

        /// <summary>
        /// Spawns and deletes do not touch this directly; they are queued in events_to_add and
        /// events_to_remove and applied after the update loop in update_events.
        /// </summary>
        internal RDictionary<int, Game_Event> events;

        private RPG.Map map;

        public bool need_refresh;

        /// <summary>
        /// update_scroll acts on 4 with scroll_left and on 6 with scroll_right, and on no other
        /// value.
        /// </summary>
        private int scroll_direction;

        /// <summary>
        /// Remaining distance of a scripted scroll in map units; scrolling is true while this is
        /// above zero.
        /// </summary>
        private int scroll_rest;

        /// <summary>
        /// Used as an exponent, so each frame of a scroll moves 2^scroll_speed units.
        /// </summary>
        private int scroll_speed;

        /// <summary>
        /// Half of how many map units the map is wider than the screen; adjust_x uses it to choose
        /// when to wrap on looping maps.
        /// </summary>
        private int margin_x;

        private int margin_y;

        private bool parallax_loop_x;

        private bool parallax_loop_y;

        private int parallax_y;

        private int parallax_x;

        /// <summary>
        /// Per-frame drift for a looping parallax; update_parallax adds four times this to the
        /// offset.
        /// </summary>
        private int parallax_sx;

        private int parallax_sy;

        /// <summary>
        /// One past the highest event id in use; setup_events and spawn_event take ids from here
        /// and only ever raise it.
        /// </summary>
        private int next_id;

        private RDictionary<int, Game_Event> events_to_add = new RDictionary<int, Game_Event>();

        private RList<int> events_to_remove = new RList<int>();

        public int map_id
        {
            get
            {
                return this._map_id;
            }
        }

        public int width
        {
            get
            {
                return this.map.width;
            }
        }

        public int height
        {
            get
            {
                return this.map.height;
            }
        }

        /// <summary>
        /// scroll_type 2 or 3 loops horizontally and 1 or 3 loops vertically, so 3 loops both ways.
        /// </summary>
        public bool loop_horizontal
        {
            get
            {
                return this.map.scroll_type == 2 || this.map.scroll_type == 3;
            }
        }

        public bool loop_vertical
        {
            get
            {
                return this.map.scroll_type == 1 || this.map.scroll_type == 3;
            }
        }

        public bool disable_dash
        {
            get
            {
                return this.map.disable_dashing;
            }
        }

        public Table data
        {
            get
            {
                return this.map.data;
            }
        }

        public bool scrolling
        {
            get
            {
                return this.scroll_rest > 0;
            }
        }

        public Game_Map()
        {
            this.initialize();
        }

        public void initialize()
        {
            this.screen = new Game_Screen();
            this.interpreter = new Game_Interpreter(0, true);
            this.display_x = 0;
            this.display_y = 0;
        }

        public void setup(int map_id)
        {
            this._map_id = map_id;
            // The id is padded to three digits, so map 7 loads Data/Map007.
            this.map = Cache.load_data<RPG.Map>(string.Format("Data/Map{0:000}", this.map_id));
            this.map.clear_temp();
            this.passages = Globals.data_system.passages;
            this.setup_events();
            this.setup_scroll();
            this.setup_parallax();
            this.need_refresh = false;
        }

        public void setup_events()
        {
            // Generated ids follow the highest id already stored in the map, or start at 1 when
            // the map has no events.
            this.next_id = 1;
            if (this.map.events.Count != 0)
            {
                this.next_id = this.map.events.Keys.Max<int>() + 1;
            }
            for (int i = 0; i < this.map.width; i++)
            {
                for (int j = 0; j < this.map.height; j++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        int tile_id = this.map.data[i, j, k];
                        // Tile ids 256 to 511 on any layer place template events: tile 259 at (4,
                        // 7) clones template 3 to (4, 7) with a fresh id, and that cell is set to
                        // 0 in the map data.
                        if (tile_id > 255 && tile_id < 512)
                        {
                            this.map.events[this.next_id] = (RPG.Event)Globals.data_templates.events[tile_id - 256].Clone();
                            this.map.events[this.next_id].id = this.next_id;
                            this.map.events[this.next_id].x = i;
                            this.map.events[this.next_id].y = j;
                            this.next_id++;
                            this.map.data[i, j, k] = 0;
                        }
                    }
                }
            }
            this.map.OptimizeCommonEvents(Globals.data_common_events);
            this.events = new RDictionary<int, Game_Event>();
            // Game_Event objects are built after the template events are inserted, so those are
            // included.
            foreach (int event_id in this.map.events.Keys)
            {
                this.events.Add(event_id, new Game_Event(this.map_id, this.map.events[event_id]));
            }
        }

        public void setup_scroll()
        {
            this.scroll_direction = 2;
            this.scroll_rest = 0;
            this.scroll_speed = 4;
            // A 30 tile wide map on a 640 pixel screen (20 tiles) gives (30 - 20) * 256 / 2 =
            // 1280; a narrower map gives a negative margin.
            this.margin_x = (this.width - Globals.x_res / 32) * 256 / 2;
            this.margin_y = (this.height - Globals.y_res / 32) * 256 / 2;
        }

        public void setup_parallax()
        {
            this.parallax_name = this.map.parallax_name;
            this.parallax_loop_x = this.map.parallax_loop_x;
            this.parallax_loop_y = this.map.parallax_loop_y;
            this.parallax_sx = this.map.parallax_sx;
            this.parallax_sy = this.map.parallax_sy;
            this.parallax_x = 0;
            this.parallax_y = 0;
        }

        /// <summary>
        /// x is used only while switch 35 is on and wraps into 0 to wrap_width * 256: width 30 and
        /// x = -256 give (-256 + 7680) % 7680 = 7424. display_y is fixed at 224, and both inputs
        /// become the parallax offsets.
        /// </summary>
        public void set_display_pos(int x, int y)
        {
            int wrap_width = System.Math.Max(this.map.width, Globals.x_res / 32);
            if (Globals.game_switches[35])
            {
                this.display_x = (x + wrap_width * 256) % (wrap_width * 256);
            }
            else
            {
                this.display_x = 0;
            }
            this.display_y = 224;
            this.parallax_x = x;
            this.parallax_y = y;
        }

        /// <summary>
        /// Returns 0 for a null bitmap, or for a horizontally looping map whose parallax does not
        /// loop. It also returns 0 when the bitmap or the map is no wider than the screen.
        /// Otherwise the extra bitmap width is spread over the extra map width: a 960 pixel bitmap
        /// on a 40 tile map gives 2560 * 320 / 640 / 8 = 160 for parallax_x 2560.
        /// </summary>
        public int calc_parallax_x(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return 0;
            }
            if (this.parallax_loop_x)
            {
                return this.parallax_x / 16;
            }
            if (this.loop_horizontal)
            {
                return 0;
            }
            int bitmap_extra_width = bitmap.width - Globals.x_res;
            int map_extra_width = this.map.width * 32 - Globals.x_res;
            if (bitmap_extra_width > 0 && map_extra_width > 0)
            {
                return this.parallax_x * bitmap_extra_width / map_extra_width / 8;
            }
            return 0;
        }

        /// <summary>
        /// Same rules as calc_parallax_x, on the vertical axis.
        /// </summary>
        public int calc_parallax_y(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return 0;
            }
            if (this.parallax_loop_y)
            {
                return this.parallax_y / 16;
            }
            if (this.loop_vertical)
            {
                return 0;
            }
            int bitmap_extra_height = bitmap.height - Globals.y_res;
            int map_extra_height = this.map.height * 32 - Globals.y_res;
            if (bitmap_extra_height > 0 && map_extra_height > 0)
            {
                return this.parallax_y * bitmap_extra_height / map_extra_height / 8;
            }
            return 0;
        }

        /// <summary>
        /// Makes x relative to display_x. On a looping map, a point more than margin_x left of the
        /// view is moved one map width right: width 30, display_x 7000 and x 256 give 256 - 7000 +
        /// 7680 = 936.
        /// </summary>
        public int adjust_x(int x)
        {
            if (this.loop_horizontal && x < this.display_x - this.margin_x)
            {
                return x - this.display_x + this.map.width * 256;
            }
            return x - this.display_x;
        }

        public int adjust_y(int y)
        {
            if (this.loop_vertical && y < this.display_y - this.margin_y)
            {
                return y - this.display_y + this.map.height * 256;
            }
            return y - this.display_y;
        }

        /// <summary>
        /// Right adds one and Left subtracts one; every other direction leaves x as it is.
        /// </summary>
        public int x_with_direction(int x, int direction)
        {
            return x + ((direction == Direction.Right) ? 1 : ((direction == Direction.Left) ? -1 : 0));
        }

        /// <summary>
        /// Up subtracts one and Down adds one; every other direction leaves y as it is.
        /// </summary>
        public int y_with_direction(int y, int direction)
        {
            return y + ((direction == Direction.Up) ? -1 : ((direction != Direction.Down) ? 0 : 1));
        }

        /// <summary>
        /// Scans the events of Globals.game_map and collects each one whose pos matches, in
        /// dictionary order; the list is empty if none match.
        /// </summary>
        public RList<Game_Event> events_xy(int x, int y)
        {
            RList<Game_Event> found_events = new RList<Game_Event>();
            foreach (Game_Event ev in Globals.game_map.events.Values)
            {
                if (ev.pos(x, y))
                {
                    found_events.push(ev);
                }
            }
            return found_events;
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
        /// A map id of 0 or less skips the event refresh, but need_refresh is still cleared.
        /// </summary>
        public void refresh()
        {
            if (this.map_id > 0)
            {
                foreach (Game_Event current in this.events.Values)
                {
                    current.refresh();
                }
            }
            this.need_refresh = false;
        }

        public void scroll_down(int distance)
        {
        }

        /// <summary>
        /// Does nothing unless switch 35 is on. On a looping map, width * 256 is added before the
        /// modulo so the result stays non-negative: width 30, display_x 100 and distance 256 give
        /// (100 + 7680 - 256) % 7680 = 7524. Otherwise the view clamps at 0 and parallax moves only
        /// by the distance actually scrolled.
        /// </summary>
        public void scroll_left(int distance)
        {
            if (Globals.game_switches[35])
            {
                if (this.loop_horizontal)
                {
                    this.display_x += this.map.width * 256 - distance;
                    this.display_x %= this.map.width * 256;
                    this.parallax_x -= distance;
                    return;
                }
                int last_x = this.display_x;
                this.display_x = System.Math.Max(this.display_x - distance, 0);
                this.parallax_x += this.display_x - last_x;
            }
        }

        public void scroll_right(int distance)
        {
            if (Globals.game_switches[35])
            {
                if (this.loop_horizontal)
                {
                    // On a looping map, display_x wraps back into 0 to width * 256, and parallax
                    // moves by the full distance.
                    this.display_x += distance;
                    this.display_x %= this.map.width * 256;
                    this.parallax_x += distance;
                    return;
                }
                int last_x = this.display_x;
                // Clamps to a 20 tile view (640 pixels), and to the left edge on a narrower map.
                // Parallax moves only by the amount actually scrolled, so it stops at the edges.
                this.display_x = System.Math.Max(System.Math.Min(this.display_x + distance, (this.width - 20) * 256), 0);
                this.parallax_x += this.display_x - last_x;
            }
        }

        public void scroll_up(int distance)
        {
        }

        public bool valid(int x, int y)
        {
            return x >= 0 && x < this.width && y >= 0 && y < this.height;
        }

        public bool passable(int x, int y)
        {
            return this.passable(x, y, 1);
        }

        /// <summary>
        /// Events on the cell are checked first, and count only if they have a tile graphic, a
        /// priority of 0 or less and through off. Layers are checked next, from 2 down to 0. The
        /// first candidate without passage bit 16 decides: flag bits clear mean passable, all set
        /// mean blocked. A multi-bit flag that matches only in part, such as flag 3 against passage
        /// 1, falls through to the next candidate.
        /// </summary>
        public bool passable(int x, int y, byte flag)
        {
            foreach (Game_Event current in this.events_xy(x, y))
            {
                if (current.tile_id != 0 && current.priority_type <= 0 && !current.through)
                {
                    int passage = this.passages.data[current.tile_id];
                    if ((passage & 16) != 16)
                    {
                        if ((passage & flag) == 0)
                        {
                            return true;
                        }
                        if ((passage & flag) == flag)
                        {
                            return false;
                        }
                    }
                }
            }
            for (int i = 2; i >= 0; i--)
            {
                // A layer that yields no value makes the cell impassable.
                int? tile_id = this.map.getValue(x, y, i);
                if (!tile_id.HasValue)
                {
                    return false;
                }
                int passage = this.passages.data[tile_id.Value];
                if ((passage & 16) != 16)
                {
                    if ((passage & flag) == 0)
                    {
                        return true;
                    }
                    if ((passage & flag) == flag)
                    {
                        return false;
                    }
                }
            }
            // Reached when every layer has bit 16 set or only partly matches the flag.
            return false;
        }

        public bool visible(int x, int y)
        {
            return this.visible(x, y, 1);
        }

        /// <summary>
        /// An event with obstacle set blocks sight whatever the tiles are; after that, layers are
        /// checked in the same way as passable.
        /// </summary>
        public bool visible(int x, int y, byte flag)
        {
            foreach (Game_Event current in this.events_xy(x, y))
            {
                if (current.obstacle)
                {
                    return false;
                }
            }
            for (int i = 2; i >= 0; i--)
            {
                int? tile_id = this.map.getValue(x, y, i);
                if (!tile_id.HasValue)
                {
                    return false;
                }
                // Tile ids 768 to 1023 use the flags of the id 256 lower, so 800 reads the flags
                // of 544.
                if (tile_id.Value > 767 && tile_id.Value < 1024)
                {
                    tile_id = tile_id.Value - 256;
                }
                int passage = this.passages[tile_id.Value];
                if ((passage & 16) != 16)
                {
                    if ((passage & flag) == 0)
                    {
                        return true;
                    }
                    if ((passage & flag) == flag)
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Bit 64 on layer 1 means bush, and counter reads bit 128 on layer 0. Both are false
        /// outside the map, because valid short-circuits the lookup.
        /// </summary>
        public bool bush(int x, int y)
        {
            return this.valid(x, y) && (this.passages[this.map.data[x, y, 1]] & 64) == 64;
        }

        public bool counter(int x, int y)
        {
            return this.valid(x, y) && (this.passages[this.map.data[x, y, 0]] & 128) == 128;
        }

        /// <summary>
        /// Distance is given in tiles and stored in map units, so 5 tiles becomes 1280.
        /// </summary>
        public void start_scroll(int direction, int distance, int speed)
        {
            this.scroll_direction = direction;
            this.scroll_rest = distance * 256;
            this.scroll_speed = speed;
        }

        public void update()
        {
            if (Globals.game_map.need_refresh)
            {
                this.refresh();
            }
            this.update_scroll();
            this.update_events();
            this.update_parallax();
            this.screen.update();
        }

        /// <summary>
        /// Speed 4 moves 16 units a frame, so a 5 tile scroll lasts 80 frames. Directions other
        /// than 4 and 6, or switch 35 being off, still count scroll_rest down without moving. The
        /// last step may take scroll_rest below zero, which also ends the scroll.
        /// </summary>
        public void update_scroll()
        {
            if (this.scroll_rest > 0)
            {
                int distance = (int)System.Math.Pow(2.0, this.scroll_speed);
                switch (this.scroll_direction)
                {
                    case 4:
                        this.scroll_left(distance);
                        break;
                    case 6:
                        this.scroll_right(distance);
                        break;
                }
                this.scroll_rest -= distance;
            }
        }

        /// <summary>
        /// Queued changes are applied only after every current event has updated, so an event
        /// spawned this frame first updates on the next one. Additions run before removals, so an
        /// id queued in both ends up removed.
        /// </summary>
        public void update_events()
        {
            foreach (Game_Event ev in this.events.Values)
            {
                ev.update();
            }
            if (this.events_to_add.Count > 0)
            {
                foreach (int key in this.events_to_add.Keys)
                {
                    this.events[key] = this.events_to_add[key];
                }
                this.events_to_add.Clear();
            }
            if (this.events_to_remove.Count > 0)
            {
                foreach (int key in this.events_to_remove)
                {
                    this.events.Remove(key);
                }
                this.events_to_remove.Clear();
            }
        }

        public void update_parallax()
        {
            if (this.parallax_loop_x)
            {
                this.parallax_x += this.parallax_sx * 4;
            }
            if (this.parallax_loop_y)
            {
                this.parallax_y += this.parallax_sy * 4;
            }
        }

        public bool obstacle(int x, int y)
        {
            return false;
        }

        public void restore_event_position()
        {
            foreach (Game_Event ev in this.events.Values)
            {
                ev.restore_position();
            }
        }

        /// <summary>
        /// The event leaves the map data at once but leaves events only at the end of the next
        /// update_events; it is also pushed onto Globals.chars_to_rem.
        /// </summary>
        internal void delete_event(Game_Event current_event)
        {
            Globals.chars_to_rem.push(current_event);
            this.map.events.Remove(current_event.base_event.id);
            this.events_to_remove.Add(current_event.base_event.id);
        }

        /// <summary>
        /// Takes the template index directly, where setup_events derives it from the tile id. The
        /// clone is marked temp, and the new Game_Event is queued for update_events and
        /// Globals.chars_to_add. It is returned before it appears in events.
        /// </summary>
        internal Game_Event spawn_event(int template_id, int x, int y)
        {
            this.map.events[this.next_id] = (RPG.Event)Globals.data_templates.events[template_id].Clone();
            this.map.events[this.next_id].temp = true;
            this.map.events[this.next_id].id = this.next_id;
            this.map.events[this.next_id].x = x;
            this.map.events[this.next_id].y = y;
            Game_Event new_game_event = new Game_Event(this.map_id, this.map.events[this.next_id]);
            this.events_to_add[this.next_id] = new_game_event;
            this.events_to_add[this.next_id].moveto(x, y);
            Globals.chars_to_add.push(this.events_to_add[this.next_id]);
            this.next_id++;
            return new_game_event;
        }

        internal void stop_scroll()
        {
            this.scroll_direction = 2;
            this.scroll_rest = 0;
            this.scroll_speed = 0;
        }
    }
}
