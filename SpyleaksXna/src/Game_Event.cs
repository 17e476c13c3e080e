/*
 * Runs one map event. It picks which of the event's pages is active from its switch, self-switch
 * and variable conditions, copies that page's graphic, movement and command list onto the
 * character, and starts the commands when the page's trigger fires. refresh chooses the page,
 * calls setup, then check_event_trigger_auto. update re-checks the autorun triggers each frame and
 * loops parallel interpreters. A second page can run alongside the main one with its own trigger
 * and interpreter: this is the next lower page with the same kinds of conditions. Movement toward
 * the player uses a breadth-first search over the map, and its result is kept in the route field.
 */
using System;
using System.Linq;
using GenericsPlus;
using RPG;

namespace Spyleaks_Xna
{
    class Game_Event : Game_Character
    {
        /// <summary>
        /// Trigger code copied from the page in setup. This class tests 2 in the touch check, 3 for
        /// autorun and 4 for parallel, and start locks for any value below 3. trigger_activation
        /// sets it to 5.
        /// </summary>
        public int trigger;
        /// <summary>
        /// Counterpart of trigger for the second page. second_start uses it to decide whether to
        /// lock.
        /// </summary>
        public int second_trigger;
        /// <summary>
        /// Command list of the active page. It is null when no page applies, and start ignores
        /// lists with fewer than two entries.
        /// </summary>
        public EventCommand[] list;
        public EventCommand[] second_list;
        public bool starting;
        /// <summary>
        /// Set by second_start and reset only by initialize, since clear_starting leaves it alone.
        /// </summary>
        bool second_starting;
        int map_id;
        Event @event;
        bool erased;
        Game_Interpreter interpreter;
        Game_Interpreter second_interpreter;
        Event.Page page;
        Event.Page second_page;
        /// <summary>
        /// Counts consecutive failed searches; move_toward_player_smart acts on the second one.
        /// </summary>
        int route_not_found;
        /// <summary>
        /// Reused by conditions_met and overwritten on each call, while control_selfswitch builds
        /// its own key.
        /// </summary>
        SelfSwitchKey key = new SelfSwitchKey();
        /// <summary>
        /// Once set by trigger_activation, every later setup turns a page trigger below 3 into 5.
        /// </summary>
        bool trigger_activate;
        /// <summary>
        /// Self-switch cache. Slots 0-3 mark whether letters A-D have been loaded, and slots 4-7
        /// hold their values. conditions_met reads the global store only the first time a letter is
        /// needed, and control_selfswitch writes both the store and this cache.
        /// </summary>
        public bool[] selfSwitches = new bool[8];
        /// <summary>
        /// Used by conditions_met in place of game variable 10.
        /// </summary>
        public int self_var;
        /// <summary>
        /// Directions still to walk from the last search; get_best_dir hands them out one at a time
        /// before it searches again.
        /// </summary>
        RList<int> route = new RList<int>();

        public Game_Event()
        {
            
        }

        public Game_Event(int map_id, Event eve)
        {
            initialize(map_id, eve);
        }

        #region Initialize

        /// <summary>
        /// through is set before moveto and refresh. refresh runs setup only when the chosen page
        /// differs from the current one, which starts as null, so with no matching page the event
        /// stays passable.
        /// </summary>
        public void initialize(int map_id, Event eve)
        {
            base.initialize();
            this.map_id = map_id;
            this.@event = eve;
            this.id = eve.id;
            this.erased = false;
            this.starting = false;
            second_starting = false;
            through = true;
            moveto(eve.x, eve.y);
            refresh();
            route_not_found = 0;
        }

        public void clear_starting()
        {
            starting = false;
        }

        /// <summary>
        /// Lists of zero or one command are ignored. Triggers below 3 lock the event through lock_
        /// before the map interpreter is asked to pick up a starting event. If that interpreter is
        /// already running, only the starting flag is set.
        /// </summary>
        public void start()
        {
           if (list == null || list.Length <= 1) { return; }
           starting = true;
           if (this.trigger < 3)
           {
               lock_();
           }
           if (!Globals.game_map.interpreter.running)
           {
               Globals.game_map.interpreter.setup_starting_event();
           }
        }

        /// <summary>
        /// Mirrors start for the second page, whose own trigger decides the lock.
        /// </summary>
        public void second_start()
        {
            if (second_list == null || second_list.Length <= 1) { return; }
            second_starting = true;
            if (this.second_trigger < 3)
            {
                lock_();
            }
            if (!Globals.game_map.interpreter.running)
            {
                Globals.game_map.interpreter.setup_starting_event();
            }
        }

        /// <summary>
        /// With erased set, refresh picks no page, so setup blanks the graphic and clears the list.
        /// </summary>
        public void erase()
        {
            erased = true;
            refresh();
        }

        /// <summary>
        /// Every enabled condition must hold and disabled ones are skipped, so a page with no
        /// conditions always passes. A variable condition passes when the value is at least
        /// variable_value: variable 3 holding 5 passes a threshold of 5 and fails one of 6.
        /// </summary>
        public bool conditions_met(Event.Page page)
        {
            Event.Page.Condition c = page.condition;
            if(c.self_switch_valid)
            {
                key.mapId = map_id;
                key.eventId = @event.id;
                key.character = c.self_switch_ch;
                // Letters map to index 0-3, so A gives 0 and caches its value in slot 4. Only A
                // through D fit the array.
                int index = key.character - 'A';

                // The global store is read only on the first check for a letter. Later checks use
                // the cached value, which control_selfswitch keeps current.
                if(!selfSwitches[index])
                {
                    selfSwitches[index + 4] = Globals.game_self_switches[key];
                    selfSwitches[index] = true;
                }
                if(selfSwitches[c.self_switch_ch - 'A' + 4] == false)
                {
                    return false;
                }
            }
            if(c.switch1_valid)
            {
                if(Globals.game_switches[c.switch1_id] == false)
                {
                    return false;
                }
            }
            if(c.switch2_valid)
            {
                if(Globals.game_switches[c.switch2_id] == false)
                {
                    return false;
                }
            }
            if(c.variable_valid)
            {
                // Variable 10 is read from this event's self_var instead of the shared variables.
                if (c.variable_id == 10)
                {
                    if(self_var < c.variable_value)
                    {
                        return false;
                    }
                }
                else if (Globals.game_variables[c.variable_id] < c.variable_value)
                {
                    return false;
                }
                    
            }
            return true;
        }

        public void setup(Event.Page new_page)
        {
            setup(new_page, null);
        }
        
        public void setup(Event.Page new_page, Event.Page second_new_page)
        {
            page = new_page;
            second_page = second_new_page;
            // A null page blanks the graphic, trigger and list, so the event shows nothing and
            // cannot start.
            if (page == null)
            {
                tile_id = 0;
                character_name = "";
                character_index = 0;
                move_type = 0;
                through = true;
                trigger = 0;
                list = null;
                interpreter = null;
            }
            else
            {
                tile_id = page.graphic.tile_id;
                character_name = page.graphic.character_name;
                character_index = page.graphic.character_index;
                // Direction and pattern are reset only when the page's values differ from those
                // stored at the last change. An event turned during play therefore keeps facing
                // that way across pages with the same graphic direction.
                if (original_direction != page.graphic.direction)
                {
                    direction = page.graphic.direction;
                    original_direction = direction;
                    prelock_direction = 0;
                }
                if (original_pattern != page.graphic.pattern)
                {
                    pattern = page.graphic.pattern;
                    original_pattern = pattern;
                }
                move_type = page.move_type;
                move_speed = page.move_speed;
                move_frequency = page.move_frequency;
                move_route = page.move_route;
                // The move route restarts from its first command, and any forced route is
                // cancelled.
                move_route_index = 0;
                move_route_forcing = false;
                walk_anime = page.walk_anime;
                step_anime = page.step_anime;
                direction_fix = page.direction_fix;
                through = page.through;
                priority_type = page.priority_type;
                trigger = page.trigger;
                list = page.list;
                interpreter = null;
                // Trigger 4 gets its own interpreter marked parallel, which update runs again
                // whenever it stops. Every other trigger leaves interpreter null.
                if (trigger == 4)
                {
                    interpreter = new Game_Interpreter();
                    interpreter.running_parallel = true;
                }
                else if (trigger < 3 && trigger_activate)
                {
                    trigger = 5;
                }
            }
            // second_trigger keeps its old value here, but second_start returns early because
            // second_list is null.
            if (second_page == null)
            {
                second_list = null;
                second_interpreter = null;
            }
            else
            {
                second_trigger = second_page.trigger;
                second_list = second_page.list;
                second_interpreter = null;
                if (second_trigger == 4)
                {
                    second_interpreter = new Game_Interpreter();
                    second_interpreter.running_parallel = true;
                }
            }
            update_bush_depth();
        }

        /// <summary>
        /// Pages are scanned from last to first, and the first one whose conditions are met wins,
        /// so a higher page overrides lower ones. The delegate returns true once a page is chosen
        /// and false to keep scanning. With pages 0-2 where page 2 fails and page 1 passes, page 1
        /// is chosen. Page 0 becomes the second page only if it has the same kinds of conditions
        /// with the same ids and its own conditions are met too.
        /// </summary>
        public void refresh()
        {
            Event.Page new_page = null, second_new_page = null;
            if (!erased)
            {
                RList<Event.Page> reversed = new RList<Event.Page>(@event.pages).reverse;
                reversed.EachWithIndexBreak(delegate(Event.Page my_page, int index)
                {
                    if (conditions_met(my_page))
                    {
                        new_page = my_page;
                        // The chosen page is the event's first page, so there is no lower page to
                        // pair with.
                        if(reversed.Count <= index + 1)
                        {
                            return true;
                        }
                        if(reversed[index+1] == null || !conditions_match(my_page, reversed[index+1]))
                        {
                            return true;
                        }
                        if(conditions_met(reversed[index+1]))
                        {
                            second_new_page = reversed[index+1];
                        }
                        return true;
                    }
                    return false;
                });
            }
            // Only a change of the main page runs setup again; a change in the second page alone
            // waits until the main page changes.
            if (new_page != page)
            {
                // Clearing first drops any pending start left over from the previous page.
                clear_starting();
                setup(new_page, second_new_page);
                check_event_trigger_auto();
            }
        }

        #endregion

        /// <summary>
        /// Starts a trigger 2 page when the player stands on (x, y) and this event is at
        /// priority_type 1 and not jumping. Nothing fires while the map interpreter runs.
        /// </summary>
        public override void check_event_trigger_touch(int x, int y)
        {
            if (Globals.game_map.interpreter.running) { return; }
            if (trigger == 2 && Globals.game_player.pos(x, y) )
            {
                if (!jumping && priority_type == 1)
                {
                    start();
                }
            }
        }

        /// <summary>
        /// Called from refresh and from every update, so an autorun page keeps setting starting and
        /// asking the map interpreter for as long as its trigger stays 3.
        /// </summary>
        public void check_event_trigger_auto()
        {
            if (trigger == 3)
            {
                start();
            }
            if(second_trigger == 3)
            {
                second_start();
            }
        }

        /// <summary>
        /// Each parallel interpreter is set up again with its list whenever it stops, so a parallel
        /// page loops for as long as its interpreter exists.
        /// </summary>
        public override void update()
        {
            base.update();
            
            check_event_trigger_auto();
            if (interpreter != null)
            {
                if (!interpreter.running)
                {
                    interpreter.setup(list, @event.id);
                }
                interpreter.update();
            }
            if (second_interpreter != null)
            {
                if (!second_interpreter.running)
                {
                    second_interpreter.setup(second_list, @event.id);
                }
                second_interpreter.update();
            }
        }

        // Checks if both pages have the same status conditions
        private bool conditions_match(Event.Page page1, Event.Page page2)
        {
            // Compares only which conditions are enabled and their letter or ids, not the variable
            // threshold. Pages needing variable 2 at 3 and at 5 still match.
            Event.Page.Condition c1 = page1.condition;
            Event.Page.Condition c2 = page2.condition;

            if(c1.self_switch_valid)
            {
                if(c2.self_switch_valid == false) { return false; }
                if(c1.self_switch_ch != c2.self_switch_ch)
                {
                    return false;
                }
            }
            else if(c2.self_switch_valid)
            {
                return false;
            }

            if(c1.switch1_valid)
            {
                if(c2.switch1_valid == false) { return false; }
                if(c1.switch1_id != c2.switch1_id) { return false; }
            }
            else if(c2.switch1_valid)
            {
                return false;
            }

            if(c1.switch2_valid)
            {
                if(c2.switch2_valid == false) { return false; }
                if(c1.switch2_id != c2.switch2_id) { return false; }
            }
            else if(c2.switch2_valid)
            {
                return false;
            }

            if(c1.variable_valid)
            {
                if(c2.variable_valid == false) { return false; }
                if(c1.variable_id != c2.variable_id) { return false; }
            }
            else if(c2.variable_valid)
            {
                return false;
            }

            return true;
        }

        public string name
        {
            get
            {
                return @event.name;
            }
        }

        #region Events

        public override void move_type_toward_player()
        {
            move_toward_player_smart();
        }

        /// <summary>
        /// A failed search returns direction 0. That sets wait_count to 60, and the second failure
        /// in a row resets the count, turns self switch A off through control_selfswitch('A', 1)
        /// and sets balloon_id to 3. Any successful step clears the count.
        /// </summary>
        public void move_toward_player_smart()
        {
            switch (get_best_dir())
            {
                case Direction.Down:
                    move_down(false);
                    route_not_found = 0;
                    break;
                case Direction.Left:
                    move_left(false);
                    route_not_found = 0;
                    break;
                case Direction.Right:
                    move_right(false);
                    route_not_found = 0;
                    break;
                case Direction.Up:
                    move_up(false);
                    route_not_found = 0;
                    break;
                default:
                    wait_count = 60;
                    route_not_found++;
                    if (route_not_found > 1)
                    {
                        route_not_found = 0;
                        control_selfswitch('A', 1);
                        balloon_id = 3;
                    }
                    break;
            }
        }

        /// <summary>
        /// A true_if_zero of 0 turns the switch on and any other value turns it off, so ('A', 1)
        /// writes false. The global store and both cache slots are updated together so
        /// conditions_met sees the new value, and need_refresh asks the map to re-evaluate pages.
        /// The key uses the map's current map_id rather than this event's map_id. Always returns
        /// true.
        /// </summary>
        public bool control_selfswitch(char switch_ch, int true_if_zero)
        {
            SelfSwitchKey key = new SelfSwitchKey(Globals.game_map.map_id, @event.id, switch_ch);
            Globals.game_self_switches[key] = true_if_zero == 0;

            int index = switch_ch - 'A';
            selfSwitches[index] = true;
            selfSwitches[index + 4] = true_if_zero == 0;

            Globals.game_map.need_refresh = true;
            return true;
        }

        #endregion

        public void reset_pathfinding()
        {
            route_not_found = 0;
        }

        /// <summary>
        /// Returns the next stored direction if any remain. Otherwise it searches breadth-first
        /// from the player toward this event and returns 0 when the event cannot be reached.
        /// </summary>
        public int get_best_dir()
        {
            if(route.Count > 0)
            {
                return route.shift();
            }
            RList<int> new_route = new RList<int>();
            int map_width = Globals.game_map.width;
            int map_height = Globals.game_map.height;
            int init_x = Globals.game_player.x;
            int init_y = Globals.game_player.y;
            // steps starts at 0 everywhere, and reached cells get -1000 plus their distance from
            // the player. A negative entry has been reached and 0 means not yet, which holds only
            // for distances up to 999.
            int[,] steps = new int[map_width, map_height];
            // Nodes to explore, starting at the player
            RList<Node> nodes = new RList<Node>();
            nodes.push(new Node(init_x, init_y, -1000));
            steps[init_x, init_y] = -1000;
            int total_nodes = 0;

            Node last_node = nodes[total_nodes];

            while (last_node.x != x || last_node.y != y)
            {
                int steps_x = 0;
                int steps_y = 0;
                int value = -1000;

                // Try to increment X
                steps_x = last_node.x + 1;
                steps_y = last_node.y;
                value = last_node.value + 1;
                if (steps_x < map_width)
                {
                    // A neighbour is queued if it is the event's own cell, accepted without
                    // test_passable, or if it is passable and not yet reached with a lower value.
                    if (steps_x == x && steps_y == y || test_passable(steps_x, steps_y) && value < steps[steps_x, steps_y])
                    {
                        nodes.push(new Node(steps_x, steps_y, value));
                        steps[steps_x, steps_y] = value;
                    }
                }
                    // Try to decrement X
                    steps_x = last_node.x - 1;
                    if (steps_x >= 0)
                    {
                        if (steps_x == x && steps_y == y || test_passable(steps_x, steps_y) && value < steps[steps_x, steps_y])
                        {
                            nodes.push(new Node(steps_x, steps_y, value));
                            steps[steps_x, steps_y] = value;
                        }
                    }
                        // Try to increment Y
                        steps_x = last_node.x;
                        steps_y = last_node.y + 1;
                        if (steps_y < map_height)
                        {
                            if (steps_x == x && steps_y == y || test_passable(steps_x, steps_y) && value < steps[steps_x, steps_y])
                            {
                                nodes.push(new Node(steps_x, steps_y, value));
                                steps[steps_x, steps_y] = value;
                            }
                        }
                        // Try to decrement Y
                        steps_y = last_node.y - 1;
                        if (steps_y >= 0)
                        {
                            if (steps_x == x && steps_y == y || test_passable(steps_x, steps_y) && value < steps[steps_x, steps_y])
                            {
                                nodes.push(new Node(steps_x, steps_y, value));
                                steps[steps_x, steps_y] = value;
                            }
                        }

                    // Pick the new node to analyze
                    total_nodes += 1;
                    if (nodes.Count > total_nodes)
                    {
                        last_node = nodes[total_nodes];
                    }
                    else // Couldn't find a way to walk
                    {
                        // Every reachable cell was expanded without meeting the event.
                        return 0;
                    }
            }

            // By reaching here the last_node is at the event's own position.
            // Now trace back toward the player along decreasing step values.
            int current_x = last_node.x;
            int current_y = last_node.y;
            int lowest_value = 0;
            int next_direction = 0;

            // Walks from the event back to the player once per step of distance, each time moving
            // to a neighbour whose value is below every one seen so far. lowest_value is not reset
            // between steps, which works because values fall by one along the path. With the
            // player at (2,0) and the event at (0,0) on an open row, (1,0) holds -999 and (2,0)
            // -1000, so the loop runs twice and records Right, Right.
            for (int r = 0; r < last_node.value + 1000; r++)
            {

                if (current_x + 1 < map_width && steps[current_x + 1, current_y] < lowest_value)
                {
                    lowest_value = steps[current_x + 1, current_y];
                    next_direction = Direction.Right;
                }
                if (current_x - 1 >= 0 && steps[current_x - 1, current_y] < lowest_value)
                {
                    lowest_value = steps[current_x - 1, current_y];
                    next_direction = Direction.Left;
                }
                if (current_y + 1 < map_height && steps[current_x, current_y + 1] < lowest_value)
                {
                    lowest_value = steps[current_x, current_y + 1];
                    next_direction = Direction.Down;
                }
                if (current_y - 1 >= 0 && steps[current_x, current_y - 1] < lowest_value)
                {
                    lowest_value = steps[current_x, current_y - 1];
                    next_direction = Direction.Up;
                }
                new_route.push(next_direction);
                switch (next_direction)
                {
                    case Direction.Down:
                        current_y++;
                        break;
                    case Direction.Left:
                        current_x--;
                        break;
                    case Direction.Right:
                        current_x++;
                        break;
                    case Direction.Up:
                        current_y--;
                        break;
                }
            }
            // Only the part that From_To(0, 3) selects is kept, and its first direction is
            // returned at once. Later calls use the rest before searching again.
            route = new_route.From_To(0, 3);
            return route.shift();
        }

        public bool obstacle
        {
            get
            {
                // An event whose character_name is exactly "!Globals.through" never counts as an
                // obstacle. Others count when priority_type is above 0.
                return !(character_name == "!Globals.through") && priority_type > 0;
            }
        }

        /// <summary>
        /// Puts the event back at the position stored in its event data, with real coordinates at
        /// 256 per tile: tile x 3 gives real_x 768.
        /// </summary>
        internal void restore_position()
        {
            this.x = @event.x;
            this.y = @event.y;
            real_x = x * 32 * 8;
            real_y = y * 32 * 8;
        }

        internal RPG.Event base_event
        {
            get { return @event; }
        }

        /// <summary>
        /// Sets trigger 5 now and, through trigger_activate, on every later setup of a page whose
        /// trigger is below 3.
        /// </summary>
        internal void trigger_activation()
        {
            trigger = 5;
            trigger_activate = true;
        }
    }
}
