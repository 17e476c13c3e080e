/*
 * Plays animations over a sprite. start_animation loads the animation's two cell sheets and counts
 * their use in a static table shared by all sprites; it also creates 15 hidden child sprites and
 * picks an anchor point. update counts animation_duration down once per frame, and on every fourth
 * tick update_animation draws the matching frame into the child sprites and runs that frame's
 * timings, which play a sound or flash. When the count reaches zero, or on a new start or dispose,
 * dispose_animation frees the child sprites and lowers the use counts.
 */
using System;
using System.Collections.Generic;
using RGSS_XNA;
using GenericsPlus;
using RPG;

namespace Spyleaks_Xna
{
    class Sprite_Base : Sprite
    {
        static List<RPG.Animation> animations = new List<RPG.Animation>();
        /// <summary>
        /// Counts, per cached animation bitmap, how many sprites have it loaded;
        /// load_animation_bitmap adds one per sheet and dispose_animation takes one away.
        /// </summary>
        static SDictionary<Bitmap, int> _reference_count = new SDictionary<Bitmap, int>();

        /// <summary>
        /// When false, start_animation creates no child sprites, and animation_set_sprites then
        /// draws nothing because it only touches indices below the list's count.
        /// </summary>
        private bool use_sprite = true;
        internal RPG.Animation animation;
        private bool animation_mirror;
        /// <summary>
        /// Ticks left in the running animation; it is lowered by one each update, so each animation
        /// frame lasts four updates.
        /// </summary>
        private int animation_duration;
        protected List<Sprite> animation_sprites;
        /// <summary>
        /// Anchor point that every cell's x and y offset is added to.
        /// </summary>
        private int animation_ox;
        private int animation_oy;
        private Bitmap animation_bitmap1;
        private Bitmap animation_bitmap2; 

         public Sprite_Base()
         {
            initialize();
         }

         public Sprite_Base(Viewport viewport)
         {
            initialize(viewport);
         }
        /// <summary>
        /// Инициализация объекта.
        /// </summary>
         public override void initialize()
         {
            base.initialize();
            //устанавливаем анимацию.
            this.use_sprite = true;
            this.animation_duration = 0;
         }
        /// <summary>
        /// Инициализация объекта.
        /// </summary>
        /// <param name="viewport">Окно просмотра, к которому стоит привязать объект.</param>
        public override void initialize(Viewport viewport)
         {
            base.initialize(viewport);
            //устанавливаем анимацию.
            this.use_sprite = true;
            this.animation_duration = 0;
         }
        /// <summary>
        /// Избавиться от объекта.
        /// </summary>
         public override void dispose()
         {
            base.dispose();
            // Also releases the child sprites and lowers the use counts of a running animation.
            this.dispose_animation();
         }
        /// <summary>
        /// Обновление объекта. Вызывается каждый кадр.
        /// </summary>
         public override void update()
         {
             base.update();
             if (this.animation != null) // Если есть анимация
             {
                 this.animation_duration--;
                 // With frame_max 3 the count starts at 13; updates bring it to 12, 8, 4 and 0,
                 // and each multiple of four calls update_animation, which shows frames 0, 1 and 2
                 // and then ends the animation at 0.
                 if (this.animation_duration % 4 == 0)
                 {
                     this.update_animation();
                 }
             }
         }
        /// <summary>
        /// Запущена ли анимация?
        /// </summary>
         public virtual bool isAnimation
         {
             get
             {
                 return this.animation != null;
             }
         }
        public void start_animation(RPG.Animation animation)
        {
            this.start_animation(animation, false);
        }
        
        /// <summary>
        /// Запустить анимацию.
        /// </summary>
        /// <param name="animation">Анимация, которую нужно запустить.</param>
         public void start_animation(RPG.Animation animation, bool mirror)
         {
             // Any running animation is cleared first, so passing null just stops the current one
             // and returns.
             this.dispose_animation();
             this.animation = animation;
             if (this.animation == null)
             {
                 return;
             }
             this.animation_mirror = mirror;
             // The extra 1 makes the first decrement land on a multiple of four, so frame 0 shows
             // on the very first update.
             this.animation_duration = this.animation.frame_max * 4 + 1;
             this.load_animation_bitmap();
             this.animation_sprites = new List<Sprite>();
             if (use_sprite)
             {
                 for (int i = 0; i < 15; i++)
                 {
                     // Children share this sprite's viewport and stay hidden until a frame gives
                     // them a pattern.
                     Sprite sprite = new Sprite(this.viewport);
                     sprite.visible = false;
                     this.animation_sprites.Add(sprite);
                 }
             }
             // Position 3 centres the animation on the viewport, or on the screen when there is
             // no viewport or it has no area. The other positions use the sprite: 0 is its top, 1
             // its centre and 2 its bottom.
             if (this.animation.position == 3)
             {
                 if (this.viewport == null || this.viewport.width * this.viewport.height == 0)
                 {
                     this.animation_ox = Globals.x_res / 2;
                     this.animation_oy = Globals.y_res / 2;
                 }
                 else
                 {
                     this.animation_ox = this.viewport.width / 2;
                     this.animation_oy = this.viewport.height / 2;
                 }
             }
             else
             {
                 // Centre of the sprite as drawn: x minus the origin plus half the width. For
                 // example, x 100, oPos.X 16 and width 32 give 100.
                 this.animation_ox = this.x - (int)oPos.X + this.width / 2;
                 this.animation_oy = this.y - (int)oPos.Y + this.height / 2;
                 if (animation.position == 0)
                 {
                     this.animation_oy -= this.height / 2;
                 }
                 else if (animation.position == 2)
                 {
                     this.animation_oy += this.height / 2;
                 }
             }
         }
        /// <summary>
        /// Загрузка графики анимации.
        /// </summary>
         public void load_animation_bitmap()
         {
             String name = this.animation.animation1_name;
             int hue = this.animation.animation1_hue;
             String name2 = this.animation.animation2_name;
             int hue2 = this.animation.animation2_hue;
             this.animation_bitmap1 = Cache.animation(name, hue);
             this.animation_bitmap2 = Cache.animation(name2, hue2);
             // Each loaded sheet has its use count raised, starting at 1 the first time it appears
             // in the table.
             if (this.animation_bitmap1 != null)
             {
                 if (_reference_count.ContainsKey(this.animation_bitmap1))
                 {
                     _reference_count[this.animation_bitmap1] = (_reference_count[this.animation_bitmap1] + 1);
                 }
                 else
                 {
                     _reference_count[this.animation_bitmap1] = 1;
                 }
             }
             if (this.animation_bitmap2 != null)
             {
                 if (_reference_count.ContainsKey(this.animation_bitmap2))
                 {
                     _reference_count[this.animation_bitmap2] = (_reference_count[this.animation_bitmap2] + 1);
                 }
                 else
                 {
                     _reference_count[this.animation_bitmap2] = 1;
                 }
             }
             Graphics.frame_reset();
         }
        /// <summary>
        /// Избавиться от графики анимации.
        /// </summary>
         public void dispose_animation()
         {
             if (this.animation_bitmap1 != null)
             {
                 _reference_count[this.animation_bitmap1] = _reference_count[this.animation_bitmap1] - 1;
             }
             if (this.animation_bitmap2 != null)
             {
                 _reference_count[this.animation_bitmap2] = _reference_count[this.animation_bitmap2] - 1;
             }
             // Clearing animation here is what makes update stop ticking and isAnimation report
             // false.
             if (this.animation_sprites != null)
             {
                 foreach (Sprite sprite in this.animation_sprites)
                 {
                     sprite.dispose();
                 }
                 this.animation_sprites = null;
                 this.animation = null;
             }
             this.animation_bitmap1 = null;
             this.animation_bitmap2 = null;
         }
        /// <summary>
        /// Обновление объекта анимации. Вызывается каждый 4-й кадр.
        /// </summary>
         public void update_animation()
         {
             if (this.animation_duration > 0)
             {
                 // Maps the remaining ticks to a frame: with frame_max 3, a count of 8 gives 3 -
                 // 11/4 = 1, the second frame.
                 int frame_index = this.animation.frame_max - (this.animation_duration + 3) / 4;
                 this.animation_set_sprites(this.animation.frames[frame_index]);
                 // Every timing tied to this frame fires once, since each frame index comes up on
                 // only one call.
                 foreach (RPG.Timing timing in this.animation.timings)
                 {
                     if (timing.frame == frame_index)
                     {
                         this.animation_process_timing(timing);
                     }
                 }
                 return;
             }
             // The count has reached zero after the last frame was shown, so the animation is torn
             // down.
             this.dispose_animation();
         }
        /// <summary>
        /// Изменение состояния спрайтов анимации.
        /// </summary>
        /// <param name="frame">Кадр анимации.</param>
         public void animation_set_sprites(RPG.Frame frame)
         {
             // cell_data holds one row per cell, up to 15. Its columns are 0 pattern, 1 x offset,
             // 2 y offset, 3 zoom percent, 4 angle, 5 mirror flag, 6 opacity and 7 blend type.
             Table cell_data = frame.cell_data;
             for (int i = 0; i < 15; i++)
             {
                 if (animation_sprites.Count >= i+1)
                 {
                     Sprite sprite = this.animation_sprites[i];
                     if (sprite != null)
                     {
                         int pattern = cell_data.getValue(i, 0, 0);
                         // A pattern of -1 hides this child sprite for the frame.
                         if (pattern == -1)
                         {
                             sprite.visible = false;
                         }
                         else
                         {
                             // Patterns 0 to 99 come from the first sheet, and 100 and up come
                             // from the second.
                             if (pattern < 100)
                             {
                                 sprite.bitmap = this.animation_bitmap1;
                             }
                             else
                             {
                                 sprite.bitmap = this.animation_bitmap2;
                             }
                             sprite.visible = true;
                             // Sheets are cut into 192-pixel squares, five per row: pattern 12
                             // starts at (384, 384), and pattern 107 starts at (384, 192) on the
                             // second sheet.
                             sprite.src_rect = new Rect(pattern % 5 * 192, pattern % 100 / 5 * 192, 192, 192);
                             // Mirroring negates the x offset, turns the angle into 360 minus it
                             // and inverts the cell's own mirror flag; y is unchanged.
                             if (this.animation_mirror)
                             {
                                 sprite.x = this.animation_ox - cell_data.getValue(i, 1, 0);
                                 sprite.y = this.animation_oy + cell_data.getValue(i, 2, 0);
                                 sprite.angle = 360 - cell_data.getValue(i, 4, 0);
                                 sprite.mirror = (cell_data.getValue(i, 5, 0) == 0);
                             }
                             else
                             {
                                 sprite.x = this.animation_ox + cell_data.getValue(i, 1, 0);
                                 sprite.y = this.animation_oy + cell_data.getValue(i, 2, 0);
                                 sprite.angle = cell_data.getValue(i, 4, 0);
                                 sprite.mirror = (cell_data.getValue(i, 5, 0) == 1);
                             }
                             // Cells sit 300 above this sprite, and later cells are drawn over
                             // earlier ones.
                             sprite.z = base.z + 300 + i;
                             // An origin of 96 centres the 192-pixel cell on its x and y.
                             sprite.oPos.X = 96f;
                             sprite.oPos.Y = 96f;
                             // Zoom is stored as a percentage, so 100 means normal size.
                             sprite.zoom_x = (float)(cell_data[i, 3] / 100.0);
                             sprite.zoom_y = (float)(cell_data[i, 3] / 100.0);
                             sprite.opacity = (byte)cell_data[i, 6];
                             sprite.blend_type = cell_data[i, 7];
                         }
                     }
                 }
             }
         }
        /// <summary>
        /// Обработка фрагментов таймингов и их применение.
        /// </summary>
        /// <param name="timing">Тайминги, которые нужно обработать.</param>
         public void animation_process_timing( RPG.Timing timing )
         {
             if (timing.SE != null)
             {
                 timing.SE.play();
             }
             Color color;
             switch (timing.flash_scope)
             {
                 // Flash scope 1 flashes this sprite for four ticks per animation frame of the
                 // duration; 2 flashes the screen for twice the duration, but only for sprites with
                 // a viewport; 3 hides the sprite (null colour) for four times the duration.
                 case 1:
                     color = timing.flash_color.Clone;
                     base.flash(color, timing.flash_duration * 4);
                     break;
                 case 2:
                     if (this.viewport != null)
                     {
                         color = timing.flash_color.Clone;
                         Globals.game_map.screen.start_flash(color, timing.flash_duration * 2);
                     }
                     break;
                 case 3:
                     base.flash(null, timing.flash_duration * 4);
                     break;
             } ;
         }
    }
}
