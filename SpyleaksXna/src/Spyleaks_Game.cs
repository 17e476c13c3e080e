using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GenericsPlus;
using RGSS_XNA;
using Color = Microsoft.Xna.Framework.Color;

namespace Spyleaks_Xna
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Spyleaks_Game : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        bool first_frame = true;
        bool do_update = true;
        Texture2D press_start_back;
        int start_opacity = 150;
        private Fiber game_thread;
        bool blink_in = false;
        bool was_demo = false;
        bool guide_was_visible = false;

        public Spyleaks_Game()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            Globals.is_demo = false;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // Variable timestep: Update runs once per Draw, gated by do_update below.
            IsFixedTimeStep = false;

            Graphics.init(GraphicsDevice, graphics, 640, 360);
            Globals.x_res = 640;
            Globals.y_res = 360;

            Cache.init(Content);
            Font.fonts = new SpriteFont[3];
            Font.fonts[0] = Content.Load<SpriteFont>("Graphics/Font/Bonurato2");
            Font.fonts[1] = Content.Load<SpriteFont>("Graphics/Font/Gothic14");
            Font.fonts[2] = Content.Load<SpriteFont>("Graphics/Font/BonuratoT");
            Font.default_sizes[0] = 14;
            Font.default_sizes[1] = 14;

            RGSS_XNA.Sound.init(Content);
            Graphics.resize_screen(Globals.x_res, Globals.y_res);

            //key bindings other than dpad
            Input.change_control(Command.A, new RList<object>() { Keys.LeftShift, Buttons.Y, Buttons.LeftTrigger });

            press_start_back = Content.Load<Texture2D>("Graphics\\System\\PressStartBack");

            //Set up keys for fullscreen toggle
            Input.change_control(Command.Fullscreen_Toggle, new RList<object>() { Keys.LeftAlt });
            Input.change_control(Command.Fullscreen_Toggle_2, new RList<object>() { Keys.Enter });
            Input.change_control(Command.Kill_Line, new RList<object>() { });
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Graphics.SpriteBatch = spriteBatch;
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // do_update is set again only in Draw, so game logic advances at most once per drawn
            // frame.
            if (do_update)
            {
                // Until the first frame runs the fiber does not exist. After that, a null scene
                // ends the game.
                if (first_frame) setup_first_frame();
                else if (Globals.scene == null)
                    this.Exit();
                else
                {
                    if (Input.press(Command.Fullscreen_Toggle) && Input.trigger(Command.Fullscreen_Toggle_2))
                    {
                        Graphics.toggle_fullscreen();
                    }

                    // Runs the game script until it yields, which is expected to be once per
                    // frame.
                    game_thread.resume();
                }
                do_update = false;
                Input.update(true);
                RGSS_XNA.Sound.update();
            }
            base.Update(gameTime);
        }

        private void setup_first_frame()
        {
            Globals.is_demo = false;
            // The fiber starts before the options are applied, so data loaded by its first step,
            // such as data_system, is in place.
            game_thread = new Fiber(Main.Run, "Game_Fiber");
            game_thread.resume();
            RGSS_XNA.Sound.data_system = Globals.data_system;
            ConfigureGame();
            first_frame = false;
        }

        private static void ConfigureGame()
        {
            if (RunParams.fullscreen)
                Graphics.go_fullscreen();
            foreach(int key in RunParams.Controls.Keys)
            {
                // Command codes below 10 get a keyboard binding only. Higher codes also get a
                // gamepad button.
                if (key < 10)
                    Input.change_keyboard((Command)key, new RList<object>() { RunParams.Controls[key] });
                else
                    Input.change_control((Command)key, new RList<object>() { RunParams.Controls[key], RunParams.Buttons[key] });
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            Graphics.Draw();
            base.Draw(gameTime);
            do_update = true;
        }

        private void Blink_press_start()
        {

                // Steps by 5 between 0 and 150. Both are multiples of 5, so the equality checks
                // are always hit.
                start_opacity += (blink_in) ? 5 : -5;
                if (blink_in && start_opacity == 150) blink_in = false;
                else if (!blink_in && start_opacity == 0) blink_in = true;
                Color c = new Color(start_opacity, start_opacity, start_opacity, start_opacity);
                Graphics.SpriteBatch.Begin();
                Graphics.SpriteBatch.Draw(press_start_back, Graphics._screen_offset + new Vector2(Graphics.width / 2 - press_start_back.Width / 2, Graphics.height / 2 - press_start_back.Height / 2), Color.White);
                string text = "Press start to continue".ToUpperInvariant();
                var text_size = Font.fonts[0].MeasureString(text);
                var text_position = Graphics._screen_offset + new Vector2((int)(Graphics.width / 2 - text_size.X / 2), (int)(Graphics.height / 2 - text_size.Y / 2));
                Graphics.DrawText(text, text_position, c, false);
                Graphics.SpriteBatch.End();
                Font.fontColor = Color.White;
        }

        protected override void OnExiting(object sender, EventArgs args)
        {
            // The render target is cleared before the fiber is aborted and the base exit runs.
            Graphics.SetRenderTarget(null);
            game_thread.abort();
            base.OnExiting(sender, args);
        }
    }
}
