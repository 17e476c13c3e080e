using RGSS_XNA;

namespace Spyleaks_Xna
{
    /// <summary>
    /// Draws a bullet as a small square centred on its position, red for enemy bullets.
    /// </summary>
    class Sprite_Bullet : Sprite
    {
        public Game_Bullet bullet;
        public Sprite_Bullet(Game_Bullet bullet, Viewport viewport) : base(viewport)
        {
            this.bullet = bullet;
            bitmap = new Bitmap(4, 4);
            bitmap.fill_rect(0, 0, 4, 4, bullet.is_enemy_bullet ? new Color(255, 64, 64) : new Color(255, 255, 255));
            ox = 2;
            oy = 2;
            z = 150;
            update();
        }
        public override void update()
        {
            base.update();
            x = bullet.pos_x;
            y = bullet.pos_y;
        }
    }
}
