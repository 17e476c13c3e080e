/*
 * Builds and maintains the sprites that draw the shooter map: a HUD, a parallax background, one
 * sprite per event plus the player, 20 picture sprites and one sprite per bullet. The constructor
 * creates the viewports first because every sprite is placed in viewport1, then runs update once
 * so everything is positioned before the first frame. Each update reads shooter map, party and
 * screen state from Globals. It drains the Globals queues of characters and bullets to add or
 * remove, and pushes screen tone, shake and brightness into the viewports. dispose tears the same
 * parts down, viewports last.
 */
using RGSS_XNA;
using GenericsPlus;

namespace Spyleaks_Xna
{
    class Spriteset_Shootemap
    {
        private Viewport viewport1;
        /// <summary>
        /// Drawn above viewport1 at z 100 and used only as the brightness overlay in
        /// update_viewports.
        /// </summary>
        private Viewport viewport3;
        private Plane parallax;
        private RList<Sprite_Character> character_sprites;
        private RList<Sprite_Picture> picture_sprites;
        private RList<Sprite_Bullet> bullets_sprites;
        private string parallax_name;
        private RList<Sprite> hud_sprites;

        public Spriteset_Shootemap()
        {
            create_viewports();
            create_hud();
            create_parallax();
            create_characters();
            create_pictures();
            create_bullets();
            update();
        }

        public void create_viewports()
        {
            viewport1 = new Viewport("viewport1", 0, 0, Globals.x_res, Globals.y_res);
            viewport3 = new Viewport("viewport3", 0, 0, Globals.x_res, Globals.y_res);
            viewport3.z = 100;
        }

        public void create_hud()
        {
            hud_sprites = new RList<Sprite>();

            // Index 0 is a frame image that never changes; indexes 1 and 2 are bars that
            // update_hud crops by hp and mp, so the push order matters.
            Sprite s = new Sprite(viewport1);
            s.bitmap = Cache.system("Shoota_HUD_0");
            s.x = 12;
            s.y = 12;
            s.z = 6;
            hud_sprites.push(s);

            s = new Sprite(viewport1);
            s.bitmap = Cache.system("Shoota_HUD_1");
            s.x = 12;
            s.y = 30;
            s.z = 7;
            // Starts 1 pixel wide and is set from hp by the update call in the constructor.
            s.src_rect.width = 1;
            hud_sprites.push(s);

            s = new Sprite(viewport1);
            s.bitmap = Cache.system("Shoota_HUD_2");
            s.x = 12;
            s.y = 64;
            s.z = 8;
            s.src_rect.width = 1;
            hud_sprites.push(s);
        }

        public void create_parallax()
        {
            parallax = new Plane(viewport1);
            parallax.z = -100;
        }

        public void create_characters()
        {
            character_sprites = new RList<Sprite_Character>();
            // One sprite per event, then the player's sprite last.
            foreach (int i in Globals.game_shootemap.events.Keys)
            {
                Sprite_Character c = new Sprite_Character(viewport1, Globals.game_shootemap.events[i]);
                character_sprites.push(c);
            }
            Sprite_Character p = new Sprite_Character(viewport1, Globals.game_player);
            character_sprites.push(p);
        }

        public void create_pictures()
        {
            picture_sprites = new RList<Sprite_Picture>();
            // Starts at 1, so the screen's picture at index 0 gets no sprite.
            for (int i = 1; i <= 20; i++)
            {
                picture_sprites.push(new Sprite_Picture(viewport1, Globals.game_shootemap.screen.pictures[i]));
            }
        }

        public void create_bullets()
        {
            bullets_sprites = new RList<Sprite_Bullet>();
            // Covers bullets that exist when the spriteset is built; later ones arrive through
            // Globals.new_bullets.
            foreach (Game_Bullet b in Globals.game_shootemap.bullets)
            {
                Sprite_Bullet sb = new Sprite_Bullet(b, viewport1);
                bullets_sprites.push(sb);
            }
        }

        //--------------------------------------------------------------------------
        // * Dispose
        //--------------------------------------------------------------------------
        public void dispose()
        {
            dispose_hud();
            dispose_parallax();
            dispose_characters();
            dispose_pictures();
            dispose_bullets();
            // Viewports go last, after every sprite placed in them.
            dispose_viewports();
        }
        //--------------------------------------------------------------------------
        // * Dispose HUD
        //--------------------------------------------------------------------------
        public void dispose_hud()
        {
        }
        //--------------------------------------------------------------------------
        // * Dispose Parallax
        //--------------------------------------------------------------------------
        public void dispose_parallax()
        {
            parallax.dispose();
        }
        //--------------------------------------------------------------------------
        // * Dispose Characters
        //--------------------------------------------------------------------------
        public void dispose_characters()
        {
            foreach (Sprite s in character_sprites) s.dispose();
        }
        //--------------------------------------------------------------------------
        // * Dispose Pictures
        //--------------------------------------------------------------------------
        public void dispose_pictures()
        {
            foreach (Sprite s in picture_sprites) s.dispose();
        }

        public void dispose_bullets()
        {
            foreach (Sprite s in bullets_sprites) s.dispose();
        }
        //--------------------------------------------------------------------------
        // * Dispose Viewport
        //--------------------------------------------------------------------------
        public void dispose_viewports()
        {
            viewport1.dispose();
            viewport3.dispose();
        }
        //--------------------------------------------------------------------------
        // * Update Frame
        //--------------------------------------------------------------------------
        public void update()
        {
            update_hud();
            update_parallax();
            update_characters();
            update_pictures();
            update_bullets();
            update_viewports();
        }
        //--------------------------------------------------------------------------
        // * Update HUD
        //--------------------------------------------------------------------------
        public void update_hud()
        {
            // Bar width is the full bitmap width times hp / 5: on a 100-pixel bitmap, 3 hp shows
            // 60 pixels.
            hud_sprites[1].src_rect.width = (int)(hud_sprites[1].bitmap.width * Globals.game_party.hero.hp / /* Constant as the maximum value */ (float)5);
            // mp uses 1000 as its maximum: 250 mp on a 100-pixel bitmap shows 25 pixels.
            hud_sprites[2].src_rect.width = (int)(hud_sprites[2].bitmap.width * Globals.game_party.hero.mp / /* Constant as the maximum value */ (float)1000);
        }
        //--------------------------------------------------------------------------
        // * Update Parallax
        //--------------------------------------------------------------------------
        public void update_parallax()
        {
            // Reloads only when the map's parallax name changes; the previous bitmap is disposed
            // first, and an empty name leaves the plane without a bitmap.
            if (parallax_name != Globals.game_shootemap.parallax_name)
            {
                parallax_name = Globals.game_shootemap.parallax_name;
                if (parallax.bitmap != null)
                {
                    parallax.bitmap.dispose();
                    parallax.bitmap = null;
                }
                if (parallax_name != "")
                {
                    parallax.bitmap = Cache.parallax(parallax_name);
                }
                // Resets Graphics frame timing once the new image has loaded.
                Graphics.frame_reset();
            }
            // Scroll offsets are recomputed every frame from the current bitmap, which may be
            // null.
            parallax.ox = Globals.game_shootemap.calc_parallax_x(parallax.bitmap);
            parallax.oy = Globals.game_shootemap.calc_parallax_y(parallax.bitmap);
        }
        //--------------------------------------------------------------------------
        // * Update Characters
        //--------------------------------------------------------------------------
        public void update_characters()
        {
            // Queues filled elsewhere are drained every frame: additions get new sprites and
            // removals dispose and drop each sprite bound to that character. Both queues are then
            // cleared so each entry is handled once.
            foreach (Game_Character c in Globals.chars_to_add)
            {
                Sprite_Character sc = new Sprite_Character(viewport1, c);
                character_sprites.push(sc);
            }
            Globals.chars_to_add.Clear();
            foreach (Game_Character c in Globals.chars_to_rem)
            {
                foreach (Sprite_Character sc in character_sprites.Select(x => x.character == c))
                {
                    sc.dispose();
                    character_sprites.Remove(sc);
                }
            }
            Globals.chars_to_rem.Clear();
            foreach (Sprite_Character s in character_sprites) s.update();
        }
        //--------------------------------------------------------------------------
        // * Update Pictures
        //--------------------------------------------------------------------------
        public void update_pictures()
        {
            foreach (Sprite_Picture s in picture_sprites) s.update();
        }

        public void update_bullets()
        {
            // Same drain-and-clear handling as update_characters, matching sprites to bullets by
            // reference.
            foreach (Game_Bullet b in Globals.new_bullets)
            {
                Sprite_Bullet sb = new Sprite_Bullet(b, viewport1);
                bullets_sprites.push(sb);
            }
            Globals.new_bullets.Clear();
            foreach (Game_Bullet b in Globals.remove_bullets)
            {
                foreach (Sprite_Bullet sb in bullets_sprites.Select(x => x.bullet == b))
                {
                    sb.dispose();
                    bullets_sprites.Remove(sb);
                }
            }
            Globals.remove_bullets.Clear();
            // Runs after additions and removals, so a bullet added this frame is updated in the
            // same frame.
            foreach (Sprite_Bullet s in bullets_sprites) s.update();
        }
        //--------------------------------------------------------------------------
        // * Update Viewport
        //--------------------------------------------------------------------------
        public void update_viewports()
        {
            viewport1.tone = Globals.game_shootemap.screen.tone;
            // The shake offset moves all of viewport1 sideways; the cast truncates toward zero, so
            // 2.5 becomes 2.
            viewport1.ox = (int)Globals.game_shootemap.screen.shake;
            // Overlay alpha is 255 - brightness: brightness 255 leaves it clear, 0 makes it fully
            // black and 128 gives alpha 127.
            viewport3.color.set(0.0f, 0.0f, 0.0f, 255 - Globals.game_shootemap.screen.brightness);
            viewport1.update();
            viewport3.update();
        }
    }
}
