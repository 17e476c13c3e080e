/*
 * Adds a selectable item grid with a cursor to Window_Base. Items are laid out in column_max
 * columns of WLH-high rows, and index is the selected item, with -1 meaning none. Each update,
 * while the window is visible, active and not animating, the arrow keys and L/R move _index, and a
 * sound plays if it changed. update_cursor then scrolls oy so the cursor's row is visible and
 * places the cursor rectangle.
 */
using System;
using System.Linq;
using RGSS_XNA;
using RPG;

namespace Spyleaks_Xna
{
    class Window_Selectable : Window_Base
    {
        public int item_max;
        public int column_max = 1;
        public int _index;
        int spacing;

        public void initialize(int x, int y, int width, int height)
        {
            // The default spacing between columns is 32 pixels.
            this.initialize(x, y, width, height, 32);
        }

        public void initialize(int x, int y, int width, int height, int spacing)
        {
            this.item_max = 1;
            this.column_max = 1;
            this._index = -1;
            this.spacing = spacing;
            // item_max and column_max are set before base.initialize because it calls the
            // overridden create_contents, which reads row_max.
            base.initialize(x, y, width, height);
        }

        public override void create_contents()
        {
            if (this.contents != null)
            {
                this.contents.dispose();
            }
            // Contents is at least as tall as all rows, so 10 rows make 240 pixels and a list
            // longer than the window scrolls through oy.
            this.contents = new Bitmap(width - 32, Math.Max(height - 32, this.row_max * WLH));
        }

        public int index
        {
            get
            {
                return this._index;
            }
            set
            {
                // Setting index also moves the cursor at once.
                this._index = value;
                update_cursor();
            }
        }

        public int row_max
        {
            get
            {
                // Rounds up, so 7 items in 2 columns make 4 rows.
                return (this.item_max + this.column_max - 1) / this.column_max;
            }
        }

        public int top_row
        {
            get
            {
                return oy / this.WLH;
            }
            set
            {
                // Clamped to 0..row_max-1 before being turned into the scroll offset oy.
                if (value < 0)
                {
                    value = 0;
                }
                if (value > this.row_max - 1)
                {
                    value = this.row_max - 1;
                }
                oy = value * this.WLH;
            }
        }

        public int page_row_max
        {
            get
            {
                // Counts the rows that fit inside the 32-pixel border, so a height of 128 gives 4.
                return (this.height - 32) / this.WLH;
            }
        }

        public int page_item_max
        {
            get
            {
                return this.page_row_max * this.column_max;
            }
        }

        public int bottom_row
        {
            get
            {
                return this.top_row + this.page_row_max - 1;
            }
            set
            {
                // Scrolls so the given row becomes the last visible one.
                this.top_row = value - (this.page_row_max - 1);
            }
        }

        public Rect item_rect(int index)
        {
            Rect rect = new Rect(0, 0, 0, 0);
            // Columns share the contents width with spacing between them. Width 288, spacing 32
            // and 2 columns give 128-pixel items, and index 3 then sits at (160, 24).
            rect.width = (this.contents.width + this.spacing) / this.column_max - this.spacing;
            rect.height = WLH;
            rect.x = index % this.column_max * (rect.width + this.spacing);
            rect.y = index / this.column_max * this.WLH;
            return rect;
        }

        public bool cursor_movable
        {
            get
            {
                return (
                    visible &&
                    active && 
                    index >= 0 &&
                    index <= item_max &&
                    item_max != 0 &&
                    !this.closing &&
                    !this.opening
                    );
            }
        }

        public void cursor_down()
        {
            this.cursor_down(false);
        }

        public void cursor_down(bool wrap)
        {
            // Moves down one row unless on the last row. Wrapping to the top happens only in
            // single-column lists when allowed, so with 5 items index 4 goes to 0.
            if (this._index < this.item_max - this.column_max || wrap && this.column_max == 1)
            {
                this._index = (this._index + this.column_max) % this.item_max;
            }
        }

        public void cursor_up()
        {
            this.cursor_up(false);
        }

        public void cursor_up(bool wrap)
        {
            if (this._index >= this.column_max || wrap && this.column_max == 1)
            {
                // Adding item_max keeps the modulo non-negative, so index 0 wraps to item_max - 1.
                this._index = (this._index - this.column_max + this.item_max) % this.item_max;
            }
        }

        public void cursor_right()
        {
            this.cursor_right(false);
        }

        public void cursor_right(bool wrap)
        {
            // Left and right act only with two or more columns, and they wrap only when a single
            // row fits per page.
            if (this.column_max >= 2 && (this._index < this.item_max - 1 || wrap && this.page_row_max == 1))
            {
                this._index = (this._index + 1) % this.item_max;
            }
        }

        public void cursor_left()
        {
            this.cursor_left(false);
        }

        public void cursor_left(bool wrap)
        {
            if (this.column_max >= 2 && (this._index > 0 || wrap && this.page_row_max == 1))
            {
                this._index = (this._index - 1 + this.item_max) % this.item_max;
            }
        }

        public void cursor_pagedown()
        {
            if (this.top_row + this.page_row_max < this.row_max)
            {
                // Jumps a page but never past the last item, and the top_row setter clamps the new
                // scroll.
                this._index = Math.Min(this._index + this.page_item_max, this.item_max - 1);
                this.top_row += this.page_row_max;
            }
        }

        public void cursor_pageup()
        {
            if (this.top_row > 0)
            {
                this._index = Math.Max(this._index - this.page_item_max, 0);
                this.top_row -= this.page_row_max;
            }
        }

        public override void update()
        {
            base.update();
            if (this.cursor_movable)
            {
                int last_index = this._index;
                if (Input.repeat(Command.DOWN))
                {
                    // Held keys repeat, but wrapping is allowed only on the first press, so
                    // holding a key stops at the end of the list.
                    this.cursor_down(Input.trigger(Command.DOWN));
                }
                if (Input.repeat(Command.UP))
                {
                    this.cursor_up(Input.trigger(Command.UP));
                }
                if (Input.repeat(Command.RIGHT))
                {
                    this.cursor_right(Input.trigger(Command.RIGHT));
                }
                if (Input.repeat(Command.LEFT))
                {
                    this.cursor_left(Input.trigger(Command.LEFT));
                }
                if (Input.repeat(Command.R))
                {
                    this.cursor_pagedown();
                }
                if (Input.repeat(Command.L))
                {
                    this.cursor_pageup();
                }
                // The cursor sound plays once per frame in which the index actually changed.
                if (this._index != last_index)
                {
                    Sound.play_cursor();
                }
            }
            // Runs even when the cursor cannot move, so changes written straight to _index still
            // scroll and place the cursor.
            this.update_cursor();
        }

        public virtual void update_cursor()
        {
            if (this._index < 0)
            {
                this.cursor_rect.empty();
            }
            else
            {
                int row = this._index / this.column_max;
                // Scrolls just enough to bring the selected row into view.
                if (row < this.top_row)
                {
                    this.top_row = row;
                }
                if (row > this.bottom_row)
                {
                    this.bottom_row = row;
                }
                Rect rect = this.item_rect(this._index);
                // The rectangle is made relative to the scroll and shrunk to an 11x14 marker 2
                // pixels below the item's top, rather than covering the whole item.
                rect.y -= this.oy;
                rect.y += 2;
                rect.width = 11;
                rect.height = 14;
                this.cursor_rect = rect;
            }
        }
    }
}
