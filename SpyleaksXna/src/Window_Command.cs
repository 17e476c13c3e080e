/*
 * Shows a list of command strings as selectable rows, one item per string, drawn in a color that
 * can be changed later.
 */
using RGSS_XNA;

namespace Spyleaks_Xna {
	class Window_Command : Window_Selectable {
		public string[] commands;
		Color _write_color;
		/// <summary>
		/// Setting the color redraws every item at once.
		/// </summary>
		public Color write_color { set { _write_color = value; refresh(); } }

		public Window_Command(int width, string[] commands) {
			initialize(width, commands, 1, 0, 32);
		}

		public Window_Command(int width, string[] commands, int column_max) {
			initialize(width, commands, column_max, 0, 32);
		}

		public Window_Command(int width, string[] commands, int column_max, int row_max) {
			initialize(width, commands, column_max, row_max, 32);
		}

		public Window_Command(int width, string[] commands, int column_max, int row_max, int spacing) {
			initialize(width, commands, column_max, row_max, spacing);
		}

		public void initialize(int width, string[] commands, int column_max, int row_max, int spacing) {
			// row_max 0 means enough rows for all commands: 5 commands in 2 columns gives (5 + 1)
			// / 2 = 3 rows, and the window height is rows * WLH + 32.
			if(row_max == 0)	row_max = (commands.Length + column_max - 1) / column_max;
			base.initialize(0, 0, width, row_max * WLH + 32, spacing);
			this.commands = commands;
			this.item_max = commands.Length;
			this.column_max = column_max;
			// Color and commands are set before refresh draws the items, and the cursor starts on
			// the first command.
			this._write_color = this.normal_color;
			this.refresh();
			this.index = 0;
		}

		public override void refresh() {
			this.contents.clear();
			for (int i = 0; i < this.item_max; i++){
				this.draw_item(i);
			}
		}

		public void draw_item(int index) {
			draw_item(index, true);
		}
		   
		public void draw_item(int index, bool enabled) {
			var rect = this.item_rect(index);
			rect.x     += 20;
			rect.width -= 8;
			this.contents.clear_rect(rect);
			this.contents.font.color = this._write_color;
			// Disabled items are drawn at alpha 128 of 255; the text starts 20 pixels into the
			// item's rectangle.
			this.contents.font.color.alpha = (enabled ? 255f : 128);
			this.contents.draw_text(rect, commands[(index)]);
		}
	}
}
