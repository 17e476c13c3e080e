/*
 * Runs event command lists for the shooter map: each instance walks an array of EventCommand
 * entries, dispatching each numeric command code to a command_NNN handler that reads and writes
 * the shared Globals state (switches, variables, party, map events, screen, message window).
 * update is the per-frame driver; it loops over execute_command until a handler returns false or a
 * wait is pending (message, forced move route, wait counter, child interpreter or scene change).
 * setup loads a list, setup_starting_event picks the next list for the main interpreter, and
 * command_end unloads it, or rewinds it when running_parallel is set. Branch commands keep
 * per-indent results in branch so later else, choice and loop commands can find them. Script
 * commands go through eval, which handles a fixed set of shooter-specific lines and hands anything
 * else to RGSS_XNA.ExpressionEvaluator.
 */
using System.Collections;
using System.Collections.Generic;
using GenericsPlus;
using RGSS_XNA;
using RPG;
using Input = RGSS_XNA.Input;
using System;
using System.Text.RegularExpressions;
namespace Spyleaks_Xna
{
    partial class Game_Interpreter_Shooter{
        /// <summary>
        /// When true, reaching the end of the list rewinds index to 0 instead of clearing list, and
        /// execute_command returns false there so update stops for the frame instead of restarting
        /// the list immediately.
        /// </summary>
        public bool running_parallel;

        //--------------------------------------------------------------------------
        // * Rules
        //--------------------------------------------------------------------------
        private SelfSwitchKey key = new SelfSwitchKey();
        /// <summary>
        /// Matches the leading run of word characters in an expression, e.g. "a" in "a.b(3,-2)".
        /// </summary>
        private Regex reg_root_element = new Regex("^\\w+");
        /// <summary>
        /// Captures each word that follows a dot, e.g. "b" in "a.b(3,-2)".
        /// </summary>
        private Regex reg_deeper_members = new Regex("\\.(\\w+)");
        /// <summary>
        /// Captures optionally negative integers that follow an opening parenthesis or a comma,
        /// e.g. 3 and -2 in "a.b(3,-2)".
        /// </summary>
        private Regex reg_params = new Regex(@"[\(,\,](-?\d+)");

        //--------------------------------------------------------------------------
        // * Instance variables
        //--------------------------------------------------------------------------
        private int depth;
        /// <summary>
        /// Only the main interpreter pulls a new list through setup_starting_event when idle, and
        /// only it unlocks the finished event in command_end.
        /// </summary>
        private bool main;
        /// <summary>
        /// Indent of the command being executed; set from each command before dispatch and used as
        /// the key into branch and as the nesting bound in command_skip.
        /// </summary>
        private int indent;
        /// <summary>
        /// Per-indent result of the last conditional or choice: a bool stored by command_111, or
        /// the chosen number stored by the choice callback. Entries are removed once the matching
        /// branch runs, so later else or choice handlers at that indent skip.
        /// </summary>
        private RDictionary<int, object> branch;
        private object[] parameters;
        /// <summary>
        /// Map the list was set up on; compared with the current map each update so event_id can be
        /// dropped after a map change.
        /// </summary>
        private int map_id;
        /// <summary>
        /// Kept even after event_id is zeroed on a map change, so self-switch conditions still
        /// resolve against the event that started the list.
        /// </summary>
        private int original_event_id;
        /// <summary>
        /// Event whose commands are running; 0 means none, e.g. a common event or after the map
        /// changed. get_character(0) and current_event look up this id.
        /// </summary>
        private int event_id;
        private EventCommand[] list;
        /// <summary>
        /// Position of the next command to run; handlers may move it themselves, and update adds
        /// one after each handler that returns true.
        /// </summary>
        private int index;
        /// <summary>
        /// Set by set_message_waiting and cleared by the message window's main_proc callback; while
        /// true, update returns without running commands.
        /// </summary>
        private bool message_waiting;
        /// <summary>
        /// Character whose forced move route must finish before commands continue; set by
        /// command_205 only when the route has its wait flag.
        /// </summary>
        private Game_Character moving_character;
        /// <summary>
        /// Number of update calls left to idle; update decrements it once per call and runs nothing
        /// until it reaches 0.
        /// </summary>
        private int wait_count;
        /// <summary>
        /// Interpreter for a called common event; while it is running, this interpreter only
        /// forwards update to it.
        /// </summary>
        private Game_Interpreter_Shooter child_interpreter;
        private object[] @params;
        /// <summary>
        /// Separators for splitting a script into lines in eval.
        /// </summary>
        private char[] splitters = new char[] { '\n' };
        /// <summary>
        /// Separators for splitting a script line into name and argument tokens, e.g.
        /// "current_event.set_speed_y(4)" becomes "current_event", "set_speed_y", "4".
        /// </summary>
        private char[] splitters_method = new char[] { '(', ')', '>', '.', ',' };
        //--------------------------------------------------------------------------
        // * Object Initialization
        //     depth : Depth of nest
        //     main  : Main flag
        //--------------------------------------------------------------------------
        public Game_Interpreter_Shooter()
        {
            // Top-level interpreter: depth 0 and not main, so it never starts events by itself.
            initialize(0, false);
        }
        public Game_Interpreter_Shooter(int depth)
        {
            initialize(depth, false);
        }
        public Game_Interpreter_Shooter(int depth, bool main)
        {
            initialize(depth, main);
        }

        /// <summary>
        /// Shared by all constructors: stores nesting depth and main flag, rejects nesting deeper
        /// than 100, then empties all execution state.
        /// </summary>
        public void initialize(int depth, bool main)
        {
            this.depth = depth;
            this.main = main;

            // Each common event call builds a child at depth + 1, so this caps recursive calls at
            // 100 levels.
            if (depth > 100)
            {
                throw new System.Exception("Common event call has exceeded maximum limit.");
            }
            clear();
        }

        //--------------------------------------------------------------------------
        // * Clear
        //--------------------------------------------------------------------------
        public void clear()
        {
            // Resets every piece of execution state so a new list starts clean; running is false
            // afterwards because list is null.
            map_id = 0;          // Event execution map ID
            original_event_id = 0;          // Original event id
            event_id = 0;          // Event execution event
            list = null;       // Execution contents
            index = 0;          // Indentation execution position marker
            message_waiting = false;      // Wait for message display
            moving_character = null;     // Wait for move completion
            wait_count = 0;          // Wait time
            child_interpreter = null;       // Interpreter placeholder for multiple events
            // A fresh dictionary, so no branch result from a previous list can leak into the next
            // one.
            branch = new RDictionary<int, object>();        // Branch manage with indent
        }


        //--------------------------------------------------------------------------
        // * Execution contents configuration
        //     list      : Array of instruction string
        //     event_id: Event IDs
        //--------------------------------------------------------------------------
        public void setup(EventCommand[] list)
        {
            // Event id 0 marks a list with no owning map event, e.g. a common event.
            setup(list, 0);
        }
        public void setup(EventCommand[] list, int event_id)
        {
            // Clears waits, branches and any child interpreter before loading the new list.
            clear();
            // Records the map the list belongs to; update zeroes event_id if the current map later
            // differs.
            map_id = Globals.game_shootemap.map_id;
            original_event_id = event_id;
            this.event_id = event_id;
            this.list = list;
            index = 0;
        }

        //--------------------------------------------------------------------------
        // * Execution judgment
        //    It is assumed that the execution is determined by whether the list instance variable is nil or not.
        //--------------------------------------------------------------------------
        public bool running
        {
            // The only test of whether the interpreter is busy; command_end clears list for
            // non-parallel interpreters, which makes this false.
            get { return list != null; }
        }

        //--------------------------------------------------------------------------
        // * Configuration beginning event
        //--------------------------------------------------------------------------
        public void setup_starting_event()
        {
            // Free if keys are refreshing
            if (Globals.game_shootemap.need_refresh)
            {
                // Refreshing first lets the map events recompute their state from the latest
                // switches before their starting flags are checked.
                Globals.game_shootemap.refresh();
            }

            // Prioritize public event as the start of common event reservation
            if (Globals.game_temp.common_event_id > 0)
            {
                // A reserved common event takes priority over map events; the id is reset to 0 so
                // it starts only once.
                setup(Globals.data_common_events[(Globals.game_temp.common_event_id)].list);
                Globals.game_temp.common_event_id = 0;
                return;
            }
            // The first map event flagged as starting wins; its flag is cleared so it is not
            // picked up again on the next pass.
            foreach (Game_Event_Shooter e in Globals.game_shootemap.events.Values)
            {
                if (e.starting)
                {
                    e.clear_starting();
                    setup(e.list, e.id);
                    return;
                }
            }

            // Otherwise the first common event with trigger 1 whose switch is on is loaded; if
            // none matches, list stays null and update returns.
            foreach (RPG.CommonEvent ce in Globals.data_common_events)
            {
                if (ce.trigger == 1 && Globals.game_switches[ce.switch_id] == true)
                {
                    setup(ce.list);
                    break;
                }
            }

        }

        //--------------------------------------------------------------------------
        // * Frame update
        //--------------------------------------------------------------------------
        public void update()
        {
            // Runs commands back to back within a single call: each iteration either returns
            // because something must wait, or executes one command and advances index, so instant
            // commands such as switch changes all finish in the same frame.
            while (true)
            {
                // Put down execution map if generated map and event event doesn't match
                if (Globals.game_shootemap.map_id != map_id)
                {
                    // After a map change the running list may no longer belong to an event on the
                    // current map, so event-relative lookups are disabled.
                    event_id = 0;
                }

                // While child_interpreter are invalid

                if (child_interpreter != null)
                {
                    // Nested common event runs first; this interpreter resumes only on the update
                    // call after the child finishes.
                    child_interpreter.update();          // Execution Interpreter Of Update

                    if (child_interpreter.running)
                    {
                        return;
                    }
                    // Child finished, so it is dropped and the parent continues with its next
                    // command in this same call.
                    child_interpreter = null;
                }

                // If more messages are waiting to display
                if (message_waiting)
                {
                    return;
                }


                // If moving commands are waiting to execute
                if (moving_character != null)
                {
                    // Blocks only while the character is still forced along its route; once that
                    // ends, the wait is released.
                    if (moving_character.move_route_forcing)
                    {
                        return;
                    }
                    moving_character = null;
                }

                // If waiting
                if (wait_count > 0)
                {
                    // Wait counter is consumed one step per update call, e.g. wait_count 30 blocks
                    // for 30 calls.
                    wait_count -= 1;
                    return;
                }
                // Launch when the scene transitions
                if (Globals.game_temp.next_scene != null)
                {
                    // No commands run while a scene change is pending.
                    return;
                }

                // If there is no Execution Content in list instance variable.
                if (list == null)
                {
                    // Main Flag Animal
                    if (main)
                    {
                        // Only the main interpreter looks for a new list on its own; others stay
                        // idle until setup is called.
                        setup_starting_event();        // New Execution Contents Setup
                    }

                    // if methods can't setup new execution contents, return;
                    if (list == null)
                    {
                        return;
                    }
                }

                // run the command and break the loop
                if (!execute_command())
                {
                    // A handler returning false means it wants to stop for this frame; index is
                    // left as the handler set it, so either the same command is retried or the
                    // handler has already advanced it.
                    return;
                }

                // Move to next index
                index += 1;
            }
        }

        //--------------------------------------------------------------------------
        // * Generate actor
        //--------------------------------------------------------------------------
        public IEnumerable<Game_Actor> iterate_actor_id(int param)
        {
            // Parameter 0 yields every party member; any other value yields only the actor with
            // that id, and nothing if that lookup gives null.
            if (param == 0)
            {
                foreach (Game_Actor actor in Globals.game_party.members)
                {
                    yield return actor;
                }
            }
            else
            {
                Game_Actor actor = Globals.game_actors[param];
                if (actor != null)
                {
                    yield return actor;
                }
            }
        }

        //--------------------------------------------------------------------------
        // * Generate actor(Screne index base)
        //--------------------------------------------------------------------------
        public IEnumerable<Game_Actor> iterate_actor_index(int param)
        {
            // Like iterate_actor_id but by party slot: -1 yields every member, any other value
            // yields the member at that position.
            if (param == -1)
            {
                foreach (Game_Actor actor in Globals.game_party.members)
                {
                    yield return actor;
                }
            }
            else
            {
                Game_Actor actor = (Game_Actor)Globals.game_party.members[param];
                if (actor != null)
                {
                    yield return actor;
                }
            }
        }

        /// <summary>
        /// Shortcut to the shooter map's screen, which owns pictures, tone, flash, shake and
        /// weather.
        /// </summary>
        public Game_Screen screen
        {
            get { return Globals.game_shootemap.screen; }
        }

        //--------------------------------------------------------------------------
        // * Execute command
        //--------------------------------------------------------------------------
        public bool execute_command()
        {
            // Handle when executing outside of list
            if (index >= list.Length)
            {
                // Running past the last command ends the list; a non-parallel interpreter returns
                // true so update loops once more and, if main, can pick up the next starting event
                // in the same call.
                command_end();
                if (running_parallel) return false;
                return true;
            }

            // Optimization of duplicate calls
            @params = list[index].parameters;
            // The indent is stored for branch bookkeeping and command_skip before the handler
            // runs.
            indent = list[index].indent;

            // Branch by command code
            switch (list[index].code)
            {
                // Each known code goes to its handler, whose return value decides whether update
                // keeps going; codes with no case fall through to true and are skipped.
                case 101: return command_101();
                case 102: return command_102();
                case 111: return command_111();
                case 112: return command_112();
                case 113: return command_113();
                case 115: return command_115();
                case 117: return command_117();
                case 118: return command_118();
                case 119: return command_119();
                case 121: return command_121();
                case 122: return command_122();
                case 123: return command_123();
                case 124: return command_124();
                case 125: return command_125();
                case 126: return command_126();
                case 129: return command_129();
                case 201: return command_201();
                case 203: return command_203();
                case 204: return command_204();
                case 205: return command_205();
                case 211: return command_211();
                case 212: return command_212();
                case 213: return command_213();
                case 214: return command_214();
                case 221: return command_221();
                case 222: return command_222();
                case 223: return command_223();
                case 224: return command_224();
                case 225: return command_225();
                case 230: return command_230();
                case 231: return command_231();
                case 232: return command_232();
                case 233: return command_233();
                case 234: return command_234();
                case 235: return command_235();
                case 236: return command_236();
                case 241: return command_241();
                case 242: return command_242();
                case 245: return command_245();
                case 246: return command_246();
                case 249: return command_249();
                case 250: return command_250();
                case 251: return command_251();
                case 311: return command_311();
                case 312: return command_312();
                case 314: return command_314();
                case 317: return command_317();
                case 320: return command_320();
                case 322: return command_322();
                case 353: return command_353();
                case 354: return command_354();
                case 355: return command_355();

                case 402: return command_402();
                case 403: return command_403();
                case 411: return command_411();
                case 413: return command_413();
            }

            // Continue
            return true;
        }

        //--------------------------------------------------------------------------
        // * End of command execution
        //--------------------------------------------------------------------------
        public void command_end()
        {
            // Finish if list is in vain
            if(!running_parallel) list = null;
            else index = 0;

            // General event execution given before running the main map
            // If map belongs to a public event, unlock 
            if (main && event_id > 0 && Globals.game_shootemap.events[event_id] != null)
            {
                // The main interpreter unlocks the event it ran once that event's list is done.
                Globals.game_shootemap.events[event_id].unlock();
            }
        }

        //--------------------------------------------------------------------------
        // * Skip command from list
        //--------------------------------------------------------------------------
        public bool command_skip()
        {
            // Moves index forward over every following command nested deeper than the current
            // indent; update then adds one, landing on the next command at the same or a lower
            // indent, e.g. the else or end of a failed conditional.
            while (list[index + 1].indent > indent)
            {
                index += 1;
            }
            // Always true so update continues straight into the next block.
            return true;
        }

        //--------------------------------------------------------------------------
        // * Get character
        //     param: 
        //          -1:Player
        //          0: Event currentl executing
        //          1: Event 1(Not using index though).
        //--------------------------------------------------------------------------
        public Game_Character get_character(int param)
        {
            // -1 gives the player, 0 gives the event running this list, any other value gives the
            // map event with that id; null when the map has no event collection.
            switch (param)
            {
                case -1: return Globals.game_player;
                case 0: return Globals.game_shootemap.events != null ? Globals.game_shootemap.events[event_id] : null;
                default: return Globals.game_shootemap.events != null ? Globals.game_shootemap.events[param] : null;
            }
        }

        //--------------------------------------------------------------------------
        // * Manipulate value based on a value
        //--------------------------------------------------------------------------
        public int operate_value(int operation, int operand_type, int operand)
        {
            // Operend is [constant/variable]
            int value = operand_type == 0 ? operand : Globals.game_variables[(operand)];
            // Operation 1 negates the operand, e.g. operation 1 with a constant operand of 50
            // gives -50; operand type 0 is a constant, anything else reads that game variable.
            if (operation == 1)
            {
                value = -value; // Sigh Invert negative value
            }
            return value;
        }

        //--------------------------------------------------------------------------
        // * Display text
        //--------------------------------------------------------------------------
        public bool command_101()
        {

            // If another text is calling
            if (!Globals.game_message.busy)
            {
                // Set message properties
                Globals.game_message.background = (int)@params[2];
                // Returns false without touching index while the message window is busy, so the
                // same show-text command is retried on the next update.
                Globals.game_message.position = (int)@params[3];

                // Collection display , update the index variable
                index += 1;
                // Collects every following 401 continuation line into the message; index ends on
                // the first command that is not 401.
                while (list[index].code == 401)
                {
                    Globals.game_message.texts.Add((string)list[index].parameters[0]);
                    index += 1;
                }

                // If following event command is show choices
                if (list[index].code == 102)
                {
                    // A choice command directly after the text is shown in the same window;
                    // setup_choices moves index past it when it fits.
                    @params = list[index].parameters;
                    setup_choices();
                }

                // setup message wait flag , and have a callback of before finnish the update
                set_message_waiting();
            }
            // Returns false in both cases so update stops here; because index already points past
            // the text lines, the next command runs once message_waiting is cleared.
            return false;
        }
        /// <summary>
        /// Blocks the interpreter until the message window invokes main_proc, which clears the
        /// flag.
        /// </summary>
        public void set_message_waiting()
        {
            // setup message wait flag , and have a callback of before finnish the update
            message_waiting = true;
            Globals.game_message.main_proc += () => { message_waiting = false; };
        }
        //--------------------------------------------------------------------------
        // * Set up choices
        //--------------------------------------------------------------------------
        public bool command_102()
        {
            // If other text is calling
            if (!Globals.game_message.busy)
            {
                // Set up the choices
                setup_choices();
                // Waiting for message flag setup
                set_message_waiting();
            }
            return false;
        }

        /// <summary>
        /// Only adds the choices if the existing text lines plus the choices fit in four lines,
        /// e.g. 1 text line allows up to 3 choices; otherwise index is not advanced here.
        /// </summary>
        public void setup_choices()
        {
            // If number of choices are 4 or less
            if (Globals.game_message.texts.Count <= 4 - ((string[])@params[0]).Length)
            {
                // Setup choices of messages
                Globals.game_message.choice_start = Globals.game_message.texts.Count;
                // The choices are appended after the text lines, so choice_start is the index of
                // the first choice line.
                Globals.game_message.choice_max = ((string[])@params[0]).Length;
                foreach (string s in (string[])@params[0])
                {
                    Globals.game_message.texts.Add(s);
                }
                Globals.game_message.choice_cancel_type = (int)@params[1];
                // When the player picks an option, the window calls this with the chosen number,
                // which command_402 and command_403 later compare against.
                Globals.game_message.choice_proc += (n) => this.branch[indent] = n;
                // update index
                index += 1;
            }
        }

        //--------------------------------------------------------------------------
        // * Branch
        //--------------------------------------------------------------------------
        public bool command_402()
        {
            // Runs the block only if the stored choice equals this block's choice number; the
            // entry is removed so the other choice blocks at this indent skip.
            if (branch.ContainsKey(indent) && ((int)branch[indent] == (int)@params[0]))
            {
                branch.Remove(indent);
                return true;
            }
            return command_skip();
        }

        //--------------------------------------------------------------------------
        // * None of the options
        //--------------------------------------------------------------------------
        public bool command_403()
        {
            // Runs the cancel block when the stored choice is 4.
            if (branch.ContainsKey(indent) && ((int)branch[indent] == 4))
            {
                branch.Remove(indent);
                return true;
            }
            return command_skip();
        }

        //--------------------------------------------------------------------------
        // * Start text display condition branch
        //--------------------------------------------------------------------------
        public bool command_111()
        {
            // Evaluates the condition type in params[0]; any type not listed leaves result false,
            // so the branch is skipped.
            bool result = false;

            int type = (int)@params[0];
            switch (type)
            {
                // Switch
                case 0:
                    // params[2] of 0 tests for ON and any other value tests for OFF.
                    result = Globals.game_switches[(int)@params[1]] == ((int)@params[2] == 0);
                    break;
                // Variables
                case 1:
                    var value1 = Globals.game_variables[(int)@params[1]];
                    // The comparand is a constant when params[2] is 0, otherwise the value of the
                    // variable numbered in params[3].
                    var value2 = (int)@params[2] == 0 ? (int)@params[3] : Globals.game_variables[(int)@params[3]];
                    int op = (int)@params[4];
                    switch (op)
                    {
                        case 0: result = (value1 == value2); break;
                        case 1: result = (value1 >= value2); break;
                        case 2: result = (value1 <= value2); break;
                        case 3: result = (value1 > value2); break;
                        case 4: result = (value1 < value2); break;
                        case 5: result = (value1 != value2); break;
                    }
                    break;
                // Self Switch
                case 2:
                    // Self switches belong to the originating event, so the shared key is filled
                    // with this map and original_event_id; with no event the condition stays
                    // false.
                    if (original_event_id > 0)
                    {
                        key.mapId = map_id;
                        key.eventId = original_event_id;
                        // Only the first character of the switch name is used as the key.
                        key.character = ((string)@params[1])[0];
                        result = Globals.game_self_switches[key] == ((int)@params[2] == 0);
                    }
                    break;

                // Time
                case 3:
                    if (Globals.game_system.timer_working)
                    {
                        // The timer counts frames, so dividing by the frame rate gives whole
                        // seconds, e.g. 150 frames at 60 gives 2; params[2] 0 means at least,
                        // otherwise at most.
                        int sec = Globals.game_system.timer / Graphics.frame_rate;
                        result = (int)@params[2] == 0 ? sec >= (int)@params[1] : sec <= (int)@params[1];
                    }
                    break;
                // Actor
                case 4:
                    // A missing actor leaves the condition false; subtype 0 checks party
                    // membership and 1 compares the name.
                    Game_Actor actor = Globals.game_actors[(int)@params[1]];
                    if (actor != null)
                    {
                        switch ((int)@params[2])
                        {
                            case 0: result = Globals.game_party.members.Contains(actor); break;
                            case 1: result = actor.name == (string)@params[3]; break;
                        }
                    }
                    break;
                // True when the chosen character faces the direction in params[2].
                case 6: // Character
                    Game_Character character = get_character((int)@params[1]);
                    if (character != null)
                    {
                        result = (character.direction == (int)@params[2]);
                    }
                    break;
                // Gold
                case 7:
                    // params[2] 0 tests gold at least params[1], otherwise at most.
                    result = ((int)@params[2] == 0) ?
                        Globals.game_party.gold >= (int)@params[1] : Globals.game_party.gold <= (int)@params[1];
                    break;
                // Button
                case 11:
                    // True while the given button is held.
                    result = Input.press((Command)@params[1]);
                    break;
                case 12:
                    // Script condition: the script's value goes through to_bool, so only a nonzero
                    // number or true passes.
                    result = to_bool(eval((string)@params[1]));
                    break;
            }
            // Move to index of judgment result
            branch[indent] = result;
            // True continues into the block and drops the entry; false stays stored so a following
            // else (command_411) at this indent can run.
            if ((bool)branch[indent] == true)
            {
                branch.Remove(indent);
                return true;
            }
            // Condition judgment failed
            return command_skip();
        }
        /// <summary>
        /// Converts a script result to a condition: nonzero int or float and true are true; any
        /// other type, including null, is false.
        /// </summary>
        private bool to_bool(object p)
        {
            if (p is int)
            {
                return (int)p != 0;
            }
            if (p is float)
            {
                return (float)p != 0.0f;
            }
            if (p is bool)
            {
                return (bool)p == true;
            }
            return false;
        }

        public bool command_411()
        {
            // Else block runs only when the conditional at this indent stored false; after a true
            // branch the entry was already removed, so the else is skipped.
            if (branch.ContainsKey(indent) && (bool)branch[indent] == false)
            {
                branch.Remove(indent);
                return true;
            }
            return command_skip();
        }

        //--------------------------------------------------------------------------
        // * End of Conditional Branch, Else
        //--------------------------------------------------------------------------
        public bool command_112()
        {
            // Loop start needs no action; command_413 finds it again by indent.
            return true;
        }

        public bool command_413()
        {
            // Repeat: steps backwards to the nearest earlier command at the same indent, the loop
            // start, and update then advances into the first command of the loop body.
            do
            {
                index -= 1;
            }
            while (list[index].indent != indent);
            return true;
        }

        //--------------------------------------------------------------------------
        // * Else
        //--------------------------------------------------------------------------
        public bool command_113()
        {
            // Break loop: scans forward for a repeat-end (413) at a shallower indent than this
            // command; update then steps past it, leaving the loop.
            do
            {
                index++;
                // Stops at the second-to-last command if no such 413 exists, so the list end is
                // reached on the next step.
                if (index >= list.Length - 1) return true;
            }
            while (list[index].code != 413 || list[index].indent >= indent);
            return true;
        }

        //--------------------------------------------------------------------------
        // * End of Conditional Branch
        //--------------------------------------------------------------------------
        public bool command_115()
        {
            // Exit event processing: ends or rewinds the list like reaching its end, with the same
            // return rule as execute_command.
            command_end();
            if (running_parallel) return false;
            return true;
        }

        //--------------------------------------------------------------------------
        // * Call Common Event
        //--------------------------------------------------------------------------
        public bool command_117()
        {
            // The called list runs in a child one level deeper with the same event id; update
            // gives it control until it stops running.
            CommonEvent common_event = Globals.data_common_events[(int)@params[0]];
            if (common_event != null)
            {
                child_interpreter = new Game_Interpreter_Shooter(depth + 1);
                child_interpreter.setup(common_event.list, event_id);
            }

            return true;
        }

        //--------------------------------------------------------------------------
        // * Label
        //--------------------------------------------------------------------------
        public bool command_118()
        {
            return true;
        }

        //--------------------------------------------------------------------------
        // * Jump to Label
        //--------------------------------------------------------------------------
        public bool command_119()
        {
            // Searches the whole list from the top for a label command (118) with the same name;
            // the first match wins and update then steps past it.
            string label_name = (string)@params[0];
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i].code == 118)
                {
                    if ((string)list[i].parameters[0] == label_name)
                    {
                        index = i;
                        return true;
                    }
                }
            }
            // An unknown label is ignored and execution continues with the next command.
            return true;
        }

        //--------------------------------------------------------------------------
        // * Designate Switch ON/OFF
        //--------------------------------------------------------------------------
        public bool command_121()
        {
            // Sets every switch from params[0] to params[1] inclusive; params[2] 0 means ON,
            // anything else OFF.
            for (int i = (int)@params[0]; i <= (int)@params[1]; i++)
            {
                Globals.game_switches[i] = ((int)@params[2]) == 0;
            }
            // Switches can change which event pages apply, so the map is flagged for refresh.
            Globals.game_shootemap.need_refresh = true;
            return true;
        }

        //--------------------------------------------------------------------------
        // * Change Variables
        //--------------------------------------------------------------------------
        public bool command_122()
        {
            // Definite of calculated value
            int value = 0;

            // First computes the operand from params[3], then applies it to each variable in the
            // inclusive range params[0] to params[1]; unlisted operand types leave value 0.
            int type = (int)@params[3];
            switch (type)
            {
                case 0: // Constant
                    value = (int)@params[4];
                    break;
                case 1: // Variables
                    value = Globals.game_variables[(int)@params[4]];
                    break;
                case 2: // Random
                    // Inclusive random range: with params 3 and 7 this is 3 + Next(5), giving 3 to
                    // 7.
                    value = (int)@params[4] + RGSS_XNA.rand.Next((int)@params[5] - (int)@params[4] + 1);
                    break;
                case 4: // Actor
                    Game_Actor actor = Globals.game_actors[(int)@params[4]];
                    if (actor != null)
                    {
                        int sub_type = (int)@params[5];
                        switch (sub_type)
                        {
                            case 2: value = actor.hp; break;
                            case 3: value = actor.mp; break;
                            case 4: value = actor.maxhp; break;
                            case 5: value = actor.maxmp; break;
                        }
                    }
                    break;
                case 6: // Character
                    Game_Character character = get_character((int)@params[4]);
                    if (character != null)
                    {
                        int sub_type = (int)@params[5];
                        switch (sub_type)
                        {
                            case 0: value = character.x; break;
                            case 1: value = character.y; break;
                            case 2: value = character.direction; break;
                            case 3: value = character.screen_x; break;
                            case 4: value = character.screen_y; break;
                        }
                    }
                    break;
                case 7: // Other
                    int o_type = (int)@params[4];
                    switch (o_type)
                    {
                        case 0: value = Globals.game_shootemap.map_id; break;
                        case 1: value = Globals.game_party.members.Count; break;
                        case 2: value = Globals.game_party.gold; break;
                        case 3: value = Globals.game_party.steps; break;
                        case 4: value = Graphics.frame_count / Graphics.frame_rate; break;
                        case 5: value = Globals.game_system.timer / Graphics.frame_rate; break;
                    }
                    break;
            }

            // Substitute for variable
            for (int i = (int)@params[0]; i <= (int)@params[1]; i++)
            {
                switch ((int)@params[2])
                {
                    case 0: // Substitution
                        Globals.game_variables[i] = value;
                        break;
                    case 1: // Addition
                        Globals.game_variables[i] += value;
                        break;
                    case 2: // Substration
                        Globals.game_variables[i] -= value;
                        break;
                    case 3: // Multiplication
                        Globals.game_variables[i] *= value;
                        break;
                    case 4: // Division
                        // Division and remainder by 0 leave the variable unchanged.
                        if (value != 0) Globals.game_variables[i] /= value;
                        break;
                    case 5: // Remainder
                        if (value != 0) Globals.game_variables[i] %= value;
                        break;
                }

                // Every result is clamped to plus or minus 99999999 after the operation.
                if (Globals.game_variables[i] > 99999999)
                {
                    Globals.game_variables[i] = 99999999;
                }
                if (Globals.game_variables[i] < -99999999)
                {
                    Globals.game_variables[i] = -99999999;
                }
            }
            // Variables can change event page conditions, hence the refresh flag.
            Globals.game_shootemap.need_refresh = true;
            return true;
        }

        //--------------------------------------------------------------------------
        // * Change Self Switch
        //--------------------------------------------------------------------------
        public bool command_123()
        {
            // Requires an originating event; the change goes through the event's own
            // control_selfswitch with the first character of the switch name.
            if (original_event_id > 0 && current_event != null)
            {
                current_event.control_selfswitch(((string)@params[0])[0], (int)@params[1]);
            }

            Globals.game_shootemap.need_refresh = true;
            return true;
        }

        //--------------------------------------------------------------------------
        // * Timer Manipulation
        //--------------------------------------------------------------------------
        public bool command_124()
        {
            // Starting timer
            if ((int)@params[0] == 0)
            {
                // Stores the duration as frames, e.g. 5 seconds at 60 frames gives 300;
                // command_111 and command_122 divide by the frame rate again.
                Globals.game_system.timer = (int)@params[1] * Graphics.frame_rate;
                Globals.game_system.timer_working = true;
            }

            // Stopping timer
            if ((int)@params[0] == 1)
            {
                Globals.game_system.timer_working = false;
            }
            return true;
        }

        //--------------------------------------------------------------------------
        // * Change Gold
        //--------------------------------------------------------------------------
        public bool command_125()
        {
            // Amount comes from operate_value, so operation 1 removes gold.
            int value = operate_value((int)@params[0], (int)@params[1], (int)@params[2]);
            Globals.game_party.gain_gold(value);
            return true;
        }

        //--------------------------------------------------------------------------
        // * Change Items
        //--------------------------------------------------------------------------
        public bool command_126()
        {
            int value = operate_value((int)@params[1], (int)@params[2], (int)@params[3]);
            int n;
            // An item not yet held reads as 0 because TryGetValue leaves n at its default.
            Globals.game_party._items.TryGetValue((int)@params[0], out n);
            // Count is clamped to 0 through 99, e.g. 95 held plus 10 gives 99, and 3 held minus 5
            // gives 0.
            Globals.game_party._items[(int)@params[0]] = Math.Max(0, Math.Min(99, n + value));
            return true;
        }

        //--------------------------------------------------------------------------
        // * Change Hero equipment
        //--------------------------------------------------------------------------
        public bool command_129()
        {
            // params[1] 0 adds the actor to the party, re-running setup first when params[2] is 1;
            // any other value removes the actor.
            Game_Actor actor = Globals.game_actors[(int)@params[0]];
            if (actor != null)
            {
                if ((int)@params[1] == 0)
                {
                    if ((int)@params[2] == 1)
                    {
                        // Initialize
                        Globals.game_actors[(int)@params[0]].setup((int)@params[0]);
                    }

                    Globals.game_party.add_actor((int)@params[0]);
                }
                else
                {
                    Globals.game_party.remove_actor((int)@params[0]);
                }

                // Requre refresh
                Globals.game_shootemap.need_refresh = true;
            }

            return true;
        }

        //--------------------------------------------------------------------------
        // * Movement of player
        //--------------------------------------------------------------------------
        public bool command_201()
        {
            // Returns false without advancing while a transfer is already pending or a message is
            // visible, so this command is retried.
            if (Globals.game_player.transfer == true || Globals.game_message.visible)
            {
                return false;
            }

            // Use defined constants
            int map_id, x, y, direction;
            // params[0] 0 takes map, x and y as constants; otherwise they are variable numbers to
            // read.
            if ((int)@params[0] == 0) // Constant
            {
                map_id = (int)@params[1];
                x = (int)@params[2];
                y = (int)@params[3];
            }
            else // Variables
            {
                map_id = Globals.game_variables[(int)@params[1]];
                x = Globals.game_variables[(int)@params[2]];
                y = Globals.game_variables[(int)@params[3]];
            }
            direction = (int)@params[4];

            // Available of preserving place movement
            Globals.game_player.reserve_transfer(map_id, x, y, direction);

            // Stopping subroutine 
            index += 1;
            // index is advanced here and false returned, so the interpreter stops for this frame
            // and resumes with the following command after the transfer.
            return false;
        }

        //--------------------------------------------------------------------------
        // * Movement of event
        //--------------------------------------------------------------------------
        public bool command_203()
        {
            // params[1] 0 moves to constant coordinates, 1 to coordinates held in variables,
            // anything else swaps places with the character in params[2].
            Game_Character character = get_character((int)@params[0]);
            if (character != null)
            {
                if ((int)@params[1] == 0) // Constant
                {
                    // Transfer according to constant
                    character.moveto((int)@params[2], (int)@params[3]);
                }
                else
                if ((int)@params[1] == 1) // Variable
                {
                    // Transfer place according to variables
                    int x = Globals.game_variables[(int)@params[2]];
                    int y = Globals.game_variables[(int)@params[3]];
                    character.moveto(x, y);
                }
                else // Reference by exchange
                {
                    // Exchange events
                    int old_x = character.x;
                    // The old position is saved before moving so the target can be put where this
                    // character stood.
                    int old_y = character.y;
                    Game_Character character_target = get_character((int)@params[2]);
                    if (character_target != null)
                    {
                        character.moveto(character_target.x, character_target.y);
                        character_target.moveto(old_x, old_y);
                    }
                }
                // Posed to direction after move
                switch ((int)@params[4])
                {
                    // Direction 8, 6, 2 or 4 turns the character after the move; any other value
                    // keeps its facing.
                    case 8: character.turn_up(); break;
                    case 6: character.turn_right(); break;
                    case 2: character.turn_down(); break;
                    case 4: character.turn_left(); break;
                }
            }

            return true;
        }

        //--------------------------------------------------------------------------
        // * Scloll Map
        //--------------------------------------------------------------------------
        public bool command_204()
        {
            // Waits, retrying this command, until any running scroll finishes.
            if (Globals.game_shootemap.scrolling)
            {
                return false;
            }

            Globals.game_shootemap.start_scroll((int)@params[0], (int)@params[1], (int)@params[2]);
            return true;
        }

        //--------------------------------------------------------------------------
        // * Route Setting
        //--------------------------------------------------------------------------
        public bool command_205()
        {
            // Refreshing first makes the event lookup below see up-to-date events.
            if (Globals.game_shootemap.need_refresh)
            {
                Globals.game_shootemap.refresh();
            }

            Game_Character character = get_character((int)@params[0]);
            if (character != null)
            {
                character.force_move_route((MoveRoute)@params[1]);
                // Only a route with its wait flag blocks the interpreter, through moving_character
                // in update.
                if (((MoveRoute)@params[1]).wait)
                {
                    moving_character = character;
                }
            }

            return true;
        }

        //--------------------------------------------------------------------------
        // * Transparent state change
        //--------------------------------------------------------------------------
        public bool command_211()
        {
            // params[0] 0 makes the player transparent.
            Globals.game_player.transparent = (int)@params[0] == 0;
            return true;
        }

        //--------------------------------------------------------------------------
        // * Animation of event
        //--------------------------------------------------------------------------
        public bool command_212()
        {
            Game_Character character = get_character((int)@params[0]);
            if (character != null)
            {
                character.animation_id = (int)@params[1];
            }

            return true;
        }

        //--------------------------------------------------------------------------
        // * Fukidashi of event
        //--------------------------------------------------------------------------
        public bool command_213()
        {
            Game_Character character = get_character((int)@params[0]);
            if (character != null)
            {
                character.balloon_id = (int)@params[1];
            }

            return true;
        }

        //--------------------------------------------------------------------------
        // * Erase event
        //--------------------------------------------------------------------------
        public bool command_214()
        {
            // Erases the event running this list, if any, then advances and stops for this frame.
            if (event_id > 0)
            {
                Globals.game_shootemap.events[event_id].erase();
            }
            // Stop subroutine
            index++;
            return false;
        }

        //--------------------------------------------------------------------------
        // * Screen Blackout
        //--------------------------------------------------------------------------
        public bool command_221()
        {
            // When displaying the message
            if (Globals.game_message.visible)
            {
                // Fade-out is postponed while a message is visible; returning false retries it.
                return false;
            }

            // Wait matches the fade length, so later commands run after 30 update calls.
            Graphics.fadeout(30);
            wait_count = 30;
            return true;
        }

        //--------------------------------------------------------------------------
        // * Screen fadein
        //--------------------------------------------------------------------------
        public bool command_222()
        {
            // When displaying the message
            if (Globals.game_message.visible)
            {
                return false;
            }

            screen.start_fadein(30);
            wait_count = 30;
            return true;
        }

        //--------------------------------------------------------------------------
        // * Screen Tone Change
        //--------------------------------------------------------------------------
        public bool command_223()
        {
            // params[2] decides whether the interpreter waits for the full duration in params[1].
            screen.start_tone_change((Tone)@params[0], (int)@params[1]);
            if ((bool)@params[2]) wait_count = (int)@params[1];
            return true;
        }

        //--------------------------------------------------------------------------
        // * Screen Flash
        //--------------------------------------------------------------------------
        public bool command_224()
        {
            Color flash = (Color)@params[0];
            // A new Color is built from the parameter's components before being handed to the
            // screen.
            screen.start_flash(new Color(flash.red, flash.green, flash.blue, flash.alpha), (int)@params[1]);
            if ((bool)@params[2]) wait_count = (int)@params[1];
            return true;
        }

        //--------------------------------------------------------------------------
        // * Screen Shake
        //--------------------------------------------------------------------------
        public bool command_225()
        {
            // Duration is params[2], which is also the wait length when params[3] is true.
            screen.start_shake((int)@params[0], (int)@params[1], (int)@params[2]);
            if ((bool)@params[3]) wait_count = (int)@params[2];
            return true;
        }

        //--------------------------------------------------------------------------
        // * Wait
        //--------------------------------------------------------------------------
        public bool command_230()
        {
            // Waits the given number of update calls; update decrements it before running anything
            // else.
            wait_count = (int)@params[0];
            return true;
        }

        //--------------------------------------------------------------------------
        // * Pictures Came one
        //--------------------------------------------------------------------------
        public bool command_231()
        {
            // Definite of the generated positiion
            int x, y;
            // Constant coordinates are shifted by the map display offset when it is negative,
            // divided by 8, e.g. display_x -160 adds 20 to x; a positive offset adds nothing.
            if ((int)@params[3] == 0) // Constant
            {
                // Correct offset
                x = (int)@params[4] - Math.Min(Globals.game_shootemap.display_x, 0) / 8;
                y = (int)@params[5] - Math.Min(Globals.game_shootemap.display_y, 0) / 8;
            }
            else // Variables
            {
                // Variable mode reads raw coordinates with no offset correction.
                x = Globals.game_variables[(int)@params[4]];
                y = Globals.game_variables[(int)@params[5]];
            }

            // Display picture
            screen.pictures[(int)@params[0]].show((string)@params[1], (int)@params[2], x, y, (int)@params[6],
                                                  (int)@params[7], (int)@params[8], (int)@params[9]);
            return true;
        }

        //--------------------------------------------------------------------------
        // * Pictures move
        //--------------------------------------------------------------------------
        public bool command_232()
        {
            // Definite of the generated positiion
            int x, y;
            // Same constant or variable choice as showing a picture, but without the display
            // offset; params[9] is the move duration and the wait when params[10] is true.
            if ((int)@params[2] == 0) // Constant
            {
                x = (int)@params[3];
                y = (int)@params[4];
            }
            else // Variables
            {
                x = Globals.game_variables[(int)@params[3]];
                y = Globals.game_variables[(int)@params[4]];
            }

            // Move picture
            screen.pictures[(int)@params[0]].move((int)@params[1], x, y, (int)@params[5],
                                                  (int)@params[6], (int)@params[7], (int)@params[8], (int)@params[9]);
            if ((bool)@params[10]) wait_count = (int)@params[9];

            return true;
        }

        //--------------------------------------------------------------------------
        // * Pictures Rotate
        //--------------------------------------------------------------------------
        public bool command_233()
        {
            // Sets the rotation speed of the picture numbered in params[0].
            screen.pictures[(int)@params[0]].rotate((int)@params[1]);
            return true;
        }

        //--------------------------------------------------------------------------
        // * Change Color tone of pictures
        //--------------------------------------------------------------------------
        public bool command_234()
        {
            // Wait, when params[3] is set, equals the tone change duration in params[2].
            screen.pictures[(int)@params[0]].start_tone_change(@params[1] as Tone, (int)@params[2]);
            if ((bool)@params[3]) wait_count = (int)@params[2];
            return true;
        }

        //--------------------------------------------------------------------------
        // * Control picture
        //--------------------------------------------------------------------------
        public bool command_235()
        {
            // Removes the picture numbered in params[0].
            screen.pictures[(int)@params[0]].erase();
            return true;
        }

        //--------------------------------------------------------------------------
        // * Weather effect
        //--------------------------------------------------------------------------
        public bool command_236()
        {
            // Type, power and duration go to the screen; duration is also the wait when params[3]
            // is set.
            screen.weather((int)@params[0], (int)@params[1], (int)@params[2]);
            if ((bool)@params[3]) wait_count = (int)@params[2];
            return true;
        }

        //--------------------------------------------------------------------------
        // * Play BGM
        //--------------------------------------------------------------------------
        public bool command_241()
        {
            ((BGM)@params[0]).play();
            return true;
        }

        //--------------------------------------------------------------------------
        // * Fade BGM
        //--------------------------------------------------------------------------
        public bool command_242()
        {
            // The command's value is multiplied by 1000 before it is passed to the fade.
            RGSS_XNA.Sound.bgm_fade((int)@params[0] * 1000);
            return true;
        }

        //--------------------------------------------------------------------------
        // * Play BGS
        //--------------------------------------------------------------------------
        public bool command_245()
        {
            ((BGS)@params[0]).play();
            return true;
        }

        //--------------------------------------------------------------------------
        // * Play ME
        //--------------------------------------------------------------------------
        public bool command_249()
        {
            ((ME)@params[0]).play();
            return true;
        }

        //--------------------------------------------------------------------------
        // * Fade BGS
        //--------------------------------------------------------------------------
        public bool command_246()
        {
            // Same scaling as the BGM fade.
            RGSS_XNA.Sound.bgs_fade((int)@params[0] * 1000);
            return true;
        }

        //--------------------------------------------------------------------------
        // * Play SE
        //--------------------------------------------------------------------------
        public bool command_250()
        {
            ((SE)@params[0]).play();
            return true;
        }

        //--------------------------------------------------------------------------
        // * Stop SE
        //--------------------------------------------------------------------------
        public bool command_251()
        {
            // Stops all playing sound effects.
            RGSS_XNA.Sound.stop_SE();
            return true;
        }

        //--------------------------------------------------------------------------
        // * Manipulate HP
        //--------------------------------------------------------------------------
        public bool command_311()
        {
            // The change comes from operate_value and is applied to each living target actor;
            // actors already dead are skipped.
            int value = operate_value((int)@params[1], (int)@params[2], (int)@params[3]);

            // Reduce hp of actor
            foreach (Game_Actor actor in iterate_actor_id((int)@params[0]))
            {
                if (actor.dead == false)
                {
                    // If over kill prevention flag is valid
                    if (!(bool)@params[4] && actor.hp + value <= 0)
                    {
                        // When params[4] is false, a change that would reach 0 or below leaves the
                        // actor at 1 HP, e.g. hp 20 with -30 becomes 1.
                        actor.hp = 1;
                    }
                    else
                    {
                        actor.hp += value;
                    }
                }
            }

            // Warp generation when all members died
            if (Globals.game_party.all_dead)
            {
                // If the change leaves the whole party dead, the game-over scene is requested, and
                // update stops on its next pass.
                Globals.game_temp.next_scene = "gameover";
            }
            return true;
        }

        //--------------------------------------------------------------------------
        // * MP Manipulation
        //--------------------------------------------------------------------------
        public bool command_312()
        {
            // Added to every targeted actor without a dead check.
            int value = operate_value((int)@params[1], (int)@params[2], (int)@params[3]);

            // Reduce MP of actor
            foreach (Game_Actor actor in iterate_actor_id((int)@params[0]))
            {
                actor.mp += value;
            }
            return true;
        }

        //--------------------------------------------------------------------------
        // * Recovery of the hero
        //--------------------------------------------------------------------------
        public bool command_314()
        {
            // Fully recovers each targeted actor.
            foreach (Game_Actor actor in iterate_actor_id((int)@params[0]))
            {
                actor.recover_all();
            }
            return true;
        }

        //--------------------------------------------------------------------------
        // * Hero's EX Manipulation
        //--------------------------------------------------------------------------
        public bool command_317()
        {
            // params[1] 0 changes max HP, 1 max MP; other values do nothing.
            int value = operate_value((int)@params[2], (int)@params[3], (int)@params[4]);
            Game_Actor actor = Globals.game_actors[(int)@params[0]];

            if (actor != null)
            {
                switch ((int)@params[1])
                {
                    case 0: actor.maxhp += value; break;
                    case 1: actor.maxmp += value; break;
                }
            }

            return true;
        }

        //--------------------------------------------------------------------------
        // * Set up Hero's name
        //--------------------------------------------------------------------------
        public bool command_320()
        {
            // A missing actor is ignored.
            Game_Actor actor = Globals.game_actors[(int)@params[0]];
            if (actor != null)
            {
                actor.name = (string)@params[1];
            }

            return true;
        }

        //--------------------------------------------------------------------------
        // * Change hero's graphic
        //--------------------------------------------------------------------------
        public bool command_322()
        {
            // The player is refreshed even if no actor was found.
            Game_Actor actor = Globals.game_actors[(int)@params[0]];
            if (actor != null)
            {
                actor.set_graphic((string)@params[1], (int)@params[2],
                                  (string)@params[3], (int)@params[4]);
            }

            Globals.game_player.refresh();
            return true;
        }

        //--------------------------------------------------------------------------
        // * End gaming
        //--------------------------------------------------------------------------
        public bool command_353()
        {
            // Requests the game-over scene and returns false so update stops running commands.
            Globals.game_temp.next_scene = "gameover";
            return false;
        }

        //--------------------------------------------------------------------------
        // * Return title
        //--------------------------------------------------------------------------
        public bool command_354()
        {
            // Same as game over but requests the title scene.
            Globals.game_temp.next_scene = "title";
            return false;
        }

        //--------------------------------------------------------------------------
        // * Metadata processing
        //--------------------------------------------------------------------------
        public bool command_355()
        {
            // A script command is followed by zero or more 655 continuation commands; all are
            // joined line by line, with index left on the last one.
            string script = (string)list[index].parameters[0] + "\n";
            while (true)
            {
                // Looks ahead one command each time; the list must hold a command after the script
                // for this check.
                if (list[index + 1].code == 655)
                {
                    script += (string)list[index + 1].parameters[0] + "\n";
                    index += 1;
                }
                else
                    break;
            }

            // The script result is discarded; only its side effects matter here.
            eval(script);
            return true;
        }

        /// <summary>
        /// Runs a script line by line and returns the value of the first line that returns
        /// directly, or else the value of the last line handed to ExpressionEvaluator, or 0 when no
        /// line produced one.
        /// </summary>
        private object eval(string script)
        {
            // Empty lines are removed by the split.
            string[] lines = script.Split(splitters, StringSplitOptions.RemoveEmptyEntries);
            object result = 0;

            for (int i = 0; i < lines.Length; i++)
            {
                // Lines starting with # are treated as comments and skipped.
                if (!lines[i].StartsWith("#"))
                {
                    if (lines[i].StartsWith("current_event"))
                    {
                        // Split into tokens, e.g. "current_event.spawn_event(7)" gives
                        // "current_event", "spawn_event", "7"; parts[1] picks the method and
                        // parts[2] its argument.
                        string[] parts = lines[i].Split(splitters_method, StringSplitOptions.RemoveEmptyEntries);
                        // damage returns at once whether the event's damage exceeds the argument,
                        // ending the script.
                        if(parts[1] == "damage")
                        {
                            int value = int.Parse(parts[2]);
                            return current_event.damage > value;
                        }
                        else
                        if(parts[1] == "randomize_speed_x")
                        {
                            int value = int.Parse(parts[2]);
                            current_event.randomize_speed_x(value);
                        }
                        else
                        if(parts[1] == "set_speed_y")
                        {
                            int value = int.Parse(parts[2]);
                            current_event.set_speed_y(value);
                        }
                        else
                        if(parts[1] == "disable")
                        {
                            current_event.disable();
                        }
                        else
                        if(parts[1] == "invert_speed_x")
                        {
                            current_event.invert_speed_x();
                        }
                        else
                        if(parts[1] == "align_laser_part_top")
                        {
                            current_event.align_laser_part_top();
                        }
                        else
                        if(parts[1] == "align_laser_part_bottom")
                        {
                            current_event.align_laser_part_bottom();
                        }
                        else
                        if(parts[1] == "spawn_event")
                        {
                            current_event.spawn_event(int.Parse(parts[2]));
                        }
                        else
                        if(parts[1] == "halted")
                        {
                            // halted also returns at once with the event's own result.
                            return current_event.halted();
                        }
                        else
                        if(parts[1] == "set_speed_x")
                        {
                            current_event.set_speed_x(int.Parse(parts[2]));
                        }
                        else
                        if(parts[1] == "align_laser_part_center")
                        {
                            current_event.align_laser_part_center();
                        }
                        else
                        {
                            // Any other current_event method is printed and handed to the
                            // expression evaluator with this interpreter and Globals as context.
                            Console.WriteLine(lines[i]);
                            result = RGSS_XNA.ExpressionEvaluator.eval(lines[i], this, typeof(Globals));
                        }
                    }
                    else
                    if(lines[i].StartsWith("split_current_event"))
                    {
                        // Any line starting with this name spawns the two split copies of the
                        // current event.
                        split_current_event();
                    }
                    else
                    if(lines[i].StartsWith("$game_shootemap"))
                    {
                        // Only set_target_game_speed is handled for $game_shootemap lines; other
                        // methods are ignored.
                        string[] parts = lines[i].Split(splitters_method, StringSplitOptions.RemoveEmptyEntries);
                        if(parts[1] == "set_target_game_speed")
                        {
                            Globals.game_shootemap.set_target_game_speed(int.Parse(parts[2]));
                        }
                    }
                    else
                    if(lines[i].StartsWith("set_shooter_behaviour"))
                    {
                        // Tokens give type and radius, e.g. "set_shooter_behaviour(2,64)" sets
                        // behaviour 2 and radius 64.
                        string[] parts = lines[i].Split(splitters_method, StringSplitOptions.RemoveEmptyEntries);
                        set_shooter_behaviour(int.Parse(parts[1]), int.Parse(parts[2]));
                    }
                    else
                    {
                        // Exact-match shortcuts: the query lines return their value and end the
                        // script, while the action lines continue with the next line.
                        switch (lines[i])
                        {
                            case "": continue;
                            case "!$game_party.hero.immune?": return Globals.game_party.hero.immune == false;
                            case "$game_player.on_bullet_hit": Globals.game_player.on_bullet_hit(); continue;
                            case "$game_temp.in_shooter": return Globals.game_temp.in_shooter;
                            case "$game_player.laser_active?": return Globals.game_player.laser_active;
                            case "player_shooter_end_starts": Globals.game_player.shooter_ending = true; continue;
                            case "player_shooter_end_ends": Globals.game_player.shooter_ending = false; continue;
                        }
                        // Lines with no shortcut are printed and passed to the expression
                        // evaluator; its value becomes the script result unless a later line
                        // replaces it.
                        Console.WriteLine(lines[i]);
                        result = RGSS_XNA.ExpressionEvaluator.eval(lines[i], this, typeof(Globals));
                    }
                }
            }

            // Falls back to the int 0 when no line produced a value, which to_bool reads as false.
            return result;
        }

        /// <summary>
        /// Turns off the player's shooter ending flag and resets the self switches stored for the
        /// map this list was set up on.
        /// </summary>
        public void reset_map_events()
        {
            Globals.game_player.shooter_ending = false;
            Globals.game_self_switches.reset_map(map_id);
        }
        /// <summary>
        /// Self switch for any event on this interpreter's map: value 0 sets it ON, anything else
        /// OFF; event id 0 or less skips the change but still requests a map refresh.
        /// </summary>
        public bool control_selfswitch(int event_id, char switch_ch, int value)
        {
            if (event_id > 0)
            {
                // A new key is built here rather than reusing the shared key field.
                SelfSwitchKey key = new SelfSwitchKey(map_id, event_id, switch_ch);
                Globals.game_self_switches[key] = value == 0;
            }

            Globals.game_shootemap.need_refresh = true;
            return true;
        }

        /// <summary>
        /// Looks up the running event by event_id, so after event_id is zeroed on a map change it
        /// asks for event 0.
        /// </summary>
        public Game_Event_Shooter current_event
        {
            get { return Globals.game_shootemap.events[event_id]; }
        }
        /// <summary>
        /// Sets both behaviour type and radius on the running event.
        /// </summary>
        public void set_shooter_behaviour(int type, int radius)
        {
            current_event.behaviour = type;
            current_event.radius = radius;
        }

        /// <summary>
        /// Requests the map scene and returns false so update stops running commands.
        /// </summary>
        public bool setup_map()
        {
            Globals.game_temp.next_scene = "map";
            return false;
        }

        /// <summary>
        /// Spawns two copies from the same template id, 256 real-coordinate units to each side of
        /// the current event at its height.
        /// </summary>
        public void split_current_event()
        {
            Game_Event_Shooter split_right = Globals.game_shootemap.spawn_event(132, current_event.real_x + 256, current_event.real_y);
            // Each copy moves away from the other: the right one with positive and the left one
            // with negative speed, the magnitude halved and then tripled in that order.
            split_right.speed_x = (current_event.speed_x).abs() / 2 * 3;

            Game_Event_Shooter split_left = Globals.game_shootemap.spawn_event(132, current_event.real_x - 256, current_event.real_y);
            split_left.speed_x = -(current_event.speed_x).abs() / 2 * 3;
        }
    }
}
