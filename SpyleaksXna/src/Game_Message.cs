using System;

using RGSS_XNA;
using GenericsPlus;


namespace Spyleaks_Xna
{
    /// <summary>
    /// Holds message box state; texts act as the busy flag, so clearing them ends the message.
    /// </summary>
    class Game_Message
    {
        public    static int MAX_LINE = 4;

        public    RList<string>     texts;                    // text array
        public    int               background;               // background type
        public    int               position;                 // display position
        public    System.Action      main_proc;                // procedure after display
        public    System.Action<int> choice_proc;              // proc. after selection
        public    int               choice_start;             // line number to show choice
        public    int               choice_max;               // number of choices
        public    int               choice_cancel_type;       // cancel 0: disallow
        public    int               num_input_variable_id;    // variable ID
        public    int               num_input_digits_max;     // # of digits to input
        public    bool              visible;                  // visible flag
        public    bool              reverse_face;             // flip face horizontally
        //Semaphore triggers closure of dialogue box(ex: shop/item menu opens/closes)
        public bool                 can_close = true;
        public   Game_Message()
        {
            
            this.Clear();
            this.visible = false;
            
        }
        public void Clear()
        {
            this.texts = new RList<string>();
            this.background = 0;
            this.position = 2;
            this.main_proc = null;
            // A choice start of 99 lies beyond any page of MAX_LINE lines, meaning no choice is
            // shown.
            this.choice_start = 99;
            this.choice_max = 0;
            this.choice_cancel_type = 0;
            this.choice_proc = null;
            this.num_input_variable_id = 0;
            this.num_input_digits_max = 0;
        }

        public bool busy
        {
            get { return (this.texts.Count > 0); }
        }
        public void update()
        {
        }

        /// <summary>
        /// Pads texts to a multiple of MAX_LINE so the next line begins a new page; 5 lines become
        /// 8, and an empty list stays empty.
        /// </summary>
        public void new_page()
        {
            while (this.texts.Count % MAX_LINE > 0)
            {
                this.texts.Add("");
            }
        }
    }
}
