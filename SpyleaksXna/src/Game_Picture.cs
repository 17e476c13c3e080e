using System;
using RGSS_XNA;

namespace Spyleaks_Xna
{
    /// Handles picture information. Used internally by the Game_Pictures class. 
    public class Game_Picture
    {
        public int number;
        /// Name of picture file
        public string name;
        /// Setting of temporal change
        private int duration;
        /// Origin of picture (0: upperleft, 1: center)
        public int origin;
        /// X coord. The picture is stretched in the x direction when the magnification factor is not 100%.
        public double x;
        /// Y coord. The picture is stretched in the Y-direction when the magnification factor is not 100%. 
        public double y;
        /// X magnification 
        public float zoom_x;
        /// y magnification
        public float zoom_y;
        /// Target. X coord after finishing the move.
        private double target_x;
        /// Target. Y coord after finishing the move. 
        private double target_y;
        /// Target. X magnification after finishing the move. 
        private float target_zoom_x;
        /// Target. Y magnification after finishing the zoom
        private float target_zoom_y;
        /// Opacity
        public double opacity;
        /// Target opacity
        private double target_opacity;
        /// Combining method
        public int blend_type;
        /// Tone
        public Tone tone;
        private Tone tone_target = new Tone(0, 0, 0, 0);
        /// Tone change time
        private int tone_duration;
        /// Rotation angle
        public double angle;
        /// Rotation speed
        private int rotate_speed;
        /// Map display (used to determine the opacity when the screen is fading in and out)
        public bool fading_in;
        /// Map display (used to determine the opacity when the screen is fading in and out)
        public bool fading_out;

        public Game_Picture()
        {
        }

        /// number:Picture number 
        public Game_Picture(int number)
        {
            this.number = number;
            name = "";
            origin = 0;
            x = 0;
            y = 0;
            // Zoom is a percentage, so 100 means actual size.
            zoom_x = 100;
            zoom_y = 100;
            opacity = 255;
            blend_type = 1;
            duration = 0;
            target_x = x;
            target_y = y;
            target_zoom_x = zoom_x;
            target_zoom_y = zoom_y;
            target_opacity = opacity;
            tone = new Tone(0, 0, 0, 0);
            tone_target = new Tone(0, 0, 0, 0);
            tone_duration = 0;
            angle = 0;
            rotate_speed = 0;
        }

        /// Displays a picture.
        public void show(string name, int origin, int x, int y, int zoom_x, int zoom_y, int opacity, int blend_type)
        {
            this.name = name;
            this.origin = origin;
            this.x = x;
            this.y = y;
            this.zoom_x = zoom_x;
            this.zoom_y = zoom_y;
            this.opacity = opacity;
            this.blend_type = blend_type;
            duration = 0;
            target_x = x;
            target_y = y;
            target_zoom_x = zoom_x;
            target_zoom_y = zoom_y;
            target_opacity = opacity;
            // Showing a picture also clears any tone change, rotation and pending move, so the new
            // picture starts out static.
            tone = new Tone(0, 0, 0, 0);
            tone_target = new Tone(0, 0, 0, 0);
            tone_duration = 0;
            angle = 0;
            rotate_speed = 0;
        }

        /// Moves the picture.
        /// duration : Movement time
        public void move(int origin, int x, int y, int zoom_x, int zoom_y, int opacity, int blend_type, int duration)
        {
            this.origin = origin;
            target_x = x;
            target_y = y;
            target_zoom_x = zoom_x;
            target_zoom_y = zoom_y;
            target_opacity = opacity;
            this.blend_type = blend_type;
            this.duration = duration;
        }

        /// Sets rotation speed.
        public void rotate(int speed)
        {
            rotate_speed = speed;
        }

        /// Starts a tone change.
        /// duration :Time to finish the change in
        public void start_tone_change(Tone tone, int duration)
        {
            tone_target = tone;
            tone_duration = duration;
            // A duration of 0 or 1 applies the new tone immediately instead of easing toward it.
            if (tone_duration <= 1)
            {
                this.tone = tone_target;
            }
        }

        /// Erases a picture.
        public void erase()
        {
            name = "";
        }
        /// Update for each frame.
        public void update()
        {
            // Fading takes priority. Because of the else-if, only the fade-in branch runs when
            // both flags are set.
            if (fading_in)
            {
                if (opacity != 255)
                {
                    // Each frame adds 25 and clamps at 255. From 0 the steps are 25, 50, ..., 250,
                    // 255, so the flag clears on the twelfth frame.
                    opacity += 25;
                    opacity = Math.Min(255, opacity);
                }
                else
                {
                    fading_in = false;
                }
            }
            else if (fading_out)
            {
                if (opacity != 0)
                {
                    opacity -= 25;
                    opacity = Math.Max(0, opacity);
                }
                else
                {
                    // When the fade-out reaches 0 the picture is erased and the method returns, so
                    // move, tone and rotation are skipped for that frame.
                    fading_out = false;
                    erase();
                    return;
                }
            }
            if (duration >= 1)
            {
                int d = duration;
                // Each step moves 1/d of the remaining distance, which gives linear motion that
                // lands exactly on the target when d is 1. For example, x going from 0 to 100 with
                // d=4 passes through 25, 50, 75 and then 100.
                x = (x * (d - 1) + target_x) / d;
                y = (y * (d - 1) + target_y) / d;
                zoom_x = (zoom_x * (d - 1) + target_zoom_x) / d;
                zoom_y = (zoom_y * (d - 1) + target_zoom_y) / d;
                opacity = (opacity * (d - 1) + target_opacity) / d;
                duration -= 1;
            }
            if (tone_duration >= 1)
            {
                int d = tone_duration;
                // This uses the same easing as the move above, but with its own duration, so tone
                // and movement finish independently.
                tone.red = (tone.red * (d - 1) + tone_target.red) / d;
                tone.green = (tone.green * (d - 1) + tone_target.green) / d;
                tone.blue = (tone.blue * (d - 1) + tone_target.blue) / d;
                tone.gray = (tone.gray * (d - 1) + tone_target.gray) / d;
                tone_duration -= 1;
            }
            if (rotate_speed != 0)
            {
                // The angle advances by half the speed in degrees each frame. Negative angles are
                // lifted into range first because % keeps the sign of its operand. For example,
                // speed -3 from 0 gives -1.5, which becomes 358.5.
                angle += rotate_speed / 2.0;
                while (angle < 0)
                {
                    angle += 360;
                }
                angle %= 360;
            }
        }
    }
}
