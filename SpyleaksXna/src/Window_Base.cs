/*
 * Base for the game's windows. initialize sets the layer, back opacity and a fully open state,
 * loads the shared windowskin and creates the contents bitmap that subclasses draw on. update
 * moves openness by 48 per frame after open or close sets the matching flag. text_color reads
 * palette colours from the windowskin, and the named colour properties and gauge helpers build on
 * it to draw HP and MP bars into contents.
 */
using System;
using System.Linq;
using GenericsPlus;
using RGSS_XNA;
using RPG;

namespace Spyleaks_Xna
{
    class Window_Base : Window
    {
        protected bool opening;
        protected bool closing;

        public Window_Base()
        {
        }

        public Window_Base(int x, int y, int width, int height)
        {
            initialize(x, y, width, height);
        }

        public void initialize(int x, int y, int width, int height)
        {
            base.initialize(x, y, width, height);
            this.z = 100;
            this.back_opacity = 200;
            this.openness = 255;
            this.opening = false;
            this.closing = false;
            // The windowskin is static and shared by all windows, so each new window loads it
            // again into the same slot.
            Window.windowskin = Cache.system("Window");
            // create_contents is virtual, so subclasses such as Window_Selectable size contents
            // their own way here.
            this.create_contents();
            this.contents.font.shadow = false;
        }

        public override void dispose()
        {
            // Contents is freed only while the window is still live.
            if (!this.IsDisposed)
            {
                this.contents.dispose();
            }
            base.dispose();
        }

        public virtual void create_contents()
        {
            if (this.contents != null)
            {
                this.contents.dispose();
            }
            // Contents is 24 pixels narrower and 32 shorter than the window, so 200x100 gives
            // 176x68.
            this.contents = new Bitmap(this.width - 24, this.height - 32);
        }

        public override void update()
        {
            base.update();
            if (this.opening)
            {
                // Opening ends when openness reads exactly 255, and closing ends when it reads
                // exactly 0.
                this.openness += 48;
                if (this.openness == 255)
                {
                    this.opening = false;
                }
            }
            else
            {
                if (this.closing)
                {
                    this.openness -= 48;
                    if (this.openness == 0)
                    {
                        this.closing = false;
                    }
                }
            }
        }

        public void open()
        {
            // Only a window that is not fully open starts opening; any close in progress is
            // cancelled either way.
            if (this.openness < 255)
            {
                this.opening = true;
            }
            this.closing = false;
        }

        public void close()
        {
            if (this.openness > 0)
            {
                this.closing = true;
            }
            this.opening = false;
        }

        public Color text_color(int n)
        {
            // Palette entries are 8-pixel squares on the windowskin from (64, 96), eight per row,
            // so n 17 reads the pixel at (72, 112).
            var x = 64 + (n % 8) * 8;
            var y = 96 + (n / 8) * 8;
            switch (n)
            {
                // Indices 0 and 15 are fixed to white and black instead of being read from the
                // skin.
                case 0:
                    return new RGSS_XNA.Color(255, 255, 255, 255);
                case 15:
                    return new RGSS_XNA.Color(0, 0, 0, 255);
                default:
                    return Window.windowskin.get_pixel(x, y);
            }
        }

        public Color normal_color
        {
            get { return this.text_color(0); }
        }

        public Color system_color
        {
            get { return this.text_color(16); }
        }

        public Color crisis_color
        {
            get { return this.text_color(17); }
        }

        public Color knockout_color
        {
            get { return this.text_color(18); }
        }

        public Color gauge_back_color
        {
            get { return this.text_color(19); }
        }

        public Color hp_gauge_color1
        {
            get { return this.text_color(20); }
        }

        public Color hp_gauge_color2
        {
            get { return this.text_color(21); }
        }

        public Color mp_gauge_color1
        {
            get { return this.text_color(22); }
        }

        public Color mp_gauge_color2
        {
            get { return this.text_color(23); }
        }

        public Color power_up_color
        {
            get { return this.text_color(24); }
        }

        public Color power_down_color
        {
            get { return this.text_color(25); }
        }

        public Color hp_color(Game_Actor actor)
        {
            // Knockout is checked before crisis. Crisis means below a quarter with integer
            // division, so maxhp 100 gives 25 and hp 24 counts as crisis.
            if (actor.hp == 0)
            {
                return this.knockout_color;
            }
            if (actor.hp < actor.maxhp/4)
            {
                return this.crisis_color;
            }
            return this.normal_color;
        }

        public Color mp_color(Game_Actor actor)
        {
            return actor.mp < actor.maxmp/4 ? this.crisis_color : this.normal_color;
        }

        public void draw_actor_hp_gauge(Game_Actor actor, int x, int y)
        {
            this.draw_actor_hp_gauge(actor, x, y, 96);
        }

        public void draw_actor_hp_gauge(Game_Actor actor, int x, int y, int width)
        {
            // Fill is proportional to HP: width 96, hp 50 and maxhp 200 give 24 pixels.
            int fill_width = width*actor.hp/actor.maxhp;
            Color gauge_color1 = this.hp_gauge_color1;
            Color gauge_color2 = this.hp_gauge_color2;
            // The 6-pixel bar sits 8 pixels above the bottom of a line, drawn over a full-width
            // strip in gauge_back_color.
            this.contents.fill_rect(x, y + this.WLH - 8, width, 6, this.gauge_back_color);
            this.contents.gradient_fill_rect(x, y + this.WLH - 8, fill_width, 6, gauge_color1, gauge_color2);
        }

        public void draw_actor_mp_gauge(Game_Actor actor, int x, int y)
        {
            this.draw_actor_mp_gauge(actor, x, y, 96);
        }

        public void draw_actor_mp_gauge(Game_Actor actor, int x, int y, int width)
        {
            // maxmp is floored at 1, so an actor with no MP gets an empty bar rather than a
            // division by zero.
            int fill_width = width*actor.mp/Math.Max(actor.maxmp, 1);
            Color gauge_color1 = this.mp_gauge_color1;
            Color gauge_color2 = this.mp_gauge_color2;
            this.contents.fill_rect(x, y + this.WLH - 8, width, 6, this.gauge_back_color);
            this.contents.gradient_fill_rect(x, y + this.WLH - 8, fill_width, 6, gauge_color1, gauge_color2);
        }

        /// <summary>
        /// Height of one text line; Window_Selectable and Window_Message lay out rows and the
        /// cursor with it.
        /// </summary>
        protected int WLH = 24; // window line height
    }
}
