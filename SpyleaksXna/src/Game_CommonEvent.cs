/*
 * Wraps one database common event by id and reads its name, trigger, switch and command list from
 * Globals.data_common_events on every access. refresh decides whether the event currently owns an
 * interpreter, and update drives that interpreter. Whenever a run finishes, update loads the
 * command list again, so an enabled event repeats for as long as refresh keeps its interpreter.
 * refresh has to be called again after the switch changes, or the event keeps its old state.
 */
using RGSS_XNA;
using RPG;
namespace Spyleaks_Xna
{
    public class Game_CommonEvent
    {
        private int common_event_id;
        private Game_Interpreter interpreter;
        public string name
        {
            get
            {
                return Globals.data_common_events[this.common_event_id].name;
            }
        }
        public int trigger
        {
            get
            {
                return Globals.data_common_events[this.common_event_id].trigger;
            }
        }
        public int switch_id
        {
            get
            {
                return Globals.data_common_events[this.common_event_id].switch_id;
            }
        }
        public EventCommand[] list
        {
            get
            {
                return Globals.data_common_events[this.common_event_id].list;
            }
        }
        public Game_CommonEvent(int common_event_id)
        {
            this.common_event_id = common_event_id;
            // Cleared first so the refresh below decides purely from the current trigger and
            // switch.
            this.interpreter = null;
            this.refresh();
        }
        /// <summary>
        /// A trigger 2 event with its switch on gets an interpreter, and keeps the one it runs
        /// on. Otherwise the interpreter is dropped, which stops the event.
        /// </summary>
        public void refresh()
        {
            if (this.trigger == 2 && Globals.game_switches[this.switch_id])
            {
                if (this.interpreter == null)
                {
                    this.interpreter = new Game_Interpreter();
                }
            }
            else
                this.interpreter = null;
        }
        public void update()
        {
            if (this.interpreter != null)
            {
                // A finished or never-started interpreter is set up again from the top of the
                // list, which makes the event loop.
                if (!this.interpreter.running)
                {
                    this.interpreter.setup(this.list);
                }
                // Updated right after setup, so a restarted run begins executing in the same
                // frame.
                this.interpreter.update();
            }
        }
    }
}
