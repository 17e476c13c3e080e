/*
 * Builds and keeps in step every on-screen element of the map scene: tilemap, parallax, character
 * and picture sprites, timer, and a HUD of masks, bullet counters and level name. Three viewports
 * layer these by z: viewport1 for the world, viewport2 at 50 for HUD, pictures and timer,
 * viewport3 at 100 as a darkening overlay. Each update reads Globals.game_map and the Globals
 * character queues, creating or disposing sprites as characters come and go.
 */
using System.Collections.Generic;
using System.Linq;

using RGSS_XNA;
using RPG;
using GenericsPlus;


namespace Spyleaks_Xna
{
    class Spriteset_Map
    {
        Tilemap            tilemap;          // tilemap
        Viewport           viewport1;        // viewport
        Viewport           viewport2;        // viewport
        public Viewport    viewport3;        // viewport
        RList<Sprite_Character> character_sprites;// character sprite
        RList<Sprite_Picture>   picture_sprites; // file sprite group
        Plane              parallax;         // parallax plane
        string             parallax_name;    // parallax name
        Sprite_Timer       timer_sprite;     // timer sprite
        Sprite[]           mask_sprites;           // mask sprites
        Sprite             bullet_sprite;
        Sprite             level_sprite;

        /// <summary>
        /// Starting at -1 makes the first update_hud draw both counters, unless a variable equals
        /// -1.
        /// </summary>
        int[]              last_bullets = { -1, -1 };


        /// <summary>
        /// Viewports are created first because every later sprite is attached to one of them.
        /// </summary>
        public Spriteset_Map()
        {
            this.create_viewports();
            this.create_hud();
            this.create_tilemap();
            this.create_parallax();
            this.create_characters();
            this.create_pictures();
            this.create_timer();
            this.update();
        }
        
        public void create_hud()
        {
            // Masks frame a 640×360 area: mask 1 is right-aligned, and masks 2 and 3 both start
            // after mask 0, with mask 3 aligned to the bottom edge.
            this.mask_sprites = new Sprite[4];
            this.mask_sprites[0] = new Sprite(viewport2);
            this.mask_sprites[0].bitmap = Cache.system("Maschera_1");
            this.mask_sprites[0].z = 0;

            this.mask_sprites[1] = new Sprite(viewport2);
            this.mask_sprites[1].bitmap = Cache.system("Maschera_2");
            this.mask_sprites[1].x = 640 - this.mask_sprites[1].width;
            this.mask_sprites[1].z = 0;

            this.mask_sprites[2] = new Sprite(viewport2);
            this.mask_sprites[2].bitmap = Cache.system("Maschera_0");
            this.mask_sprites[2].x = this.mask_sprites[0].width;
            this.mask_sprites[2].z = 0;

            this.mask_sprites[3] = new Sprite(viewport2);
            this.mask_sprites[3].bitmap = Cache.system("Maschera_0");
            this.mask_sprites[3].x = this.mask_sprites[0].width;
            this.mask_sprites[3].y = 360 - this.mask_sprites[3].height;
            this.mask_sprites[3].z = 0;

            bullet_sprite = new Sprite(viewport2);
            // One 78×128 bitmap holds both ammo counters, redrawn in separate bands by update_hud.
            bullet_sprite.bitmap = new Bitmap(78, 128);
            bullet_sprite.x = 544;
            bullet_sprite.y = 58;
            bullet_sprite.z = 6;
            bullet_sprite.bitmap.font.color.set(0, 255, 250, 255);
            

            level_sprite = new Sprite(viewport2);
            // Without restart data the level sprite keeps no bitmap; otherwise the name is drawn
            // centred (alignment 1) once and never redrawn.
            if (Globals.data_restart != null)
            {
                level_sprite.bitmap = new Bitmap(64, 32);
                level_sprite.x = 544;
                level_sprite.y = 272;
                level_sprite.z = 6;
                Rect r = new Rect(0, 0, 64, 32);
                level_sprite.bitmap.font.color.set(0, 255, 250, 255);
                level_sprite.bitmap.draw_text(r, Globals.data_restart.name, 1);
            }
        }
        public void create_viewports()
        {
            this.viewport1 = new Viewport("Viewport1", 0, 0, Globals.x_res, Globals.y_res);
            this.viewport2 = new Viewport("Viewport2", 0, 0, Globals.x_res, Globals.y_res);
            this.viewport3 = new Viewport("Viewport3", 0, 0, Globals.x_res, Globals.y_res);
            // viewport3 sits above the HUD, so its fade colour also covers the HUD.
            this.viewport2.z = 50;
            this.viewport3.z = 100;
        }
        public void create_tilemap()
        {
            tilemap = new Tilemap(viewport1);
            tilemap.bitmaps[0] = Cache.system("TileA1");
            tilemap.bitmaps[1] = Cache.system("TileA2");
            tilemap.bitmaps[2] = Cache.system("TileA3");
            tilemap.bitmaps[3] = Cache.system("TileA4");
            tilemap.bitmaps[4] = Cache.system("TileA5");
            tilemap.bitmaps[5] = Cache.system("TileB");
            tilemap.bitmaps[6] = Cache.system("TileC");
            tilemap.bitmaps[7] = Cache.system("TileD");
            tilemap.bitmaps[8] = Cache.system("TileE");
            // The tilemap shares the map's table objects, so it draws whatever setup loaded.
            tilemap.map_data = Globals.game_map.data;
            tilemap.passages = Globals.game_map.passages;
        }
        public void create_parallax()
        {
            this.parallax = new Plane(viewport1);
            this.parallax.z = -100;
        }
        public void create_characters()
        {
            this.character_sprites = new RList < Sprite_Character >();
            Sprite_Character spr_char;
            foreach(int id in Globals.game_map.events.Keys)
            {
                spr_char = new Sprite_Character(viewport1, Globals.game_map.events[id]);
                this.character_sprites.push(spr_char);
            }
                // The player sprite is added after all event sprites; sort_sprites then orders
                // viewport1 by its own rule.
                this.character_sprites.push(new Sprite_Character(viewport1, Globals.game_player));
            this.viewport1.sort_sprites();
        }
        public void create_pictures()
        {
            this.picture_sprites = new RList<Sprite_Picture>();
            // Picture slots 1 through 19 get one sprite each; slot 0 is not drawn.
            for(int i = 1; i < 20; ++i)
                picture_sprites.push(new Sprite_Picture(viewport2, Globals.game_map.screen.pictures[i]));
        }
        public void create_timer()
        {
            this.timer_sprite = new Sprite_Timer(viewport2);
        }
        /// <summary>
        /// Viewports are disposed last, after every sprite that lives in them.
        /// </summary>
        public void dispose()
        {
            this.dispose_tilemap();
            this.dispose_hud();
            this.dispose_parallax();
            this.dispose_characters();
            this.dispose_pictures();
            this.dispose_timer();
            this.dispose_viewports();
        }
        public void dispose_hud()
        {
            bullet_sprite.bitmap.dispose();
            bullet_sprite.dispose();
            foreach(Sprite spr in mask_sprites)
            {
                spr.bitmap.dispose();
                spr.dispose();
            }

        }
        public void dispose_tilemap()
        {
            this.tilemap.dispose();
        }
        public void dispose_parallax()
        {
            this.parallax.dispose();
        }
        public void dispose_characters()
        {
            foreach (Sprite sprite in character_sprites)
                sprite.dispose();
        }
        public void dispose_pictures()
        {
            foreach (Sprite sprite in picture_sprites)
                sprite.dispose();
        }
        public void dispose_timer()
        {
            this.timer_sprite.dispose();
        }
        public void dispose_viewports()
        {
            this.viewport1.dispose();
            this.viewport2.dispose();
            this.viewport3.dispose();
        }
        public void update()
        {
            this.update_tilemap();
            this.update_hud();
            this.update_parallax();
            this.update_characters();
            this.update_pictures();
            this.update_timer();
            this.update_viewports();

        }
        /// <summary>
        /// Redraws a counter only when its variable changed: variable 41 in the upper band (y 42)
        /// and variable 42 in the lower band (y 110), right-aligned (alignment 2).
        /// </summary>
        public void update_hud()
        {
            Rect r;
            if (Globals.game_variables[41] != last_bullets[0])
            {
                r = new Rect(0, 42, 78, 22);
                bullet_sprite.bitmap.clear_rect(r);
                bullet_sprite.bitmap.draw_text(r, Globals.game_variables[41].ToString(), 2);
                last_bullets[0] = Globals.game_variables[41];
            }
            if (Globals.game_variables[42] != last_bullets[1])
            {
                r = new Rect(0, 110, 78, 22);
                bullet_sprite.bitmap.clear_rect(r);
                bullet_sprite.bitmap.draw_text(r, Globals.game_variables[42].ToString(), 2);
                last_bullets[1] = Globals.game_variables[42];
            }
        }
        public void update_tilemap()
        {
            // Display units are 8 per pixel, so dividing gives the pixel origin.
            this.tilemap.ox = Globals.game_map.display_x / 8;
            this.tilemap.oy = Globals.game_map.display_y / 8;
            this.tilemap.update();
        }

        /// <summary>
        /// The bitmap is reloaded only when the name changes; an empty name leaves none, and the
        /// calc methods then return 0.
        /// </summary>
        public void update_parallax()
        {
            if (this.parallax_name != Globals.game_map.parallax_name)
            {
                this.parallax_name = Globals.game_map.parallax_name;
                if (this.parallax.bitmap != null)
                {
                    this.parallax.bitmap.dispose();
                    this.parallax.bitmap = null;
                }
                if (this.parallax_name != "")
                {
                    this.parallax.bitmap = Cache.parallax(this.parallax_name);
                }
                Graphics.frame_reset();
            }
            this.parallax.ox = Globals.game_map.calc_parallax_x(this.parallax.bitmap);
            this.parallax.oy = Globals.game_map.calc_parallax_y(this.parallax.bitmap);
        }
        public void update_characters()
        {
            foreach (Game_Character ch in Globals.chars_to_add)
            {
                Sprite_Character spr_char = new Sprite_Character(viewport1, ch);
                this.character_sprites.push(spr_char);
            }
            Globals.chars_to_add.Clear();

            foreach (Game_Character ch in Globals.chars_to_rem)
            {

                // Matches are collected first, then removed, so the list is not changed while
                // being filtered.
                RList<Sprite_Character> related_sprites = this.character_sprites.Select((x) => x.character == ch);
                foreach (Sprite_Character spr in related_sprites)
                {
                    spr.dispose();
                    this.character_sprites.Remove(spr);
                }
            }
            Globals.chars_to_rem.Clear();

            foreach (Sprite_Character sprite in this.character_sprites)
            {
                sprite.update();
            }
        }

        public void update_pictures()
        {
            foreach (Sprite sprite in this.picture_sprites)
            {
                sprite.update();
            }
        }
        public void update_timer()
        {
            this.timer_sprite.update();
        }
        public void update_viewports()
        {
            // Brightness 255 makes the black overlay fully transparent and 0 makes it opaque;
            // shake offsets only the world viewport.
            this.viewport1.tone = Globals.game_map.screen.tone;
            this.viewport1.ox = (int)Globals.game_map.screen.shake;
            this.viewport2.color = Globals.game_map.screen.flash_color;
            this.viewport3.color.set(0, 0, 0, 255 - Globals.game_map.screen.brightness);
            this.viewport1.update();
            this.viewport2.update();
            this.viewport3.update();
        }
    }
}
