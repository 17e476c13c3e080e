/*
 * Turns keyboard, gamepad button and thumbstick state into game commands, using a table that binds
 * each Command to a mixed list of Keys, Buttons and Sticks values. Once per frame, update(true)
 * moves the current snapshots into the old fields, reads the keyboard and the active gamepad,
 * classifies both thumbsticks into directions and advances the auto-repeat counters. Queries made
 * after that compare current state with old state. press reports any binding held now, trigger
 * reports any binding that went down this frame, and repeat limits a held command to one true
 * result per repeat_timer frames. dir4 and dir8 fold the four direction commands into numpad-style
 * numbers.
 */
using System;
using System.Collections.Generic;
using Microsoft;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GenericsPlus;

namespace RGSS_XNA
{
    /// <summary>
    /// All state is static, so every caller shares the same snapshots and repeat counters, and
    /// queries only describe the current frame after update(true) has run for it.
    /// </summary>
    public static class Input
    {
        /// <summary>
        /// Action ids of the launcher's key table: each is the code of the command it binds. Its
        /// "Confirm/Use" (B) binds Command.C and its "Cancel" (C) binds Command.B, as the menus
        /// and messages confirm with C and cancel with B.
        /// </summary>
        public const int DOWN = (int)Command.DOWN, LEFT = (int)Command.LEFT, RIGHT = (int)Command.RIGHT, UP = (int)Command.UP,
            A = (int)Command.A, B = (int)Command.C, C = (int)Command.B, X = (int)Command.X, START = (int)Command.START;

        /// <summary>
        /// A thumbstick's classified position: one of four directions when pushed past
        /// StickSensibility, Resting below it, or Inactive when the reading's X is NaN; the larger
        /// axis decides, so a stick is never in two directions at once.
        /// </summary>
        private enum StickState
        {
            Inactive,
            Resting,
            Up,
            Down,
            Left,
            Right
        }

        /// <summary>
        /// A physical input can appear under several commands (Space under JUMP and DASH, LeftShift
        /// under USE and SHIFT, Buttons.A under JUMP and ACTION), so one press can satisfy all of
        /// them. press and trigger ignore entries of any other type, and EMPTY has no bindings, so
        /// it is never pressed.
        /// </summary>
        private static RDictionary<Command, RList<object>> input_mapping = new RDictionary<Command, RList<object>>()
        {
            { Command.DOWN, new RList<object> { Keys.Down, Sticks.LeftStickDown, Buttons.DPadDown } },
            { Command.LEFT, new RList<object> { Keys.Left, Sticks.LeftStickLeft, Buttons.DPadLeft } },
            { Command.RIGHT, new RList<object> { Keys.Right, Sticks.LeftStickRight, Buttons.DPadRight } },
            { Command.UP, new RList<object> { Keys.Up, Sticks.LeftStickUp, Buttons.DPadUp } },
            { Command.USE, new RList<object> { Keys.LeftShift, Buttons.X } },
            { Command.EXIT, new RList<object> { Keys.X, Keys.Escape, Keys.NumPad0, Buttons.B } },
            { Command.JUMP, new RList<object> { Keys.Z, Keys.Space, Keys.Enter, Buttons.A } },
            { Command.ATTACK, new RList<object> { Keys.A, Buttons.X } },
            { Command.SHOOT, new RList<object> { Keys.S, Buttons.Y } },
            { Command.ACTION, new RList<object> { Keys.D, Buttons.A } },
            { Command.L, new RList<object> { Keys.Q, Keys.PageUp, Buttons.LeftShoulder } },
            { Command.R, new RList<object> { Keys.W, Keys.PageDown, Buttons.RightShoulder } },
            { Command.SHIFT, new RList<object> { Keys.LeftShift, Buttons.RightTrigger } },
            { Command.CTRL, new RList<object> { Keys.LeftControl, Buttons.LeftTrigger } },
            { Command.ALT, new RList<object> { Keys.LeftAlt, Buttons.RightStick } },
            { Command.F5, new RList<object> { Keys.F5 } },
            { Command.F6, new RList<object> { Keys.F6 } },
            { Command.F7, new RList<object> { Keys.F7 } },
            { Command.F8, new RList<object> { Keys.F8 } },
            { Command.F9, new RList<object> { Keys.F9 } },
            { Command.DASH, new RList<object> { Keys.Space, Buttons.RightTrigger } },
            { Command.PAGE_UP, new RList<object> { Keys.Add, Sticks.RightStickUp } },
            { Command.PAGE_DOWN, new RList<object> { Keys.Subtract, Sticks.RightStickDown } },
            { Command.EMPTY, new RList<object>() }
        };

        /// <summary>
        /// Index of the gamepad read each frame, cast to PlayerIndex; it starts at the first pad.
        /// </summary>
        private static int activePlayerIndex = 0;

        /// <summary>
        /// While true, update polls the four pads and adopts the first one with Start held as the
        /// active player.
        /// </summary>
        private static bool waitingForPlayerSelection = false;

        /// <summary>
        /// Frames counted for each held command since repeat last returned true for it; update
        /// drops a command once a frame passes without repeat seeing it pressed.
        /// </summary>
        private static Dictionary<Command, int> command_repeats = new Dictionary<Command, int>();
        /// <summary>
        /// Commands that repeat saw pressed since the last update; update reads only the keys,
        /// never the bool values.
        /// </summary>
        private static Dictionary<Command, bool> command_repeats_press = new Dictionary<Command, bool>();

        /// <summary>
        /// Number of frames between repeated true results from repeat.
        /// </summary>
        private static int repeat_timer = 15;

        /// <summary>
        /// Previous frame's stick states, index 0 for the left stick and 1 for the right;
        /// TestSticks copies them before recomputing so that stickClick can detect edges.
        /// </summary>
        private static StickState[] old_stick_states = new[] { StickState.Resting, StickState.Resting };
        private static StickState[] stick_states = new StickState[] { StickState.Resting, StickState.Resting };

        /// <summary>
        /// Minimum thumbstick vector length, on XNA's -1 to 1 axes, before a stick counts as
        /// pushed.
        /// </summary>
        public static float StickSensibility = 0.5f;
        //Keyboard state
        private static KeyboardState keyboard;
        /// <summary>
        /// Snapshot from the previous update(true); every click and hold test compares against it.
        /// </summary>
        private static KeyboardState oldKeyboard;
        //Gamepad state
        public static GamePadState gamepad;
        /// <summary>
        /// Public so callers can read the pad directly; update(true) replaces both fields each
        /// frame.
        /// </summary>
        public static GamePadState oldGamepad;

        private static bool already_triggered;

        /// <summary>
        /// True while the stick's current direction matches. Unlike keyHold, it does not require
        /// that direction in the previous frame too, and it returns false for the resting values.
        /// </summary>
        public static bool stickHold(Sticks sticks)
        {
            switch (sticks)
            {
                case Sticks.LeftStickDown:
                    return stick_states[0] == StickState.Down;
                case Sticks.LeftStickUp:
                    return stick_states[0] == StickState.Up;
                case Sticks.LeftStickRight:
                    return stick_states[0] == StickState.Right;
                case Sticks.LeftStickLeft:
                    return stick_states[0] == StickState.Left;
                case Sticks.RightStickDown:
                    return stick_states[1] == StickState.Down;
                case Sticks.RightStickUp:
                    return stick_states[1] == StickState.Up;
                case Sticks.RightStickRight:
                    return stick_states[1] == StickState.Right;
                case Sticks.RightStickLeft:
                    return stick_states[1] == StickState.Left;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Same direction tests as stickHold, plus RightStickResting, which is true while the right
        /// stick sits below StickSensibility; press uses this for stick bindings.
        /// </summary>
        public static bool stickPress(Sticks sticks)
        {
            switch (sticks)
            {
                case Sticks.LeftStickDown:
                    return stick_states[0] == StickState.Down;
                case Sticks.LeftStickUp:
                    return stick_states[0] == StickState.Up;
                case Sticks.LeftStickRight:
                    return stick_states[0] == StickState.Right;
                case Sticks.LeftStickLeft:
                    return stick_states[0] == StickState.Left;
                case Sticks.RightStickDown:
                    return stick_states[1] == StickState.Down;
                case Sticks.RightStickUp:
                    return stick_states[1] == StickState.Up;
                case Sticks.RightStickRight:
                    return stick_states[1] == StickState.Right;
                case Sticks.RightStickLeft:
                    return stick_states[1] == StickState.Left;
                case Sticks.RightStickResting:
                    return stick_states[1] == StickState.Resting;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Edge test used by trigger: for a direction it is true only on the first frame the stick
        /// enters it. An old Resting with a current Up gives true for LeftStickUp, while Up in both
        /// frames gives false.
        /// </summary>
        public static bool stickClick(Sticks sticks)
        {
            switch (sticks)
            {
                case Sticks.LeftStickDown:
                    return stick_states[0] == StickState.Down && old_stick_states[0] != StickState.Down;
                case Sticks.LeftStickUp:
                    return stick_states[0] == StickState.Up && old_stick_states[0] != StickState.Up;
                case Sticks.LeftStickRight:
                    return stick_states[0] == StickState.Right && old_stick_states[0] != StickState.Right;
                case Sticks.LeftStickLeft:
                    return stick_states[0] == StickState.Left && old_stick_states[0] != StickState.Left;
                case Sticks.LeftStickResting:
                    return stick_states[0] == StickState.Inactive && old_stick_states[0] == StickState.Resting;
                case Sticks.RightStickDown:
                    return stick_states[1] == StickState.Down && old_stick_states[1] != StickState.Down;
                case Sticks.RightStickUp:
                    return stick_states[1] == StickState.Up && old_stick_states[1] != StickState.Up;
                case Sticks.RightStickRight:
                    return stick_states[1] == StickState.Right && old_stick_states[1] != StickState.Right;
                case Sticks.RightStickLeft:
                    return stick_states[1] == StickState.Left && old_stick_states[1] != StickState.Left;
                case Sticks.RightStickResting:
                    return stick_states[1] == StickState.Resting && old_stick_states[1] == StickState.Inactive;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Saves the current states as old ones first, then reclassifies both sticks. With no
        /// connected pad both become Resting, so a disconnect reads as a release rather than
        /// leaving a stale direction.
        /// </summary>
        private static void TestSticks()
        {
            old_stick_states[0] = stick_states[0];
            old_stick_states[1] = stick_states[1];
            if (gamepad.IsConnected)
            {
                TestStick(gamepad.ThumbSticks.Left, 0);
                TestStick(gamepad.ThumbSticks.Right, 1);
            }
            else
            {
                stick_states[0] = StickState.Resting;
                stick_states[1] = StickState.Resting;
            }
        }

        /// <summary>
        /// A vector longer than StickSensibility takes the direction of its larger axis, and ties
        /// go to the vertical axis. With 0.5, (0.4, -0.5) has a length of about 0.64 and |Y| wins,
        /// giving Down; (0.3, 0.3) has a length of about 0.42 and stays Resting.
        /// </summary>
        private static void TestStick(Vector2 thumbstick, int stick)
        {
            // A NaN X gives Inactive; in the comparisons below, NaN would fail every test and fall
            // through to Resting.
            if (float.IsNaN(thumbstick.X))
            {
                stick_states[stick] = StickState.Inactive;
                return;
            }

            if (thumbstick.Length() > StickSensibility)
            {
                if (Math.Abs(thumbstick.X) > Math.Abs(thumbstick.Y))
                {
                    if (thumbstick.X > 0)
                    {
                        stick_states[stick] = StickState.Right;
                    }
                    else
                    {
                        stick_states[stick] = StickState.Left;
                    }
                }
                else
                {
                    // Positive Y is up on XNA thumbsticks.
                    if (thumbstick.Y > 0)
                    {
                        stick_states[stick] = StickState.Up;
                    }
                    else
                    {
                        stick_states[stick] = StickState.Down;
                    }
                }
            }
            else
            {
                stick_states[stick] = StickState.Resting;
            }
        }

        /// <summary>
        /// True only on the frame the key goes down, because it was up in the previous snapshot.
        /// </summary>
        public static bool keyClick(Keys key)
        {
            return keyboard.IsKeyDown(key) && oldKeyboard.IsKeyUp(key);
        }

        /// <summary>
        /// Requires the key down in both snapshots, so it is false on the first frame of a press
        /// and true from the second frame on.
        /// </summary>
        public static bool keyHold(Keys key)
        {
            return keyboard.IsKeyDown(key) && oldKeyboard.IsKeyDown(key);
        }

        public static bool keyPress(Keys key)
        {
            return keyboard.IsKeyDown(key);
        }

        /// <summary>
        /// The gamepad tests mirror the key tests, reading gamepad and oldGamepad as taken by the
        /// same update(true) call.
        /// </summary>
        public static bool buttonClick(Buttons key)
        {
            return gamepad.IsButtonDown(key) && !oldGamepad.IsButtonDown(key);
        }

        public static bool buttonHold(Buttons key)
        {
            return gamepad.IsButtonDown(key) && oldGamepad.IsButtonDown(key);
        }

        public static bool buttonPress(Buttons key)
        {
            return gamepad.IsButtonDown(key);
        }



        /// <summary>
        /// Returns true on the first frame a command is pressed, then false while its counter is
        /// below repeat_timer, then true once the counter reaches it. With 15 and one call per
        /// frame, a held command gives true on frames 1, 16, 31 and so on. The first true leaves no
        /// counter, so update sets it to 1, and each later update adds 1. The call that sees 15
        /// returns true, and update resets the counter to 1. Skipping a frame drops the counter, so
        /// the next press is true at once.
        /// </summary>
        public static bool repeat(Command command)
        {
            bool pressed = press(command);
            if (pressed)
            {
                if (command_repeats.ContainsKey(command) && command_repeats[command] < repeat_timer)
                {
                    // Marks the command as still held so that update keeps and advances its
                    // counter.
                    command_repeats_press[command] = true;
                    return false;
                }
                // Registering the command with false still counts for update, which only checks
                // that the key exists; update then starts or restarts the count at 1.
                command_repeats_press[command] = false;
            }
            return pressed;
        }

        /// <summary>
        /// True when any binding of the command went down this frame. Each binding is tested with
        /// is and sent to the matching click test.
        /// </summary>
        public static bool trigger(Command command)
        {
            RList<object> bindings = input_mapping[command];
            bool result = false;
            foreach (var button in bindings)
            {
                if (button is Buttons)
                    result = result || buttonClick((Buttons)button);
                else if (button is Sticks)
                    result = result || stickClick((Sticks)button);
                else if (button is Keys)
                    result = result || keyClick((Keys)button);
            }
            already_triggered = result;
            return result;
        }

        /// <summary>
        /// True while any binding is held. Each boxed value is matched by its exact type and sent
        /// to the matching press test.
        /// </summary>
        public static bool press(Command command)
        {
            RList<object> bindings = input_mapping[command];
            bool result = false;
            foreach (var button in bindings)
            {
                if (button.GetType() == typeof(Buttons))
                    result = result || buttonPress((Buttons)button);
                else if (button.GetType() == typeof(Sticks))
                    result = result || stickPress((Sticks)button);
                else if (button.GetType() == typeof(Keys))
                    result = result || keyPress((Keys)button);
            }
            return result;
        }

        public static void update()
        {
            update(false);
        }

        /// <summary>
        /// Only update(true) does any work; with false nothing is read or advanced, so the
        /// parameterless overload leaves all state unchanged. It must run once per frame before
        /// queries, since a second call in the same frame would show a held key as down in both
        /// snapshots and hide its click.
        /// </summary>
        public static void update(bool main)
        {
            if (main)
            {

                // The old snapshots are taken before the new ones are read, so click and hold
                // tests see exactly one frame of difference.
                oldKeyboard = keyboard;
                oldGamepad = gamepad;
                //Get current state
                keyboard = Keyboard.GetState();

                // If no pad has Start held, the loop leaves gamepad holding the fourth pad's state
                // for this frame.
                if (waitingForPlayerSelection)
                {
                    //Find first controller
                    for (int i = 0; i < 4; i++)
                    {
                        gamepad = GamePad.GetState((PlayerIndex)i);
                        //A device has Start pressed, thats our player!
                        if (gamepad.IsButtonDown(Buttons.Start))
                        {
                            activePlayerIndex = i;
                            waitingForPlayerSelection = false;
                            break;
                        }
                    }
                }
                else if (activePlayerIndex >= 0)
                {
                    // A negative index skips this read, leaving gamepad as the previous frame's
                    // state.
                    gamepad = GamePad.GetState((PlayerIndex)activePlayerIndex);
                }

                // Sticks are classified after gamepad is refreshed, so stick states come from the
                // same pad reading as button states.
                TestSticks();
                already_triggered = false;
                // The keys buffer starts with 10 entries and grows when more commands are tracked.
                // Slots are reset to EMPTY after use, and EMPTY entries are skipped.
                int tracked = command_repeats.Count;
                if (keys.Length < tracked) Array.Resize(ref keys, tracked);
                // The keys are copied into the buffer so that entries can be removed from
                // command_repeats without enumerating it during removal.
                command_repeats.Keys.CopyTo(keys, 0);
                for (int i = 0; i < tracked; i++)
                {
                    // repeat did not see this command since the last update, so it was released or
                    // not polled. Its counter is dropped, and its next press returns true
                    // immediately.
                    if(keys[i] != Command.EMPTY && !command_repeats_press.ContainsKey(keys[i]))
                    {
                        command_repeats.Remove(keys[i]);
                    }
                    keys[i] = Command.EMPTY;
                }

                // Counters start at 1, grow by one each frame and go back to 1 after reaching
                // repeat_timer, which matches the frame on which repeat returned true.
                foreach(var command in command_repeats_press.Keys)
                {
                    if(!command_repeats.ContainsKey(command) || command_repeats[command] >= repeat_timer)
                    {
                        command_repeats[command] = 1;
                    }
                    else
                    {
                        command_repeats[command]++;
                    }
                }
                // Cleared so that next frame's repeat calls decide afresh which counters survive.
                command_repeats_press.Clear();
            }
        }

        /// <summary>
        /// Numpad-style direction from the four direction commands: 8 for up, 2 for down, 4 for
        /// left, 6 for right and 0 for none. The checks run in that order, so up wins over any
        /// other held direction, and down wins over left or right.
        /// </summary>
        public static int dir4
        {
            get
            {
                if (press(Command.UP))
                    return 8;
                if (press(Command.DOWN))
                    return 2;
                if (press(Command.LEFT))
                    return 4;
                if (press(Command.RIGHT))
                    return 6;
                return 0;
            }
        }

        /// <summary>
        /// Raw left thumbstick vector of the active pad, ignoring bindings and StickSensibility.
        /// </summary>
        public static Vector2 dir8_smooth
        {
            get
            {
                return gamepad.ThumbSticks.Left;
            }
        }

        /// <summary>
        /// Numpad-style eight-way direction: up with left gives 7, up with right 9, down with left
        /// 1, and down with right 3. Up is checked before down and left before right, so opposite
        /// directions held together resolve to up or left.
        /// </summary>
        public static int dir8
        {
            get
            {
                if (press(Command.UP))
                {
                    if (press(Command.LEFT))
                        return 7;
                    if (press(Command.RIGHT))
                        return 9;
                    return 8;
                }
                if (press(Command.DOWN))
                {
                    if (press(Command.LEFT))
                        return 1;
                    if (press(Command.RIGHT))
                        return 3;
                    return 2;
                }
                if (press(Command.LEFT))
                    return 4;
                if (press(Command.RIGHT))
                    return 6;
                return 0;
            }
        }
        /// <summary>
        /// Scratch buffer reused by update, so no array is allocated per frame unless more commands
        /// are tracked than it holds.
        /// </summary>
        static Command[] keys = new Command[10];

        /// <summary>
        /// Replaces every binding of the command, keyboard, button and stick alike; change_keyboard
        /// keeps the pad entries.
        /// </summary>
        public static void change_control(Command command, RList<object> bindings)
        {
            input_mapping[command] = bindings;
        }

        public static void change_keyboard(Command command, RList<object> keyBindings)
        {
            // Keeps the existing Buttons and Sticks entries and replaces only the keyboard
            // bindings with keyBindings.
            input_mapping[command] = input_mapping[command].Select((object c) => {return c is Buttons || c is Sticks; }).Concat(keyBindings);
        }
    }
}
