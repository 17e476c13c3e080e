/*
 * Each Viewport owns an offscreen render target the size of its rectangle, together with a sorted
 * sprite list, a window list and at most one plane. Each frame, prepare() is skipped when the
 * viewport is empty or hidden; otherwise it prepares every child and calls draw_local, which
 * clears the target and draws the plane, then the sprites, then the windows in local coordinates.
 * draw_to_screen then blits the target at the viewport position shifted by an offset, and lays the
 * tone and the flash colour over the rectangle. update() fades the flash colour. Each constructor
 * registers the viewport with Graphics and takes a rising priority, which CompareTo uses after z.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using GenericsPlus;
using System.Linq;

namespace RGSS_XNA
{
    public class Viewport : IComparable
    {

        /// <summary>
        /// z orders viewports in CompareTo, and priority breaks ties. ox and oy shift all sprites
        /// and windows left and up when drawn, but not the plane.
        /// </summary>
        public int z, priority, ox;

        public Rectangle rect { get { return xna_viewport; } }
        public int x { get { return xna_viewport.X; } set { xna_viewport.X = value; } }
        public int y { get { return xna_viewport.Y; } set { xna_viewport.Y = value; } }
        public int width { get { return xna_viewport.Width; } set { xna_viewport.Width = value; } }
        public int height { get { return xna_viewport.Height; } set { xna_viewport.Height = value; } }

        private Plane plane = null;

        /// <summary>
        /// Flash state is set by flash() and consumed by update(). flash_timer counts down from
        /// flash_duration to 0.
        /// </summary>
        private Color flash_color_start;
        private int flash_duration;
        private int flash_timer;

        /// <summary>
        /// Set by each draw_to_screen and used by the next local draw of sprites and windows, so a
        /// scale change takes effect one frame later.
        /// </summary>
        private Vector2 scale = new Vector2(1, 1);

        private Rectangle xna_viewport;

        /// <summary>
        /// Shared by all viewports, so every new viewport gets a higher priority than any created
        /// before it.
        /// </summary>
        static int max_priority = 0;

        /// <summary>
        /// Scratch colours that tone.toColors fills for the additive and subtractive tone passes,
        /// reused for sprite tones and the viewport tone.
        /// </summary>
        private Microsoft.Xna.Framework.Color plus;
        private Microsoft.Xna.Framework.Color minus;

        /// <summary>
        /// PreserveContents keeps the drawn frame after the target is unbound, so draw_to_screen
        /// can still blit it.
        /// </summary>
        private RenderTarget2D xna_rendertarget;

        public bool disposing = false;
        public bool disposed = false;

        public int oy;
        public string name;

        /// <summary>
        /// Covers the whole screen at the current Graphics size.
        /// </summary>
        public Viewport(string name) : this(name, 0, 0, Graphics.width, Graphics.height)
        {
        }

        public bool visible = true;

        public Tone tone = new Tone(0, 0, 0);

        /// <summary>
        /// Flash or overlay colour. While its alpha is above 0 the viewport counts as non-empty, so
        /// a flash over an otherwise empty viewport is still drawn.
        /// </summary>
        public Color color = new Color(0, 0, 0, 0);

        public Viewport(string name, int x, int y, int width, int height)
        {
            this.name = name;
            xna_viewport = new Rectangle(x, y, width, height);
            xna_rendertarget = new RenderTarget2D(Graphics.Device, width, height, false,
                        SurfaceFormat.Color, DepthFormat.None, 1, RenderTargetUsage.PreserveContents);
            // Pre-increment, so the first viewport gets priority 1.
            priority = ++max_priority;
            Graphics.AddViewport(this);
        }
        public Viewport(string name, Rectangle rect)
        {
            this.name = name;
            xna_viewport = rect;
            // width and height read from xna_viewport, which was assigned just above, so the
            // target matches rect.
            xna_rendertarget = new RenderTarget2D(Graphics.Device, width, height, false,
                        SurfaceFormat.Color, DepthFormat.None, 1, RenderTargetUsage.PreserveContents);
            priority = ++max_priority;
            Graphics.AddViewport(this);
        }

        /// <summary>
        /// Children are disposed and cleared before the viewport leaves Graphics, and the render
        /// target is released last, once nothing will draw into it.
        /// </summary>
        public void dispose()
        {
            disposing = true;
            sprites.Each(s => s.dispose());
            sprites.Clear();
            windows.Each(w => w.dispose());
            windows.Clear();


            Graphics.RemoveViewport(this);



            xna_rendertarget.Dispose();
            this.disposed = true;
        }

        /// <summary>
        /// Lets a Viewport be passed wherever an XNA Rectangle is expected, yielding its screen
        /// rectangle.
        /// </summary>
        public static implicit operator Rectangle(Viewport viewport)
        {
            return viewport.xna_viewport;
        }


        /// <summary>
        /// The flash colour's alpha then fades linearly to 0 over duration calls to update().
        /// </summary>
        public void flash(Color color, int duration)
        {
            if (color == null)
                color = new Color();
            // The current colour is a copy, so the fade leaves the start colour as it was given.
            this.color = color.Clone;

            // Keeps the full starting alpha, which each update scales down.
            flash_color_start = color;
            flash_duration = duration;
            flash_timer = duration;
        }

        /// <summary>
        /// Example: duration 10 with a start alpha of 255 gives alpha 229.5 after the first call
        /// and 0 after the tenth. A duration of 0 never enters the branch, so there is no division
        /// by zero.
        /// </summary>
        public void update()
        {
            if (flash_timer > 0)
            {
                flash_timer--;
                color.alpha = flash_color_start.alpha * ((float)flash_timer / (float)flash_duration);
            }
        }

        /// <summary>
        /// Clearing to Transparent lets any area with nothing drawn show through when the target is
        /// blitted.
        /// </summary>
        public void draw_local()
        {
            Graphics.ClearAndSetRenderTarget(xna_rendertarget, Microsoft.Xna.Framework.Color.Transparent);
            draw(false);
        }

        /// <summary>
        /// offset true would draw in screen coordinates with the scissor at the viewport rectangle.
        /// draw_local passes false, so drawing starts at the target's own origin.
        /// </summary>
        private void draw(bool offset)
        {
            if (offset)
                Graphics.Device.ScissorRectangle = this.xna_viewport;
            else
                Graphics.Device.ScissorRectangle = new Rectangle(0, 0, xna_viewport.Width, xna_viewport.Height);

            // White tint passed by ref: DrawSprites may change it and resets it to white after
            // each sprite with reduced opacity.
            Microsoft.Xna.Framework.Color c = Color.White;

            Vector2 top_left_v2;

            if (offset)
                top_left_v2 = new Vector2(xna_viewport.X - ox, xna_viewport.Y - this.oy);
            else
                top_left_v2 = new Vector2(-ox, -this.oy);
            // draw plane

            if (plane != null && plane.visible)
            {
                DrawPlane(ref c);
            }



            if (sprites.Count > 0)
            {
                DrawSprites(ref c, ref top_left_v2);
            }

            if (windows.Count > 0)
            {
                DrawWindows(ref c, ref top_left_v2);
            }
        }

        /// <summary>
        /// Tiles the plane bitmap across the viewport, ignoring the viewport ox and oy, and uses z
        /// / 200 as layer depth under FrontToBack sorting.
        /// </summary>
        private void DrawPlane(ref Microsoft.Xna.Framework.Color c)
        {
            Graphics.SpriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.FrontToBack,
                    BlendState.AlphaBlend, GraphicStates.CompatiblePointSampler, null, GraphicStates.ScissorTestRasterizer);

            int pl_w = plane.bitmap.width;
            int pl_h = plane.bitmap.height;

            // The double modulo maps any ox, including negatives, into 0 to width-1. With a width
            // of 32, ox -5 gives 27 and sx -27, while ox 40 gives 8 and sx -8, so the first tile
            // always starts at or left of 0.
            int sx = -((plane.ox % pl_w + pl_w) % pl_w);
            int sy = -((plane.oy % pl_h + pl_h) % pl_h);

            var maxWid = width;
            var maxHei = height;

            for (int X = sx; X < maxWid; X += pl_w)
            {
                for (int Y = sy; Y < maxHei; Y += pl_h)
                {
                    Graphics.SpriteBatch.Draw(plane.bitmap, new Microsoft.Xna.Framework.Vector2(X, Y), null, c, 0,
                        Microsoft.Xna.Framework.Vector2.Zero, 1f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, z / 200f);
                }
            }

            Graphics.SpriteBatch.End();
        }

        /// <summary>
        /// Immediate mode draws in call order, so the sorted list order, not the depth argument,
        /// decides what appears on top.
        /// </summary>
        private void DrawSprites(ref Microsoft.Xna.Framework.Color c, ref Vector2 top_left_v2)
        {
            // A half-transparent premultiplied grey that tints the part of a sprite hidden by its
            // bush depth.
            Microsoft.Xna.Framework.Color bush_c = new Microsoft.Xna.Framework.Color(128, 128, 128, 128);
            Graphics.SpriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate,
                BlendState.AlphaBlend, GraphicStates.CompatiblePointSampler, null, GraphicStates.ScissorTestRasterizer);


            float sprite_depth;

            foreach (Sprite sprite in sprites)
            {
                // Any blend type other than Normal is forced to Add.
                if (sprite.blend_type != Sprite.BlendTypes.Normal)
                    sprite.blend_type = Sprite.BlendTypes.Add;

                if (sprite.visible)
                {
                    sprite_depth = sprite.depth + 0.001f;
                    if (sprite.opacity != 255)
                    {
                        // Premultiplied tint: opacity 128 gives (128,128,128,128), which draws the
                        // sprite at half strength.
                        c = new Microsoft.Xna.Framework.Color( sprite.opacity, sprite.opacity, sprite.opacity, sprite.opacity);
                        if (sprite.bush_depth != 0)
                        {
                            // Halves the opacity tint for the bush part. Opacity 128 gives 64 in
                            // every channel.
                            bush_c = new Color(c.ToVector4() / 2);
                        }
                    }

                    if (sprite.bush_depth == 0)
                    {
                        Graphics.SpriteBatch.Draw(sprite.bitmap, sprite.draw_pos * scale + top_left_v2, sprite.src_rect, c, sprite.rotation,
                           sprite.oPos, sprite.zoom * scale, sprite.xna_effect, sprite_depth);
                    }
                    else
                    {
                        // Draws the whole sprite with the bush tint, then redraws it with src_rect
                        // shortened by bush_depth at full tint. With a height of 32 and a bush
                        // depth of 8, the top 24 rows look normal and the bottom 8 look half
                        // transparent. The height is restored afterwards.
                        Graphics.SpriteBatch.Draw(sprite.bitmap, sprite.draw_pos * scale + top_left_v2,
                            sprite.src_rect, bush_c, sprite.rotation,
                            sprite.oPos, sprite.zoom * scale, sprite.xna_effect, sprite_depth - 0.005f);
                        sprite.src_rect.height -= sprite.bush_depth;
                        Graphics.SpriteBatch.Draw(sprite.bitmap, sprite.draw_pos * scale + top_left_v2,
                            sprite.src_rect, c, sprite.rotation,
                            sprite.oPos, sprite.zoom * scale, sprite.xna_effect, sprite_depth);
                        sprite.src_rect.height += sprite.bush_depth;
                    }
                    if (sprite.bitmap.mask != null)
                    {
                        if (!sprite.tone.isDefault)
                        {
                            // A blend-state change needs a new batch, so the current batch is
                            // ended. The tone is added and then subtracted through the mask, and
                            // the batch is reopened with the same settings as at the start.
                            Graphics.SpriteBatch.End();
                            sprite.tone.toColors(out plus, out minus);

                            Graphics.SpriteBatch.Begin(SpriteSortMode.Immediate, GraphicStates.blendAdd);
                            Graphics.SpriteBatch.Draw(sprite.bitmap.mask, sprite.draw_pos * scale + top_left_v2, sprite.src_rect,
                                plus, sprite.rotation, sprite.oPos, sprite.zoom * scale, sprite.xna_effect, sprite_depth);
                            Graphics.SpriteBatch.End();

                            Graphics.SpriteBatch.Begin(SpriteSortMode.Immediate, GraphicStates.blendSubtract);
                            Graphics.SpriteBatch.Draw(sprite.bitmap.mask, sprite.draw_pos * scale + top_left_v2, sprite.src_rect,
                                minus, sprite.rotation, sprite.oPos, sprite.zoom * scale, sprite.xna_effect, sprite_depth);
                            Graphics.SpriteBatch.End();

                            Graphics.SpriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate,
                        BlendState.AlphaBlend, GraphicStates.CompatiblePointSampler, null, GraphicStates.ScissorTestRasterizer);
                        }
                        // The colour overlay goes through the mask, scaled by opacity / 255, so it
                        // fades along with the sprite.
                        if (sprite.color.alpha != 0)
                        { // Draw color
                            Graphics.SpriteBatch.Draw(sprite.bitmap.mask, sprite.draw_pos * scale + top_left_v2,
                                sprite.src_rect, new Color(sprite.color.xna_color.ToVector4()
                            * (float)sprite.opacity / 255), sprite.rotation,
                   sprite.oPos, sprite.zoom * scale,
                   sprite.xna_effect, sprite_depth);
                        }
                    }
                    // Resets both tints so the next sprite starts from white. Because c is by ref,
                    // DrawWindows also receives the reset value.
                    if (sprite.opacity != 255)
                    {
                        c = Color.White;
                        if (sprite.bush_depth != 0)
                        {
                            bush_c = Color.PreMultipliedWhite(128);
                        }
                    }


                }

            }

            Graphics.SpriteBatch.End();
        }

        /// <summary>
        /// Source rectangles in the windowskin, used below as 0 down, 1 left, 2 right and 3 up.
        /// </summary>
        public static List<Rectangle> content_arrows = new List<Rectangle>()
            {
                new Rectangle(88, 40, 16, 8),
                new Rectangle(80, 24, 8, 16),
                new Rectangle(104, 24, 8, 16),
                new Rectangle(88, 16, 16, 8)
            };

        /// <summary>
        /// Four 16x16 frames of the pause arrow, which pattern cycles through.
        /// </summary>
        public static List<Rectangle> pause_arrows = new List<Rectangle>()
            {
                new Rectangle(96, 64, 16, 16),
                new Rectangle(112, 64, 16, 16),
                new Rectangle(96, 80, 16, 16),
                new Rectangle(112, 80, 16, 16)
            };
        /// <summary>
        /// Animation counters kept per viewport and advanced once for each paused window drawn.
        /// </summary>
        int anime;
        int pattern;

        /// <summary>
        /// Skips windows whose current rectangle is 16 pixels high or less. Otherwise it draws the
        /// back, then the contents with their scroll arrows, then the cursor.
        /// </summary>
        private void DrawWindows(ref Microsoft.Xna.Framework.Color c, ref Vector2 top_left_v2)
        {
            Graphics.SpriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate,
                BlendState.AlphaBlend, GraphicStates.CompatiblePointSampler, null, GraphicStates.ScissorTestRasterizer);
            byte opacity;
            foreach (Window window in windows)
            {
                if (window.visible && window.current_rectangle.Height > 16)
                {
                    // draw back
                    if (window.opacity > 0)
                    {
                        opacity = window.opacity;
                        Graphics.SpriteBatch.Draw(window.backTex, window.pos * scale + top_left_v2, null, c, 0,
                            Microsoft.Xna.Framework.Vector2.Zero, scale, SpriteEffects.None, 0f);
                    }
                    // draw contents
                    if (window.contents_opacity > 0)
                    {
                        // Premultiplied tint from contents_opacity, also used for the arrows.
                        opacity = (byte)window.contents_opacity;
                        Microsoft.Xna.Framework.Color opacity_c = new Color(opacity, opacity, opacity, opacity);
                        Graphics.SpriteBatch.Draw(window.contents, window.contents_pos * scale + top_left_v2,
                            window.contents_source, opacity_c, 0, Microsoft.Xna.Framework.Vector2.Zero, scale, SpriteEffects.None, 0f);

                        // draw arrows
                        if (window.is_open && window.arrows_visible)
                        {
                            // An arrow appears on a side only when the visible source rectangle
                            // stops short of that edge of the contents bitmap.
                            if (window.contents_source.Left > 0)
                                // Q (left)
                                Graphics.SpriteBatch.Draw(Window.windowskin,
                                    new Vector2(window.pos.X + 4, window.pos.Y + window.height / 2 - 8) * scale +
                                        top_left_v2, content_arrows[1], opacity_c, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
                            if (window.contents_source.Top > 0)
                                // P (up)
                                Graphics.SpriteBatch.Draw(Window.windowskin,
                                    new Vector2(window.pos.X + window.width / 2 - 8, window.pos.Y + 4) * scale +
                                        top_left_v2, content_arrows[3], opacity_c, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
                            if (window.contents_source.Right < window.contents.width)
                                // S (right)
                                Graphics.SpriteBatch.Draw(Window.windowskin,
                                    new Vector2(window.pos.X + window.width - 12, window.pos.Y + window.height / 2 - 8) * scale +
                                        top_left_v2, content_arrows[2], opacity_c, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
                            // The pause arrow takes the place of the down arrow.
                            if (window.pause)
                            {
                                // draw "pause" arrow
                                anime++;
                                // Each frame lasts 17 calls because the counter resets only after
                                // exceeding 16. pattern then cycles 0, 1, 2, 3, 0.
                                if (anime > 16)
                                {
                                    anime = 0;
                                    pattern = (pattern + 1) % 4;
                                }
                                Graphics.SpriteBatch.Draw(Window.windowskin,
                                    new Vector2(window.pos.X + window.width / 2 - 8, window.pos.Y + window.height - 16) * scale +
                                        top_left_v2, pause_arrows[pattern], opacity_c, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
                            }
                            else if (window.contents_source.Bottom < window.contents.height)
                                // W (down)
                                Graphics.SpriteBatch.Draw(Window.windowskin,
                                    new Vector2(window.pos.X + window.width / 2 - 8, window.pos.Y + window.height - 12) * scale +
                                        top_left_v2, content_arrows[0], opacity_c, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
                        }

                    }
                    // draw cursor
                    if (!window.hideCursor && window.cursor_rect != null && window.cursTex != null &&
                        window.cursor_rect.width != 0 && window.cursor_rect.height != 0)
                    {
                        // With an opaque tint the cursor uses its own alpha as a premultiplied
                        // colour; otherwise it uses the current tint.
                        if (c.A == 255)
                        {
                            window.cursorColor = new Microsoft.Xna.Framework.Color((int)window.cursorAlpha,
                                (int)window.cursorAlpha, (int)window.cursorAlpha, (int)window.cursorAlpha);
                            // Position is the contents origin plus the cursor offset minus the
                            // window scroll. The scale argument is 1, so the cursor texture itself
                            // is not scaled.
                            Graphics.SpriteBatch.Draw(window.cursTex, (window.contents_pos + window.cursor_rect.Pos -
                                new Microsoft.Xna.Framework.Vector2(window.ox, window.oy)) * scale + top_left_v2,
                                null, window.cursorColor, 0, Microsoft.Xna.Framework.Vector2.Zero, 1, SpriteEffects.None, window.cursorLayer);
                        }
                        else
                        {
                            Graphics.SpriteBatch.Draw(window.cursTex, (window.contents_pos + window.cursor_rect.Pos -
                                new Microsoft.Xna.Framework.Vector2(window.ox, window.oy)) * scale + top_left_v2,
                                null, c, 0, Microsoft.Xna.Framework.Vector2.Zero, 1, SpriteEffects.None, window.cursorLayer);
                        }



                    }
                }
            }

            Graphics.SpriteBatch.End();
        }

        /// <summary>
        /// Shifts the rectangle by the offset only for this call and shifts it back at the end, so
        /// offsets do not build up across frames. transparency is truncated to a byte.
        /// </summary>
        public void draw_to_screen(Vector2 _offset, Vector2 _scale, int transparency)
        {
            if (empty || !visible)
                return;
            this.xna_viewport.X += (int)_offset.X;
            this.xna_viewport.Y += (int)_offset.Y;
            this.scale = _scale;
            Graphics.SpriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);
            Microsoft.Xna.Framework.Color c = Color.PreMultipliedWhite((byte)transparency);
            Graphics.SpriteBatch.Draw(xna_rendertarget, new Vector2(xna_viewport.X, xna_viewport.Y), null, c, 0,
                Microsoft.Xna.Framework.Vector2.Zero, 1, SpriteEffects.None, 1);
            Graphics.SpriteBatch.End();

            // Tone is applied to the whole rectangle with the plain mono texture: plus is added,
            // then minus is subtracted.
            if (!tone.isDefault)
            {
                tone.toColors(out plus, out minus);
                Graphics.SpriteBatch.Begin(SpriteSortMode.Immediate, GraphicStates.blendAdd);
                Graphics.SpriteBatch.Draw(Graphics.mono, xna_viewport, plus);
                Graphics.SpriteBatch.End();

                Graphics.SpriteBatch.Begin(SpriteSortMode.Immediate, GraphicStates.blendSubtract);
                Graphics.SpriteBatch.Draw(Graphics.mono, xna_viewport, minus);
                Graphics.SpriteBatch.End();
            }

            // The flash or overlay colour is drawn last, over the content and the tone.
            if (color.alpha > 0)
            {
                Graphics.SpriteBatch.Begin();
                Graphics.SpriteBatch.Draw(Graphics.mono, xna_viewport, null, color.xna_color,
                    0, Microsoft.Xna.Framework.Vector2.Zero, SpriteEffects.None, 1f);
                Graphics.SpriteBatch.End();
            }

            // Undoes the shift from the start of the method.
            this.xna_viewport.X -= (int)_offset.X;
            this.xna_viewport.Y -= (int)_offset.Y;
        }
        #region List<Sprite> emulating methods
        /// <summary>
        /// Appends the sprite, then moves it into sorted position instead of sorting the whole
        /// list.
        /// </summary>
        public void Add(Sprite sprite)
        {
            sprites.Add(sprite);
            sort_sprites(sprite);
        }

        public void sort_sprites()
        {
            sprites.Sort();
        }
        /// <summary>
        /// One insertion step that moves the sprite left while it compares below its predecessor,
        /// then right while it compares above its successor. Example: z values [1,3,5] with a new 2
        /// appended swap past 5 and 3 and stop after 1, giving [1,2,3,5].
        /// </summary>
        public void sort_sprites(Sprite changed_sprite)
        {
            int index = sprites.IndexOf(changed_sprite);

            int compval = 0;
            if(sprites[index-1] != null)
            {
                compval = changed_sprite.CompareTo(sprites[index - 1]);

                while (compval < 0)
                {
                    Sprite temp = sprites[index - 1];
                    sprites[index - 1] = changed_sprite;
                    sprites[index] = temp;
                    index--;
                    if (index - 1 < 0)
                        break;
                    compval = changed_sprite.CompareTo(sprites[index - 1]);
                }
            }
            if (sprites[index + 1] != null)
            {
                compval = changed_sprite.CompareTo(sprites[index + 1]);
                while (compval > 0)
                {
                    Sprite temp = sprites[index + 1];
                    sprites[index + 1] = changed_sprite;
                    sprites[index] = temp;
                    index++;
                    if (index + 1 >= sprites.Count)
                        return;
                    compval = changed_sprite.CompareTo(sprites[index + 1]);
                }
            }
        }

        public void Remove(Sprite sprite)
        {
            sprites.Remove(sprite);
        }

        /// <summary>
        /// Kept sorted by Sprite.CompareTo, which sets the draw order.
        /// </summary>
        RList<Sprite> sprites = new RList<Sprite>();
        #endregion

        #region List<Window> emulating methods
        public void Add(Window window)
        {
            windows.Add(window);
        }

        public void Remove(Window window)
        {
            windows.Remove(window);
        }

        /// <summary>
        /// Windows are drawn in the order they were added.
        /// </summary>
        RList<Window> windows = new RList<Window>();
        #endregion

        #region List<Plane> emulating methods
        /// <summary>
        /// Holds only one plane, so adding another replaces the first.
        /// </summary>
        public void Add(Plane plane)
        {
            this.plane = plane;
        }

        /// <summary>
        /// Clears the slot whatever plane is passed.
        /// </summary>
        public void Remove(Plane plane)
        {
            this.plane = null;
        }

        #endregion

        /// <summary>
        /// A viewport with no children and no visible colour skips both prepare and draw_to_screen.
        /// </summary>
        public bool empty
        {
            get
            {
                return windows.empty && sprites.empty && plane == null && color.alpha == 0;
            }
        }

        /// <summary>
        /// Children prepare before draw_local renders them into the target.
        /// </summary>
        public void prepare()
        {
            if (empty || !visible)
                return;

            if (plane != null)
            {
                plane.prepare();
            }
            foreach (Sprite sprite in sprites)
            {
                sprite.prepare();
            }
            foreach (Window window in windows)
            {
                window.prepare();
            }

            draw_local();
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Orders by z, then by creation priority. Two viewports with z 0 and priorities 2 and 5
        /// compare as -1, so the older one comes first.
        /// </summary>
        public int CompareTo(object obj)
        {
            Viewport other = (Viewport)obj;
            if (other.z != this.z)
                return this.z.CompareTo(other.z);
            return this.priority.CompareTo(other.priority);
        }
    }
}
