/*
 * Mirrors a Game_Picture onto a sprite on each update. The bitmap is loaded from the cache only
 * when the picture's name changes, and the sprite is hidden while that name is empty. Position,
 * draw order (100 plus the picture number), zoom, opacity, blend, angle and tone are copied over
 * on every update. The origin is either the top-left corner or the bitmap's centre.
 */
namespace Spyleaks_Xna
{
    internal class Sprite_Picture : RGSS_XNA.Sprite
    {
        private Game_Picture picture;
        private string picture_name;
        public Sprite_Picture(RGSS_XNA.Viewport viewport, Game_Picture picture)
        {
            this.initialize(viewport, picture);
        }
        public void initialize(RGSS_XNA.Viewport viewport, Game_Picture picture)
        {
            base.initialize(viewport);
            this.picture = picture;
            base.update();
        }
        /// <summary>
        /// Disposes the bitmap, then the sprite without disposing the bitmap again.
        /// </summary>
        public override void dispose()
        {
			if(bitmap != null)
				bitmap.dispose();
            base.dispose(false);
        }
        public override void update()
        {
            base.update();
            // picture_name starts as null, so the first update always takes this branch even when
            // the name is "".
            if (this.picture_name != this.picture.name)
            {
                this.picture_name = this.picture.name;
                // When the name becomes "", the old bitmap stays assigned and the sprite is only
                // hidden.
                if (this.picture_name != "")
                {
                    this.bitmap = RGSS_XNA.Cache.picture(this.picture_name);
                }
            }
            if (this.picture_name == "")
            {
                this.visible = false;
            }
            else
            {
                this.visible = true;
            }
            // With no bitmap there is no size to centre on, so the top-left origin is used.
            if (this.picture.origin == RGSS_XNA.PictureOrigin.topleft || bitmap == null)
            {
                oPos = Microsoft.Xna.Framework.Vector2.Zero;
            }
            else
            {
                // Integer division: a bitmap 65 wide and 40 high is centred at 32, 20.
                this.oPos.X = bitmap.width / 2;
                this.oPos.Y = bitmap.height / 2;
            }
            this.x = (int)this.picture.x;
            this.y = (int)this.picture.y;
            // Picture number 3 is drawn at z 103, so higher numbers draw on top.
            this.z = 100 + this.picture.number;
            // Zoom is stored as a percent: 150 becomes 1.5f, and dividing by 100f keeps the
            // fraction.
            this.zoom_x = this.picture.zoom_x / 100f;
            this.zoom_y = this.picture.zoom_y / 100f;
            this.opacity = (int)this.picture.opacity;
            blend_type = this.picture.blend_type;
            angle = (int)picture.angle;
            tone = this.picture.tone;
        }
    }
}
