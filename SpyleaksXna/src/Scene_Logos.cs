/*
 * Shows a sequence of logo images over a background, each sliding in from the left, holding for
 * LOGO_DURATION frames and sliding out, then switches to Scene_Intro. fade_duration and
 * logo_duration form a two-phase counter: while fade_duration is above 0 the logo slides, and when
 * it reaches 0 the hold phase counts logo_duration down. Pressing MENU skips to the next scene on
 * almost any frame.
 */
using RGSS_XNA;
using System;
using GenericsPlus;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace Spyleaks_Xna
{
    class Scene_Logos : Scene_Base
    {
        const int LOGO_DURATION = 60;
        const int FADE_DURATION = 20;
        const int HFADE_DURATION = 10;
        Sprite back;
        Sprite logo;
        RList<Texture2D> logos;
        int n_displayed;
        int logo_duration;
        int fade_duration;
        private SE slide_sound = new SE("Slide", 80);
        int locked_slide;

        public override void main()
        {
            base.main();
        }
        //--------------------------------------------------------------------------
        // * Frame Initilization
        //--------------------------------------------------------------------------
        public override void start()
        {
            base.start();

            logos = new RList<Texture2D>
                {
                    Cache.system("HBlogo"),
                    Cache.system("BFlogo"),
                    Cache.system("VTlogo")

                };
            // Rotating the list a random number of times, seeded from the clock's seconds, varies
            // which logo comes first; their cyclic order stays fixed.
            Random random = new Random(DateTime.Now.Second);

            for (int i = 0; i < random.Next(logos.Count); i++)
            {
                logos.rotate(true);
            }

            back = new Sprite();
            back.bitmap = new Bitmap(Cache.system("white_dirt"));
            logo = new Sprite();
            // rotate(true) also supplies the texture shown first.
            logo.bitmap = new Bitmap(logos.rotate(true));
            // Starting at HFADE_DURATION runs only the slide-in half of a fade for the first logo.
            fade_duration = HFADE_DURATION;
            slide_sound.play();
            // Ranges from 0 to 9; when it equals a logo's index, which is only possible below the
            // logo count, that logo keeps its last slide offset instead of snapping to x = 0.
            locked_slide = random.Next(HFADE_DURATION);
        }
        //--------------------------------------------------------------------------
        // * Frame Update
        //--------------------------------------------------------------------------
        public override void update()
        {
            base.update();
            if (fade_duration > 0)
            {
                fade_duration--;
                if (fade_duration == 0)
                {
                    logo_duration = LOGO_DURATION;
                    // Returning here skips the MENU check for this frame.
                    return;
                }
                else
                {
                    // Halfway through a 20-frame fade the next logo replaces the current one while
                    // it sits fully off-screen at x = -width.
                    if (fade_duration == HFADE_DURATION)
                        logo.bitmap = new Bitmap(logos.rotate(true));

                    // Frames 19 to 11 move the old logo from -0.1 to -0.9 widths; frames 10 to 1
                    // bring the new one from -1 back to -0.1 widths.
                    if (fade_duration > HFADE_DURATION)
                        logo.x = (int)((-1 + (float)(fade_duration - HFADE_DURATION) / HFADE_DURATION) * logo.width);
                    else
                        logo.x = (int)((-1 + (float)(HFADE_DURATION - fade_duration) / HFADE_DURATION) * logo.width);
                }
            }
            else
            {
                logo_duration--;
                if (n_displayed != locked_slide)
                    logo.x = 0;
                if (logo_duration == 0)
                {
                    n_displayed++;
                    // With the three logos above, the scene ends after the third hold.
                    if (n_displayed == logos.Count)
                        next_scene();
                    else
                    {
                        slide_sound.play();
                        fade_duration = FADE_DURATION;
                    }
                }
            }
            if (Input.press(Command.MENU))
                next_scene();
        }
        //--------------------------------------------------------------------------
        // * Next Scene
        //--------------------------------------------------------------------------
        void next_scene()
        {
            Graphics.fadeout(FADE_DURATION);
            logo.dispose();
            back.dispose();
            Globals.scene = new Scene_Intro();
        }
        //--------------------------------------------------------------------------
        // * Perform Transition
        //--------------------------------------------------------------------------
        public override void perform_transition()
        {
            Graphics.transition(FADE_DURATION);
        }
    }
}
