using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RPG;
using GenericsPlus;

namespace Spyleaks_Xna
{
    partial class Game_Interpreter
    {
                      #region private fields

                      /// <summary>
                      /// Nesting level of common-event calls: the top-level interpreter is 0, and
                      /// each child made by command_117 is one deeper. initialize checks this
                      /// value.
                      /// </summary>
                      private      int    depth;
                      /// <summary>
                      /// Marks the interpreter that picks up starting map events on its own when
                      /// idle, unlocks the event it ran when the list ends, and honours the
                      /// skippable context in update.
                      /// </summary>
                      private      bool   main;
                      /// <summary>
                      /// Indent of the command currently executing, copied from the list in
                      /// execute_command. It is the key into branch, and command_skip uses it as
                      /// the bound for skipping a body.
                      /// </summary>
                      private      int    indent;

                      #endregion


                      #region private properties

                      /// <summary>
                      /// Per-indent result of the most recent conditional branch (a bool stored by
                      /// command_111) or choice (an int stored by the choice callback). An entry is
                      /// removed when its branch is entered, so a later Else or When at the same
                      /// indent finds no key and skips its own body.
                      /// </summary>
                      private      RDictionary<int, Object> branch = new RDictionary<int, Object>();

                      private      Object[]   parameters;

                      /// <summary>
                      /// Map that was current when setup ran. update compares it with the live map
                      /// id to detect a transfer, and self-switch keys and reset_map_events use it.
                      /// </summary>
                      private      int        map_id;
                      /// <summary>
                      /// Event id given to setup, kept even after event_id is zeroed on a map
                      /// change, so that self-switch reads and writes still address the event that
                      /// started this list.
                      /// </summary>
                      private      int        original_event_id;
                      /// <summary>
                      /// Event whose commands are running; 0 means none. get_character(0),
                      /// current_event and the sight and passability helpers all look this id up on
                      /// the current map.
                      /// </summary>
                      private      int        event_id;

                      /// <summary>
                      /// Commands being executed; null means the interpreter is idle, which is what
                      /// running reports.
                      /// </summary>
                      private      EventCommand[]     list;
                      /// <summary>
                      /// Position of the next command to execute. Handlers may move it themselves
                      /// (jumps, skips, reading continuation lines), and update adds one after
                      /// every handler that returns true.
                      /// </summary>
                      private      int                index;
                      /// <summary>
                      /// Set when a message or choice is queued. The delegate hooked onto
                      /// game_message.main_proc clears it, and update returns early while it is
                      /// set.
                      /// </summary>
                      private      bool               message_waiting;
                      /// <summary>
                      /// Character whose forced move route was started with its wait flag on.
                      /// update holds until that character's move_route_forcing turns false, then
                      /// clears this field.
                      /// </summary>
                      private      Game_Character     moving_character;
                      #endregion

                      /// <summary>
                      /// Frames left to pause. update spends one call per unit, decrementing and
                      /// returning, so a value of 30 makes 30 consecutive update calls return
                      /// before the next command runs.
                      /// </summary>
                      public       int        wait_count;


                      /// <summary>
                      /// The default interpreter is top level (depth 0) and is not the main one.
                      /// </summary>
                      public Game_Interpreter() { initialize(0, false); }
                      public Game_Interpreter(int depth) { initialize(depth, false); }
                      public Game_Interpreter(int depth, bool main) { initialize(depth, main); }

                      /// <summary>
                      /// The depth check runs before clear, so creating an interpreter at depth 101
                      /// throws at once. With children numbered 1..100 allowed, a common event that
                      /// keeps calling itself fails on the 101st nested call instead of recursing
                      /// without end.
                      /// </summary>
                      public void initialize(int depth, bool main)
                      {
                          this.depth = depth;
                          this.main = main;
                          if (depth > 100)
                          {
                              throw new Exception("Common event call has exceeded maximum limit.");
                          }
                          this.clear();
                      }

                      /// <summary>
                      /// Returns the interpreter to idle: no list, no waits, no child and no
                      /// pending branch results. It leaves depth, main, skippable and
                      /// running_parallel untouched.
                      /// </summary>
                      public void clear()
                      {
                          this.map_id = 0;
                          this.original_event_id = 0;
                          this.event_id = 0;
                          this.list = null;
                          this.index = 0;
                          this.message_waiting = false;
                          this.moving_character = null;
                          this.wait_count = 0;
                          this.child_interpreter = null;
                          this.branch.Clear();
                      }


                      /// <summary>
                      /// Without an event id the list runs as event 0, so event-specific commands
                      /// such as self switches and erase-event do nothing.
                      /// </summary>
                      public void setup(EventCommand[] list) { setup(list, 0); }
                      public void setup(EventCommand[] list, int event_id)
                      {
                          // Clearing first drops any leftover wait count, child, branch entries or
                          // message wait from the previous list, so they cannot stall or misroute
                          // the new one.
                          this.clear();
                          // The current map id is recorded so that update can tell later when the
                          // player has left this map.
                          this.map_id = Globals.game_map.map_id;
                          this.original_event_id = event_id;
                          this.event_id = event_id;
                          this.list = list;
                          this.index = 0;
                      }

                      /// <summary>
                      /// True from setup until command_end drops the list. Parallel runs keep their
                      /// list and only rewind, so they stay running.
                      /// </summary>
                      public bool running { get { return this.list != null; } }

                      /// <summary>
                      /// Starts at most one event per call: the first event in the map's event
                      /// collection with its starting flag set. Its flag is cleared and its list is
                      /// loaded. If several events are starting, the iteration order of
                      /// events.Values decides which one goes first, and the rest wait for later
                      /// calls.
                      /// </summary>
                      public void setup_starting_event()
                      {
                          // A pending map refresh is applied before the starting flags are read,
                          // so the flags reflect the latest switch and variable changes.
                          if (Globals.game_map.need_refresh)
                          {
                              Globals.game_map.refresh();
                          }
                          foreach (Game_Event ev in Globals.game_map.events.Values)
                          {
                              if (ev.starting)
                              {
                                  ev.clear_starting();
                                  this.setup(ev.list, ev.id);
                                  return;
                              }
                          }
                      }
                      





                      /// <summary>
                      /// Runs commands in a loop until one of the wait gates applies or a handler
                      /// returns false, so several instant commands can run in a single frame. The
                      /// gates are checked in a fixed order: skip input, map change, child
                      /// interpreter, message, moving character, wait count, pending scene, idle.
                      /// Reordering them changes what can interrupt what; for example, a child
                      /// always finishes before its parent's own wait count starts to tick.
                      /// </summary>
                      public void update()
                      {
                          while (true)
                          {
                              // While the main interpreter is inside a skippable context and C is
                              // held, the pending wait is cancelled and index jumps forward to the
                              // call-script line (code 355) whose first parameter is exactly
                              // "end_skippable_context". That line then runs through
                              // execute_command and eval, which clears skippable. The scan has no
                              // bound, so a matching line must exist after index. Because of
                              // short-circuiting, parameters[0] is only cast to string on 355
                              // lines.
                              if(main && skippable && RGSS_XNA.Input.press(RGSS_XNA.Command.C))
                              {
                                  wait_count = 0;
                                  while(!(list[index].code == 355)||(((string)list[index].parameters[0])!= "end_skippable_context"))
                                      index++;
                              }

                              // After a transfer, the event id is dropped so commands no longer
                              // address an event on the old map. original_event_id still holds it
                              // for self switches.
                              if (Globals.game_map.map_id != this.map_id)
                              {
                                  this.event_id = 0;
                              }
                              // A child started by command_117 is updated first. While it is
                              // running, this interpreter does nothing more this frame. Once it
                              // finishes, it is discarded and the parent continues in the same
                              // frame.
                              if (this.child_interpreter != null)
                              {
                                  this.child_interpreter.update();
                                  if (this.child_interpreter.running)
                                  {
                                      return;
                                  }
                                  this.child_interpreter = null;
                              }
                              // Execution resumes only after the main_proc callback registered by
                              // set_message_waiting has cleared the flag.
                              if (this.message_waiting)
                              {
                                  return;
                              }
                              // Holds until the forced route ends. The character is then forgotten
                              // so it no longer blocks.
                              if (this.moving_character != null)
                              {
                                  if (this.moving_character.move_route_forcing)
                                  {
                                      return;
                                  }
                                  this.moving_character = null;
                              }
                              // One frame of a wait is spent per update call. The return means the
                              // command after the wait starts on the call after the count reaches
                              // zero.
                              if (this.wait_count > 0)
                              {
                                  this.wait_count--;
                                  return;
                              }
                              // Stops while a scene switch is queued, for example by command_353,
                              // command_354 or setup_shooter, so no further commands run on the
                              // way out.
                              if (Globals.game_temp.next_scene != null)
                              {
                                  return;
                              }
                              // When idle, only the main interpreter tries to pick up a starting
                              // map event. Any other interpreter, or a main one with nothing
                              // starting, returns here.
                              if (this.list == null)
                              {
                                  if (this.main)
                                  {
                                      this.setup_starting_event();
                                  }
                                  if (this.list == null)
                                  {
                                      return;
                                  }
                              }
                              // A false return stops this frame without moving index. Handlers
                              // that have already positioned index themselves (text, transfer,
                              // erase) return false so it is not advanced twice. Handlers that
                              // must retry (scroll while scrolling, fades while a message shows,
                              // text while the window is busy) return false so the same command
                              // runs again next frame.
                              if (!this.execute_command())
                              {
                                  return;
                              }
                              // Advances to the following line. Skip and jump handlers leave index
                              // one short of their target for exactly this reason.
                              this.index++;
                          }
                      }

                      /// <summary>
                      /// Expands an actor parameter lazily: 0 yields every party member, cast to
                      /// Game_Actor; any other value yields the actor with that id from
                      /// game_actors, or nothing if that entry is null. The HP, SP and recovery
                      /// commands loop over this sequence.
                      /// </summary>
                      public IEnumerable<Game_Actor> iterate_actor_id(int param)
                      {
                          Game_Actor actor;
                          // Party members are held as Game_Battler and cast, so every party member
                          // is expected to be a Game_Actor.
                          if (param == 0)
                          {
                              // Party
                              foreach (Game_Battler actor_battler in Globals.game_party.members)
                              {
                                  actor = (Game_Actor)actor_battler;
                                  yield return actor;
                              }
                          }
                          else
                          {
                              // Single Actor
                              actor = Globals.game_actors[param];
                              if (actor != null)
                              {
                                  yield return actor;
                              }
                          }
                          
                      }

                      /// <summary>
                      /// Same idea as iterate_actor_id, but keyed by party position: -1 yields the
                      /// whole party, and any other value yields the member at that slot of
                      /// game_party.members, if it is not null.
                      /// </summary>
                      public IEnumerable<Game_Actor> iterate_actor_index(int param)
                      {
                          Game_Actor actor;
                          if (param == -1)
                          {
                              // Party
                              foreach (Game_Actor actor_battler in Globals.game_party.members)
                              {
                                  actor = actor_battler;
                                  yield return actor;
                              }
                          }
                          else
                          {
                              // Single Actor
                              actor = (Game_Actor)Globals.game_party.members[param];
                              if (actor != null)
                              {
                                  yield return actor;
                              }
                          }

                      }


                      //#------------------------------------------------------------------------------
                  	  // * Screen
                  	  //#------------------------------------------------------------------------------

                      public Game_Screen screen { get { return Globals.game_map.screen; } }

                      //#------------------------------------------------------------------------------
                      // * Execute Command
                      //#------------------------------------------------------------------------------
                      public bool execute_command()
                      {
                          // If index has reached the final line
                          if (this.index >= this.list.Length)
                          {
                              // End
                              command_end();
                              // Continue
                              if (this.running_parallel) { return false; }
                              // Past the end of the list, command_end has either dropped the list
                              // or rewound it. A parallel run returns false so it restarts next
                              // frame rather than looping again in the same frame. A normal run
                              // returns true, update advances index and loops once more, and then
                              // finds the list null, so a main interpreter can pick up the next
                              // starting event in the same frame.
                              return true;
                          }
                          // Acquire event command
                          this.@params = this.list[this.index].parameters;
                          // The indent has to be set before dispatch, because every branch,
                          // choice, loop and skip handler compares against it.
                          this.indent = this.list[this.index].indent;

                          // Only the codes listed here have an effect. Continuation lines such as
                          // 401 and 655 are normally consumed by their header command, and any
                          // code reached that is not listed falls through to a plain true.
                          switch (this.list[this.index].code)
                          {
                              case 101: // Show text
                                  return command_101();
                              case 102: // Show choices
                                  return command_102();
                              case 111: // Conditional branch
                                  return command_111();
                              case 402: // When [**]
                                  return command_402();
                              case 403: // When cancel
                                  return command_403();
                              case 411: // Else
                                  return command_411();
                              case 112: // Loop
                                  return command_112();
                              case 413: // Repeat Above
                                  return command_413();
                              case 113: // Break loop
                                  return command_113();
                              case 115: // End of Script
                                  return command_115();
                              case 117: // Common event
                                  return command_117();
                              case 118: // Label
                                  return command_118();
                              case 119: // Jump to label
                                  return command_119();
                              case 121: // Control Switches
                                  return command_121();
                              case 122: // Control variables
                                  return command_122();
                              case 123: // Control self-switch
                                  return command_123();
                              case 124: // Control timer
                                  return command_124();
                              case 125: // Change gold
                                  return command_125();
                              case 126: // Change items
                                  return command_126();
                              case 129: // Change party member
                                  return command_129();
                              case 135: // Change menu access
                                  return command_135();
                              case 201: // Transfer Player
                                  return command_201();
                              case 203: // Move event
                                  return command_203();
                              case 204: // Screen scroll
                                  return command_204();
                              case 205: // Run move route
                                  return command_205();
                              case 211: // Transparency
                                  return command_211();
                              case 212: // Play attack animation
                                  return command_212();
                              case 213: // Show balloom icon animation
                                  return command_213();
                              case 214: // Delete event
                                  return command_214();
                              case 221: // Fade OUT
                                  return command_221();
                              case 222: // Fade In
                                  return command_222();
                              case 223: // Tone change
                                  return command_223();
                              case 224: // Screen flash
                                  return command_224();
                              case 225: // Shake screen
                                  return command_225();
                              case 230: // Wait
                                  return command_230();
                              case 231: // Show Picture
                                  return command_231();
                              case 232: // Move Picture
                                  return command_232();
                              case 233: // Rotate Picture
                                  return command_233();
                              case 234: // Semitransparent Picture
                                  return command_234();
                              case 235: // Delete Picture
                                  return command_235();
                              case 236: // Weather Effect
                                  return command_236();
                              case 241: // Play BGM
                                  return command_241();
                              case 242: // Fade OUT BGM
                                  return command_242();
                              case 245: // Play BGS
                                  return command_245();
                              case 246: // Fade OUT BGS
                                  return command_246();
                              case 249:
                                  return command_249();
                              case 250: // Play SE
                                  return command_250();
                              case 251: // Stop SE
                                  return command_251();
                              case 311: // Change HP
                                  return command_311();
                              case 312: // Change SP
                                  return command_312();
                              case 314: // Complete recovery
                                  return command_314();
                              case 322: // Change Graphic
                                  return command_322();
                              case 353: // Game Over
                                  return command_353();
                              case 354: // Return title screen
                                  return command_354();
                              case 355: // Call script
                                  return command_355();
                          }
                          // An unlisted code does nothing and execution moves on to the next line.
                          return true;
                      }

                      //#------------------------------------------------------------------------------
                      // * Called when Executing Termination Command
                      //#------------------------------------------------------------------------------
                      public void command_end()
                      {
                          // When executing parallel processes, this is temporarily reset
                          if (!this.running_parallel)
                          {
                              // A normal run ends by dropping the list, which makes running false.
                              this.list = null;
                          }
                          else
                          {
                              // A parallel run keeps its list and rewinds to the first command, so
                              // it repeats on later frames.
                              this.index = 0;
                          }
                          // Unlock event
                          if (this.main && this.event_id > 0)
                          {
                              // Only the main interpreter unlocks, and only when it still knows
                              // which event it ran. Common events called without an event, and
                              // runs whose map has changed (event_id zeroed), skip this step.
                              Globals.game_map.events[this.event_id].unlock();
                          }
                      }
                      //#------------------------------------------------------------------------------
                      // * Skip Conditional Branch, Loop
                      //#------------------------------------------------------------------------------
                      public bool command_skip()
                      {
                          while (this.list[this.index + 1].indent > this.indent)
                          {
                              this.index++;
                          }
                          // Returns true so that update performs the final step past the skipped
                          // body.
                          return true;
                      }

                      //#------------------------------------------------------------------------------
                      // * Acquire Event Character
                      //#------------------------------------------------------------------------------
                      public Game_Character get_character(int param)
                      {
                          // -1 selects the player, 0 the event running this list, and any other
                          // value the map event with that id. When the map has no event
                          // collection, the result is null.
                          switch (param)
                          {
                              case -1: // Player
                                  return Globals.game_player;
                              case 0: // This event
                                  return Globals.game_map.events != null ? Globals.game_map.events[this.event_id] : null;
                          }
                          return Globals.game_map.events != null ? Globals.game_map.events[param] : null;
                      }

                      //#------------------------------------------------------------------------------
                      // * Calculate Operated Value
                      //     For details of operation, typeo see help of event command
                      //#------------------------------------------------------------------------------
                      public int operate_value(int operation, int operand_type, int operand)
                      {
                          // operands type 0: constant 1: variable
                          int value;
                          // Operand type 0 uses the operand as a constant. Any other type treats
                          // the operand as a variable id and reads that variable.
                          if (operand_type == 0)
                          {
                              value = operand;
                          }
                          else
                          {
                              value = Globals.game_variables[operand];
                          }
                          // operation type 0: increase 1: decrease
                          if (operation == 1)
                          {
                              // Operation 1 negates the value, and any other operation keeps it
                              // positive, so callers always add the result. Example: operation 1,
                              // type 1, operand 7 with variable 7 holding 25 gives -25, which
                              // command_125 passes to gain_gold to take 25 gold away.
                              value = -value;
                          }
                          return value;
                      }
                      #region Interrupter

                                //#==============================================================================
                                // ** Game_Interpreter
                                //------------------------------------------------------------------------------
                                //  An interpreter for executing event commands. This class is used within the
                                // Game_Map, Game_Troop, and Game_Event classes.
                                //#==============================================================================
                                
                                //#------------------------------------------------------------------------------
                                // * Show Text
                                //#------------------------------------------------------------------------------

                              public bool command_101()
                              {
                                  // If the message window is busy, nothing changes and false is
                                  // returned, so update retries this same line next frame.
                                  if (!Globals.game_message.busy) // If Message window is not busy
                                  {
                                      // Parameters 2 and 3 of the text header set the window's
                                      // background and position for this message.
                                      Globals.game_message.background = (int)this.@params[2];
                                      Globals.game_message.position = (int)this.@params[3];
                                      // Steps past the header and appends every following 401 line
                                      // as one more text line. The loop ends at the first line
                                      // with a different code, so the list must continue past the
                                      // text.
                                      this.index++;
                                      while (this.list[this.index].code == 401) // When text data continues
                                      {
                                          Globals.game_message.texts.Add((string)this.list[this.index].parameters[0]);
                                          this.index++;
                                      }
                                      // A choice command directly after the text is merged into
                                      // the same message. setup_choices advances index past it
                                      // only if the choices fit; otherwise index stays on the 102
                                      // line and command_102 shows the choices as a separate
                                      // message later.
                                      if (this.list[this.index].code == 102) // If next event command is [show options]
                                      {
                                          this.@params = this.list[this.index].parameters;
                                          this.setup_choices();
                                      }
                                      // index now rests on the first line after the text (or after
                                      // the merged choices). The false return stops update from
                                      // incrementing, so that line is the next one executed once
                                      // the message closes.
                                      this.set_message_waiting();
                                  }
                                  return false;
                              }
                              //#------------------------------------------------------------------------------
                              // * Set Message Waiting
                              //#------------------------------------------------------------------------------
                              public void set_message_waiting()
                              {
                                  // The flag holds update until the message signals completion
                                  // through main_proc. Each call subscribes one more delegate, and
                                  // each delegate clears this interpreter's flag.
                                  this.message_waiting = true;
                                  
                                  // The anonymous delegate captures this interpreter, so the
                                  // message object calls back into the instance that is waiting.
                                  Globals.game_message.main_proc += delegate{
                                      message_waiting = false;
                                  };
                                  
                                  
                              }
                              //#------------------------------------------------------------------------------
                              // * Show Choices
                              //#------------------------------------------------------------------------------
                              public bool command_102()
                              {
                                  // Same busy gate as command_101. If the window is free, the
                                  // choices are shown on their own and the interpreter waits on
                                  // them.
                                  if (!Globals.game_message.busy) // If Message window is not busy
                                  {
                                      this.setup_choices();
                                      this.set_message_waiting();
                                  }
                                  // setup_choices has already moved index past this line when the
                                  // choices fit, and returning false keeps update from moving it
                                  // again. If the choices did not fit, index stays put and the
                                  // command retries next frame.
                                  return false;
                              }
                              //#------------------------------------------------------------------------------
                              // * Setup Choices
                              //#------------------------------------------------------------------------------
                              public void setup_choices()
                              {
                                  // The text and choices together may occupy at most four lines.
                                  // Example: with 1 text line and 3 choices, 1 <= 4 - 3 holds and
                                  // the choices are added; with 2 text lines and 3 choices, 2 <= 1
                                  // fails, nothing is added and index is not advanced.
                                  if (Globals.game_message.texts.Count <= 4 - ((string[])this.@params[0]).Length)
                                  { // If number of choices which can be displayed is OK

                                      // Set choice item and choice count to message
                                      Globals.game_message.choice_start = Globals.game_message.texts.Count;
                                      // choice_start is the position in texts where the choices
                                      // begin, and choice_max is how many there are, so the window
                                      // can tell the choices apart from ordinary text.
                                      Globals.game_message.choice_max = ((string[])this.@params[0]).Length;
                                      foreach (string s in (string[])this.@params[0])
                                      {
                                          Globals.game_message.texts.Add(s);
                                      }
                                      // Cancel processing branch setting
                                      Globals.game_message.choice_cancel_type = (int)this.@params[1];
                                      // Set callback method
                                      Globals.game_message.choice_proc += delegate(int n)
                                      {
                                          // Stores the picked choice under the current indent,
                                          // where command_402 and command_403 look for it.
                                          // this.indent is read when the callback runs, but
                                          // execution is paused on the message until then, so it
                                          // is still the indent of the choice command.
                                          this.branch[this.indent] = n;
                                      };
                                      // Continue
                                      this.index++;
                                  }
                              }
                              //#------------------------------------------------------------------------------
                              // * When [**]
                              //#------------------------------------------------------------------------------
                              public bool command_402()
                              {

                                  // Enters this When body only if the recorded choice equals this
                                  // branch's choice number in params[0]. The entry is then
                                  // removed, so every later When or Cancel at the same indent
                                  // finds no key and skips. Otherwise the body is skipped and the
                                  // next When is tried.
                                  if (this.branch.ContainsKey(this.indent) && (int)this.branch[this.indent] == (int)this.@params[0])
                                  {
                                      this.branch.Remove(this.indent);
                                      return true;
                                  }
                                  // Fail : Add a line to be skipped because condition is not satisfied
                                  return this.command_skip();
                              }
                              //#------------------------------------------------------------------------------
                              // * When Choosing Cancel
                              //#------------------------------------------------------------------------------
                              public bool command_403()
                              {
                                  // If branch data is equivalent to cancel
                                  if (this.branch.ContainsKey(this.indent) && (int)this.branch[this.indent] == 4)
                                  {
                                      // 4 is the value this code compares against as the cancel
                                      // pick. A match consumes the entry and runs the cancel body;
                                      // any other value, or no entry at all, skips it.
                                      this.branch.Remove(this.indent);
                                      return true;
                                  }
                                  // Fail : Add a line to be skipped because condition is not satisfied
                                  return this.command_skip();
                              }
                              //#------------------------------------------------------------------------------
                              // * Conditional Branch
                              //#------------------------------------------------------------------------------
                              public bool command_111()
                              {

                                  // The result starts false, so an unknown condition type, and any
                                  // case whose inner guard fails (no original event, timer
                                  // stopped, actor missing, character missing), counts as not met
                                  // and leads to the Else body.
                                  bool result = false;
                                  switch ((int)this.@params[0])
                                  {
                                      case 0: // Switch
                                          // params[2] == 0 asks for ON and anything else asks for
                                          // OFF; comparing the two bools makes the result true
                                          // when the switch matches the requested state.
                                          result = Globals.game_switches[(int)this.@params[1]] == ((int)this.@params[2] == 0);
                                          break;
                                      case 1: // Variable
                                          {
                                              // The left side is always a variable. The right side
                                              // is either the constant in params[3] (params[2] ==
                                              // 0) or the variable whose id is params[3].
                                              int value1 = Globals.game_variables[(int)this.@params[1]];
                                              int value2;
                                              if ((int)this.@params[2] == 0)
                                              {
                                                  value2 = (int)this.@params[3];
                                              }
                                              else
                                              {
                                                  value2 = Globals.game_variables[(int)this.@params[3]];
                                              }
                                              // The comparison operator comes from params[4].
                                              // Values outside 0..5 leave the result false.
                                              switch ((int)this.@params[4])
                                              {
                                                  case 0: // value1 = value2
                                                      result = (value1 == value2);
                                                      break;
                                                  case 1: // value1 >= value2
                                                      result = (value1 >= value2);
                                                      break;
                                                  case 2: // value1 <= value2
                                                      result = (value1 <= value2);
                                                      break;
                                                  case 3: // value1 > value2
                                                      result = (value1 > value2);
                                                      break;
                                                  case 4: // value1 < value2
                                                      result = (value1 < value2);
                                                      break;
                                                  case 5: // value1 != value2
                                                      result = !(value1 == value2);
                                                      break;
                                              }
                                          }
                                          break;
                                      case 2: // Self Switch
                                          if (this.original_event_id > 0)
                                          {
                                              // The self-switch key is built from the map and the
                                              // original event plus the first character of the
                                              // letter string, so it still addresses the starting
                                              // event after event_id is zeroed by a map change.
                                              SelfSwitchKey key = default(SelfSwitchKey);
                                              key.mapId = this.map_id;
                                              key.eventId = this.original_event_id;
                                              key.character = ((string)this.@params[1])[0];
                                              if ((int)this.@params[2] == 0)
                                              {
                                                  result = Globals.game_self_switches[key];
                                              }
                                              else
                                              {
                                                  result = !Globals.game_self_switches[key];
                                              }
                                          }
                                          break;
                                      case 3: // Timer
                                          if (Globals.game_system.timer_working)
                                          {
                                              // The timer counts frames, so dividing by the frame
                                              // rate gives seconds. Example: 1800 frames at 60
                                              // frames per second is 30 seconds, which passes an
                                              // "at least 30" test and fails an "at most 29" test.
                                              float sec = Globals.game_system.timer / RGSS_XNA.Graphics.frame_rate;
                                              if ((int)this.@params[2] == 0)
                                              {
                                                  result = (sec >= (int)this.@params[1]);
                                              }
                                              else
                                              {
                                                  result = (sec <= (int)this.@params[1]);
                                              }
                                          }
                                          break;
                                      case 4: // Actor
                                          {
                                              Game_Actor actor = Globals.game_actors[(int)this.@params[1]];
                                              if (actor != null)
                                              {
                                                  switch ((int)this.@params[2])
                                                  {
                                                      case 0: // In party
                                                          // The actor counts as in the party when
                                                          // game_party.members contains this exact actor
                                                          // object.
                                                          result = Globals.game_party.members.Contains(actor); 
                                                          break;
                                                      case 1: // Name
                                                          result = (actor.name == (string)this.@params[3]);
                                                          break;
                                                  }
                                              }
                                          }
                                          break;
                                      case 6: // Character
                                          {
                                              Game_Character character = this.get_character((int)this.@params[1]);
                                              if (character != null)
                                              {
                                                  // Compares the character's facing with params[2],
                                                  // using the same 2/4/6/8 direction codes as
                                                  // elsewhere in this class.
                                                  result = (character.direction == (int)this.@params[2]);
                                              }
                                          }
                                          break;
                                      case 7: // Gold
                                          if ((int)this.@params[2] == 0)
                                          {
                                              // params[2] == 0 tests for at least the given gold,
                                              // and anything else tests for at most that amount.
                                              result = (Globals.game_party.gold >= (int)this.@params[1]);
                                          }
                                          else
                                          {
                                              result = (Globals.game_party.gold <= (int)this.@params[1]);
                                          }
                                          break;
                                      case 11: // Button
                                          // Uses press, which is true for as long as the button is
                                          // held, unlike the trigger helpers further down.
                                          result = RGSS_XNA.Input.press((RGSS_XNA.Command)this.@params[1]);
                                          break;
                                      case 12: // Script
                                          // A script condition runs through eval, and to_bool
                                          // turns its result into a bool. A query line such as
                                          // "can_see_player?" therefore decides the branch.
                                          result = to_bool(eval((string)this.@params[1]));
                                          break;
                                  }
                                  // A true result removes its entry at once, so an Else at this
                                  // indent will skip. A false result stays stored, so the matching
                                  // Else finds false and runs.
                                  this.branch[this.indent] = result;
                                  if ((bool)this.branch[this.indent] == true)
                                  {
                                      this.branch.Remove(this.indent);
                                      return true;
                                  }
                                  // Fail : Add a line to be skipped because condition is not satisfied
                                  return this.command_skip();
                              }

                              /// <summary>
                              /// Treats a nonzero int or float, or a true bool, as true. Every
                              /// other type, including null and strings, counts as false.
                              /// </summary>
                              private bool to_bool(object p)
                              {
                                  if (p is int)
                                      return ((int)p != 0);
                                  if (p is float)
                                      return ((float)p != 0.0f);
                                  if (p is bool)
                                      return ((bool)p == true);
                                  return false;
                              }
                              //#------------------------------------------------------------------------------
                              // * Else
                              //#------------------------------------------------------------------------------
                              public bool command_411()
                              {
                                  // The Else body runs only when the branch at this indent
                                  // recorded false. That entry is consumed, and if the branch was
                                  // taken there is no entry, so the Else is skipped.
                                  if (this.branch.ContainsKey(this.indent) && (bool)this.branch[this.indent] == false)
                                  {
                                      this.branch.Remove(this.indent);
                                      return true;
                                  }
                                  // Fail : Add a line to be skipped because condition is not satisfied
                                  return this.command_skip();
                              }
                              //#------------------------------------------------------------------------------
                              // * Loop
                              //#------------------------------------------------------------------------------
                              public bool command_112()
                              {

                                  // The loop header only marks where the loop starts. Its body
                                  // runs next, and the matching 413 line jumps back here.
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Repeat Above
                              //#------------------------------------------------------------------------------
                              public bool command_413()
                              {
                                  // Walks index back to the nearest earlier line at this command's
                                  // indent, which is the loop header; update's increment then
                                  // resumes at the first body line. Example: header at 3 with
                                  // indent 0, body at 4–6 with indent 1, repeat at 7 with indent
                                  // 0: index steps 6, 5, 4, 3 and stops, then update moves to 4.
                                  do
                                  {
                                      this.index--;
                                  }
                                  while (this.list[this.index].indent != this.indent);
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Break Loop
                              //#------------------------------------------------------------------------------
                              public bool command_113()
                              {
                                  // Scans forward for a repeat line (413) whose indent is below
                                  // this break's indent, meaning the end of an enclosing loop.
                                  // index stops on that line, and update's increment then leaves
                                  // the loop. Reaching the second-to-last line stops the scan
                                  // early with index there.
                                  do
                                  {
                                      this.index++;
                                      if (this.index >= this.list.Length - 1)
                                      {
                                          return true;
                                      }
                                  }
                                  while (this.list[this.index].code != 413 || this.list[this.index].indent >= this.indent);
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Exit Event Processing
                              //#------------------------------------------------------------------------------
                              public bool command_115()
                              {
                                  // Ending here behaves like reaching the end of the list: normal
                                  // runs drop the list, and parallel runs rewind.
                                  this.command_end();
                                  // When parallel execution of common event, continue this time
                                  if (this.running_parallel) { return false; }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Call Common Event
                              //#------------------------------------------------------------------------------
                              public bool command_117()
                              {
                                  // Create subinterpreter only when common event is valid
                                  CommonEvent common_event = Globals.data_common_events[(int)this.@params[0]];
                                  // An id with no common event defined makes this command do
                                  // nothing.
                                  if (common_event != null)
                                  {
                                      // The child is one level deeper, so the depth limit in
                                      // initialize stops runaway nesting. It is stored in
                                      // child_interpreter, so update drives it before doing any
                                      // more of this list.
                                      this.child_interpreter = new Game_Interpreter(this.depth + 1);
                                      // The child runs on behalf of the same event, so "this
                                      // event" commands inside the common event still address the
                                      // caller's event.
                                      this.child_interpreter.setup(common_event.list, this.event_id);
                                  }
                                  // Returning true lets update advance past this line and loop,
                                  // and on that pass the child is updated immediately, in the same
                                  // frame.
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Label
                              //#------------------------------------------------------------------------------
                              public bool command_118()
                              {

                                  // A label only marks a place for command_119 to jump to, so
                                  // running it does nothing.
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Jump to Label
                              //#------------------------------------------------------------------------------
                              public bool command_119()
                              {
                                  // Searches the whole list from the start, and the first label
                                  // with the same name wins. index is set to the label line
                                  // itself, so update's increment continues just after it. If no
                                  // label matches, execution simply carries on after the jump.
                                  string label_name = (string)this.@params[0];
                                  for (int i = 0; i < this.list.Length; i++)
                                  {
                                      // Search for event command in jump destination
                                      if (this.list[i].code == 118 && (string)this.list[i].parameters[0] == label_name)
                                      {
                                          this.index = i;
                                          return true;
                                      }
                                  }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Control Switches
                              //#------------------------------------------------------------------------------

                              public bool command_121()
                              {
                                  // Sets every switch from params[0] to params[1] inclusive.
                                  // params[2] == 0 means ON and any other value means OFF.
                                  for (int i = (int)this.@params[0]; i <= (int)this.@params[1]; i++)
                                  {
                                      Globals.game_switches[i] = ((int)this.@params[2] == 0);
                                  }
                                  // need_refresh makes the map re-evaluate its events;
                                  // setup_starting_event and command_205 act on this flag before
                                  // using the events.
                                  Globals.game_map.need_refresh = true;
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Control Variables
                              //#------------------------------------------------------------------------------
                              public bool command_122()
                              {
                                  // The value starts at 0, so source types not handled here, or a
                                  // missing actor or character, assign or apply zero.
                                  int value = 0;
                                  switch ((int)this.@params[3])
                                  {
                                      case 0: // Constant
                                          value = (int)this.@params[4];
                                          break;
                                      case 1: // Variable
                                          value = Globals.game_variables[(int)this.@params[4]];
                                          break;
                                      case 2: // Random number
                                          // Random gives an inclusive range from params[4] to
                                          // params[5]. Example: 3 and 7 give 3 + Next(5), which is
                                          // 3 to 7.
                                          value = (int)this.@params[4] + RGSS_XNA.rand.Next((int)this.@params[5] - (int)this.@params[4] + 1);
                                          break;
                                      case 4: // Actor
                                          {
                                              Game_Actor actor = Globals.game_actors[(int)this.@params[4]];
                                              if (actor != null)
                                              {
                                                  switch ((int)this.@params[5])
                                                  {
                                                      case 2: // HP
                                                          // The source index in params[5] picks the stat;
                                                          // values 0 and 1 have no case and leave the value at
                                                          // 0.
                                                          value = actor.hp;
                                                          break;
                                                      case 3: // SP
                                                          value = actor.mp;
                                                          break;
                                                      case 4: // maxHP
                                                          value = actor.maxhp;
                                                          break;
                                                      case 5: // maxSP
                                                          value = actor.maxmp;
                                                          break;
                                                  }
                                              }
                                          }
                                          break;
                                      case 6: // Characters
                                          {
                                              Game_Character character = this.get_character((int)this.@params[4]);
                                              if (character != null)
                                              {
                                                  switch ((int)this.@params[5])
                                                  {
                                                      case 0: // Map X coordinate
                                                          value = character.x;
                                                          break;
                                                      case 1: // Map Y coordinate
                                                          value = character.y;
                                                          break;
                                                      case 2: // Direction
                                                          value = character.direction;
                                                          break;
                                                      case 3: // Screen X coordinate
                                                          value = character.screen_x;
                                                          break;
                                                      case 4: // Screen Y coordinate
                                                          value = character.screen_y;
                                                          break;
                                                  }
                                              }
                                          }
                                          break;
                                      case 7: // Other
                                          switch ((int)this.@params[4])
                                          {
                                              case 0: // Map ID
                                                  value = Globals.game_map.map_id;
                                                  break;
                                              case 1: // Number of party members
                                                  value = Globals.game_party.members.Count;
                                                  break;
                                              case 2: // Gold
                                                  value = Globals.game_party.gold;
                                                  break;
                                              case 3: // Steps
                                                  value = Globals.game_party.steps;
                                                  break;
                                              case 4: // Play Time
                                                  // Play time in seconds, taken from the total frame
                                                  // count and the frame rate.
                                                  value = RGSS_XNA.Graphics.frame_count / RGSS_XNA.Graphics.frame_rate;
                                                  break;
                                              case 5: // Timer
                                                  // Timer seconds, using the same frame-to-second
                                                  // conversion as the conditional branch.
                                                  value = Globals.game_system.timer / RGSS_XNA.Graphics.frame_rate;
                                                  break;
                                          }
                                          break;
                                  }
                                  // Set value to variables
                                  for (int i = (int)this.@params[0]; i <= (int)this.@params[1]; i++)
                                  {
                                      // Variable id 10 is redirected to the current event's
                                      // self_var, both here and when storing below. A range that
                                      // includes 10 therefore needs event_id to name an event on
                                      // the current map.
                                      int op_val = 0;
                                      if (i != 10)
                                          op_val = Globals.game_variables[i];
                                      else
                                          op_val = this.current_event.self_var;

                                      switch ((int)this.@params[2])
                                      {
                                          case 0: // Substitute
                                              op_val = value;
                                              break;
                                          case 1: // Addition
                                              op_val += value;
                                              break;
                                          case 2: // Subtraction
                                              op_val -= value;
                                              break;
                                          case 3: // Multiplication
                                              op_val *= value;
                                              break;
                                          case 4: // Division
                                              // Division and remainder by zero leave the variable
                                              // unchanged. Integer division truncates toward zero,
                                              // for example -7 / 2 gives -3.
                                              if (value != 0)
                                                  op_val /= value;
                                              break;
                                          case 5: // Remainder
                                              if (value != 0)
                                                  op_val %= value;
                                              break;
                                      }
                                      // After each operation the result is clamped to ±99999999.
                                      // Example: 50000000 × 3 = 150000000 is stored as 99999999.
                                      if (op_val > 99999999)
                                          op_val = 99999999;

                                      if (op_val < -99999999)
                                          op_val = -99999999;

                                      if (i != 10)
                                          Globals.game_variables[i] = op_val;
                                      else
                                          this.current_event.self_var = op_val;
                                  }
                                  // Variable changes can alter which event pages apply, so a map
                                  // refresh is requested.
                                  Globals.game_map.need_refresh = true;
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Control Self Switch
                              //#------------------------------------------------------------------------------
                              public bool command_123()
                              {
                                  // Without an original event there is no self switch to address,
                                  // but the refresh is still requested.
                                  if (this.original_event_id > 0)
                                  {
                                      SelfSwitchKey key = default(SelfSwitchKey);
                                      key.mapId = this.map_id;
                                      key.eventId = this.original_event_id;
                                      key.character = ((string)this.@params[0])[0];
                                      // params[1] == 0 turns the switch ON.
                                      Globals.game_self_switches[key] = ((int)this.@params[1] == 0);

                                      // If the event's map is still loaded, its cached
                                      // selfSwitches array is updated as well. The slot is the
                                      // letter offset plus 4, so 'A' goes to 4 and 'B' goes to 5.
                                      if (Globals.game_map.map_id == this.map_id)
                                      {
                                          // If the event is on this map, redo preset
                                          Globals.game_map.events[this.original_event_id].selfSwitches[key.character - 'A' + 4] = ((int)this.@params[1] == 0);
                                      }
                                  }
                                  Globals.game_map.need_refresh = true;
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Control Timer
                              //#------------------------------------------------------------------------------
                              public bool command_124()
                              {
                                  // Starting converts seconds to frames. Example: 90 seconds at 60
                                  // frames per second sets the timer to 5400 and starts it
                                  // counting.
                                  if ((int)this.@params[0] == 0) // Start
                                  {
                                      Globals.game_system.timer = (int)this.@params[1]*RGSS_XNA.Graphics.frame_rate;
                                      Globals.game_system.timer_working = true;
                                  }
                                  // params[0] == 1 stops the timer, and any other value besides 0
                                  // does nothing.
                                  if ((int)this.@params[0] == 1) // End
                                  {
                                      Globals.game_system.timer_working = false;
                                  }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Change Gold
                              //#------------------------------------------------------------------------------
                              public bool command_125()
                              {
                                  // The sign from operate_value decides whether gold is added or
                                  // removed.
                                  int value = this.operate_value((int)this.@params[0], (int)this.@params[1], (int)this.@params[2]);
                                  Globals.game_party.gain_gold(value);
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Change Items
                              //#------------------------------------------------------------------------------
                              public bool command_126()
                              {
                                  // An item the party has never held reads as 0, because
                                  // TryGetValue sets n to its default. The new count is clamped to
                                  // 0..99; for example, 95 held plus 10 stores 99, and 3 held
                                  // minus 5 stores 0.
                                  int value = this.operate_value((int)this.@params[1], (int)this.@params[2], (int)this.@params[3]);
                                  int n;
                                  Globals.game_party._items.TryGetValue((int)this.@params[0], out n);
                                  Globals.game_party._items[(int)this.@params[0]] = Math.Max(0, Math.Min(99, n + value));
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Change Party Member
                              //#------------------------------------------------------------------------------
                              public bool command_129()
                              {
                                  // A missing actor makes this command do nothing, including the
                                  // map refresh.
                                  Game_Actor actor = Globals.game_actors[(int)this.@params[0]];
                                  if (actor != null)
                                  {
                                      if ((int)this.@params[1] == 0) // Add
                                      {
                                          // params[2] == 1 re-runs the actor's setup before
                                          // joining, which resets the actor's data.
                                          if ((int)this.@params[2] == 1) // Initialize
                                          {
                                              Globals.game_actors[(int)this.@params[0]].setup((int)this.@params[0]);
                                          }
                                          Globals.game_party.add_actor((int)this.@params[0]);
                                      }
                                      else                  // Remove
                                      {
                                          // Any params[1] other than 0 removes the actor.
                                          Globals.game_party.remove_actor((int)this.@params[0]);
                                      }
                                      Globals.game_map.need_refresh = true;
                                  }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Change Menu Access
                              //#------------------------------------------------------------------------------
                              public bool command_135()
                              {
                                  // params[0] == 0 disables the menu, and any other value enables
                                  // it.
                                  Globals.game_system.menu_disabled = ((int)this.@params[0] == 0);
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Transfer Player
                              //#------------------------------------------------------------------------------
                              public bool command_201()
                              {
                                  int mapid = 0, x = 0, y = 0, dir = 0;
                                  // Mode 0 uses literal map, x and y values; any other mode reads
                                  // them from variables. The facing in params[4] is a literal in
                                  // both modes.
                                  if ((int)this.@params[0] == 0) // Designate
                                  {
                                      mapid = (int)this.@params[1];
                                      x = (int)this.@params[2];
                                      y = (int)this.@params[3];
                                      dir = (int)this.@params[4];
                                  }
                                  else // Variable designation
                                  {
                                      mapid = Globals.game_variables[(int)this.@params[1]];
                                      x = Globals.game_variables[(int)this.@params[2]];
                                      y = Globals.game_variables[(int)this.@params[3]];
                                      dir = (int)this.@params[4];
                                  }
                                  // The transfer is only reserved here. index is moved past this
                                  // command and false is returned, so no further command runs in
                                  // this frame after the reservation.
                                  Globals.game_player.reserve_transfer(mapid, x, y, dir);
                                  this.index++;
                                  return false;
                              }
                              //#------------------------------------------------------------------------------
                              // * Move Event
                              //#------------------------------------------------------------------------------
                              public bool command_203()
                              {
                                  Game_Character character = this.get_character((int)this.@params[0]);
                                  if (character != null)
                                  {
                                      // Mode 0 moves to literal coordinates, mode 1 to coordinates
                                      // read from variables, and any other mode swaps places with
                                      // the character named in params[2].
                                      if ((int)this.@params[1] == 0) // Direct designation
                                      {
                                          character.moveto((int)this.@params[2], (int)this.@params[3]);
                                      }
                                      else if ((int)this.@params[1] == 1)  // Variable designation
                                      {
                                          int x = Globals.game_variables[(int)this.@params[2]];
                                          int y = Globals.game_variables[(int)this.@params[3]];
                                          character.moveto(x, y);
                                      }
                                      else                    // Switch with other event
                                      {
                                          // The old position is saved first, because the first
                                          // moveto overwrites it before the second character is
                                          // moved. If the other character is missing, neither one
                                          // moves.
                                          int old_x = character.x;
                                          int old_y = character.y;
                                          Game_Character other = get_character((int)this.@params[2]);
                                          if (other != null)
                                          {
                                              character.moveto(other.x, other.y);
                                              other.moveto(old_x, old_y);
                                          }
                                      }
                                      // Only 2, 4, 6 and 8 turn the character. Any other value,
                                      // such as 0, keeps the current facing.
                                      switch ((int)this.@params[4])
                                      {
                                          case 8: // Up
                                              character.turn_up();
                                              break;
                                          case 6: // Right
                                              character.turn_right();
                                              break;
                                          case 2: // Down
                                              character.turn_down();
                                              break;
                                          case 4: // Left
                                              character.turn_left();
                                              break;
                                      }
                                  }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Scroll Map
                              //#------------------------------------------------------------------------------
                              public bool command_204()
                              {
                                  // While the map is still scrolling, the command retries next
                                  // frame instead of starting a second scroll.
                                  if (Globals.game_map.scrolling)
                                  {
                                      return false;
                                  }
                                  // Starting scroll
                                  Globals.game_map.start_scroll((int)this.@params[0], (int)this.@params[1], (int)this.@params[2]);
                                  // Wait for scroll completion
                                  this.wait_count = (int)this.@params[1] * 256 / (int)Math.Pow(2, (int)this.@params[2]);
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Run Move Route
                              //#------------------------------------------------------------------------------
                              public bool command_205()
                              {
                                  // A pending refresh is applied before the character lookup, so
                                  // the route is given to the map's events as they are after the
                                  // latest changes.
                                  if (Globals.game_map.need_refresh) // *Temporary. Bothers to repeat if not carried out
                                  {
                                      Globals.game_map.refresh();
                                  }
                                  Game_Character character = this.get_character((int)this.@params[0]);
                                  if (character != null)
                                  {
                                      character.force_move_route((MoveRoute)this.@params[1]);
                                      // Only routes with their wait flag set block this list;
                                      // update then holds until the character's forced route ends.
                                      if (((MoveRoute)this.@params[1]).wait) // when waiting
                                      {
                                          this.moving_character = character;
                                      }
                                  }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Change Transparency
                              //#------------------------------------------------------------------------------
                              public bool command_211()
                              {
                                  // params[0] == 0 makes the player transparent.
                                  Globals.game_player.transparent = ((int)this.@params[0] == 0);
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Show Animation
                              //#------------------------------------------------------------------------------
                              public bool command_212()
                              {
                                  Game_Character character = this.get_character((int)this.@params[0]);
                                  if (character != null)
                                  {
                                      character.animation_id = (int)this.@params[1];
                                  }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Show Balloon Icon
                              //#------------------------------------------------------------------------------
                              public bool command_213()
                              {
                                  Game_Character character = this.get_character((int)this.@params[0]);
                                  if (character != null)
                                  {
                                      character.balloon_id = (int)this.@params[1];
                                  }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Erase Event
                              //#------------------------------------------------------------------------------
                              public bool command_214()
                              {
                                  // Erases the event running this list, if one is known. Advancing
                                  // index here and returning false stops this frame, so nothing
                                  // more of the erased event's list runs now.
                                  if (this.event_id > 0)
                                  {
                                      Globals.game_map.events[this.event_id].erase();
                                  }
                                  this.index++;
                                  return false;
                              }
                              //#------------------------------------------------------------------------------
                              // * Fade Out Screen
                              //#------------------------------------------------------------------------------
                              public bool command_221()
                              {
                                  // While a message is visible, the fade retries each frame.
                                  // Afterwards it lasts 30 frames, and the list waits for it to
                                  // finish.
                                  if (Globals.game_message.visible)
                                  {
                                      return false;
                                  }
                                  this.screen.start_fadeout(30);
                                  this.wait_count = 30;
                                  return true;
                              }

                              //#------------------------------------------------------------------------------
                              // * Fade In Screen
                              //#------------------------------------------------------------------------------
                              public bool command_222()
                              {
                                  // Same gating as the fade-out: fade in over 30 frames and wait
                                  // for it to complete.
                                  if (Globals.game_message.visible)
                                  {
                                      return false;
                                  }
                                  this.screen.start_fadein(30);
                                  this.wait_count = 30;
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Tone Change
                              //#------------------------------------------------------------------------------
                              public bool command_223()
                              {
                                  // params[1] is the duration in frames. When the wait flag in
                                  // params[2] is set, that duration also becomes the wait.
                                  this.screen.start_tone_change((RGSS_XNA.Tone)this.@params[0], (int)this.@params[1]);
                                  if ((bool)this.@params[2])
                                  {
                                      this.wait_count = (int)this.@params[1];
                                  }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Flash Screen
                              //#------------------------------------------------------------------------------
                              public bool command_224()
                              {
                                  RGSS_XNA.Color c = (RGSS_XNA.Color)this.@params[0];
                                  // The screen receives a new Color built from the command's
                                  // components, not the Color object stored in the command's
                                  // parameters.
                                  this.screen.start_flash( new RGSS_XNA.Color(c.red, c.green, c.blue, c.alpha),(int)this.@params[1]);
                                  if ((bool)this.@params[2])
                                  {
                                      this.wait_count = (int)this.@params[1];
                                  }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Shake Screen
                              //#------------------------------------------------------------------------------
                              public bool command_225()
                              {
                                  // params[2] is the duration, which is also used as the wait when
                                  // params[3] is set.
                                  this.screen.start_shake((int)this.@params[0], (int)this.@params[1], (int)this.@params[2]);
                                  if ((bool)this.@params[3])
                                  {
                                      this.wait_count = (int)this.@params[2];
                                  }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Wait
                              //#------------------------------------------------------------------------------
                              public bool command_230()
                              {
                                  // update's wait gate spends these frames before the next command
                                  // runs.
                                  this.wait_count = (int)this.@params[0];
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Show Picture
                              //#------------------------------------------------------------------------------
                              public bool command_231()
                              {
                                  int x, y;
                                  if ((int)this.@params[3] == 0) // Direct designation
                                  {
                                      // In direct mode the picture is shifted only when the map's
                                      // display offset is negative, by that offset divided by 8.
                                      // Example: display_x -64 adds 8 to x, and a display_x of 0
                                      // or more adds nothing. Variable mode uses the variables
                                      // without any shift.
                                      x = (int)this.@params[4] - (Math.Min(Globals.game_map.display_x, 0) / 8);
                                      y = (int)this.@params[5] - (Math.Min(Globals.game_map.display_y, 0) / 8);
                                  }
                                  else            // Designated by Variables
                                  {
                                      x = Globals.game_variables[(int)this.@params[4]];
                                      y = Globals.game_variables[(int)this.@params[5]];
                                  }
                                  // params[0] selects the picture slot on the screen, and
                                  // params[1] is the image name passed to show.
                                  this.screen.pictures[(int)this.@params[0]].show((string)this.@params[1], (int)this.@params[2],
                                              x, y, (int)this.@params[6], (int)this.@params[7], (int)this.@params[8], (int)this.@params[9]);
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Move Picture
                              //#------------------------------------------------------------------------------
                              public bool command_232()
                              {
                                  int x, y;
                                  if ((int)this.@params[2] == 0) // Direct designation
                                  {
                                      x = (int)this.@params[3];
                                      y = (int)this.@params[4];
                                  }
                                  else            // Designated by Variables
                                  {
                                      x = Globals.game_variables[(int)this.@params[3]];
                                      y = Globals.game_variables[(int)this.@params[4]];
                                  }
                                  this.screen.pictures[(int)this.@params[0]].move((int)this.@params[1],
                                              x, y, (int)this.@params[5], (int)this.@params[6], (int)this.@params[7], (int)this.@params[8], (int)this.@params[9]);
                                  // params[9] is passed to move as its last argument and also
                                  // becomes the wait length when params[10] is set.
                                  if ((bool)this.@params[10])
                                  {
                                      this.wait_count = (int)this.@params[9];
                                  }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Rotate Picture
                              //#------------------------------------------------------------------------------
                              public bool command_233()
                              {
                                  this.screen.pictures[(int)this.@params[0]].rotate((int)this.@params[1]);
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Change Picture Color Tone
                              //#------------------------------------------------------------------------------
                              public bool command_234()
                              {
                                  // params[2] is the duration, reused as the wait when params[3]
                                  // is set.
                                  this.screen.pictures[(int)this.@params[0]].start_tone_change(this.@params[1] as RGSS_XNA.Tone,(int)this.@params[2]);
                                  if ((bool)this.@params[3])
                                  {
                                      this.wait_count = (int)this.@params[2];
                                  }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Erase Picture
                              //#------------------------------------------------------------------------------
                              public bool command_235()
                              {
                                  this.screen.pictures[(int)this.@params[0]].erase();
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Set up Weather Effects
                              //#------------------------------------------------------------------------------
                              public bool command_236()
                              {
                                  // params[2] is the duration passed to weather, reused as the
                                  // wait when params[3] is set.
                                  this.screen.weather((int)this.@params[0], (int)this.@params[1], (int)this.@params[2]);

                                  if ((bool)this.@params[3])
                                  {
                                      this.wait_count = (int)this.@params[2];
                                  }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Play BGM
                              //#------------------------------------------------------------------------------
                              public bool command_241()
                              {
                                  ((BGM)this.@params[0]).play();
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Fade Out BGM
                              //#------------------------------------------------------------------------------
                              public bool command_242()
                              {
                                  // The fade time is multiplied by 1000 before being passed on, so
                                  // a parameter of 3 becomes 3000.
                                  RGSS_XNA.Sound.bgm_fade((int)this.@params[0]*1000);
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Play BGS
                              //#------------------------------------------------------------------------------
                              public bool command_245()
                              {
                                  ((BGS)this.@params[0]).play();
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Play ME
                              //#------------------------------------------------------------------------------
                              public bool command_249()
                              {
                                  ((ME)this.@params[0]).play();
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Fade Out BGS
                              //#------------------------------------------------------------------------------
                              public bool command_246()
                              {
                                  // Same ×1000 scaling as the BGM fade.
                                  RGSS_XNA.Sound.bgs_fade((int)this.@params[0]*1000);
                                  return true;
                              }

                              //#------------------------------------------------------------------------------
                              // * Play SE
                              //#------------------------------------------------------------------------------
                              public bool command_250()
                              {
                                  ((SE)this.@params[0]).play();
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Stop SE
                              //#------------------------------------------------------------------------------
                              public bool command_251()
                              {
                                  RGSS_XNA.Sound.stop_SE();
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Change HP
                              //#------------------------------------------------------------------------------
                              public bool command_311()
                              {
                                  // The change is computed once and applied to each actor selected
                                  // by params[0].
                                  int value = this.operate_value((int)this.@params[1], (int)this.@params[2], (int)this.@params[3]);

                                  foreach (Game_Actor actor in iterate_actor_id((int)this.@params[0]))
                                  {
                                      // No change if already dead
                                      if (!actor.dead)
                                      {
                                          // If resulting value is 0, or allow set to 0 is OFF
                                          if ((bool)this.@params[4] == false && actor.hp + value <= 0)
                                          {
                                              actor.hp = 1; // If result is HP0 and permit zero is OFF, set it to 1
                                          }
                                          else
                                          {
                                              actor.hp += value; // Apply process results
                                          }
                                      }
                                  }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Change SP
                              //#------------------------------------------------------------------------------
                              public bool command_312()
                              {

                                  // Unlike the HP change, there is no dead check and no floor; the
                                  // signed value is added to mp for every selected actor.
                                  int value = this.operate_value((int)this.@params[1], (int)this.@params[2], (int)this.@params[3]);

                                  foreach (Game_Actor actor in iterate_actor_id((int)this.@params[0]))
                                  {
                                      actor.mp += value;
                                  }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Recover All
                              //#------------------------------------------------------------------------------
                              public bool command_314()
                              {
                                  // Every actor selected by params[0] is fully restored, whether
                                  // the parameter names the whole party or a single actor id.
                                  foreach (Game_Actor actor in iterate_actor_id((int)this.@params[0]))
                                  {
                                      actor.recover_all();
                                  }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Change HP/SP Maximum Value
                              //#------------------------------------------------------------------------------
                              public bool command_317()
                              {
                                  // params[1] picks the stat (0 for max HP, 1 for max SP), and the
                                  // signed value from operate_value is added to it.
                                  int value = this.operate_value((int)this.@params[2], (int)this.@params[3], (int)this.@params[4]);
                                  Game_Actor actor = Globals.game_actors[(int)this.@params[0]];
                                  if (actor != null)
                                  {
                                      switch ((int)this.@params[1])
                                      {
                                          case 0: // HP
                                              actor.maxhp += value;
                                              break;
                                          case 1: // SP
                                              actor.maxmp += value;
                                              break;
                                      }
                                  }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Change Actor Name
                              //#------------------------------------------------------------------------------
                              public bool command_320()
                              {
                                  // An unknown actor id leaves the name unchanged.
                                  Game_Actor actor = Globals.game_actors[(int)this.@params[0]];
                                  if (actor != null)
                                  {
                                      actor.name = (string)this.@params[1];
                                  }
                                  return true;
                              }
                              //#------------------------------------------------------------------------------
                              // * Change Actor Graphic
                              //#------------------------------------------------------------------------------
                              public bool command_322()
                              {
                                  Game_Actor actor = Globals.game_actors[(int)this.@params[0]];
                                  if (actor != null)
                                  {
                                      // params[1] and params[2] form the first name and index
                                      // pair, and params[3] and params[4] the second, passed to
                                      // set_graphic in that order.
                                      actor.set_graphic((string)this.@params[1], (int)this.@params[2],
                                              (string)this.@params[3], (int)this.@params[4]);
                                  }
                                  // The player is refreshed even when the actor was not found.
                                  Globals.game_player.refresh();
                                  return true;
                              }

                              //#------------------------------------------------------------------------------
                              // * Game Over
                              //#------------------------------------------------------------------------------
                              public bool command_353()
                              {
                                  // Queues the game-over scene and stops. From now on update's
                                  // next_scene gate holds every later call.
                                  Globals.game_temp.next_scene = "gameover";
                                  return false;
                              }
                              //#------------------------------------------------------------------------------
                              // * Return to Title
                              //#------------------------------------------------------------------------------
                              public bool command_354()
                              {
                                  // Queues the title scene and stops, like the game-over command.
                                  Globals.game_temp.next_scene = "title";
                                  return false;
                              }
                              //#------------------------------------------------------------------------------
                              // * Script
                              //#------------------------------------------------------------------------------
                              public bool command_355()
                              {
                                  // The script is joined from this line and every directly
                                  // following 655 continuation line, with a newline after each.
                                  // Each line consumed moves index forward, so update's increment
                                  // lands after the whole block.
                                  string script = (string)this.@params[0] + "\n";
                                  while (true)
                                  {
                                      if (this.list[this.index + 1].code != 655)
                                          break;

                                      script = script + (string)list[this.index + 1].parameters[0] + "\n";
                                      this.index++;
                                  }
                                  // The result of eval is discarded for script commands; only the
                                  // conditional branch uses eval's return value.
                                  this.eval(script);
                                  return true;
                              }
        #endregion


        #region Script_processing

        /// <summary>
        /// eval splits scripts on newline characters only.
        /// </summary>
        private char[] splitters = new char[] { '\n' };
        /// <summary>
        /// Interpreter for a called common event. While it is set and running, update runs it and
        /// nothing else.
        /// </summary>
        private Game_Interpreter child_interpreter;
        /// <summary>
        /// Arguments of the command being executed. execute_command sets them, and command_101
        /// replaces them with the choice line's arguments before calling setup_choices.
        /// </summary>
        private object[] @params;
        /// <summary>
        /// When true, reaching the end of the list (or an exit command) rewinds to the start
        /// instead of ending, and the end-of-list path returns false.
        /// </summary>
        public bool running_parallel;
        /// <summary>
        /// Toggled by the start_skippable_context and end_skippable_context script lines. update
        /// reads it to let the main interpreter skip forward on the C button.
        /// </summary>
        private bool skippable;

        /// <summary>
        /// Matches a leading identifier.
        /// </summary>
        Regex reg_root_element = new Regex(@"^\w+");
        /// <summary>
        /// Matches each dot-prefixed member name.
        /// </summary>
        Regex reg_deeper_members = new Regex(@"\.(\w+)");
        /// <summary>
        /// Matches digits directly after an opening parenthesis or a comma.
        /// </summary>
        Regex reg_params = new Regex(@"[\(,\,](\d+)");

        /// <summary>
        /// Separators for splitting set_level calls: "set_level(3)" splits into "set_level" and
        /// "3".
        /// </summary>
        private char[] splitters_method = new char[] { '(', ')', '>', '.', ',' };

        /// <summary>
        /// Processes a script line by line: lines starting with # are skipped, set_level calls are
        /// parsed, and a fixed set of exact lines call helpers. A query line returns its value
        /// immediately, ending the script; an action continues with the next line. Any other line
        /// goes to RGSS_XNA.ExpressionEvaluator with this interpreter and the Globals type, and the
        /// script returns the last such value, or 0 if there was none.
        /// </summary>
        internal object eval(String script)
        {
            String[] lines = script.Split(splitters);
            object value = 0;

            for (int a = 0; a < lines.Length; a++ )
            {
                if (lines[a].StartsWith("#"))
                    continue; //#A Comment

                // Any line starting with set_level is handled here, before the exact matches. Its
                // first argument must parse as an int, or int.Parse throws.
                if (lines[a].StartsWith("set_level"))
                {
                    // Empty pieces are dropped, so pars[1] is the first argument. Example:
                    // "set_level(12)" gives {"set_level", "12"}.
                    string[] pars = lines[a].Split(splitters_method, StringSplitOptions.RemoveEmptyEntries);
                    set_level(int.Parse(pars[1]));
                    continue;
                }

                // Matching is exact. A line with leading spaces, trailing spaces or a trailing
                // carriage return matches no case and goes to the evaluator instead.
                switch (lines[a])
                {
                    // The newline that command_355 appends after the last line leaves an empty
                    // final piece, which this case skips.
                    case "":
                        continue;

                    // Query cases return at once, so any lines after a query in the same script
                    // are never processed. A query should end its script, as in a conditional
                    // branch.
                    case "trigger_C?":
                        return trigger_C();


                    // While this is set, holding C in update jumps forward to the matching end
                    // line; see update.
                    case "start_skippable_context":
                        skippable = true;
                        continue;

                    case "end_skippable_context":
                        skippable = false;
                        continue;

                    // Re-centres the view on the player; see center_player for the scene it
                    // requires.
                    case "$game_player.center":
                        center_player();
                        continue;

                    case "$game_player.moving?":
                        return Globals.game_player.moving;

                    // Lock and unlock set and clear the player's crate_event reference to the
                    // current event.
                    case "lock_player":
                        lock_player();
                        continue;

                    case "unlock_player":
                        unlock_player();
                        continue;

                    case "hit_event_l":
                        hit_event_l();
                        continue;

                    case "hit_event_t":
                        hit_event_t();
                        continue;

                    case "hit_event_b":
                        hit_event_b();
                        continue;

                    case "hit_event_r":
                        hit_event_r();
                        continue;

                    // Queues the shooter scene; update's next_scene gate then halts further
                    // commands.
                    case "setup_shooter":
                        setup_shooter();
                        continue;

                    case "ce_passable_tt?":
                        return ce_passable_tt();

                    case "ce_passable_rr?":
                        return ce_passable_rr();

                    case "ce_passable_bb?":
                        return ce_passable_bb();

                    case "ce_passable_ll?":
                        return ce_passable_ll();

                    case "delete_event":
                        delete_event();
                        continue;

                    // Calls use_visibility_as_passability on the event running this script and
                    // moves on to the next line.
                    case "current_event.use_visibility_as_passability":
                        current_event.use_visibility_as_passability();
                        continue;

                    case "effect_narcotic_bullet":
                        effect_narcotic_bullet();
                        continue;

                    case "effect_jamming_bullet":
                        effect_jamming_bullet();
                        continue;

                    case "current_event.move_failed":
                        return current_event.move_failed;

                    case "current_event.trigger_activation":
                        current_event.trigger_activation();
                        continue;

                    case "current_event.reset_pathfinding":
                        current_event.reset_pathfinding();
                        continue;

                    case "!player_inline?":
                        return !player_inline();

                    case "player_inline_any?":
                        return player_inline_any();

                    case "player_inline?":
                        return player_inline();

                    case "can_see_player_any?":
                        return can_see_player_any();

                    case "!player_inline_any?":
                        return !player_inline_any();

                    case "no_event_above?":
                        return no_event_above();

                    // Resets map events, switches and variables as described at reset_map_events,
                    // without reloading the map.
                    case "reset_map_events":
                        reset_map_events();
                        continue;

                    case "ce_passable_t?":
                        return ce_passable_t();
                        

                    case "ce_passable_r?":
                        return ce_passable_r();

                    case "ce_passable_b?":
                        return ce_passable_b();

                    case "ce_passable_l?":
                        return ce_passable_l();

                    case "$game_player.move_failed":
                        return Globals.game_player.move_failed;

                    case "trigger_X?":
                        return trigger_X();

                    case "g_passable_t?":
                        return g_passable_t();

                    case "g_passable_r?":
                        return g_passable_r();

                    case "g_passable_b?":
                        return g_passable_b();

                    case "g_passable_l?":
                        return g_passable_l();

                    case "any_event_above?":
                        return any_event_above();

                    case "current_event.restore_direction":
                        current_event.restore_direction();
                        continue;

                    case "current_event.moving?":
                        return current_event.moving;

                    case "current_event.save_direction":
                        current_event.save_direction();
                        continue;

                    case "can_see_player?":
                        return can_see_player();

                    // Resets the map state and sends the player back to the stored restart point.
                    case "restart_map":
                        restart_map();
                        continue;

                        
                    // Unmatched lines are echoed to the console, then evaluated. The value is
                    // kept, and the next line continues.
                    default:
                        Console.WriteLine(lines[a]);
                        value = RGSS_XNA.ExpressionEvaluator.eval(lines[a], this, typeof(Globals));
                        break;
                }
            }
            
            // The value of the last evaluated line, or 0 if every line was a comment, an empty
            // line or a handled action.
            return value;
        }

        /// <summary>
        /// Centres the map view on the player's tile and rebuilds the map's sprites. The cast
        /// requires the current scene to be a Scene_Map and throws otherwise.
        /// </summary>
        private static void center_player()
        {
            Globals.game_player.center(Globals.game_player.x, Globals.game_player.y);
            ((Scene_Map)Globals.scene).refresh_spriteset();
        }

        /// <summary>
        /// Map events and state are reset before the new map is set up, so the self-switch reset
        /// uses this interpreter's map_id, not the restart map's. Switch 5 is then set ON, the
        /// restart map is loaded, and the player is placed on the stored start tile.
        /// </summary>
        private void restart_map()
        {
            reset_map_events();

            Globals.game_switches[5] = true;
            Globals.game_map.setup(Globals.data_restart.map_id);
            Globals.game_player.moveto(Globals.data_restart.start_x, Globals.data_restart.start_y);
        }
        /// <summary>
        /// True when the player is level with the running event and on the side it faces, with no
        /// check of what lies between. Example: an event at (5,5) facing down sees a player at
        /// (5,9) but not one at (5,3). The player on the event's own tile counts as in line, and a
        /// facing other than 2/4/6/8 always returns true.
        /// </summary>
        public bool player_inline()
        {

            Game_Event current = Globals.game_map.events[event_id];
            int cx = current.x;
            int cy = current.y;
            switch (current.direction)
            {
                case 2: // down
                    if (Globals.game_player.x != cx)
                        return false;
                    if (Globals.game_player.y < cy)
                        return false;
                    break;

                case 4: // left
                    if (Globals.game_player.y != cy)
                        return false;
                    if (Globals.game_player.x > cx)
                        return false;
                    break;

                case 6: // right
                    if (Globals.game_player.y != cy)
                        return false;
                    if (Globals.game_player.x < cx)
                        return false;
                    break;

                case 8: // up
                    if (Globals.game_player.x != cx)
                        return false;
                    if (Globals.game_player.y > cy)
                        return false;
                    break;
            }

            return true;
        }

        /// <summary>
        /// True when the player shares a row or a column with the current event, regardless of
        /// facing or distance.
        /// </summary>
        public bool player_inline_any()
        {
            Game_Event current = current_event;
            return (current.x == Globals.game_player.x) || (current.y == Globals.game_player.y);
        }

        /// <summary>
        /// The double-letter variants test the tile two steps away in a direction, while the
        /// single-letter variants further down test the adjacent tile.
        /// </summary>
        public bool ce_passable_tt()
        {
            return ce_passable(current_event.x, current_event.y - 2);
        }

        public bool ce_passable_bb()
        {
            return ce_passable(current_event.x, current_event.y + 2);
        }

        public bool ce_passable_ll()
        {
            return ce_passable(current_event.x - 2, current_event.y);
        }

        public bool ce_passable_rr()
        {
            return ce_passable(current_event.x + 2, current_event.y);
        }

        public bool ce_passable_t()
        {
            return ce_passable(current_event.x, current_event.y - 1);
        }

        public bool ce_passable_b()
        {
            return ce_passable(current_event.x, current_event.y + 1);
        }

        public bool ce_passable_l()
        {
            return ce_passable(current_event.x - 1, current_event.y);
        }

        public bool ce_passable_r()
        {
            return ce_passable(current_event.x + 1, current_event.y);
        }

        /// <summary>
        /// Asks the running event whether the given tile is passable for it; every ce_passable_
        /// variant funnels through here.
        /// </summary>
        public bool ce_passable(int x, int y)
        {
            return Globals.game_map.events[event_id].passable(x, y);
        }

        public bool g_passable_t()
        {
            return g_passable(current_event.x, current_event.y - 1);
        }

        public bool g_passable_b()
        {
            return g_passable(current_event.x, current_event.y + 1);
        }

        public bool g_passable_l()
        {
            return g_passable(current_event.x - 1, current_event.y);
        }

        public bool g_passable_r()
        {
            return g_passable(current_event.x + 1, current_event.y);
        }

        /// <summary>
        /// Like ce_passable, except that the player's own tile always counts as passable, so the
        /// event's path can lead onto the player.
        /// </summary>
        public bool g_passable(int x, int y)
        {
            if (Globals.game_player.x == x && Globals.game_player.y == y)
                return true;

            return Globals.game_map.events[event_id].passable(x, y);
        }


        /// <summary>
        /// First applies the same row-or-column and facing checks as player_inline, using the given
        /// direction. It then walks from the event one tile at a time in that direction: reaching
        /// the player returns true, and the walk goes on only while the tile just stepped onto is
        /// visible. The player is tested before visibility, so the player's own tile need not be
        /// visible.
        /// </summary>
        public bool can_see_player_dir(int dir)
        {
            Game_Event current = Globals.game_map.events[event_id];
            int cx = current.x;
            int cy = current.y;
            switch (dir)
            {
                case 2: //down
                    if (Globals.game_player.x != cx)
                        return false;
                    if (Globals.game_player.y < cy)
                        return false;
                    break;

                case 4: //left
                    if (Globals.game_player.y != cy)
                        return false;
                    if (Globals.game_player.x > cx)
                        return false;
                    break;

                case 6: //right
                    if (Globals.game_player.y != cy)
                        return false;
                    if (Globals.game_player.x < cx)
                        return false;
                    break;

                case 8: //up
                    if (Globals.game_player.x != cx)
                        return false;
                    if (Globals.game_player.y > cy)
                        return false;
                    break;
            }

            // Example: an event at (2,2) looking right with the player at (5,2): the walk steps to
            // (3,2) and (4,2), which must be visible, then reaches (5,2) and returns true. A
            // non-visible (3,2) ends the walk with false.
            do
            {
                switch (dir)
                {
                    case 2: //down
                        cy++;
                        break;

                    case 4: //left
                        cx--;
                        break;

                    case 6: //right
                        cx++;
                        break;

                    case 8: //up
                        cy--;
                        break;
                }
                if (Globals.game_player.x == cx && Globals.game_player.y == cy)
                {
                    return true;
                }

            }
            while (Globals.game_map.visible(cx, cy));

            return false;

        }

        /// <summary>
        /// Uses the event's own facing for the walk. The pre-check only requires a shared row or
        /// column, so a player behind the event fails once the walk reaches a non-visible tile.
        /// </summary>
        public bool can_see_player()
        {
            Game_Event current = Globals.game_map.events[event_id];
            int cx = current.x;
            int cy = current.y;

            if (Globals.game_player.x != cx && Globals.game_player.y != cy)
                return false;

            do
            {
                switch (current.direction)
                {
                    case 2: //down
                        cy++;
                        break;

                    case 4: //left
                        cx--;
                        break;

                    case 6: //right
                        cx++;
                        break;

                    case 8: //up
                        cy--;
                        break;
                }
                if (Globals.game_player.x == cx && Globals.game_player.y == cy)
                    return true;

            }
            while (Globals.game_map.visible(cx, cy));

            return false;

        }

        /// <summary>
        /// Automatically rotates event in player direction, if visible
        /// </summary>
        public bool can_see_player_any()
        {
            // A local named current_event hides the property of the same name within this method.
            Game_Event current_event = Globals.game_map.events[event_id];
            int cx = current_event.x;
            int cy = current_event.y;

            // The direction is chosen toward the player instead of taken from the event's facing.
            // With the player on the same column, it is down when the player is below and up
            // otherwise; with the player on the same row, right or left.
            if ((Globals.game_player.x != cx) && (Globals.game_player.y != cy))
                return false;

            int dir;
            if (cx == Globals.game_player.x)
            {
                if (Globals.game_player.y > cy)
                    dir = 2;
                else
                    dir = 8;
            }
            else
            {
                if (Globals.game_player.x > cx)
                    dir = 6;
                else
                    dir = 4;
            }


            do
            {
                switch (dir)
                {
                    case 2: //down
                        cy++;
                        break;

                    case 4: //left
                        cx--;
                        break;

                    case 6: //right
                        cx++;
                        break;

                    case 8: //up
                        cy--;
                        break;
                }
                if (Globals.game_player.x == cx && Globals.game_player.y == cy)
                {
                    // On success the event is turned to face the player before returning, which is
                    // the rotation named in the summary.
                    current_event.set_direction(dir);
                    return true;
                }

            }
            while (Globals.game_map.visible(cx, cy));

            return false;

        }

        /// <summary>
        /// Clears the player's shooter-ending flag, resets the self switches of this interpreter's
        /// map, and zeroes switches and variables 0 to 59, leaving switches 5 and 35 untouched.
        /// Variables have no exceptions. Finally, the map's events are returned to their stored
        /// positions.
        /// </summary>
        public void reset_map_events()
        {
            Globals.game_player.shooter_ending = false;

            Globals.game_self_switches.reset_map(map_id);
            for(int a = 0; a < 60; a++)
            {
                if(a != 5 && a != 35)
                    Globals.game_switches[a] = false;

                Globals.game_variables[a] = 0;
            }

            Globals.game_map.restore_event_position();
        }

        /// <summary>
        /// The event_id parameter hides the field. The key still uses this interpreter's map_id, so
        /// it can only address events on the map where this list started. A value of 0 sets the
        /// switch ON, and the refresh is requested even when event_id is 0 or below.
        /// </summary>
        public bool control_selfswitch(int event_id, char switch_ch, int value)
        {
            if (event_id > 0)
            {
                SelfSwitchKey key = new SelfSwitchKey(map_id, event_id, switch_ch);
                Globals.game_self_switches[key] = (value == 0);
            }


            Globals.game_map.need_refresh = true;
            return true;
        }


        /// <summary>
        /// Looks up the running event on the current map by event_id. Every script helper that uses
        /// it needs event_id to name an event present there.
        /// </summary>
        public Game_Event current_event
        {
            get { return Globals.game_map.events[this.event_id]; }
        }






        /// <summary>
        /// True when the player stands on the current event's tile, or when more than one event
        /// occupies it. The current event is one of those counted by events_xy, hence the threshold
        /// of more than one.
        /// </summary>
        public bool any_event_above()
        {
            Game_Event current = current_event;

            if (Globals.game_player.x == current.x && Globals.game_player.y == current.y)
                return true;

            if (Globals.game_map.events_xy(current.x, current.y).Count > 1)
                return true;

            return false;
        }

        /// <summary>
        /// Exact negation of any_event_above.
        /// </summary>
        public bool no_event_above()
        {
            if (!any_event_above())
                return true;

            return false;
        }

        /// <summary>
        /// Finds the tile directly in front of the current event by its facing; a facing other than
        /// 2/4/6/8 targets the event's own tile. Every event there whose name contains "GUARD" gets
        /// control_selfswitch('D', 0) called on it; in this class's own control_selfswitch, a value
        /// of 0 means ON.
        /// </summary>
        public void effect_narcotic_bullet()
        {        
            Game_Event current = current_event;

            int cx = current.x;
            int cy = current.y;
            switch (current.direction)
            {
                case 2: //down
                    cy++;
                    break;

                case 4: //left
                    cx--;
                    break;

                case 6: //right
                    cx++;
                    break;

                case 8: //up
                    cy--;
                    break;
            }

            RList<Game_Event> events = Globals.game_map.events_xy(cx, cy);
            foreach (Game_Event ev in events)
            {
                if (ev.name.Contains("GUARD"))
                {
                    ev.control_selfswitch('D', 0);
                }
            }
        }

        /// <summary>
        /// Same targeting as effect_narcotic_bullet, but it affects events whose name contains
        /// "ROBOT" instead of "GUARD".
        /// </summary>
        public void effect_jamming_bullet()
        {        
            Game_Event current = current_event;

            int cx = current.x;
            int cy = current.y;
            switch (current.direction)
            {
                case 2: //down
                    cy++;
                    break;

                case 4: //left
                    cx--;
                    break;

                case 6: //right
                    cx++;
                    break;

                case 8: //up
                    cy--;
                    break;
            }

            RList<Game_Event> events = Globals.game_map.events_xy(cx, cy);
            foreach (Game_Event ev in events)
            {
                if (ev.name.Contains("ROBOT"))
                {
                    ev.control_selfswitch('D', 0);
                }
            }
        }

        /// <summary>
        /// Records the player's current tile and map as the point that restart_map returns to.
        /// </summary>
        public void set_data_restart()
        {
            Globals.data_restart = new Restart_Data();
            Globals.data_restart.start_x = Globals.game_player.x;
            Globals.data_restart.start_y = Globals.game_player.y;
            Globals.data_restart.map_id = Globals.game_map.map_id;
        }


        /// <summary>
        /// The trigger helpers use trigger, unlike update and the conditional branch, which use
        /// press (button held).
        /// </summary>
        public bool trigger_B()
        {
            return RGSS_XNA.Input.trigger(RGSS_XNA.Command.B);
        }

        public bool trigger_C()
        {
            return RGSS_XNA.Input.trigger(RGSS_XNA.Command.C);
        }

        public bool trigger_X()
        {
            return RGSS_XNA.Input.trigger(RGSS_XNA.Command.X);
        }

        public bool setup_shooter()
        {
            // Queues the shooter scene. The return value is ignored when this is called from eval,
            // and update's next_scene gate stops the list.
            Globals.game_temp.next_scene = "shootemap";
            return false;
        }
        

        /// <summary>
        /// Each hit_event_ helper checks the one tile beside the current event in a fixed direction
        /// (top, right, bottom, left), regardless of facing. Unlike the bullet effects, it matches
        /// names that start with "GUARD", not names that merely contain it.
        /// </summary>
        public void hit_event_t()
        {
            RList<Game_Event> events = Globals.game_map.events_xy(current_event.x, current_event.y - 1);
            foreach (Game_Event ev in events)
            {
                if (ev.name.StartsWith("GUARD"))
                {
                    ev.control_selfswitch('D', 0);
                }
            }
        }

        public void hit_event_r()
        {
            RList<Game_Event> events = Globals.game_map.events_xy(current_event.x + 1, current_event.y);
            foreach (Game_Event ev in events)
            {
                if (ev.name.StartsWith("GUARD"))
                {
                    ev.control_selfswitch('D', 0);
                }
            }
        }

        public void hit_event_b()
        {
            RList<Game_Event> events = Globals.game_map.events_xy(current_event.x, current_event.y + 1);
            foreach (Game_Event ev in events)
            {
                if (ev.name.StartsWith("GUARD"))
                {
                    ev.control_selfswitch('D', 0);
                }
            }
        }

        public void hit_event_l()
        {
            RList<Game_Event> events = Globals.game_map.events_xy(current_event.x - 1, current_event.y);
            foreach (Game_Event ev in events)
            {
                if (ev.name.StartsWith("GUARD"))
                {
                    ev.control_selfswitch('D', 0);
                }
            }
        }

        public void delete_event()
        {
            // Passes the running event to the map's delete_event; current_event must resolve for
            // this to act on anything.
            Globals.game_map.delete_event(current_event);
        }

        public void shoot_event(int new_id)
        {
            // Spawns facing the same direction as the current event.
            shoot_event_dir(new_id, current_event.direction);
        }

        public void shoot_event_dir(int new_id, int dir)
        {
            Game_Event current = current_event;

            int cx = current.x;
            int cy = current.y;

            // The new event is spawned from template id new_id on the current event's tile and
            // then turned to the given direction.
            Game_Event new_ev = Globals.game_map.spawn_event(new_id, cx, cy);
            new_ev.set_direction(dir);
        }

        public void set_level(int level_index)
        {
            // Replaces the restart point with the one stored for this level, so restart_map
            // returns to that level's start.
            Globals.data_restart = Restart_List.start_data(level_index);

            // Saving is attempted only for a level index beyond the highest one recorded in
            // max_level_index.
            if (level_index > Globals.max_level_index)
                Storage_Helper.try_save(level_index);
        }

        public void lock_player()
        {
            // Holds the current event on the player as crate_event until unlock_player clears it.
            Globals.game_player.crate_event = current_event;
        }

        private void unlock_player()
        {
            Globals.game_player.crate_event = null;
        }

        #endregion
    }
}
