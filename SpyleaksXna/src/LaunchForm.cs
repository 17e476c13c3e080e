using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using XnaKeys = Microsoft.Xna.Framework.Input.Keys;

namespace Spyleaks_Xna
{
    /// <summary>
    /// The launcher: full screen, one key per action and Play. A key button waits for the next key
    /// pressed and binds it to its action; closing without Play quits.
    /// </summary>
    class LaunchForm : Form
    {
        CheckBox fullscreen = new CheckBox { Text = "Full screen", Bounds = new Rectangle(10, 10, 280, 24) };
        Dictionary<int, Button> key_buttons = new Dictionary<int, Button>();
        bool waiting;

        public LaunchForm()
        {
            Text = "Options";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            ClientSize = new Size(300, 84 + RunParams.ActionNames.Count * 28);
            fullscreen.CheckedChanged += (s, e) => RunParams.fullscreen = fullscreen.Checked;
            Controls.Add(fullscreen);
            int y = 40;
            foreach (int id in RunParams.ActionNames.Keys)
            {
                int action = id;
                Button key = new Button { Bounds = new Rectangle(110, y, 110, 24) };
                key.Click += (s, e) => { refresh(); RunParams.current_key = action; waiting = true; key.Text = "Press a key"; };
                Button reset = new Button { Text = "Default", Bounds = new Rectangle(225, y, 65, 24) };
                reset.Click += (s, e) => { RunParams.current_key = action; RunParams.Set(null); refresh(); };
                Controls.Add(new Label { Text = RunParams.ActionNames[id], Bounds = new Rectangle(10, y + 4, 100, 20) });
                Controls.Add(key);
                Controls.Add(reset);
                key_buttons[id] = key;
                y += 28;
            }
            Button defaults = new Button { Text = "All defaults", Bounds = new Rectangle(10, y + 10, 135, 30) };
            defaults.Click += (s, e) => { RunParams.SetToDefault(); refresh(); };
            Button play = new Button { Text = "Play", Bounds = new Rectangle(155, y + 10, 135, 30) };
            play.Click += (s, e) => { RunParams.run = true; Close(); };
            Controls.Add(defaults);
            Controls.Add(play);
            refresh();
        }

        void refresh()
        {
            waiting = false;
            fullscreen.Checked = RunParams.fullscreen;
            foreach (int id in key_buttons.Keys)
                key_buttons[id].Text = ((Keys)RunParams.Controls[id]).ToString();
        }

        /// <summary>
        /// Sees every key first, arrows and Alt included. The WinForms key code goes to
        /// RunParams.Set as it is: the codes match XNA's, and Set maps the generic Shift, Control
        /// and Alt codes to the left-side keys.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (!waiting)
                return base.ProcessCmdKey(ref msg, keyData);
            RunParams.Set((XnaKeys)(keyData & Keys.KeyCode));
            refresh();
            return true;
        }
    }
}
