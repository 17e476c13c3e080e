/*
 * Shows the text queued in Globals.game_message one character at a time. update runs a per-frame
 * state machine: it waits for the open or close animation, counts down waits, waits for a key
 * while paused, handles choices, draws more text, or starts or closes the window. start_message
 * joins the queued lines, and convert_special_characters turns escape codes such as \V[n], \N[n],
 * \C[n] and \I[n], plus the wait and pause codes, into control characters. update_message reads
 * these back as it draws. Finishing the text leads to a pause, a choice list or an immediate end,
 * and terminate_message clears the queue so the window closes.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using RGSS_XNA;

namespace Spyleaks_Xna
{
    class Window_Message : Window_Selectable
    {
        /// <summary>
        /// Lines per page; after this many line ends with text left, the page pauses for a key.
        /// </summary>
        private static int MAX_LINE = 4;

        /// <summary>
        /// While set, update_message draws many characters per frame and waits count down faster.
        /// </summary>
        bool show_fast;
        int background;
        int wait_count;
        private String text;
        int line_count;
        int contents_y;
        int contents_x;
        bool line_show_fast;
        /// <summary>
        /// Set by the \^ code, so the message ends without waiting for a key.
        /// </summary>
        bool pause_skip;
        Sprite back_sprite;
        /// <summary>
        /// Starts at -1 so the first reset_window always sees a changed position and lays the
        /// window out.
        /// </summary>
        private int position = -1;


        public Window_Message()
        {
            // A width of 408 gives x = (640 - 408) / 2 = 116, centred on a 640-wide screen.
            this.initialize(408);
        }

        public void initialize(int w)
        {
            this.initialize((640 - w) / 2, 238, w, 104);
            this.z = 200;
            this.active = false;
            this.index = -1;
            // Starts closed; update opens it when a message arrives.
            this.openness = 0;
            this.opening = false;
            this.closing = false;
            this.text = null;
            this.contents_x = 0;
            this.contents_y = 0;
            this.line_count = 0;
            this.wait_count = 0;
            this.background = 0;
            this.show_fast = false;
            this.line_show_fast = false;
            this.pause_skip = false;
            this.contents.font.color = text_color(0);
            this.create_back_sprite();
        }

        public override void dispose()
        {
            base.dispose();
            this.dispose_back_sprite();
        }

        /// <summary>
        /// Matches any single character, newline included, so update_message can take the first one
        /// off the text.
        /// </summary>
        private Regex getChar = new Regex(@"[\S\s]");
        
        public override void update()
        {
            base.update();
            update_back_sprite();
            update_show_fast();
            // Branch order sets priority: nothing else happens while the window animates, and
            // waits come before any key input.
            if (this.opening || this.closing)
            {
            }
            else if (this.wait_count > 0)
            {
                this.wait_count--;
            }
            else if (this.pause)
            {
                this.input_pause();
            }
            else if (this.active)
            {
                this.input_choice();
            }
            else if (this.text != null)
            {
                this.update_message();
            }
            else if (this.@continue)
            {
                this.start_message();
                this.open();
                Globals.game_message.visible = true;
            }
            else
            {
                this.close();
                // close leaves closing true while there is still something to fade out, so the
                // message stays marked visible until the window is fully shut.
                Globals.game_message.visible =  this.closing;
            }
        }

        public void create_back_sprite()
        {
            this.back_sprite = new Sprite();
            this.back_sprite.bitmap = Cache.system("MessageBack");
            this.back_sprite.visible = (this.background == 1);
            // Centred horizontally; y and opacity are kept in step with the window by
            // update_back_sprite.
            this.back_sprite.x = (640 - this.back_sprite.bitmap.width) / 2;
            // Layer 190 keeps it under the window's 200.
            this.back_sprite.z = 190;
        }

        public void dispose_back_sprite()
        {
            this.back_sprite.dispose();
        }

        public void update_back_sprite()
        {
            this.back_sprite.visible = (this.background == 1);
            this.back_sprite.y = this.y - 16;
            // Fades with the window, since opacity follows openness.
            this.back_sprite.opacity =  this.openness;
            this.back_sprite.update();
        }

        public void update_show_fast()
        {
            // Fast mode is off while paused or while the window is not fully open.
            if (this.pause || this.openness < 255)
            {
                this.show_fast = false;
            }
            else
            {
                // A fresh press of C starts fast mode only when at most one wait frame is left;
                // releasing C ends it.
                if (Input.trigger(Command.C) && this.wait_count < 2)
                {
                    this.show_fast = true;
                }
                else if (!Input.press(Command.C))
                {
                    this.show_fast = false;
                }
            }
            // In fast mode each wait counts down twice per frame, once here and once in update.
            if (this.show_fast && this.wait_count > 0)
            {
                this.wait_count--;
            }
        }

        public bool @continue
        {
            get
            {
                if (Globals.game_message.texts == null)
                {
                    return false;
                }
                if (Globals.game_message.texts.Count == 0)
                {
                    return false;
                }
                // An open window whose background or position differs from the queued message
                // reports false, so update closes it first. Once openness is 0 the check passes
                // and the message starts with the new layout.
                if (this.openness > 0)
                {
                    if (this.background != Globals.game_message.background)
                    {
                        return false;
                    }
                    if (this.position != Globals.game_message.position)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void start_message()
        {
            this.text = "";
            for (int i = 0; i < Globals.game_message.texts.Count; i++)
            {
                // Lines from choice_start on are choice entries and get a four-space indent.
                if (i >= Globals.game_message.choice_start)
                {
                    this.text += "    ";
                }
                // '\0' ends each line, and update_message turns it into a line break.
                this.text = this.text + Globals.game_message.texts[i].Clone() + '\0';
            }
            // The number of choices becomes item_max for the cursor; zero means no choice list.
            this.item_max = Globals.game_message.choice_max;
            this.convert_special_characters();
            this.reset_window();
            this.new_page();
        }

        public void new_page()
        {
            this.contents.clear();
            this.contents_x = 0;
            this.contents_y = 0;
            this.line_count = 0;
            this.show_fast = false;
            this.line_show_fast = false;
            this.pause_skip = false;
        }

        public void new_line()
        {
            this.contents_x = 0;
            this.contents_y += this.WLH;
            this.line_count++;
            this.line_show_fast = false;
        }

        public void convert_special_characters()
        {
            Regex regEx = new Regex(@"\\V\[([0-9]+)\]");
            string result = regEx.Replace(this.text, delegate(Match m)
            {
                // Pulls the digits out of the match. For \V[12], removing three characters gives
                // "12]", then removing the character at Length - 4 = 2 leaves "12".
                int variable_id = int.Parse(m.Value.Remove(0, 3).Remove(m.Length - 4, 1));
                return Globals.game_variables.data[variable_id].ToString();
            });
            regEx = new Regex(@"\\N\[([0-9]+)\]");
            result = regEx.Replace(result, delegate(Match m)
            {
                int actor_id = int.Parse(m.Value.Remove(0, 3).Remove(m.Length - 4, 1));
                return Globals.game_actors[actor_id].name;
            });
            regEx = new Regex(@"\\C\[([0-9]+)\]");
            result = regEx.Replace(result, delegate(Match m)
            {
                int color_index = int.Parse(m.Value.Remove(0, 3).Remove(m.Length - 4, 1));
                // \C[5] becomes control character 1 followed by "05", the two digits
                // update_message reads back.
                return "\x0001" + ((color_index < 10) ? "0" : "") + color_index.ToString();
            });
            regEx = new Regex(@"\\I\[([0-9]+)\]");
            result = regEx.Replace(result, delegate(Match m)
            {
                int icon_index = int.Parse(m.Value.Remove(0, 3).Remove(m.Length - 4, 1));
                // \I[7] becomes a tab followed by "0007", the four digits update_message reads
                // back.
                return "\t" + ((icon_index < 10) ? "000" : ((icon_index < 100) ? "00" : ((icon_index < 1000) ? "0" : ""))) + icon_index.ToString();
            });
            ContinueParsing(ref regEx, ref result);
        }

        private void ContinueParsing(ref Regex RegExp, ref string result)
        {
            bool flag = false;
            do
            {
                RegExp = new Regex(@"\\G");
                // Each remaining code becomes a control character followed by one space, and
                // update_message drops that space after acting on the character.
                result = RegExp.Replace(result, "\x0002 ");
                result = result.Replace(@"\^", "\b ");
                result = result.MyReplace(@"\.", "\x0003 ");
                result = result.MyReplace(@"\|", "\x0004 ");
                result = result.MyReplace(@"\!", "\x0005 ");
                result = result.MyReplace(@"\>", "\x0006 ");
                this.text = result.MyReplace(@"\<", "\a ");
                RegExp = new Regex(@"\0");
                result = RegExp.Replace(result, "\0");
            }
            while (flag);
        }

        public void resize(int w)
        {
            // Keeps the window centred on a 640-wide screen, so 440 gives x = 100, and resizes
            // contents to match.
            this.x = (640 - w) / 2;
            this.y = 238;
            this.width = w;
            this.height = 104;
            this.contents.resize(this.width - 24, this.height - 32);
        }

        public void reset_window()
        {
            int last_position = this.position;
            this.background = Globals.game_message.background;
            this.position = Globals.game_message.position;
            // Layout changes only when the position differs from the last message, so consecutive
            // messages at one position keep their size and font settings.
            if (this.position != last_position)
            {
                switch (this.position)
                {
                    // Position 0 sits at y 30 and position 2 at y 238, both 408 wide with font 1
                    // in black; position 1 is 440 wide at y 238 with font 0 in white.
                    case 0:
                        this.contents.font.current_font = 1;
                        this.contents.font.color = this.text_color(15);
                        this.resize(408);
                        this.y = 30;
                        break;
                    case 1:
                        this.contents.font.current_font = 0;
                        this.contents.font.color = this.text_color(0);
                        this.resize(440);
                        this.y = 238;
                        break;
                    case 2:
                        this.contents.font.current_font = 1;
                        this.contents.font.color = this.text_color(15);
                        this.resize(408);
                        this.y = 238;
                        break;
                }
            }
            // Background 1 always uses font 0 in white, whatever the position.
            if (this.background == 1)
            {
                this.contents.font.current_font = 0;
                this.contents.font.color = this.text_color(0);
            }
            // The window frame stays hidden; only the text shows, plus the back sprite for
            // background 1.
            this.opacity = 0;
        }

        public void terminate_message()
        {
            this.active = false;
            this.pause = false;
            this.index = -1;
            if (Globals.game_message.main_proc != null)
            {
                // main_proc runs before Clear, while the message data is still set.
                Globals.game_message.main_proc();
            }
            // With the queue empty, continue becomes false and the next update closes the window.
            Globals.game_message.Clear();
        }

        public void update_message()
        {
            int char_width;
            while (true)
            {
                // All text is consumed, so finish_message chooses between choices, a pause and
                // ending.
                if (this.text == "")
                {
                    this.finish_message();
                    break;
                }
                Match match = getChar.Match(this.text);
                char c = match.Value[0];
                this.text = getChar.Replace(this.text, "", 1);
                switch (c)
                {
                    case '\0':
                        this.new_line();
                        // A full page with text left pauses for a key; input_pause then starts a
                        // new page.
                        if (this.line_count >= MAX_LINE && this.text != "")
                        {
                            this.pause = true;
                        }
                        break;
                    case '\x0001':
                        // The two digits after the colour code pick the palette entry.
                        string color_id = this.text[0] + this.text[1].ToString();
                        this.text = this.text.Remove(0, 2);
                        int colorid = int.Parse(color_id);
                        this.contents.font.color = this.text_color(colorid);
                        continue;
                    case '\x0002':
                        // The game has no gold window, so the code only takes its padding away.
                        this.text = this.text.Remove(0, 1);
                        continue;
                    case '\t':
                        // The four digits written by convert_special_characters pick the icon, 24
                        // pixels square in rows of 16 on the Iconset sheet.
                        int icon_index = int.Parse(this.text.Substring(0, 4));
                        this.text = this.text.Remove(0, 4);
                        this.contents.blt(this.contents_x, this.contents_y, Cache.system("Iconset"), new Rect(icon_index % 16 * 24, icon_index / 16 * 24, 24, 24));
                        this.contents_x += 24;
                        break;
                    case '\x0003':
                        this.text = this.text.Remove(0, 1);
                        // \. waits 15 frames and \| waits 60 before drawing continues.
                        this.wait_count = 15;
                        break;
                    case '\x0004':
                        this.text = this.text.Remove(0, 1);
                        this.wait_count = 60;
                        break;
                    case '\x0005':
                        this.text = this.text.Remove(0, 1);
                        // \! pauses for a key mid-page; input_pause resumes on the same page
                        // unless it is full.
                        this.pause = true;
                        break;
                    case '\x0006':
                        this.text = this.text.Remove(0, 1);
                        // \> shows the rest of the line at once until \< turns it off; new_line
                        // also turns it off.
                        this.line_show_fast = true;
                        break;
                    case '\a':
                        this.text = this.text.Remove(0, 1);
                        this.line_show_fast = false;
                        break;
                    case '\b':
                        this.text = this.text.Remove(0, 1);
                        this.pause_skip = true;
                        break;
                    default:
                        // Each character is drawn in a 40-pixel cell, and the pen moves by its
                        // measured width.
                        this.contents.draw_text(this.contents_x, this.contents_y, 40, this.WLH, Convert.ToString(c));
                        char_width = this.contents.text_size(Convert.ToString(c)).width;
                        this.contents_x += char_width;
                        break;
                }
                // Draws one character per frame unless fast mode or a line shown instantly is on.
                // Both keep looping, but stop on a wait.
                if (!(this.show_fast || this.line_show_fast) || this.wait_count > 0)
                {
                    break;
                }
            }
        }

        public void finish_message()
        {
            if (Globals.game_message.choice_max > 0)
            {
                this.start_choice();
            }
            else if (this.pause_skip)
            {
                this.terminate_message();
            }
            else
            {
                this.pause = true;
            }
            // For the next ten frames update only counts down, so no key input is read.
            this.wait_count = 10;
            // Null text stops update_message, and input_pause treats it as the end of the message.
            this.text = null;
        }

        public void start_choice()
        {
            this.active = true;
            // The cursor starts on the first choice, and the index setter places it at once.
            this.index = 0;
        }

        public override void update_cursor()
        {
            if (this.index >= 0)
            {
                int x = 0;
                // Choice rows follow choice_start text lines, so choice_start 2 and index 1 put
                // the cursor at y 72.
                int y = (Globals.game_message.choice_start + this.index) * this.WLH;
                cursor_rect.set(x, y, this.contents.width - x, this.WLH);
            }
            else
            {
                this.cursor_rect.empty();
            }
        }

        public void input_pause()
        {
            if (Input.trigger(Command.B) || Input.trigger(Command.C))
            {
                this.pause = false;
                // When text remains after a pause, a full page is cleared; otherwise drawing
                // continues below.
                if (this.text != null && !this.text.empty())
                {
                    if (this.line_count >= MAX_LINE)
                    {
                        this.new_page();
                    }
                }
                else
                {
                    this.terminate_message();
                }
            }
        }

        public void input_choice()
        {
            if (Input.trigger(Command.B))
            {
                // Cancel works only when choice_cancel_type is positive, and it reports
                // choice_cancel_type - 1, so type 2 reports choice 1. With type 0, B is ignored.
                if (Globals.game_message.choice_cancel_type > 0)
                {
                    Sound.play_cancel();
                    Globals.game_message.choice_proc(Globals.game_message.choice_cancel_type - 1);
                    this.terminate_message();
                    return;
                }
            }
            else if (Input.trigger(Command.C))
            {
                Sound.play_decision();
                Globals.game_message.choice_proc(this.index);
                this.terminate_message();
            }
        }

        public override Viewport viewport
        {
            get
            {
                return base.viewport;
            }
            set
            {
                base.viewport = value;
                // The back sprite follows the window into the same viewport.
                this.back_sprite.viewport = value;
            }
        }
    }
}
