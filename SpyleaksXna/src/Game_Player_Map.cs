/*
 * Handles the player on the normal map, plus parts shared with the shooter: setup, map transfers,
 * camera centring and scrolling, four-way walking with crate pushing and pulling, spawning shot
 * events, and starting map events. Each frame, update saves the previous position, applies input
 * and firing, lets the base character advance, then scrolls by the distance moved. Once the player
 * stands still, it checks for touch or action events. reserve_transfer only stores a destination,
 * which perform_transfer applies later. While crate_event is set, input drives the crate instead
 * of free walking.
 */
using System;
using RGSS_XNA;

namespace Spyleaks_Xna
{
    partial class Game_Player
    {

        public Game_Player()
        {
            initialize();
        }

        public override void initialize()
        {
            base.initialize();
            transferring = false;
            new_map_id = 0;
            new_x = 0;
            new_y = 0;
            new_direction = 0;
            is_player = true;
            // The shooter starts with a 12-frame wait before the first shot, and anime_speed 1 is
            // the slow animation rate.
            recoil = 12;
            anime_speed = 1;
            width = 16;
            height = 32;
            laser_length = 0;
            // The three sound effects are built once here and replayed by firing and crate
            // handling.
            shoot_se = new RPG.SE("GUN_SHOOT_01", 80);
            crate_pull = new RPG.SE("CRATE_PULL", 80);
            crate_push = new RPG.SE("CRATE_PUSH", 80);
        }

        /// <summary>
        /// This only records the destination; nothing moves until perform_transfer runs.
        /// </summary>
        public void reserve_transfer(int map_id, int x, int y, int direction)
        {
            transferring = true;
            new_map_id = map_id;
            new_x = x;
            new_y = y;
            new_direction = direction;
        }

        private bool transferring;
        private int new_map_id;
        private int new_x;
        private int new_y;
        private int new_direction;

        public bool transfer { get { return transferring; } }

        public void perform_transfer()
        {

            // The transfer is deferred while another scene is pending, so the stored request stays
            // for a later call.
            if (Globals.game_temp.next_scene != null)
                return;

            if (!transferring)
                return;

            // The flag is cleared before loading, so one reservation moves the player once.
            transferring = false;

            set_direction(new_direction);

            // In shooter mode the destination loads into the shooter map instead of the normal
            // map. In both modes the map is set up again only when its id differs, so a transfer
            // within the same map keeps its state.
            if(Globals.game_temp.in_shooter) {
                if (Globals.game_shootemap.map_id != new_map_id)
                {
                    Globals.game_shootemap.setup(new_map_id);
                }
            }
            else
            {
                if (Globals.game_map.map_id != new_map_id)
                {
                    Globals.game_map.setup(new_map_id);
                }
            }
            // moveto also recentres the camera on the normal map.
            moveto(new_x, new_y);
        }

        public override bool map_passable(int x, int y)
        {
            return Globals.game_map.passable(x, y);
        }

        /// <summary>
        /// Public wrapper around the inherited passability test for a tile.
        /// </summary>
        public bool can_walk(int x, int y)
        {
            return passable(x, y);
        }

        /// <summary>
        /// Holding MOVE_THROUGH makes debug_through report true for as long as it is held.
        /// </summary>
        public override bool debug_through
        {
            get { return Input.press(Command.MOVE_THROUGH); }
        }

        public void center(int x, int y)
        {
            // The camera target is the tile's real coordinate less the centre offset, clamped to
            // between 0 and (map size - screen tiles) * 256 unless that axis loops. On a
            // 40-tile-wide map with an x_res of 640, max_x is (40 - 20) * 256 = 5120. Tile 5 gives
            // 1280 - 2432, which is below 0 and clamps to 0.
            int new_x = x * 256 - CENTER_X;
            int max_x;
            if (!Globals.game_map.loop_horizontal)
            {
                max_x = (Globals.game_map.width - TILES_X) * 256;
                new_x = Math.Max(0, Math.Min(new_x, max_x));
            }
            int new_y = y * 256 - CENTER_Y;
            if (!Globals.game_map.loop_vertical)
            {
                int max_y = (Globals.game_map.height - TILES_Y) * 256;
                new_y = Math.Max(0, Math.Min(new_y, max_y));
            }
            Globals.game_map.set_display_pos(new_x, new_y);
            // Stopping any running scroll keeps it from moving the view away from the position
            // just set.
            Globals.game_map.stop_scroll();
        }

        public override void moveto(int x, int y)
        {
            base.moveto(x, y);
            center(x, y);
        }

        public void refresh()
        {
            // An empty party gives an empty graphic name and index 0.
            if (Globals.game_party.members.Count == 0)
            {
                character_name = "";
                character_index = 0;
                return;
            }
            // The player takes its graphic from the first party member.
            Game_Actor actor = Globals.game_party.members[0] as Game_Actor;
            character_name = actor.character_name;
            character_index = actor.character_index;
        }

        public bool check_event_trigger_here(int[] triggers)
        {

            // No event starts while an event script is already running.
            if (Globals.game_map.interpreter.running)
                return false;

            bool result = false;
            foreach (Game_Event event_ in Globals.game_map.events_xy(x, y))
            {
                // Only events on the player's own tile whose priority_type is not 1 are checked.
                // The result is true only if one actually entered the starting state.
                if (triggers.Contains(event_.trigger) && event_.priority_type != 1)
                {
                    event_.start();
                    if (event_.starting)
                        result = true;
                }
            }
            return result;
        }

        public bool check_event_trigger_there(int[] triggers)
        {
            if (Globals.game_map.interpreter.running)
                return false;

            bool result = false;

            // This checks the tile in front of the current facing, where only priority_type 1
            // events count. Any matching event makes the result true.
            int front_x = Globals.game_map.x_with_direction(x, direction);
            int front_y = Globals.game_map.y_with_direction(y, direction);

            foreach (Game_Event event_ in Globals.game_map.events_xy(front_x, front_y))
            {
                if (triggers.Contains(event_.trigger) && event_.priority_type == 1)
                {
                    event_.start();
                    result = true;
                }
            }
            return result;
        }

        public override void check_event_trigger_touch(int x, int y)
        {
            if (Globals.game_map.interpreter.running)
                return;
            foreach (Game_Event event_ in Globals.game_map.events_xy(x, y))
            {
                // Touch triggers 1 and 2 start priority_type 1 events on the given tile, and no
                // result is returned.
                if (new int[] { 1, 2 }.Contains(event_.trigger) && event_.priority_type == 1)
                {
                    event_.start();
                }
            }
            return;
        }

        /// <summary>
        /// The crate the player holds. While it is set, move_by_input pushes or pulls it instead of
        /// walking, and it is cleared once CONFIRM is released.
        /// </summary>
        public Game_Event crate_event;

        public void move_by_input()
        {
            if (!movable)
                return;


            // Walking is also frozen while an event script runs, in addition to the checks in
            // movable.
            if (Globals.game_map.interpreter.running)
                return;

            if (crate_event != null)
            {

                if (Input.press(Command.CONFIRM) && !moving)
                {

                    // Holding CONFIRM grips the crate. Facing is locked so the player keeps
                    // looking at it while stepping back, and the sheet switches to index 1.
                    int d = Input.dir4;
                    direction_fix = true;
                    character_index = 1;

                    switch (d)
                    {
                        case 2:
                            // Pushing, with input matching the facing: the crate moves first and
                            // gets one movement step so it is already leaving the tile ahead, and
                            // its sound plays only if its move succeeded. The player follows.
                            if (direction == d)
                            {
                                crate_event.move_down();
                                crate_event.update_move();

                                if (!crate_event.move_failed) {
                                    crate_push.play();
                                }

                                move_down();
                                return;
                            }
                            else if (direction == 8)
                            {
                                // Pulling, with input opposite the facing: the player steps back
                                // first and gets one movement step, and the sound plays only if
                                // that step worked. The crate then follows with two movement
                                // steps.
                                move_down();
                                update_move();

                                if (!move_failed)
                                {
                                    crate_pull.play();
                                }

                                crate_event.move_down();
                                crate_event.update_move();
                                crate_event.update_move();
                                return;
                            }

                            // Sideways input matches neither case, so neither moves while the grip
                            // is held.
                            break;
                        case 4:
                            if (direction == d)
                            {
                                crate_event.move_left();
                                crate_event.update_move();
                                if (!crate_event.move_failed) {
                                    crate_push.play();
                                }
                                move_left();
                                return;
                            }
                            else if (direction == 6)
                            {
                                move_left();
                                update_move();
                                if (!move_failed)
                                {
                                    crate_pull.play();
                                }

                                crate_event.move_left();
                                crate_event.update_move();
                                crate_event.update_move();
                                return;
                            }

                            break;
                        case 6:
                            if (direction == d)
                            {
                                crate_event.move_right();
                                crate_event.update_move();
                                if (!crate_event.move_failed) {
                                    crate_push.play();
                                }

                                move_right();
                                return;
                            }
                            else if (direction == 4)
                            {
                                move_right();
                                update_move();

                                if (!move_failed)
                                {
                                    crate_pull.play();
                                }

                                crate_event.move_right();
                                crate_event.update_move();
                                crate_event.update_move();
                                return;
                            }

                            break;
                        case 8:
                            if (direction == d)
                            {
                                crate_event.move_up();
                                crate_event.update_move();

                                if (!crate_event.move_failed)
                                {
                                    crate_push.play();
                                }

                                move_up();



                                return;
                            }
                            else if (direction == 2)
                            {
                                move_up();
                                update_move();

                                if (!move_failed)
                                {
                                    crate_pull.play();
                                }

                                crate_event.move_up();
                                crate_event.update_move();
                                crate_event.update_move();

                                return;
                            }

                            break;
                    }
                    return;
                }
                else
                {
                    // Releasing CONFIRM drops the crate and unlocks facing. The sheet becomes
                    // index 4 while game variables 41 and 42 sum above zero, otherwise 0. Nothing
                    // moves this frame.
                    crate_event = null;
                    direction_fix = false;
                    if (Globals.game_variables[41] + Globals.game_variables[42] > 0)
                    {

                        character_index = 4;
                    }
                    else
                    {
                        character_index = 0;
                    }
                    return;
                }

            }

            direction_fix = false;

            if (Globals.game_variables[41] + Globals.game_variables[42] > 0)
            {
                character_index = 4;
            }
            else
            {
                character_index = 0;
            }




            // Holding DASH only turns the player in place without stepping.
            if (Input.press(Command.DASH))
            {
                int d = Input.dir4;

                switch (d)
                {
                    case 2:
                        turn_down();
                        break;
                    case 4:
                        turn_left();
                        break;
                    case 6:
                        turn_right();
                        break;
                    case 8:
                        turn_up();
                        break;
                }
                return;
            }


            // Otherwise the player walks one tile in the four-way direction; any other value does
            // nothing.
            switch (Input.dir4)
            {
                case 2:
                    move_down();
                    break;
                case 4:
                    move_left();
                    break;
                case 6:
                    move_right();
                    break;
                case 8:
                    move_up();
                    break;
            }
        }

        /// <summary>
        /// Blocks input mid-step, during a forced move route, and while a message window is open.
        /// </summary>
        public bool movable
        {
            get
            {
                if (this.moving)
                    return false;
                if (this.move_route_forcing)
                    return false;
                if (Globals.game_message.visible)
                    return false;
                return true;
            }
        }

        public override void update()
        {
            // The previous position and moving state are saved before anything moves, because
            // update_scroll and update_nonmoving compare against them.
            int last_real_x = real_x;
            int last_real_y = real_y;
            bool last_moving = moving;
            move_by_input();
            update_shooting();
            // Scrolling and event checks run after the base update so they see its result.
            base.update();
            update_scroll(last_real_x, last_real_y);
            update_nonmoving(last_moving);

        }

        public void update_shooting()
        {
            // Sheet index 4 falls back to 0 once both counts in game variables 41 and 42 are zero.
            if (character_index == 4 && Globals.game_variables[41]+Globals.game_variables[42] == 0)
            {
                character_index = 0;
            }

            // Each ACTION press spends one from variable 41 first and spawns event 64, then from
            // variable 42 and spawns event 65. With both at zero only the buzzer plays.
            if (Input.trigger(Command.ACTION))
            {
                if (Globals.game_variables[41] > 0)
                {
                    Globals.game_variables[41] -= 1;
                    shoot_event(64);
                }
                else if (Globals.game_variables[42] > 0)
                {
                    Globals.game_variables[42] -= 1;
                    shoot_event(65);
                }
                else
                {
                    Sound.play_buzzer();
                }
            }
        }

        public void shoot_event(int new_id)
        {
            shoot_se.play();
            // The spawned event starts on the player's tile, facing the same way as the player.
            Game_Event event_ = Globals.game_map.spawn_event(new_id, x, y);
            event_.set_direction(direction);
        }

        public void update_scroll(int last_real_x, int last_real_y)
        {
            // Old and new real positions are converted to screen-relative values. The map scrolls
            // by exactly the distance moved, and only when moving in that direction beyond the
            // centre line. With a y_res of 480, CENTER_Y is (240 - 16) * 8 = 1792, so moving down
            // from 1800 to 1832 scrolls down 32.
            int x1 = Globals.game_map.adjust_x(last_real_x);
            int y1 = Globals.game_map.adjust_y(last_real_y);
            int x2 = Globals.game_map.adjust_x(real_x);
            int y2 = Globals.game_map.adjust_y(real_y);
            if (y2 > y1 && y2 > CENTER_Y)
            {
                Globals.game_map.scroll_down(y2 - y1);
            }
            if (x2 < x1 && x2 < CENTER_X)
            {
                Globals.game_map.scroll_left(x1 - x2);
            }
            if (x2 > x1 && x2 > CENTER_X)
            {
                Globals.game_map.scroll_right(x2 - x1);
            }
            if (y2 < y1 && y2 < CENTER_Y)
            {
                Globals.game_map.scroll_up(y1 - y2);
            }
        }

        public void update_nonmoving(bool last_moving)
        {
            // Event checks wait until no event script runs and the player has stopped.
            if (Globals.game_map.interpreter.running)
                return;
            if (moving)
                return;
            // On the frame a step ends, a touch event under the player takes priority and skips
            // the action check.
            if (last_moving && check_touch_event())
                return;
            // Action events are checked while CONFIRM is held, not only when it is first pressed,
            // unless a message is showing.
            if (!Globals.game_message.visible && Input.press(Command.CONFIRM))
            {
                check_action_event();
            }
        }

        public bool check_touch_event()
        {
            // Touch triggers 1 and 2 on the player's own tile.
            return check_event_trigger_here(new int[2]
                {
                    1,
                    2
                });
        }

        public bool check_action_event()
        {
            // Action trigger 0 under the player is tried first and wins if it starts.
            if (
                check_event_trigger_here(new int[1] 
                    { 
                        0 
                    }))
            return true;


            // Trigger 5 events in front start only on the frame CONFIRM is first pressed. While it
            // is merely held, only triggers 0, 1 and 2 are checked.
            if (Input.trigger(Command.CONFIRM))
            {
                return check_event_trigger_there(new int[4]
                    {

                        0,
                        1,
                        2,
                        5

                    });
            }
            else
            {
                return check_event_trigger_there(new int[3]
                    {

                        0,
                        1,
                        2
                    });
            }
        }

        /// <summary>
        /// Moves one tile forward ignoring passability. through is set back to false afterwards,
        /// whatever it was before.
        /// </summary>
        public void force_move_forward()
        {
            this.through = true;
            move_forward();
            this.through = false;
        }
    }
}
