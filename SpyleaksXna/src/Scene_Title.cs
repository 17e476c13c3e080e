/*
 * Runs the title menu with New Game, Continue, Credits and Shutdown, a level picker, and an idle
 * timer that starts an attract-mode intro after 900 frames without a reset. start rebuilds the
 * global game objects and reads the highest unlocked level from storage. It then builds either one
 * demo column of 11 levels or five columns of 11 levels each, with locked entries drawn disabled.
 * update routes input to whichever of the credits, command window or level columns is active.
 * Starting a level, continuing and the intro all go through startup_map, which sets the next
 * scene, closes the menu and fades out.
 */
using GenericsPlus;
using RGSS_XNA;

namespace Spyleaks_Xna
{
    class Scene_Title : Scene_Base
    {
        private const int INTRO_TIMEOUT = 900;
        int selected_level_window = -1;
        Sprite sprite;
        Window_Command command_window;
        int _intro_timer;
        Sprite command_sprite;
        Sprite level_sprite;
        Window_Command demo_window;
        RList<Window_Command> level_windows;
        Sprite demo_sprite;
        Window_Base credits_window;

        public override void start()
        {
            base.start();
            // _intro_timer counts down once per update. Cursor moves, level confirmation and B
            // reset it to INTRO_TIMEOUT, and reaching zero calls command_intro.
            _intro_timer = INTRO_TIMEOUT;
            create_game_objects();
            check_continue();
            // Level ids are (column + 1) * 100 + row in the full game and the plain row in the
            // demo. The demo caps the stored value at 10, its last level. The full game raises it
            // to at least 100, so its first level is unlocked. A stored 305 stays 305 in the full
            // game and becomes 10 in the demo. With no save the value is 100 or 0.
            Globals.max_level_index = 0;
            if (continue_enabled) {
                Globals.max_level_index = Storage_Helper.try_load();
            }

            if (Globals.is_demo) {
                Globals.max_level_index = System.Math.Min(10, Globals.max_level_index);
            } else {
                Globals.max_level_index = System.Math.Max(100, Globals.max_level_index);
            }

            // -1 marks the demo, which has no level columns. selected_level and the LEFT/RIGHT
            // handling in update rely on it.
            selected_level_window = Globals.is_demo ? -1 : 0;

            create_title_graphic();
            create_command_window();
            create_level_windows();
            hide_level_windows();
            play_title_music();
        }

        public override void perform_transition()
        {
            Graphics.transition(20);
        }

        public override void post_start()
        {
            base.post_start();
            open_command_window();
        }

        public override void pre_terminate()
        {
            base.pre_terminate();
            close_command_window();
        }

        /// <summary>
        /// The command and level windows are freed before snapshot_for_background, and the title
        /// graphic after it.
        /// </summary>
        public override void terminate()
        {
            base.terminate();
            dispose_command_window();
            dispose_level_window();
            snapshot_for_background();
            dispose_title_graphic();
        }
        public override void update()
        {
            --_intro_timer;
            // The timer check runs before base.update and all input handling, so the intro starts
            // on the frame the timer reaches zero, whatever is pressed.
            if (0 == _intro_timer) {
                command_intro();
            }
            base.update();

            // While credits are shown they take all input. C, ENTER or B restore the command menu,
            // and the early return keeps the branches below from seeing the same press.
            if (credits_window != null && credits_window.visible) {
                if (Input.trigger(Command.C) || Input.trigger(Command.ENTER) || Input.trigger(Command.B)) {
                    credits_window.visible = false;
                    level_sprite.visible = false;
                    command_window.visible = true;
                    command_sprite.visible = true;
                    command_window.active = true;
                }

                return;
            }

            // Only one of the command window and the level window is active at a time.
            // show_level_windows and hide_level_windows swap them.
            if (command_window.active) {
                int oldIndex = command_window.index;
                command_window.update();
                if (command_window.index != oldIndex) {
                    _intro_timer = INTRO_TIMEOUT;
                }
                if (Input.trigger(Command.C)) {
                    switch (command_window.index) {
                        case 0:
                            // New Game goes straight to the first level when CTRL is held or there
                            // is no save. In the full game it also does so when nothing beyond
                            // level 100 is unlocked. Otherwise it opens the level picker, so in
                            // the demo with a save the picker always opens.
                            if (Input.press(Command.CTRL) || !continue_enabled) {
                                command_new_game();
                            } else if (!Globals.is_demo && Globals.max_level_index <= 100) {
                                command_new_game();
                            } else {
                                Sound.play_decision();
                                show_level_windows();
                            }
                            break;
                        case 1:
                            command_continue();
                            break;
                        case 2:
                            command_credits();
                            break;
                        case 3:
                            command_shutdown();
                            break;
                        default:
                            break;
                    }
                }
                // Returning here stops the B, LEFT and RIGHT handling below from acting on the
                // command window.
                return;
            } else if (selected_window.active) {
                int oldIndex = selected_window.index;
                selected_window.update();
                if (selected_window.index != oldIndex) {
                    _intro_timer = INTRO_TIMEOUT;
                }
                if (Input.trigger(Command.C)) {
                    _intro_timer = INTRO_TIMEOUT;
                    // A level is playable only when its restart entry has a positive map_id, and
                    // command_new_game then checks that it is unlocked. Column 2, row 3 gives
                    // selected_level 3 * 100 + 3 = 303.
                    Restart_Data start_data = Restart_List.start_data(selected_level);
                    if (start_data.map_id > 0) {
                        command_new_game(selected_level);
                    } else {
                        Sound.play_buzzer();
                    }
                }
            }

            // In the full game, B first moves back to column 0. show_level_windows always
            // activates column 0, so this keeps selected_level_window in step with it.
            if (Input.trigger(Command.B)) {
                if (!Globals.is_demo) {
                    select_window(0);
                }
                hide_level_windows();
                _intro_timer = INTRO_TIMEOUT;
            } else if (selected_level_window >= 0) {
                if (Input.trigger(Command.LEFT)) {
                    select_window((selected_level_window + 4) % 5);
                } else if (Input.trigger(Command.RIGHT)) {
                    select_window((selected_level_window + 1) % 5);
                }
            }
        }

        private void command_credits()
        {
            // The credits window is built on first use and kept, and later calls only toggle
            // visibility. It copies level_sprite's position and size with zero opacity, so only
            // its centered text shows over that picture. r.y gets 4 extra pixels between groups of
            // lines.
            if (null == credits_window)
            {
                credits_window = new Window_Base(level_sprite.x, level_sprite.y, level_sprite.width, level_sprite.height);
                credits_window.opacity = 0;
                Rect r = new Rect(0,6,credits_window.width,24);
                draw_credits_line(r, "FROM AN ORIGINAL IDEA BY");
                draw_credits_line(r, "LUCA MORANDI");
                r.y += 4;
                draw_credits_line(r, "GAME DESIGN :");
                draw_credits_line(r, "LUCA MORANDI AND PAOLO RENZETTI");
                r.y += 4;
                draw_credits_line(r, "GRAPHICS AND SOUND EFFECTS:");
                draw_credits_line(r, "QUIET HARBOR");
                r.y += 4;
                draw_credits_line(r, "MUSIC AND CHARACTER DESIGN:");
                draw_credits_line(r, "LUCA MORANDI");
                r.y += 4;
                draw_credits_line(r, "GAME SCRIPTING AND QA :");
                draw_credits_line(r, "PAOLO RENZETTI AND GIULIO BASSANI");
                r.y += 4;
                draw_credits_line(r, "PROGRAMMING :");
                draw_credits_line(r, "GIULIO BASSANI");
                r.y += 4;
            }

            credits_window.visible = true;
            level_sprite.visible = true;
            command_window.visible = false;
            command_sprite.visible = false;
            command_window.active = false;
            
        }

        /// <summary>
        /// Draws text centered in rect, then adds 22 to rect.y for the line that follows.
        /// </summary>
        private void draw_credits_line(Rect rect, string text)
        {
            credits_window.contents.draw_text(rect,text,(int)Text.Alignment.Center);
            rect.y += 22;
        }


        /// <summary>
        /// Gives the level id of the highlighted entry as (selected_level_window + 1) * 100 + row.
        /// In the demo selected_level_window is -1, so the id is the row, 0 to 10, matching the
        /// demo window's entries.
        /// </summary>
        int selected_level
        {
            get
            {
                return (selected_level_window + 1) * 100 + selected_window.index;
            }
        }
        /// <summary>
        /// In the demo, demo_window stands in for the columns. Otherwise this returns the column at
        /// selected_level_window, which must then be 0 to 4.
        /// </summary>
        Window_Command selected_window
        {
            get
            {
                if (Globals.is_demo)
                {
                    return demo_window;
                } else {
                    return level_windows[selected_level_window];
                }
            }
        }
        /// <summary>
        /// Moves the cursor to column val, keeping the row. The old column is deactivated and given
        /// index -1, and the new one takes the old row and becomes active. It indexes
        /// level_windows, so it is called only outside the demo.
        /// </summary>
        public void select_window(int val)
        { // menu selection window
            Sound.play_cursor();
            level_windows[selected_level_window].active = false;
            int row_index = level_windows[selected_level_window].index;
            level_windows[selected_level_window].index = -1;
            selected_level_window = val;
            level_windows[selected_level_window].index = row_index;
            level_windows[selected_level_window].active = true;
        }

        //
        // #hide_level_windows
        //
        public void hide_level_windows()
        {
            // Both branches end by handing control back to the command window. The demo resets its
            // cursor to row 0, while the full game clears every column's cursor to -1.
            if (Globals.is_demo)
            {
                level_sprite.visible = false;
                demo_window.visible = false;
                demo_window.active = false;
                demo_window.index = 0;
                demo_sprite.visible = false;
            }
            else
            {
                for (int i = 0; i < 5; i++)
                {
                    level_windows[i].visible = false;
                    level_windows[i].active = false;
                    level_windows[i].index = -1;
                }
                level_sprite.visible = false;
            }
            command_window.visible = true;
            command_window.active = true;
            command_sprite.visible = true;
        }
        //
        // #show_level_windows
        //
        public void show_level_windows()
        {
            // Each column is updated once right after being made visible. In the full game, row 0
            // of column 0 receives the cursor.
            if (Globals.is_demo)
            {
                demo_window.visible = true;
                demo_window.update();
                demo_sprite.visible = true;
                demo_window.active = true;
                demo_window.index = 0;
            }
            else
            {
                for (int i = 0; i < 5; i++)
                {
                    level_windows[i].visible = true;
                    level_windows[i].update();
                }
                level_sprite.visible = true;
                level_windows[0].active = true;
                level_windows[0].index = 0;
            }
            command_window.visible = false;
            command_window.active = false;
            command_sprite.visible = false;
        }
        //
        // #create_game_objects
        //
        public void create_game_objects()
        {
            // Replaces the party, map, player, switches, variables and the other global game
            // objects with fresh instances. This drops any state left from an earlier play.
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
        //
        // #create_title_graphic
        //
        public void create_title_graphic()
        {
            sprite = new Sprite();
            sprite.bitmap = Cache.system("Title");
        }
        //
        // #dispose_title_graphic
        //
        public void dispose_title_graphic()
        {
            sprite.bitmap.dispose();
            sprite.dispose();
        }
        //
        // #create_command_window
        //
        public void create_command_window()
        {
            string t1 = Vocab.new_game;
            string t2 = Vocab.@continue;
            string t3 = "CREDITS";
            string t4 = Vocab.shutdown;
            Bitmap img = Cache.picture("Start");
            command_sprite = new Sprite();
            command_sprite.bitmap = img;
            // The picture is centered on a 640-pixel-wide screen, so a 300-wide picture gives x =
            // 170. The window shares that x and sits 10 pixels below the picture's top.
            command_sprite.x = (640 - img.width) / 2;
            command_sprite.y = 204;
            command_sprite.z = 25;
            command_window = new Window_Command(172, new string[] {t1, t2, t3, t4});
            command_window.x = command_sprite.x;
            command_window.y = 214;
            command_window.opacity = 0;
            // With a save, the cursor starts on Continue. Without one, Continue is drawn disabled
            // and command_continue plays the buzzer.
            if (continue_enabled) {
                command_window.index = 1;
            } else {
                command_window.draw_item(1,false);
            }
            // Openness starts at 0 so that open_command_window, run from post_start, animates the
            // window opening.
            command_window.openness = 0;
            command_window.open();

            // RGB color mode in xp actually
            command_window.write_color = new Color(0, 255, 252);
        }
     
        public void create_level_windows()
        {
            // #Windows of level selection
            Bitmap img = Cache.picture("Level");
            // level_sprite is created in both modes. The full game's columns are laid over it, and
            // the credits window copies its bounds.
            level_windows = new RList<Window_Command>(5);
            level_sprite = new Sprite();
            level_sprite.bitmap = img;
            level_sprite.x = (640 - img.width)/2;
            level_sprite.y = 8;
            level_sprite.z = 25;
            if (Globals.is_demo)
            {
                Bitmap img_level = Cache.picture("Level_demo");
                demo_sprite = new Sprite();
                demo_sprite.bitmap = img_level;
                demo_sprite.x = (640 - img_level.width) / 2;
                demo_sprite.y = 8;
                demo_sprite.z = 25;
                // The demo lists levels 0 to 10 in one column, each enabled only when its id is at
                // most max_level_index.
                int column_width = demo_sprite.bitmap.width;
                RList<string> levels = new RList<string>();
                for (int j = 0; j < 11; j++)
                {
                    levels.push(Restart_List.start_data(j).name);
                }
                demo_window = new Window_Command(column_width + 24, levels.ToArray(), 1, 11, 26);
                demo_window.x = demo_sprite.x;
                demo_window.y = 24;
                demo_window.opacity = 0;
                demo_window.index = -1;
                demo_window.openness = 255;
                demo_window.write_color = new Color(0, 255, 252);
                demo_window.visible = false;
                demo_window.active = false;
                for (int j = 0; j < 11; j++)
                {
                    demo_window.draw_item(j, j <= Globals.max_level_index);
                }
            } else {
                // The picture is split into five equal columns. Column i starts at level_sprite.x
                // + i * column_width and lists levels (i + 1) * 100 to (i + 1) * 100 + 10. With
                // max_level_index 203, column 0 is fully enabled, column 1 up to its fourth entry,
                // and the rest disabled.
                int column_width = level_sprite.bitmap.width / 5;
                for(int i=0;i<5;i++) {
                     RList<string> levels = new RList<string>();
                     for(int j=0;j<11;j++) {
                        levels.push(Restart_List.start_data( (i + 1)*100 + j).name);
                     }
                     level_windows.push(new Window_Command(column_width + 24, levels.ToArray(), 1, 11, 26));
                     level_windows[i].x = level_sprite.x + column_width * i;
                     level_windows[i].y = 24;
                     level_windows[i].opacity = 0;
                     level_windows[i].index = -1;
                     level_windows[i].openness = 255;
                     level_windows[i].write_color = new Color(0, 255, 252);
                     level_windows[i].visible = false;
                     level_windows[i].active = false;
                     for (int j = 0; j < 11; j++)
                     {
                         level_windows[i].draw_item(j, (i + 1) * 100 + j <= Globals.max_level_index);
                     }
                 }
            }
           
        }
        //
        // #dispose_command_window
        //
        public void dispose_command_window()
        {
            command_window.dispose();
            command_sprite.bitmap.dispose();
            command_sprite.dispose();
        }
        //
        // #dispose_level_window
        //
        public void dispose_level_window()
        {
            
                // Frees the level windows of whichever mode was built, plus the credits window if
                // it was ever opened.
                if (Globals.is_demo)
                {
                    demo_window.dispose();
                    demo_sprite.dispose();
                    level_sprite.dispose();
                }
                else
                {
                    for (int i = 0; i < 5; i++)
                    {
                        level_windows[i].dispose();
                    }
                    level_sprite.bitmap.dispose();
                    level_sprite.dispose();
                }

                if (credits_window != null)
                {
                    credits_window.dispose();
                }
        }
        //
        // #open_command_window
        //
        public void open_command_window()
        {
            command_window.open();
            // Blocks the scene, drawing frames until the window is fully open. The do-while draws
            // at least one frame even when the window already is.
            do
            {
                command_window.update();
                Graphics.update();
            }
            while(command_window.openness != 255);
        }
        //
        // #close_command_window
        //
        public void close_command_window()
        {
            // Called from both startup_map and pre_terminate. On the second call openness is
            // already 0, so the loop draws a single frame.
            command_window.close();
            do
            {
                command_window.update();
                Graphics.update();
            }
            while(command_window.openness != 0);
        }
        //
        // #play_title_music
        //
        public void play_title_music()
        {
            // Starts the system's title BGM and stops any background sound and music effect.
            Globals.data_system.title_bgm.play();
            RPG.BGS.stop();
            RPG.ME.stop();
        }

        public void confirm_player_location()
        {
            // A start_map_id of 0 means no start location is set, and the CTRL start path stops
            // with an exception.
            if (Globals.data_system.start_map_id == 0)
            {
                throw new System.Exception("Player start location not set.");
            }
        } 
		/// <summary>
		/// The idle timer lands here, loading the intro party on map 84 at (0, 0).
		/// </summary>
		public void command_intro() {
            Globals.game_party.setup_intro();
			Globals.game_map.setup(84);
            Globals.game_player.moveto(0, 0);
            startup_map();
		}
		public void command_new_game() {
            // Level 0 is the demo's first level and 100 the full game's.
            command_new_game(Globals.is_demo ? 0 : 100);
		}
        public void command_new_game(int map)
        {
            // A level starts when it is level 100, when it is unlocked (id at most
            // max_level_index), or when CTRL is held. CTRL while the command window is active uses
            // the system start location instead of a restart entry. A null restart entry plays the
            // buzzer.
            if (map == 100 || map <= Globals.max_level_index || Input.press(Command.CTRL))
            {
                Sound.play_decision();
                Globals.game_party.setup_starting_members();
                if (Input.press(Command.CTRL) && command_window.active)
                {
                    confirm_player_location();
                    Globals.game_map.setup(Globals.data_system.start_map_id);
                    Globals.game_player.moveto(Globals.data_system.start_x, Globals.data_system.start_y);
                    startup_map();
                }
                else
                {
                    Globals.data_restart = Restart_List.start_data(map);
                    if (Globals.data_restart != null)
                    {
                        Globals.game_map.setup(Globals.data_restart.map_id);
                        Globals.game_player.moveto(Globals.data_restart.start_x, Globals.data_restart.start_y);
                        startup_map();
                    }
                    else
                    {
                        Sound.play_buzzer();
                    }
                }
            }
            else
            {
                Sound.play_buzzer();
            }
        }

        private void startup_map()
        {
            // Switch 5 is set before the player refresh. Globals.scene is replaced first, then
            // music fades with fade(1500) while the menu closes and the screen fades over 60
            // frames, followed by a further 40-frame wait. frame_count is reset before autoplay
            // runs.
            Globals.game_switches[5] = true;
            Globals.game_player.refresh();
            Globals.scene = new Scene_Map();
            RPG.BGM.fade(1500);
            close_command_window();
            Graphics.fadeout(60);
            Graphics.wait(40);
            Graphics.frame_count = 0;
            RPG.BGM.stop();

            // start auto events
            Globals.game_map.autoplay();
        }

		/// <summary>
		/// Continue resumes at the restart entry whose id equals max_level_index. For example, 305
		/// loads start_data(305).
		/// </summary>
		public void command_continue() {
			if (continue_enabled) {
				Sound.play_decision();
                Globals.game_party.setup_starting_members();
                Globals.data_restart = Restart_List.start_data(Globals.max_level_index);
                Globals.game_map.setup(Globals.data_restart.map_id);
                Globals.game_player.moveto(Globals.data_restart.start_x, Globals.data_restart.start_y);
                startup_map();
			} else {
				Sound.play_buzzer();
			}
		}
		
		/// <summary>
		/// Shutdown clears Globals.scene after calling fade(800) on the music, background sound and
		/// music effect.
		/// </summary>
		public void command_shutdown() {
			Sound.play_decision();
            RPG.BGM.fade(800);
			RPG.BGS.fade(800);
			RPG.ME.fade(800);
			Globals.scene = null;
		}
    }
}
