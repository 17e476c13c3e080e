/*
 * Runs one enemy or object event on the scrolling shooter map: it picks which page of its event
 * data is active, follows that page's triggers, and each frame moves along a numbered motion
 * pattern and fires on a countdown. initialize stores the event, places it, and calls refresh,
 * which chooses the last page whose conditions hold and hands it to setup. setup copies the page's
 * graphic, movement settings, trigger and command list, and creates a private parallel interpreter
 * for trigger 4. update runs the base character update, rechecks the auto and touch triggers, and,
 * only when called with main set during shooter mode, runs update_shooter. update_shooter picks
 * movement by behaviour, then calls update_shoot, which counts recoil down and calls shoot to
 * spawn bullets through Globals.game_shootemap. State shared with the rest of the game goes
 * through Globals: switches, variables, self switches, the player, and the shooter map with its
 * interpreter.
 */
namespace Spyleaks_Xna
{
    using Microsoft.Xna.Framework;
    using RGSS_XNA;
    using Spyleaks_Xna;
    using System;
    using RPG;

    internal class Game_Event_Shooter : Game_Character
    {
        /// <summary>
        /// Selects the movement pattern in update_shooter and the firing pattern in shoot;
        /// initialize sets it to -1, which moves the event straight down and never fires.
        /// </summary>
        public int behaviour;

        /// <summary>
        /// Widens the touch-trigger box in check_event_trigger_touch; initialize sets it to 1.
        /// </summary>
        public int radius;

        public int damage;

        /// <summary>
        /// When true, update_shoot returns at once, so the event keeps moving but neither counts
        /// down recoil nor fires.
        /// </summary>
        public bool disabled;

        /// <summary>
        /// Per-frame change of real_x, in the same 1/256-of-a-tile units as real_x, for the
        /// behaviours that use it; a bounce reverses its sign.
        /// </summary>
        public int speed_x;

        public int speed_y;

        private int map_id;

        /// <summary>
        /// Source event data; its pages, id, name and starting x are read throughout, so it must be
        /// set before refresh or update runs.
        /// </summary>
        internal RPG.Event @event;

        /// <summary>
        /// Once set by erase, refresh returns without doing anything, so the current page stays as
        /// it is.
        /// </summary>
        private bool erased;

        /// <summary>
        /// Created only for trigger-4 pages and driven from update; for other triggers it is null
        /// and the map's shared interpreter runs the event instead.
        /// </summary>
        private Game_Interpreter_Shooter interpreter;

        private RPG.Event.Page page;

        /// <summary>
        /// Self-switch cache: indexes 0 to 3 mark whether switch A to D has been read, and indexes
        /// 4 to 7 hold its value. For example, 'B' is 66, so it uses index 1 as the flag and index
        /// 5 as the value.
        /// </summary>
        public bool[] selfSwitches = new bool[8];

        /// <summary>
        /// Trigger of the active page: 2 starts on player contact, 3 starts on its own, 4 runs the
        /// private parallel interpreter, and values below 3 lock the event when it starts.
        /// </summary>
        public int trigger;

        public EventCommand[] list;

        public bool starting;

        /// <summary>
        /// Number of update_shoot calls left before the next shot; shoot sets it after each volley.
        /// </summary>
        private int recoil;

        /// <summary>
        /// Step index inside a multi-shot burst for behaviours 5 to 10 and 17; shoot advances it
        /// and sets it back to 0 when the burst ends.
        /// </summary>
        private int counter;

        /// <summary>
        /// One key struct reused by every self-switch lookup in conditions_met, so no new key is
        /// built on each check.
        /// </summary>
        private SelfSwitchKey key = default(SelfSwitchKey);

        public Game_Event_Shooter()
        {
        }

        public Game_Event_Shooter(int map_id, RPG.Event eve)
        {
            initialize(map_id, eve);
        }

        /// <summary>
        /// Sets the event up so that refresh can pick a page at once. base.initialize has to run
        /// first so that the later fields are not overwritten by base defaults. The shooter fields
        /// are set after refresh, so any behaviour or speed values set earlier by a page's
        /// automatic start are reset here.
        /// </summary>
        public void initialize(int map_id, RPG.Event eve)
        {
            base.initialize();
            this.map_id = map_id;
            @event = eve;
            id = eve.id;
            erased = false;
            starting = false;
            // Placed as passable before any page is chosen; setup then replaces this with the
            // page's own setting.
            through = true;
            moveto(eve.x, eve.y);
            refresh();
            behaviour = -1;
            recoil = 0;
            radius = 1;
            damage = 0;
            speed_x = 0;
            speed_y = 0;
            disabled = false;
            counter = 0;
        }

        public void clear_starting()
        {
            starting = false;
        }

        public RPG.Event base_event
        {
            get
            {
                return @event;
            }
        }

        /// <summary>
        /// Marks the event as ready for the shared interpreter. A list with one command or none is
        /// ignored, so an empty page never starts. Events with trigger 0, 1 or 2 are locked first.
        /// </summary>
        public void start()
        {
            if (list == null || list.Length <= 1)
            {
                return;
            }
            starting = true;
            if (trigger < 3)
            {
                lock_();
            }
            // Only hands over to the map's interpreter when it is idle; a busy interpreter picks
            // up starting events later through the starting flag.
            if (!Globals.game_shootemap.interpreter.running)
            {
                Globals.game_shootemap.interpreter.setup_starting_event();
            }
        }

        /// <summary>
        /// erased is set before refresh so that refresh leaves the page untouched, then the map is
        /// told to drop this event.
        /// </summary>
        public void erase()
        {
            erased = true;
            refresh();
            Globals.game_shootemap.erase_event(this);
        }

        /// <summary>
        /// Tests one page's conditions in order: both switches must be on, the variable must be at
        /// least the given value, and the self switch must be on. It returns false at the first
        /// test that fails and true when none fail, so a page with no conditions always passes.
        /// </summary>
        public bool conditions_met(RPG.Event.Page page)
        {
            RPG.Event.Page.Condition condition = page.condition;
            if (condition.switch1_valid && !Globals.game_switches[condition.switch1_id])
            {
                return false;
            }
            if (condition.switch2_valid && !Globals.game_switches[condition.switch2_id])
            {
                return false;
            }
            if (condition.variable_valid && Globals.game_variables[condition.variable_id] < condition.variable_value)
            {
                return false;
            }
            // The global self-switch table is read only the first time each letter is checked;
            // after that, the cached value at index + 4 is used. For example, 'A' minus 65 is 0,
            // so the flag is at index 0 and the value at index 4.
            if (condition.self_switch_valid)
            {
                key.mapId = map_id;
                key.eventId = @event.id;
                key.character = condition.self_switch_ch;
                int switch_index = key.character - 65;
                if (!selfSwitches[switch_index])
                {
                    selfSwitches[switch_index + 4] = Globals.game_self_switches[key];
                    selfSwitches[switch_index] = true;
                }
                if (!selfSwitches[condition.self_switch_ch - 65 + 4])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the chosen page onto the character. A null page blanks the graphic, makes the
        /// event passable with trigger 0, and clears both the list and the interpreter so it can
        /// never start.
        /// </summary>
        public void setup(RPG.Event.Page new_page)
        {
            page = new_page;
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
                // Direction is reset only when the new page's direction differs from the stored
                // original, so a turn made earlier survives a page change that keeps the same
                // graphic direction.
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
                // The move route restarts from its first step whenever a page is applied.
                move_route_index = 0;
                move_route_forcing = false;
                walk_anime = page.walk_anime;
                step_anime = page.step_anime;
                direction_fix = page.direction_fix;
                through = page.through;
                priority_type = page.priority_type;
                trigger = page.trigger;
                list = page.list;
                // Any earlier private interpreter is always dropped, so a page switch stops a
                // parallel script that was running.
                interpreter = null;
                // A trigger-4 page gets its own interpreter, marked as parallel, which update then
                // runs every frame beside the shared one.
                if (trigger == 4)
                {
                    interpreter = new Game_Interpreter_Shooter();
                    interpreter.running_parallel = true;
                }
            }
            // Runs for both the null and the non-null page, so the bush depth always matches the
            // new placement.
            update_bush_depth();
        }

        /// <summary>
        /// Picks the active page by walking the pages from last to first and taking the first whose
        /// conditions hold, so the highest-numbered matching page wins. For example, if pages 1 and
        /// 2 both match, page 2 is chosen. Setup and the automatic trigger check run only when the
        /// result differs from the current page.
        /// </summary>
        public void refresh()
        {
            RPG.Event.Page new_page = null;
            if (!erased)
            {
                var pages = new GenericsPlus.RList<RPG.Event.Page>(@event.pages).reverse;
                foreach (var current in pages)
                {
                    if (conditions_met(current))
                    {
                        new_page = current;
                        break;
                    }
                }
                if (new_page != page)
                {
                    // The old page's pending start is cleared before the new page is applied, so a
                    // start flagged on the old page does not run the new page's list.
                    clear_starting();
                    setup(new_page);
                    check_event_trigger_auto();
                }
            }
        }

        /// <summary>
        /// Contact test against the player for trigger 2, built from position differences divided
        /// by 8 and compared with 0.75 of the player's width or height plus radius. For example, a
        /// horizontal gap of 160 real units gives 20; with a player width of 32, the limit is 24 +
        /// 1 = 25, so that axis counts as touching. The vertical difference is shifted by radius /
        /// 2, which is 0 when radius is 1 because of integer division.
        /// </summary>
        public void check_event_trigger_touch()
        {
            if (trigger == 2 && (Extensions.abs((real_x - Globals.game_player.real_x) / 8)) < Globals.game_player.width * 0.75f + radius && (Extensions.abs((real_y - Globals.game_player.real_y) / 8 - radius / 2)) < Globals.game_player.height * 0.75f + radius)
            {
                start();
            }
        }

        /// <summary>
        /// Trigger 3 starts at once; the touch test always follows, but it passes only for trigger
        /// 2.
        /// </summary>
        public void check_event_trigger_auto()
        {
            if (trigger == 3)
            {
                start();
            }
            check_event_trigger_touch();
        }

        /// <summary>
        /// The base update path passes false, so shooter movement and firing never run from a plain
        /// update call.
        /// </summary>
        public override void update()
        {
            update(false);
        }

        /// <summary>
        /// Per-frame step: base character update, trigger checks, then shooter movement when in
        /// shooter mode and main is true, then the private interpreter. An idle parallel
        /// interpreter is set up with the page list again before every update, so the script keeps
        /// repeating.
        /// </summary>
        public void update(bool main)
        {
            base.update();
            check_event_trigger_auto();
            if (Globals.game_temp.in_shooter)
            {
                if (main)
                {
                    update_shooter();
                }
            }
            if (interpreter != null)
            {
                if (!interpreter.running)
                {
                    interpreter.setup(list, @event.id);
                }
                interpreter.update();
            }
        }

        public string name
        {
            get
            {
                return @event.name;
            }
        }

        /// <summary>
        /// Sets self switch switch_ch (letter minus 65 gives the index, 0 to 3 for 'A' to 'D') in
        /// the local cache: the flag is marked as read, and the value becomes on when true_if_zero
        /// is 0. refresh then picks the page again, and because the flag is set, conditions_met
        /// uses this cached value. The method always returns true.
        /// </summary>
        public bool control_selfswitch(char switch_ch, int true_if_zero)
        {
            int switch_index = switch_ch - 65;
            selfSwitches[switch_index] = true;
            selfSwitches[switch_index + 4] = (true_if_zero == 0);
            refresh();
            return true;
        }

        /// <summary>
        /// Replaces the base movement step so that only the animation counter moves: walk animation
        /// adds 1.5 each frame, and step animation adds 1 only when walk animation is off. Position
        /// changes come only from update_shooter.
        /// </summary>
        public override void update_move()
        {
            if (walk_anime)
            {
                anime_count += 1.5f;
                return;
            }
            if (step_anime)
            {
                anime_count += 1f;
            }
        }

        /// <summary>
        /// Moves the event in real coordinates, 256 units to a tile, according to behaviour, then
        /// erases it once it passes the bottom limit and clamps real_x to 1728..3376 before
        /// deriving the tile x and y. The patterns in which speed_x bounces reverse it when it
        /// crosses a bound moving outward, then apply the reversed step at once. For example,
        /// real_x 3370 with speed_x 10 reaches 3380, turns to -10, and lands back on 3370.
        /// </summary>
        public void update_shooter()
        {
            switch (behaviour)
            {
            // Parks the event above the top of the map every frame, and update_shoot is not
            // called, so it never fires.
            case -2:
                real_y = -256;
                break;
            case -1:
                // Plain descent scaled by the map's game_speed; for example, a game_speed of 30
                // moves it 30 / 10 * 2 = 6 units per frame.
                real_y += Globals.game_shootemap.game_speed / 10 * 2;
                break;
            case 0:
                real_y += Globals.game_shootemap.game_speed / 10 * 3;
                // Weaves around the event's starting column: 384 real units is 1.5 tiles each way,
                // and the phase follows real_y, so the sideways motion is tied to how far it has
                // fallen.
                real_x = (int)(@event.x * 256 + (384.0 * Math.Sin(real_y / 200f)));
                break;
            case 1:
                real_y += Globals.game_shootemap.game_speed / 10 * 2;
                real_x = (int)(@event.x * 256 + (384.0 * Math.Sin(real_y / 200f)));
                break;
            case 2:
                real_y += Globals.game_shootemap.game_speed / 10 * 2;
                real_x += speed_x;
                if ((real_x > 3376 && speed_x > 0) || (real_x < 1728 && speed_x < 0))
                {
                    speed_x = -speed_x;
                    real_x += speed_x;
                }
                update_shoot();
                break;
            case 3:
                // Falls at game_speed / 20, slower than the -1 pattern, while bouncing between the
                // outer bounds 1728 and 3376.
                real_y += Globals.game_shootemap.game_speed / 20;
                real_x += speed_x;
                if ((real_x > 3376 && speed_x > 0) || (real_x < 1728 && speed_x < 0))
                {
                    speed_x = -speed_x;
                    real_x += speed_x;
                }
                update_shoot();
                break;
            case 4:
                real_y += Globals.game_shootemap.game_speed / 20;
                update_shoot();
                break;
            case 5:
                // Bounces on both axes: vertically between 160 and 720 and horizontally between
                // 1728 and 3376, using speed_y and speed_x.
                real_y += speed_y;
                if ((real_y > 720 && speed_y > 0) || (real_y < 160 && speed_y < 0))
                {
                    speed_y = -speed_y;
                    real_y += speed_y;
                }
                real_x += speed_x;
                if ((real_x > 3376 && speed_x > 0) || (real_x < 1728 && speed_x < 0))
                {
                    speed_x = -speed_x;
                    real_x += speed_x;
                }
                update_shoot();
                break;
            case 6:
                // Falls by speed_y until real_y reaches 384 and stays there, when speed_y is
                // positive, then sweeps between 1792 and 2360; cases 7 and 8 do the same over
                // other horizontal ranges.
                real_y = Extensions.Min(new int[]
                {
                    real_y + speed_y,
                    384
                });
                real_x += speed_x;
                if ((real_x > 2360 && speed_x > 0) || (real_x < 1792 && speed_x < 0))
                {
                    speed_x = -speed_x;
                    real_x += speed_x;
                }
                update_shoot();
                break;
            case 7:
                real_y = Extensions.Min(new int[]
                {
                    real_y + speed_y,
                    384
                });
                real_x += speed_x;
                if ((real_x > 3328 && speed_x > 0) || (real_x < 2760 && speed_x < 0))
                {
                    speed_x = -speed_x;
                    real_x += speed_x;
                }
                update_shoot();
                break;
            case 8:
                real_y = Extensions.Min(new int[]
                {
                    real_y + speed_y,
                    384
                });
                real_x += speed_x;
                if ((real_x > 3120 && speed_x > 0) || (real_x < 1984 && speed_x < 0))
                {
                    speed_x = -speed_x;
                    real_x += speed_x;
                }
                update_shoot();
                break;
            case 9:
                real_x += speed_x;
                real_y += speed_y;
                // Drops straight down until below 768, but only if speed is exactly (0, 12); then
                // it patrols left and right at 7 between 2112 and 3040. The first turn, and every
                // right-edge turn, also clears speed_y.
                if (real_y > 768 && speed_x == 0 && speed_y == 12)
                {
                    speed_x = -7;
                    speed_y = 0;
                }
                else if (real_x > 3040 && speed_x > 0)
                {
                    speed_x = -7;
                    speed_y = 0;
                }
                else if (real_x < 2112 && speed_x < 0)
                {
                    speed_x = 7;
                }
                update_shoot();
                break;
            case 10:
                real_x += speed_x;
                real_y += speed_y;
                // Drops at (0, 12) to below 384, then loops round a rectangle: right at 30 until x
                // 3328, down at 10 until y 1152, left at 30 until x 1824, up at 10 until y 384,
                // and so on. Each branch checks the current direction, so only one turn can happen
                // per frame.
                if (real_y > 384 && speed_x == 0 && speed_y == 12)
                {
                    speed_x = 30;
                    speed_y = 0;
                }
                else if (real_x > 3328 && speed_x > 0 && speed_y == 0)
                {
                    speed_x = 0;
                    speed_y = 10;
                }
                else if (real_y > 1152 && speed_x == 0 && speed_y > 0)
                {
                    speed_x = -30;
                    speed_y = 0;
                }
                else if (real_x < 1824 && speed_x < 0 && speed_y == 0)
                {
                    speed_x = 0;
                    speed_y = -10;
                }
                else if (real_y < 384 && speed_x == 0 && speed_y < 0)
                {
                    speed_x = 30;
                    speed_y = 0;
                }
                update_shoot();
                break;
            case 11:
                real_x += speed_x;
                real_y += speed_y;
                // Same drop-then-patrol as case 9, but it turns right at 7 once below 784 and
                // patrols 1792 to 3328; cases 12 to 16 differ only in drop depth (896, 1024, 1152,
                // 1280, 1360), and case 17 uses depth 384 and speed 13.
                if (real_y > 784 && speed_x == 0 && speed_y == 12)
                {
                    speed_x = 7;
                    speed_y = 0;
                }
                else if (real_x > 3328 && speed_x > 0)
                {
                    speed_x = -7;
                    speed_y = 0;
                }
                else if (real_x < 1792 && speed_x < 0)
                {
                    speed_x = 7;
                }
                update_shoot();
                break;
            case 12:
                real_x += speed_x;
                real_y += speed_y;
                if (real_y > 896 && speed_x == 0 && speed_y == 12)
                {
                    speed_x = 7;
                    speed_y = 0;
                }
                else if (real_x > 3328 && speed_x > 0)
                {
                    speed_x = -7;
                    speed_y = 0;
                }
                else if (real_x < 1792 && speed_x < 0)
                {
                    speed_x = 7;
                }
                update_shoot();
                break;
            case 13:
                real_x += speed_x;
                real_y += speed_y;
                if (real_y > 1024 && speed_x == 0 && speed_y == 12)
                {
                    speed_x = 7;
                    speed_y = 0;
                }
                else if (real_x > 3328 && speed_x > 0)
                {
                    speed_x = -7;
                    speed_y = 0;
                }
                else if (real_x < 1792 && speed_x < 0)
                {
                    speed_x = 7;
                }
                update_shoot();
                break;
            case 14:
                real_x += speed_x;
                real_y += speed_y;
                if (real_y > 1152 && speed_x == 0 && speed_y == 12)
                {
                    speed_x = 7;
                    speed_y = 0;
                }
                else if (real_x > 3328 && speed_x > 0)
                {
                    speed_x = -7;
                    speed_y = 0;
                }
                else if (real_x < 1792 && speed_x < 0)
                {
                    speed_x = 7;
                }
                update_shoot();
                break;
            case 15:
                real_x += speed_x;
                real_y += speed_y;
                if (real_y > 1280 && speed_x == 0 && speed_y == 12)
                {
                    speed_x = 7;
                    speed_y = 0;
                }
                else if (real_x > 3328 && speed_x > 0)
                {
                    speed_x = -7;
                    speed_y = 0;
                }
                else if (real_x < 1792 && speed_x < 0)
                {
                    speed_x = 7;
                }
                update_shoot();
                break;
            case 16:
                real_x += speed_x;
                real_y += speed_y;
                if (real_y > 1360 && speed_x == 0 && speed_y == 12)
                {
                    speed_x = 7;
                    speed_y = 0;
                }
                else if (real_x > 3328 && speed_x > 0)
                {
                    speed_x = -7;
                    speed_y = 0;
                }
                else if (real_x < 1792 && speed_x < 0)
                {
                    speed_x = 7;
                }
                update_shoot();
                break;
            case 17:
                real_x += speed_x;
                real_y += speed_y;
                if (real_y > 384 && speed_x == 0 && speed_y == 12)
                {
                    speed_x = 13;
                    speed_y = 0;
                }
                else if (real_x > 3328 && speed_x > 0)
                {
                    speed_x = -13;
                    speed_y = 0;
                }
                else if (real_x < 1792 && speed_x < 0)
                {
                    speed_x = 13;
                }
                update_shoot();
                break;
            default:
                // Unlisted behaviours, including -1, fall like case -1 and never call
                // update_shoot.
                real_y += Globals.game_shootemap.game_speed / 10 * 2;
                break;
            }
            // Past 3328, which is 13 tiles, the event is removed from the map; the clamp and tile
            // update below still run this frame.
            if (real_y > 3328)
            {
                erase();
            }
            real_x = Math.Min(3376, Math.Max(1728, real_x));
            // Tile coordinates are always derived from the real coordinates here, so code that
            // moves an event must change real_x and real_y.
            y = real_y / 256;
            x = real_x / 256;
        }

        /// <summary>
        /// Recoil countdown: each call lowers recoil by one, and once it is 0 or less, the call
        /// fires instead of lowering it. For example, recoil 40 fires on the 41st call.
        /// </summary>
        public void update_shoot()
        {
            if (disabled)
            {
                return;
            }
            if (recoil <= 0)
            {
                shoot();
                return;
            }
            recoil--;
        }

        /// <summary>
        /// Spawns one volley for the current behaviour and sets the recoil until the next one.
        /// Burst patterns step through counter and end with a long recoil. Bullets are positioned
        /// from real_x and real_y with fixed offsets, and two more integers are passed to
        /// add_enemy_bullet per bullet.
        /// </summary>
        public void shoot()
        {
            switch (behaviour)
            {
            // Does not fire: it flips the horizontal direction every 151 update_shoot calls
            // instead.
            case 2:
                invert_speed_x();
                recoil = 150;
                break;
            case 3:
                Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 192, 0, 4);
                RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                recoil = 40;
                break;
            case 4:
            {
                // Fires a ring: the step is 2π / 8, and the starting angle is moved by a fraction,
                // (clock / 40 % 6) / 6, of one step, so the ring's orientation shifts as the map
                // clock advances. The loop decrements the angle before each bullet and runs
                // directions - 1 times, so seven bullets appear, each placed 24 * 8 = 192 units
                // out from the event along its angle.
                int directions = 8;
                double step_angle = 6.2831853071795862 / directions;
                double angle = step_angle * ((Globals.game_shootemap.clock / 40 % 6) / 6.0);
                for (int i = 0; i < directions - 1; i++)
                {
                    angle -= step_angle;
                    double cos = Math.Cos(angle);
                    double sin = Math.Sin(angle);
                    Globals.game_shootemap.add_enemy_bullet(real_x + (int)(cos * 24.0 * 8.0), real_y + (int)(sin * 24.0 * 8.0), (int)(cos * 4.0), (int)(sin * 4.0));
                }
                recoil = 40;
                RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                break;
            }
            case 5:
                Globals.game_shootemap.add_enemy_bullet(real_x + 48, real_y + 192, 0, 6);
                Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 192, 0, 6);
                Globals.game_shootemap.add_enemy_bullet(real_x - 48, real_y + 192, 0, 6);
                // Burst of five volleys of three bullets: counters 0 to 3 wait 3 calls, and at
                // counter 4 the wait is 90 and the counter resets. That makes four calls between
                // volleys and a 91-call pause.
                if (counter == 4)
                {
                    recoil = 90;
                    counter = 0;
                }
                else
                {
                    recoil = 3;
                    counter++;
                }
                RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                break;
            case 6:
                Globals.game_shootemap.add_enemy_bullet(real_x + 96, real_y + 192, 0, 3);
                Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 192, 0, 3);
                Globals.game_shootemap.add_enemy_bullet(real_x - 96, real_y + 192, 0, 3);
                // Four volleys 12 calls apart, then a 111-call pause; case 7 is the same with
                // waits of 13 and 130.
                if (counter == 3)
                {
                    recoil = 110;
                    counter = 0;
                }
                else
                {
                    recoil = 11;
                    counter++;
                }
                RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                break;
            case 7:
                Globals.game_shootemap.add_enemy_bullet(real_x + 96, real_y + 192, 0, 3);
                Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 192, 0, 3);
                Globals.game_shootemap.add_enemy_bullet(real_x - 96, real_y + 192, 0, 3);
                if (counter == 3)
                {
                    recoil = 130;
                    counter = 0;
                }
                else
                {
                    recoil = 13;
                    counter++;
                }
                RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                break;
            case 8:
                // Eighteen pairs of bullets 6 calls apart, where the third argument steps 2, 2, 1,
                // 1, 0, 0, -1, -1, -2, -2 and then back up to 2. At counter 18 nothing fires, and
                // the 150 wait starts the next sweep from counter 0.
                if (counter == 0 || counter == 1 || counter == 16 || counter == 17)
                {
                    Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 144, 2, 2);
                    Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 144, 2, 3);
                    RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                    recoil = 5;
                    counter++;
                }
                else
                {
                    if (counter == 2 || counter == 3 || counter == 14 || counter == 15)
                    {
                        Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 144, 1, 2);
                        Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 144, 1, 3);
                        RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                        recoil = 5;
                        counter++;
                    }
                    else
                    {
                        if (counter == 4 || counter == 5 || counter == 12 || counter == 13)
                        {
                            Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 144, 0, 2);
                            Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 144, 0, 3);
                            RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                            recoil = 5;
                            counter++;
                        }
                        else
                        {
                            if (counter == 6 || counter == 7 || counter == 10 || counter == 11)
                            {
                                Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 144, -1, 2);
                                Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 144, -1, 3);
                                RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                                recoil = 5;
                                counter++;
                            }
                            else
                            {
                                if (counter == 8 || counter == 9)
                                {
                                    Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 144, -2, 2);
                                    Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 144, -2, 3);
                                    RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                                    recoil = 5;
                                    counter++;
                                }
                                else
                                {
                                    if (counter == 18)
                                    {
                                        recoil = 150;
                                        counter = 0;
                                    }
                                }
                            }
                        }
                    }
                }
                break;
            case 9:
                // Sixteen single shots 11 calls apart, where the third argument runs 2, 1, 0, -1,
                // -2, -1, 0, 1 twice. Counter 16 fires nothing, waits 120, and resets.
                if (counter == 0 || counter == 8)
                {
                    Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 144, 2, 2);
                    RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                    recoil = 10;
                    counter++;
                }
                else
                {
                    if (counter == 1 || counter == 7 || counter == 9 || counter == 15)
                    {
                        Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 144, 1, 2);
                        RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                        recoil = 10;
                        counter++;
                    }
                    else
                    {
                        if (counter == 2 || counter == 6 || counter == 10 || counter == 14)
                        {
                            Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 144, 0, 2);
                            RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                            recoil = 10;
                            counter++;
                        }
                        else
                        {
                            if (counter == 3 || counter == 5 || counter == 11 || counter == 13)
                            {
                                Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 144, -1, 2);
                                RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                                recoil = 10;
                                counter++;
                            }
                            else
                            {
                                if (counter == 4 || counter == 12)
                                {
                                    Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 144, -2, 2);
                                    RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                                    recoil = 10;
                                    counter++;
                                }
                                else
                                {
                                    if (counter == 16)
                                    {
                                        recoil = 120;
                                        counter = 0;
                                    }
                                }
                            }
                        }
                    }
                }
                break;
            case 10:
                Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 192, 0, 4);
                RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                // Five shots 4 calls apart, then a 136-call pause before counter 0 comes round
                // again.
                if (counter == 4)
                {
                    recoil = 135;
                    counter = 0;
                }
                else
                {
                    recoil = 3;
                    counter++;
                }
                break;
            case 12:
            case 13:
            case 15:
                // Single shot from the event's own position with no offset; these patrol
                // behaviours fire every 168 calls, and cases 11, 14 and 16 below fire every 194.
                Globals.game_shootemap.add_enemy_bullet(real_x, real_y, 0, 3);
                RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                recoil = 167;
                break;
            case 11:
            case 14:
            case 16:
                Globals.game_shootemap.add_enemy_bullet(real_x, real_y, 0, 3);
                RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                recoil = 193;
                break;
            case 17:
                // Counters 0 to 4 fire twin shots every 2 calls, and counter 5 fires a sixth pair
                // and waits 150. Counters 6 to 11 then fire pairs with mirrored third arguments
                // ±1, ±2 and ±3, 4 calls apart. Counter 12 fires nothing, waits 210, and resets.
                if (counter == 0 || counter == 1 || counter == 2 || counter == 3 || counter == 4)
                {
                    Globals.game_shootemap.add_enemy_bullet(real_x + 80, real_y + 192, 0, 8);
                    Globals.game_shootemap.add_enemy_bullet(real_x - 80, real_y + 192, 0, 8);
                    RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                    recoil = 1;
                    counter++;
                }
                else
                {
                    if (counter == 5)
                    {
                        Globals.game_shootemap.add_enemy_bullet(real_x + 80, real_y + 192, 0, 8);
                        Globals.game_shootemap.add_enemy_bullet(real_x - 80, real_y + 192, 0, 8);
                        RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                        recoil = 150;
                        counter++;
                    }
                    else
                    {
                        if (counter == 6 || counter == 7)
                        {
                            Globals.game_shootemap.add_enemy_bullet(real_x + 80, real_y + 192, 1, 4);
                            Globals.game_shootemap.add_enemy_bullet(real_x - 80, real_y + 192, -1, 4);
                            RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                            recoil = 3;
                            counter++;
                        }
                        else
                        {
                            if (counter == 8 || counter == 9)
                            {
                                Globals.game_shootemap.add_enemy_bullet(real_x + 80, real_y + 192, 2, 4);
                                Globals.game_shootemap.add_enemy_bullet(real_x - 80, real_y + 192, -2, 4);
                                RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                                recoil = 3;
                                counter++;
                            }
                            else
                            {
                                if (counter == 10 || counter == 11)
                                {
                                    Globals.game_shootemap.add_enemy_bullet(real_x + 80, real_y + 192, 3, 4);
                                    Globals.game_shootemap.add_enemy_bullet(real_x - 80, real_y + 192, -3, 4);
                                    RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                                    recoil = 3;
                                    counter++;
                                }
                                else
                                {
                                    if (counter == 12)
                                    {
                                        recoil = 210;
                                        counter = 0;
                                    }
                                }
                            }
                        }
                    }
                }
                break;
            // Behaviours 0 and 1 set no recoil and fire nothing.
            case 0:
            case 1:
                break;
            default:
                // Any other behaviour fires one shot, then waits 60, so it fires every 61 calls.
                Globals.game_shootemap.add_enemy_bullet(real_x, real_y + 192, 0, 4);
                RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Enemy", 80, 0);
                recoil = 60;
                break;
            }
        }

        /// <summary>
        /// Spawns new_count copies of event new_event in a row at the current height, 384 real
        /// units (1.5 tiles) apart. For example, real_x 2560 with a count of 3 gives 1984, 2368 and
        /// 2752. A count of zero or less spawns nothing.
        /// </summary>
        public void split(int new_event, int new_count)
        {
            int half_spacing = 192;
            int start_x = real_x - new_count * half_spacing;
            for (int i = 0; i < new_count; i++)
            {
                int x = start_x + 2 * half_spacing * i;
                int y = real_y;
                Globals.game_shootemap.spawn_event(new_event, x, y);
            }
        }

        /// <summary>
        /// Moves the event onto the player's column, delta_y * 8 real units above the player; the
        /// offset is truncated to an integer.
        /// </summary>
        public void align_to_player(float delta_y)
        {
            real_x = Globals.game_player.real_x;
            real_y = Globals.game_player.real_y - (int)(delta_y * 8f);
        }

        public void align_laser_part_top()
        {
            // The top piece sits 24 beyond the laser's current length.
            x = Globals.game_player.laser_length + 24;
            align_to_player(x);
        }

        public void align_laser_part_center()
        {
            // The middle piece sits halfway along the laser and is stretched vertically by
            // laser_length / 32. For example, a length of 64 gives an offset of 56 and a zoom of
            // 2.
            align_to_player(24f + Globals.game_player.laser_length / 2f);
            zoom_y = Globals.game_player.laser_length / 32;
        }

        public void align_laser_part_bottom()
        {
            align_to_player(24f);
        }

        public void disable()
        {
            disabled = true;
        }

        /// <summary>
        /// True whenever the horizontal speed is 0, including behaviours that are only moving
        /// vertically.
        /// </summary>
        public bool halted()
        {
            return speed_x == 0;
        }

        public void set_speed_x(int val)
        {
            speed_x = val;
        }

        public void set_speed_y(int val)
        {
            speed_y = val;
        }

        public void randomize_speed_x(int val)
        {
            // Next(2) returns 0 or 1, which maps to -1 or +1, so the speed keeps its size val and
            // takes a random direction.
            speed_x = (Extensions.rand.Next(2) * 2 - 1) * val;
        }

        public void invert_speed_x()
        {
            speed_x *= -1;
        }

        /// <summary>
        /// Spawns the given event at this event's real_x, with real_y 0.
        /// </summary>
        public void spawn_event(int id)
        {
            Globals.game_shootemap.spawn_event(id, real_x, 0);
        }
    }
}
