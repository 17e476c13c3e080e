/*
 * Keeps a sprite in step with a Game_Character every frame, copying its position, visibility,
 * opacity and blending each time update runs. The bitmap is reloaded only when the tile id, sheet
 * name or index changes, and the frame rectangle is then picked from direction and pattern.
 * One-shot animation and balloon requests are started and then cleared back to zero on the
 * character. The balloon is a second sprite owned by this one: start_balloon creates it,
 * update_balloon advances it, and dispose_balloon or dispose frees it.
 */
using System;
using System.Linq;

namespace Spyleaks_Xna
{
    class Sprite_Character : Sprite_Base
    {
        public Game_Character character;
        //----------------------------------------------
        private RGSS_XNA.Sprite balloon_sprite;
        /// <summary>
        /// Frames left before the balloon is removed; zero means no balloon is showing.
        /// </summary>
        private int balloon_duration;
        private int balloon_id;
        /// <summary>
        /// Cached copies of the character's values, compared each frame to see whether the bitmap
        /// must be reloaded.
        /// </summary>
        private string character_name;
        private int tile_id;
        private int character_index;
        /// <summary>
        /// Width and height of one frame cell on the character sheet, set in update_bitmap.
        /// </summary>
        private int cw;
        private int ch;
        /// <summary>
        /// Number of final frames during which the balloon holds its last picture.
        /// </summary>
        private const int BALLOON_WAIT = 12;
        /// <summary>
        /// Frames per character block in a sheet row, used as the column stride when computing sx.
        /// </summary>
        private int number_of_sprites = 3;
        public override string  ToString()
        {
            // Direction values 2, 4, 6 and 8 are shown here as 0 to 3.
            return character.character_name + " " + character.character_index + " " + ((character.direction / 2) - 1) + " " + character.pattern + " z:" + z + " y:" + character.y + " x:" + character.x;
        }
        //----------------------------------------------
        public Sprite_Character(RGSS_XNA.Viewport viewport) : this(viewport, null) { }
        //----------------------------------------------
        public Sprite_Character(RGSS_XNA.Viewport viewport, Game_Character character)
        {
            initialize(viewport);
            this.character = character;
            balloon_duration = 0;
            // A sprite made with only a viewport has no character to show until one is given.
            if (character != null)
                update();
        }
        //----------------------------------------------
        public override void dispose()
        {
            // The balloon is a separate sprite held by this one, so it is released along with it.
            dispose_balloon();
            base.dispose();
        }
        //----------------------------------------------
        public override void update()
        {
            base.update();
            // The bitmap is updated before the source rectangle, because update_src_rect relies on
            // the tile_id, cw and ch that update_bitmap sets.
            update_bitmap();
            visible = !character.transparent;
            update_src_rect();
            x = character.screen_x;
            y = character.screen_y;
            z = character.screen_z;
            zoom_y = character.zoom_y;
            opacity = (byte)character.opacity;
            blend_type = character.blend_type;
            bush_depth = character.bush_depth;
            // This runs after x, y and z are set, so the balloon follows the character's position
            // in the current frame.
            update_balloon();
            if (character.animation_id != 0)
            {
                animation = Globals.data_animations[character.animation_id];
                start_animation(animation);
                // Resetting the id consumes the request, so the animation starts once rather than
                // every frame.
                character.animation_id = 0;
            }
            if (character.balloon_id != 0)
            {
                balloon_id = character.balloon_id;
                start_balloon();
                character.balloon_id = 0;
            }
        }
        //----------------------------------------------
        public RGSS_XNA.Bitmap tileset_bitmap(int tile_id)
        {
            // Each sheet holds 256 tiles, so tile 300 gives set 1 and TileC; ids of 1024 or more
            // return null.
            int set_num = (tile_id / 256);
            if (set_num == 0)
            {
                return RGSS_XNA.Cache.system("TileB");
            }
            else if (set_num == 1)
            {
                return RGSS_XNA.Cache.system("TileC");
            }
            else if (set_num == 2)
            {
                return RGSS_XNA.Cache.system("TileD");
            }
            else if (set_num == 3)
            {
                return RGSS_XNA.Cache.system("TileE");
            }
            return null;
        }
        //----------------------------------------------
        public void update_bitmap()
        {
            if (tile_id != character.tile_id || character_name != character.character_name || character_index != character.character_index)
            {
                tile_id = character.tile_id;
                character_name = character.character_name;
                character_index = character.character_index;
                if (tile_id > 0)
                {
                    // Each 128 tiles fill one half-sheet of 8 columns. For tile 300 this gives sx
                    // = (0*8 + 4)*32 = 128 and sy = (44/8 % 16)*32 = 160.
                    int sx = (((tile_id / 128) % 2 * 8 + tile_id % 8) * 32);
                    int sy = ((tile_id % 256 / 8) % 16 * 32);
                    bitmap = tileset_bitmap(tile_id);
                    src_rect.set(sx, sy, 32, 32);
                    // The origin is the bottom centre of the 32x32 tile.
                    ox = 16;
                    oy = 32;
                }
                else
                {
                    bitmap = RGSS_XNA.Cache.character(character_name);
                    // Picks out any '!' or '$' characters in the name so the sheet layout can be
                    // chosen.
                    var matches = RGSS_XNA.TextExtensions.scan(character_name, @"[\!\$]");
                    var matched_values = RGSS_XNA.Extensions.merge(matches);

                    // This exact name uses fixed 32x32 cells with 8 frames per block.
                    if (character.character_name == "!Spynew")
                    {
                        cw = 32;
                        ch = 32;
                        number_of_sprites = 8;
                    }
                    else if (matched_values != null && matched_values.Contains('$'))
                    {
                        // A '$' sheet holds one character as 3 frames by 4 directions, so a 96x128
                        // image gives 32x32 cells.
                        cw = bitmap.width / 3;
                        ch = bitmap.height / 4;
                        number_of_sprites = 3;
                    }
                    else
                    {
                        // Other sheets hold 4x2 characters, each 3x4 cells, which makes 12 columns
                        // and 8 rows.
                        cw = bitmap.width / 12;
                        ch = bitmap.height / 8;
                        number_of_sprites = 3;
                    }
                    ox = cw / 2;
                    // In shooter mode the origin is the cell's centre; otherwise it is the bottom
                    // edge, at the feet.
                    if (Globals.game_temp.in_shooter)
                    {
                        oy = ch / 2;
                    }
                    else
                    {
                        oy = ch;
                    }
                }
            }
        }
        //----------------------------------------------
        public void update_src_rect()
        {
            // Tile graphics keep the fixed rectangle set in update_bitmap.
            if (tile_id == 0)
            {
                int index = character.character_index;
                if (character.is_player)
                {
                    if (Globals.game_temp.in_shooter)
                    {

                        // Patterns of 3 or more fall back to the middle frame, 1.
                        int pattern = (character.pattern < 3 ? character.pattern : 1);
                        int sx = (index % 4 * number_of_sprites + pattern) * cw;
                        // Here the row comes from direction alone, ignoring which row block index
                        // / 4 would pick.
                        int sy = ((character.direction - 2) / 2) * ch;
                        src_rect.set(sx, sy, cw, ch);
                    }
                    else
                    {
                        // Outside shooter mode the player's pattern is used unclamped, so it can
                        // reach columns up to number_of_sprites - 1.
                        int pattern = character.pattern;
                        int sx = (index % 4 * number_of_sprites + pattern) * cw;
                        int sy = (((index / 4) * 4) + (character.direction - 2) / 2) * ch;
                        src_rect.set(sx, sy, cw, ch);
                    }
                    
                }
                else
                {
                    int pattern = (character.pattern < 3 ? character.pattern : 1);
                    int sx = (index % 4 * number_of_sprites + pattern) * cw;
                    // For index 5 facing 6: sx = (3 + pattern)*cw and sy = (4 + 2)*ch, which is
                    // row 6.
                    int sy = (((index / 4) * 4) + (character.direction - 2) / 2) * ch;
                    src_rect.set(sx, sy, cw, ch);
                }
            }
        }
        //----------------------------------------------
        public void start_balloon()
        {
            dispose_balloon();
            // Eight balloon frames of 8 ticks each plus the hold time gives 76 frames.
            balloon_duration = 8 * 8 + BALLOON_WAIT;
            balloon_sprite = new RGSS_XNA.Sprite(viewport);
            balloon_sprite.bitmap = RGSS_XNA.Cache.system("Balloon");
            balloon_sprite.ox = 16;
            balloon_sprite.oy = 32;
            // Called at once so the new balloon is placed this frame; this also lowers the count
            // to 75.
            update_balloon();
        }
        //----------------------------------------------
        public void update_balloon()
        {
            if (balloon_duration > 0)
            {
                // The count is decremented before it is checked, so the balloon is freed on the
                // frame it reaches zero.
                balloon_duration--;
                if (balloon_duration == 0)
                {
                    dispose_balloon();
                }
                else
                {
                    balloon_sprite.x = x;
                    // The balloon is placed above the character, raised by the sprite's height.
                    balloon_sprite.y = y - height;
                    balloon_sprite.z = z + 200;
                    int sx;
                    if (balloon_duration < BALLOON_WAIT)
                    {
                        sx = 7 * 32;
                    }
                    else
                    {
                        // At 75 this gives column (7 - 63/8) = 0, and at 12 it gives column 7; the
                        // column moves on every 8 frames.
                        sx = (7 - (balloon_duration - BALLOON_WAIT) / 8) * 32;
                    }
                    // The balloon id picks the row, so id 1 uses row 0.
                    int sy = (balloon_id - 1) * 32;
                    balloon_sprite.src_rect.set(sx, sy, 32, 32);
                }
            }
        }
        //----------------------------------------------
        public void dispose_balloon()
        {
            if (balloon_sprite != null)
            {
                balloon_sprite.dispose();
                // Clearing the reference makes a second call do nothing.
                balloon_sprite = null;
            }
        }
    }
}
