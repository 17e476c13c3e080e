/*
 * Holds one projectile's position, its fixed per-call velocity and whether an enemy fired it;
 * update moves it by that velocity.
 */
using GenericsPlus;

namespace Spyleaks_Xna
{
    class Game_Bullet
    {
        public int pos_x;         // バレット X 座標
        public int pos_y;         // バレット Y 座標
        public bool is_enemy_bullet;
        private int speed_y;
        private int speed_x;
        public Game_Bullet(bool enemy, int pos_x, int pos_y, int speed_x, int speed_y)
        {
            this.is_enemy_bullet = enemy;
            this.pos_x = pos_x;
            this.pos_y = pos_y;
            this.speed_x = speed_x;
            this.speed_y = speed_y;

        }
        /// <summary>
        /// Each call adds the velocity once: a bullet at (10, 100) with speed (0, -4) is at (10,
        /// 96) after one call and (10, 92) after two.
        /// </summary>
        public void update()
        {
            pos_x += speed_x;
            pos_y += speed_y;
        }
    }
}
