/*
 * Holds the game's input bindings and run options as shared static state. Setup fills the default
 * key map, the gamepad defaults and the action labels, then copies the button defaults into
 * Buttons. It then tries to load saved options and falls back to SetToDefault if loading throws.
 * Set rebinds the action whose Input code is in current_key, so current_key must be set before
 * each call.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Input = RGSS_XNA.Input;

namespace Spyleaks_Xna
{
    static class RunParams
    {
        public static bool run = false;
        public static bool fullscreen = false;
        /// <summary>
        /// Keyed by Input action codes. Controls is the live key map, and DefaultControls is the
        /// fallback used by SetToDefault and by Set with null.
        /// </summary>
        static public Dictionary<int, Keys> Controls = new Dictionary<int, Keys>();
        static public Dictionary<int, Keys> DefaultControls = new Dictionary<int, Keys>();
        static public Dictionary<int, Buttons> Buttons = new Dictionary<int , Buttons>();
        static public Dictionary<int, Buttons> DefaultButtons = new Dictionary<int, Buttons>();
        static public Dictionary<int,string> ActionNames = new Dictionary<int, string>();
        static public int current_key;

        internal static void Setup()
        {
            DefaultControls[Input.DOWN] = Keys.Down;
            DefaultControls[Input.LEFT] = Keys.Left;
            DefaultControls[Input.RIGHT] = Keys.Right;
            DefaultControls[Input.UP] = Keys.Up;
            DefaultControls[Input.A] = Keys.LeftShift;
            DefaultControls[Input.B] = Keys.Z;
            DefaultControls[Input.C] = Keys.Escape;
            DefaultControls[Input.X] = Keys.X;
            DefaultControls[Input.START] = Keys.Escape;

            ActionNames[Input.DOWN] = "Walk Down";
            ActionNames[Input.LEFT] = "Walk Left";
            ActionNames[Input.RIGHT] = "Walk Right";
            ActionNames[Input.UP] = "Walk Up";
            ActionNames[Input.A] = "Look";
            ActionNames[Input.B] = "Confirm/Use";
            ActionNames[Input.C] = "Cancel";
            ActionNames[Input.X] = "Shoot";
            ActionNames[Input.START] = "Start";

            // Only the action buttons get gamepad defaults; the four directions have none here.
            DefaultButtons[Input.A] = Microsoft.Xna.Framework.Input.Buttons.Y;
            DefaultButtons[Input.B] = Microsoft.Xna.Framework.Input.Buttons.A;
            DefaultButtons[Input.C] = Microsoft.Xna.Framework.Input.Buttons.B;
            DefaultButtons[Input.X] = Microsoft.Xna.Framework.Input.Buttons.X;
            DefaultButtons[Input.START] = Microsoft.Xna.Framework.Input.Buttons.Start;
            // A copy, so later changes to Buttons leave DefaultButtons intact.
            Buttons = new Dictionary<int, Buttons>(DefaultButtons);
            try
            {
                Storage_Helper.try_load_options();
            }
            catch
            {
                // Any exception from loading, whatever its type, restores the default keys.
                SetToDefault();
            }
        }

        internal static void SetToDefault()
        {
            fullscreen = false;
            // Only actions that have a default are overwritten; Buttons and other Controls entries
            // stay as they are.
            foreach (int k in DefaultControls.Keys)
            {
                Controls[k] = DefaultControls[k];
            }
        }

        internal static void Set(Keys? keys)
        {
            if (keys != null)
            {
                // Generic modifier codes become their left-side keys, so a value of 16 is stored
                // as Keys.LeftShift; any other key is stored unchanged.
                int key_code = (int)keys;
                Keys value = Keys.Enter;
                switch (key_code)
                {
                    case 16: // generic Shift
                        value = Keys.LeftShift;
                        break;
                    case 17: // generic Control
                        value = Keys.LeftControl;
                        break;
                    case 18: // generic Alt
                        value = Keys.LeftAlt;
                        break;
                    default:
                        value = (Keys)keys;
                        break;
                }
                Controls[current_key] = value;
            }
            else
            {
                // A null key restores this action's default; a current_key with no default entry
                // makes the lookup throw KeyNotFoundException.
                Controls[current_key] = DefaultControls[current_key];
            }
        }
    }
}
