/*
 * Runs the player during the shooter mode. Each frame, update_shooter moves the player within a
 * fixed rectangle, handles normal shots and the MP-draining super laser, advances the animation,
 * scrolls the map and checks for events, in that order. update_shoot and update_animation share
 * super_anime, super_shooting, pattern and anime_count. The super ends only when its animation
 * winds back round to pattern 0. While shooter_ending is set, the player just flies upward.
 */
using System;
using System.Linq;
using RGSS_XNA;
using RPG;

namespace Spyleaks_Xna
{
    partial class Game_Player : Game_Character
    {
        /// <summary>
        /// This is the screen centre less 16 pixels, scaled by 8 into real-coordinate units (256
        /// per tile, with x_res/32 tiles across the screen). With an x_res of 640 it gives (320 -
        /// 16) * 8 = 2432. update_scroll compares the player's adjusted position against these
        /// values to decide when to scroll.
        /// </summary>
        private static int CENTER_X = (Globals.x_res / 2 - 16) * 8;
        private static int CENTER_Y = (Globals.y_res / 2 - 16) * 8;
        /// <summary>
        /// Whole tiles visible across and down the screen. center subtracts them from the map size
        /// to find the farthest display position.
        /// </summary>
        private static int TILES_X = Globals.x_res / 32;
        private static int TILES_Y = Globals.y_res / 32;

        /// <summary>
        /// super_anime marks the super pose and animation, which lasts until its wind-down returns
        /// to pattern 0. super_shooting marks that the laser is firing and is cleared as soon as
        /// the super input lapses. The laser can therefore stop while super_anime stays on.
        /// </summary>
        private bool super_anime;
        private int anime_speed;
        private bool super_shooting;
        public bool shooter_ending;
        /// <summary>
        /// Frames left before update_shoot reads fire input again. shoot sets it and update_shoot
        /// counts it down.
        /// </summary>
        private int recoil;

        public int width;
        public int height;
        public int laser_length;

        RPG.SE crate_push;
        RPG.SE crate_pull;
        RPG.SE shoot_se;

        /// <summary>
        /// Bounds in real coordinates that keep the player inside the shooter play area. Both input
        /// paths clamp movement to them.
        /// </summary>
        private int PLAYER_LIMIT_Y_TOP = 256;
        private int PLAYER_LIMIT_Y_BOT = 2624;
        private int PLAYER_LIMIT_X_SX = 1664;
        private int PLAYER_LIMIT_X_DX = 3440;
        /// <summary>
        /// The super speed is lower than the base speed, so the player moves more slowly while
        /// super_anime is set.
        /// </summary>
        private int SPEED_SUPER = 20;
        private int SPEED_BASE = 32;
        /// <summary>
        /// MP taken on each frame the super animation sits on pattern 2. The laser also needs MP
        /// strictly above this value to keep growing.
        /// </summary>
        private int SUPER_MP_COST = 12;

        public void update_shooter()
        {
            int last_real_x = real_x;
            int last_real_y = real_y;
            bool last_moving = moving;

            // While ending, the player rises by the base speed each frame with immunity held at 2.
            // Input, shooting, animation, scrolling and event checks are all skipped.
            if (shooter_ending)
            {
                real_y -= SPEED_BASE;
                Globals.game_party.members[0].immunity_timer = 2;
                return;
            }

            move_by_input_shooter();
            update_shoot();

            // Movement and shooting change direction, pattern and anime_count before the animation
            // advances. Scrolling needs the final position to compare with the one saved above.
            update_character();
            update_scroll(last_real_x, last_real_y);
            update_nonmoving(last_moving);

            // The immunity timer counts down one per frame and stops at zero.
            Globals.game_party.members[0].immunity_timer = Math.Max(Globals.game_party.members[0].immunity_timer - 1, 0);
        }

        public int speed_x
        {
            get
            {
                if (super_anime)
                {
                    return SPEED_SUPER;
                }
                else
                {
                    return SPEED_BASE;
                }
            }
        }
        public int speed_y
        {
            get
            {
                if (super_anime)
                {
                    return SPEED_SUPER;
                }
                else
                {
                    return SPEED_BASE;
                }
            }
        }

        public void move_by_input_shooter()
        {

            // Up and down keys keep the default facing 2. Only left, right and the diagonals set 4
            // or 6, and the gamepad path never changes it.
            int direction = 2;

            if (Input.gamepad.IsConnected)
            {
                // The stick vector is scaled by 1.2 and truncated, so a half tilt right at base
                // speed moves 32 * 0.5 * 1.2 = 19.2, which becomes 19 units. Y is subtracted, so a
                // positive Y moves up, like key 8.
                var d = Input.dir8_smooth;

                real_y = Mathf.Clamp(real_y - (int)(speed_y * d.Y * 1.2f), PLAYER_LIMIT_Y_TOP, PLAYER_LIMIT_Y_BOT);
                real_x = Mathf.Clamp(real_x + (int)(speed_x * d.X * 1.2f), PLAYER_LIMIT_X_SX, PLAYER_LIMIT_X_DX);
            }
            else
            {

                // Numpad-style directions, with each axis clamped on its own. At real_x 3432,
                // moving right at speed 32 gives min(3464, 3440) = 3440, and the player stops at
                // the edge.
                switch (Input.dir8)
                {
                    case 1:
                        direction = 4;
                        real_y = Math.Min(real_y + speed_y, PLAYER_LIMIT_Y_BOT);
                        real_x = Math.Max(real_x - speed_x, PLAYER_LIMIT_X_SX);
                        break;
                    case 2:
                        real_y = Math.Min(real_y + speed_y, PLAYER_LIMIT_Y_BOT);
                        break;
                    case 3:
                        direction = 6;
                        real_y = Math.Min(real_y + speed_y, PLAYER_LIMIT_Y_BOT);
                        real_x = Math.Min(real_x + speed_x, PLAYER_LIMIT_X_DX);
                        break;
                    case 4:
                        direction = 4;
                        real_x = Math.Max(real_x - speed_x, PLAYER_LIMIT_X_SX);
                        break;
                    case 6:
                        direction = 6;
                        real_x = Math.Min(real_x + speed_x, PLAYER_LIMIT_X_DX);
                        break;
                    case 7:
                        direction = 4;
                        real_x = Math.Max(real_x - speed_x, PLAYER_LIMIT_X_SX);
                        real_y = Math.Max(real_y - speed_y, PLAYER_LIMIT_Y_TOP);
                        break;
                    case 8:
                        real_y = Math.Max(real_y - speed_y, PLAYER_LIMIT_Y_TOP);
                        break;
                    case 9:
                        direction = 6;
                        real_y = Math.Max(real_y - speed_y, PLAYER_LIMIT_Y_TOP);
                        real_x = Math.Min(real_x + speed_x, PLAYER_LIMIT_X_DX);
                        break;
                }
            }

            // The super always shows the facing-8 pose, whatever the input.
            if (super_anime)
            {
                direction = 8;
            }

            // Set the direction
            if (direction != this.direction )
            {
                // A change of facing restarts the cycle at pattern 0 with a cleared counter, so
                // the new pose starts from its first frame.
                pattern = 0;
                anime_count = 0;
                this.direction = direction;
            }

            // Tile coordinates are the real coordinates divided by 256 and truncated, so real_x
            // 1664 gives tile 6.
            x = real_x / 256;
            y = real_y / 256;
        }


        public void update_shoot()
        {
            // While recoil counts down, no fire input is read. The laser length below is still
            // updated every frame.
            if (recoil <= 0)
            {
                // Normal fire is blocked during the super, and firing this way also ends any
                // laser.
                if (!super_anime && Input.press(Command.ACTION))
                {
                    shoot();
                    super_shooting = false;
                }
                else if (Input.press(Command.DASH) || (super_shooting && Globals.game_party.members[0].mp >= Globals.game_party.members[0].maxmp/2) )
                {
                    // This branch is reached while DASH is held, or while the laser is on with MP
                    // at least half the maximum even after DASH is released. A new super starts
                    // only when not already firing and with MP strictly above half. Once started,
                    // it keeps firing at any MP above the cost while DASH is held.
                    if (Globals.game_party.members[0].mp > SUPER_MP_COST)
                    {
                        if (!super_shooting && Globals.game_party.members[0].mp > Globals.game_party.members[0].maxmp/2)
                        {
                            anime_speed = 4;
                            super_anime = true;
                            super_shooting = true;
                            RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Super_Jules", 80, 0);
                        }

                        // MP is taken on every frame the animation sits on pattern 2, not once per
                        // activation. While super_shooting is set, update_animation holds the
                        // pattern at 2, so the drain repeats each frame.
                        if (super_anime && pattern == 2)
                        {
                            Globals.game_party.members[0].mp -= SUPER_MP_COST;
                        }

                        // The player stays immune while the super input is active and MP is above
                        // the cost.
                        Globals.game_party.hero.immune = true;
                    }
                    else
                    {
                        // A laser that has fallen under half MP jumps to pattern 3, so the next
                        // animation step wraps the cycle to 0 and starts the wind-down.
                        if (super_shooting && Globals.game_party.members[0].mp < Globals.game_party.members[0].maxmp/2)
                        {
                            pattern = 3;
                            anime_count = 0;
                        }

                        // The super ends only once the pattern is back at 0 and anime_count
                        // exceeds 17 - 2^anime_speed, which is 1 at anime_speed 4. anime_speed
                        // then returns to 1 for the slow cycle.
                        if (super_anime)
                        {
                            if (pattern == 0 && anime_count > 17-(int)Math.Pow(2,anime_speed))
                            {
                                super_anime = false;
                                anime_speed = 1;
                            }
                        }
                        super_shooting = false;
                    }
                }
                else
                {
                    // This is the same wind-down as above, for frames where neither fire input
                    // applies.
                    if (super_shooting && Globals.game_party.members[0].mp < Globals.game_party.members[0].maxmp/2)
                    {
                        pattern = 3;
                        anime_count = 0;
                    }


                    if (super_anime)
                    {
                        if (pattern == 0 && anime_count > 17-(int)Math.Pow(2,anime_speed))
                        {
                            super_anime = false;
                            anime_speed = 1;
                        }
                    }
                    super_shooting = false;
                }
            }
            else
            {
                recoil--;
            }

            // The laser grows 24 per frame up to 360, taking 15 frames from zero. It drops to zero
            // at once when firing stops or MP falls to the cost.
            if (super_shooting && Globals.game_party.members[0].mp > SUPER_MP_COST)
            {
                laser_length = Math.Min(laser_length + 24, 240+120);
            }
            else
            {
                laser_length = 0;
            }

        }

        /// <summary>
        /// Game variable 9 picks the weapon level. Each level from 0 to 5 spawns a different spread
        /// of bullets 128 units above the player, with a larger negative last argument at higher
        /// levels. It also sets a shorter recoil: 12, 12, 10, 10, 8 and 8 frames.
        /// </summary>
        public void shoot()
        {

            switch (Globals.game_variables[9])
            {
                case 0:
                    Globals.game_shootemap.add_player_bullet(real_x+56, real_y-128, 0, -8);
                    Globals.game_shootemap.add_player_bullet(real_x-56, real_y-128, 0, -8);
                    recoil = 12;
                    break;
                case 1:
                    Globals.game_shootemap.add_player_bullet(real_x, real_y-128, 0, -8);
                    Globals.game_shootemap.add_player_bullet(real_x-80, real_y-128, 0, -8);
                    Globals.game_shootemap.add_player_bullet(real_x+80, real_y-128, 0, -8);
                    recoil = 12;
                    break;
                case 2:
                    Globals.game_shootemap.add_player_bullet(real_x, real_y-128, 0, -9);
                    Globals.game_shootemap.add_player_bullet(real_x+80, real_y-128, 0, -8);
                    Globals.game_shootemap.add_player_bullet(real_x-80, real_y-128, 0, -8);
                    recoil = 10;
                    break;
                case 3:
                    Globals.game_shootemap.add_player_bullet(real_x+80, real_y-128, 0, -9);
                    Globals.game_shootemap.add_player_bullet(real_x-80, real_y-128, 0, -9);

                    Globals.game_shootemap.add_player_bullet(real_x+32, real_y-128, 0, -10);
                    Globals.game_shootemap.add_player_bullet(real_x-32, real_y-128, 0, -10);
                    recoil = 10;
                    break;
                case 4:
                    Globals.game_shootemap.add_player_bullet(real_x+80, real_y-128, 0, -10);
                    Globals.game_shootemap.add_player_bullet(real_x-80, real_y-128, 0, -10);

                    Globals.game_shootemap.add_player_bullet(real_x+32, real_y-128, 0, -11);
                    Globals.game_shootemap.add_player_bullet(real_x-32, real_y-128, 0, -11);
                    recoil = 8;
                    break;
                case 5:
                    Globals.game_shootemap.add_player_bullet(real_x, real_y-128, 0, -13);
                    Globals.game_shootemap.add_player_bullet(real_x+112, real_y-128, 0, -11);
                    Globals.game_shootemap.add_player_bullet(real_x-112, real_y-128, 0, -11);

                    Globals.game_shootemap.add_player_bullet(real_x+48, real_y-128, 0, -12);
                    Globals.game_shootemap.add_player_bullet(real_x-48, real_y-128, 0, -12);
                    recoil = 8;
                    break;
            }

            RGSS_XNA.Sound.play_SE("Audio/SE/Shoot_Jules", 80, 0);
        }

        public void update_character()
        {

            update_animation();

        }

        /// <summary>
        /// A hit lowers the weapon level by one (never below 0), removes one HP and shows animation
        /// 5.
        /// </summary>
        public void on_bullet_hit()
        {
            animation_id = 5;
            Globals.game_variables[9] = Math.Max(Globals.game_variables[9]-1, 0);
            Globals.game_party.members[0].hp -= 1;
            Globals.game_party.members[0].immune = true;
        }

        public override void update_animation()
        {

            // The frame threshold is 18 - 2^anime_speed, so anime_speed 1 advances every 17th
            // frame and the super's 4 every 3rd. Firing the laser or facing sideways climbs to
            // pattern 2 and holds there. Otherwise the pattern loops 0 to 3.
            if (Globals.game_temp.in_shooter)
            {
                anime_count += 1;
                if (anime_count > 18-(int)Math.Pow(2,anime_speed))
                {
                    if (super_shooting || direction == 4 || direction == 6)
                    {
                        pattern = Math.Min(pattern+1, 2);
                    }
                    else
                    {
                        pattern = (pattern + 1) % 4;
                    }
                    anime_count = 0;

                }
            }
            else
            {

                // With move_speed 4 and no dash the threshold is 18 - 8 = 10. A stopped character
                // without step animation snaps back to its original pattern; otherwise the pattern
                // cycles through eight frames.
                int speed = move_speed + (dash ? 1 : 0);
                if (this.anime_count > 18 - speed * 2)
                {
                    if (!step_anime && stop_count > 0)
                    {
                        pattern = this.original_pattern;
                    }
                    else
                    {
                        this.pattern = (pattern + 1) % 8;
                    }

                    this.anime_count = 0;
                }

            }
        }

        /// <summary>
        /// True once the laser has grown past one step, that is from its second frame of growth at
        /// 48.
        /// </summary>
        public bool laser_active
        {
            get { return (laser_length > 24); }
        }
    }
}
