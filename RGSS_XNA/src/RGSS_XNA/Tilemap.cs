/*
 * Draws a scrolling, wrapping tile map by turning each cell of map_data into a Tile sprite and
 * then baking groups of 4x4 cells into larger render-target blocks. Setting map_data clears old
 * state. The next update builds the per-cell tiles with CreateTiles, using passages for layer
 * order and bitmaps for the sheets, then fills a window of blocks around ox and oy. Each window
 * slot holds two blocks, one for tiles below characters and one for tiles above them. Later
 * updates shift the window one block at a time as the camera moves, advance a three-frame
 * animation and place every block on screen with wrap-around, while clear and refresh drop
 * everything so the next update rebuilds it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RGSS_XNA
{
    /// <summary>
    /// Every step reads map_data, so map_data, passages and the sheet bitmaps must all be set
    /// before the first update.
    /// </summary>
    public class Tilemap
    {
        #region Fields
        /// <summary>
        /// Edge of one map cell in pixels. CreateTiles sets it back to 32 for each cell, and the
        /// block, shadow and autotile sizes are all derived from it.
        /// </summary>
        private int tileSize = 32;
        /// <summary>
        /// Tile sheets read by CreateTiles: slots 0 to 3 feed the A1 to A4 autotile branches, slot
        /// 4 the A5 branch and slots 5 to 8 the B, C, D and E branches.
        /// </summary>
        public Bitmap[] bitmaps = new Bitmap[9];
        /// <summary>
        /// Side length of a block in cells; with 32-pixel cells a block covers 128 by 128 pixels.
        /// </summary>
        public int sizeInTiles = 4;
        public bool visible = true;
        /// <summary>
        /// Frames since the last pattern step; update resets it once it passes 24.
        /// </summary>
        private int anime_count;
        /// <summary>
        /// Cycles through 0, 1, 2, 3, stepping once every 25 updates.
        /// </summary>
        private int pattern;
        /// <summary>
        /// pattern folded into the sequence 0, 1, 2, 1.
        /// </summary>
        private int d_pattern;

        /// <summary>
        /// One Tile per map cell and layer, indexed [x, y, layer], and null where nothing is drawn.
        /// Blocks are baked from these tiles and are not redrawn from map_data.
        /// </summary>
        private Tile[,,] tiles;
        /// <summary>
        /// Shared by all tilemaps: a 128x128 texture of 16 shadow cells of 32 pixels, where the
        /// bits of a cell's index choose which of its four 16-pixel quarters are dark.
        /// </summary>
        public static Texture2D shadow_atlas;
        /// <summary>
        /// Flags per tile id that getLayer reads to pick each tile's z. It must be set before
        /// CreateTiles runs.
        /// </summary>
        public Table passages;

        /// <summary>
        /// Map value ranges per tile sheet: a value v belongs to a range when first &lt;= v &lt;
        /// last. Zero marks an empty cell, so the B range starts at 1.
        /// </summary>
        private const int firstTileB = 1;
        private const int lastTileB = 256;
        private const int firstTileC = 256;
        private const int lastTileC = 512;
        private const int firstTileD = 512;
        private const int lastTileD = 768;
        private const int firstTileE = 768;
        private const int lastTileE = 1024;

        /// <summary>
        /// A5 covers 128 ids. A1 to A3 hold 48 shape variants per autotile kind: A1 spans 768 ids
        /// (16 kinds), and A2 and A3 span 1536 each (32 kinds). A4 has no upper bound here, so
        /// every value from 5888 up counts as A4.
        /// </summary>
        private const int firstTileA5 = 1536;
        private const int lastTileA5 = 1664;
        private const int firstTileA1 = 2048;
        private const int lastTileA1 = 2816;
        private const int firstTileA2 = 2816;
        private const int lastTileA2 = 4352;
        private const int firstTileA3 = 4352;
        private const int lastTileA3 = 5888;
        private const int firstTileA4 = 5888;

        /// <summary>
        /// Optional. When set, update calls it for each block with the block's window column and
        /// uses the result as that block's visible flag.
        /// </summary>
        public Func<int, bool> visibility_check;
        public bool disposed;
        /// <summary>
        /// Viewport given to the baked blocks; per-cell tiles are built with fake_viewport instead.
        /// </summary>
        public Viewport viewport;

        /// <summary>
        /// Camera offset in map pixels; blocks are drawn at their map position minus these values.
        /// </summary>
        public int ox;
        public int oy;

        /// <summary>
        /// Number of blocks that cover the whole map, rounded up. For a 50-cell-wide map, 50/4 =
        /// 12, plus one for the 2 cells left over, gives 13. Block indices wrap modulo these
        /// counts.
        /// </summary>
        public int sizeinMaxiTilesX;
        public int sizeinMaxiTilesY;
        /// <summary>
        /// Number of blocks kept alive around the camera in each direction.
        /// </summary>
        private int MTsizex;
        private int MTsizey;
        /// <summary>
        /// Each bound array is {lowest z (exclusive), highest z (inclusive), z of the block}. Tiles
        /// with z in (0,65] go to the lower block, drawn at z 0. Tiles with z in (65,200] go to the
        /// upper block, drawn at z 128.
        /// </summary>
        private int[] lowestLayerBounds = new int[] { 0, 65, 0 };
        private int[] highestLayerBounds = new int[] { 65, 200, 128 };
        /// <summary>
        /// Window of baked blocks indexed [column, row, 0 for lower or 1 for upper]; slot [0,0]
        /// holds the block under the camera.
        /// </summary>
        private Tile[,,] MaxiTiles;
        private Rectangle draw_animated_source = Rectangle.Empty;
        /// <summary>
        /// One 32x32 cell of shadow_atlas. CreateMaxiTile moves its X and Y to the cell chosen by a
        /// tile's shadow mask.
        /// </summary>
        private Rectangle shadow_source = new Rectangle(32, 96, 32, 32);
        /// <summary>
        /// Block column and row under the camera at the last update; -1 means the window must be
        /// placed from scratch.
        /// </summary>
        int lastI = -1;
        int lastJ = -1;

        /// <summary>
        /// Maps a map value to the first tile built for it, so later cells with the same autotile
        /// value reuse the rendered texture instead of assembling the pieces again.
        /// </summary>
        Dictionary<int, Tile> autoTileDic = new Dictionary<int, Tile>();

        /// <summary>
        /// Piece layouts for tables, indexed by shape variant 0 to 47. Each number names a 16-pixel
        /// piece of the autotile source, counted from 1 in rows of four. Four-entry rows fill the
        /// top-left, top-right, bottom-left and bottom-right quarters; six-entry rows add a third
        /// row of two pieces.
        /// </summary>
        private static short[][] rectanglesTable = new short[][]
        {
            new short[] { 19, 18, 15, 14 }, new short[] { 3, 18, 15, 14 }, new short[] { 19, 4, 15, 14 }, new short[] { 3, 4, 15, 14 },
            new short[] { 19, 18, 15, 8 }, new short[] { 3, 18, 15, 8 }, new short[] { 19, 4, 15, 8 }, new short[] { 3, 4, 15, 8 },
            new short[] { 19, 18, 7, 14 }, new short[] { 3, 18, 7, 14 }, new short[] { 19, 4, 7, 14 }, new short[] { 1, 2, 13, 14 },
            new short[] { 19, 18, 7, 8 }, new short[] { 3, 18, 7, 8 }, new short[] { 19, 4, 7, 8 }, new short[] { 3, 4, 7, 8 },
            new short[] { 17, 18, 13, 14 }, new short[] { 17, 4, 13, 14 }, new short[] { 17, 18, 13, 8 }, new short[] { 17, 4, 13, 8 },
            new short[] { 11, 10, 15, 14 }, new short[] { 11, 10, 15, 8 }, new short[] { 11, 10, 7, 14 }, new short[] { 11, 10, 7, 8 },
            new short[] { 19, 20, 15, 16 }, new short[] { 19, 12, 7, 16 }, new short[] { 3, 12, 15, 16 }, new short[] { 3, 20, 7, 16 },
            new short[] { 19, 18, 15, 14, 23, 22 }, new short[] { 3, 18, 15, 14, 23, 22 }, new short[] { 19, 4, 15, 14, 23, 22 }, new short[] { 3, 4, 15, 14, 23, 22 },
            new short[] { 17, 20, 13, 16 }, new short[] { 11, 10, 15, 14, 23, 22 }, new short[] { 9, 10, 13, 14 }, new short[] { 9, 10, 13, 8 },
            new short[] { 11, 12, 15, 16 }, new short[] { 11, 12, 7, 16 }, new short[] { 19, 20, 15, 16, 23, 24 }, new short[] { 3, 20, 15, 16, 23, 24 },
            new short[] { 17, 18, 13, 14, 21, 22 }, new short[] { 17, 4, 13, 14, 21, 22 }, new short[] { 9, 12, 13, 16 }, new short[] { 9, 10, 13, 14, 21, 22 },
            new short[] { 17, 20, 13, 16, 21, 24 }, new short[] { 11, 12, 15, 16, 23, 24 }, new short[] { 9, 12, 13, 16, 21, 24 }, new short[] { 1, 2, 5, 6 }
        };
        /// <summary>
        /// Layouts for square 64x64 sources, variants 0 to 15, using the same piece numbering.
        /// </summary>
        private static short[][] rectanglesSquare = new short[][]
        {
            new short[] { 11, 10, 7, 6 }, new short[] { 9, 10, 5, 6 }, new short[] { 3, 2, 7, 6 }, new short[] { 1, 2, 5, 6 },
            new short[] { 11, 12, 7, 8 }, new short[] { 9, 12, 5, 8 }, new short[] { 3, 4, 7, 8 }, new short[] { 1, 4, 5, 8 },
            new short[] { 11, 10, 15, 14 }, new short[] { 9, 10, 13, 14 }, new short[] { 3, 2, 15, 14 }, new short[] { 1, 2, 13, 14 },
            new short[] { 11, 12, 15, 16 }, new short[] { 9, 12, 13, 16 }, new short[] { 3, 4, 15, 16 }, new short[] { 1, 4, 13, 16 }
        };
        /// <summary>
        /// Layouts for 64x32 sources, variants 0 to 3.
        /// </summary>
        private static short[][] rectanglesDoubleWidth = new short[][]
        {
            new short[] { 3, 2, 7, 6 }, new short[] { 1, 2, 5, 6 }, new short[] { 3, 4, 7, 8 }, new short[] { 1, 4, 5, 8 }
        };
        /// <summary>
        /// Layouts for 64x96 sources, variants 0 to 47. Variant 0 is {19,18,15,14}: piece 19 lies
        /// at column (19-1)%4 = 2 and row (19-1)/4 = 4, so the top-left quarter is read from 32,64
        /// past the source origin.
        /// </summary>
        private static short[][] rectanglesThreeTwo = new short[][]
        {
            new short[] { 19, 18, 15, 14 }, new short[] { 3, 18, 15, 14 }, new short[] { 19, 4, 15, 14 }, new short[] { 3, 4, 15, 14 },
            new short[] { 19, 18, 15, 8 }, new short[] { 3, 18, 15, 8 }, new short[] { 19, 4, 15, 8 }, new short[] { 3, 4, 15, 8 },
            new short[] { 19, 18, 7, 14 }, new short[] { 3, 18, 7, 14 }, new short[] { 19, 4, 7, 14 }, new short[] { 3, 4, 7, 14 },
            new short[] { 19, 18, 7, 8 }, new short[] { 3, 18, 7, 8 }, new short[] { 19, 4, 7, 8 }, new short[] { 3, 4, 7, 8 },
            new short[] { 17, 18, 13, 14 }, new short[] { 17, 4, 13, 14 }, new short[] { 17, 18, 13, 8 }, new short[] { 17, 4, 13, 8 },
            new short[] { 11, 10, 15, 14 }, new short[] { 11, 10, 15, 8 }, new short[] { 11, 10, 7, 14 }, new short[] { 11, 10, 7, 8 },
            new short[] { 19, 20, 15, 16 }, new short[] { 19, 20, 7, 16 }, new short[] { 3, 20, 15, 16 }, new short[] { 3, 20, 7, 16 },
            new short[] { 19, 18, 23, 22 }, new short[] { 3, 18, 23, 22 }, new short[] { 19, 4, 23, 22 }, new short[] { 3, 4, 23, 22 },
            new short[] { 17, 20, 13, 16 }, new short[] { 11, 10, 23, 22 }, new short[] { 9, 10, 13, 14 }, new short[] { 9, 10, 13, 8 },
            new short[] { 11, 12, 15, 16 }, new short[] { 11, 12, 7, 16 }, new short[] { 19, 20, 23, 24 }, new short[] { 3, 20, 23, 24 },
            new short[] { 17, 18, 21, 22 }, new short[] { 17, 4, 21, 22 }, new short[] { 9, 12, 13, 16 }, new short[] { 9, 10, 21, 22 },
            new short[] { 17, 20, 21, 24 }, new short[] { 11, 12, 23, 24 }, new short[] { 9, 12, 21, 24 }, new short[] { 1, 2, 5, 6 }
        };
        /// <summary>
        /// Stays null in this class, so per-cell tiles carry no viewport of their own; only the
        /// baked blocks get one.
        /// </summary>
        private static Viewport fake_viewport = null;
        #endregion
        #region Constructor/Destructor
        /// <summary>
        /// Builds the shared shadow atlas the first time any tilemap is created; later instances
        /// reuse it.
        /// </summary>
        public Tilemap(Viewport viewport)
        {
            this.viewport = viewport;
            if (shadow_atlas == null)
            {
                Tilemap.create_shadow_atlas();
            }
        }
        /// <summary>
        /// Renders the 16 shadow cells once into a render target that keeps its contents. Cell i
        /// sits at column i%4 and row i/4. Bit 1 shades its top-left quarter, bit 2 the top-right,
        /// bit 4 the bottom-left and bit 8 the bottom-right. For example, cell 5 has bits 1 and 4,
        /// so its left half is dark.
        /// </summary>
        public static void create_shadow_atlas()
        {

            // A single dark pixel, drawn as 16x16 patches for the shaded quarters.
            Texture2D shadow_tex = new Texture2D(Graphics.Device, 1, 1);
            shadow_tex.SetData(new Microsoft.Xna.Framework.Color[] { new RGSS_XNA.Color(0f, 0f, 0f, 127f) });
            shadow_atlas = new RenderTarget2D(Graphics.Device, 128, 128, false, SurfaceFormat.Color, DepthFormat.None, 1, RenderTargetUsage.PreserveContents);

            // Draws into the atlas; restoreRenderTarget afterwards returns to the previous target.
            Graphics.SetRenderTarget(shadow_atlas as RenderTarget2D);
            Graphics.Device.Clear(Microsoft.Xna.Framework.Color.Transparent);
            Graphics.SpriteBatch.Begin();
            int dx;
            int dy;
            Rectangle source = new Rectangle(0, 0, 16, 16);
            for (int i = 0; i < 16; i++)
            {
                dx = (i % 4) * 32;
                dy = (i / 4) * 32;
                if ((i & 0x01) != 0)
                    Graphics.SpriteBatch.Draw(shadow_tex, new Vector2(dx, dy), source, Color.White);
                if ((i & 0x02) != 0)
                    Graphics.SpriteBatch.Draw(shadow_tex, new Vector2(dx + 16, dy), source, Color.White);
                if ((i & 0x04) != 0)
                    Graphics.SpriteBatch.Draw(shadow_tex, new Vector2(dx, dy + 16), source, Color.White);
                if ((i & 0x08) != 0)
                    Graphics.SpriteBatch.Draw(shadow_tex, new Vector2(dx + 16, dy + 16), source, Color.White);
            }
            Graphics.SpriteBatch.End();
            Graphics.restoreRenderTarget();
        }
        /// <summary>
        /// Calls after the first one do nothing.
        /// </summary>
        public void dispose()
        {
            if (disposed)
                return;
            this.clear();
            disposed = true;
        }
        /// <summary>
        /// Releases every per-cell tile and every block and empties the autotile cache.
        /// update_tile_grid rebuilds only when MaxiTiles is null, so the next update rebuilds
        /// everything from map_data.
        /// </summary>
        public void clear()
        {
            // Resetting the camera block makes the rebuilt window be placed from scratch instead
            // of shifted.
            lastI = -1;
            lastJ = -1;
            if (tiles != null)
            {
                foreach (var t in tiles)
                {
                    if (t != null)
                        t.dispose(bitmaps);
                }
            }
            tiles = null;

            if (MaxiTiles != null)
            {
                foreach (var t in MaxiTiles)
                {
                    t.dispose(bitmaps);
                }
            }
            // Cached entries refer to tiles released above, so they must not be reused.
            autoTileDic.Clear();
            MaxiTiles = null;
        }
        #endregion
        #region Update
        /// <summary>
        /// Meant to run once per frame: advances the animation clock, then keeps the block window
        /// in line with ox and oy.
        /// </summary>
        public void update()
        {
            // The count climbs to 25 before pattern steps and the count resets, so each frame
            // shows for 25 updates.
            anime_count++;
            if (anime_count > 24)
            {
                pattern = (pattern + 1) % 4;
                anime_count = 0;
            }
            // Maps pattern 0, 1, 2, 3 to frames 0, 1, 2, 1, so animation swings back and forth
            // instead of jumping from the last frame to the first.
            d_pattern = pattern < 3 ? pattern : 1;
            update_tile_grid();

        }

        /// <summary>
        /// On the first call after a clear, sizes the window, allocates the block array and builds
        /// the per-cell tiles. On every call it keeps the window on the camera and repositions each
        /// block.
        /// </summary>
        private void update_tile_grid()
        {
            if (MaxiTiles == null)
            {
                int visibleTiles = 0;
                // Worked example: a 50-tile-wide map on a 544-pixel screen gives visibleTiles=17 and
                // (17+3)/4 = 5 blocks. The map needs 13 blocks, so one extra column (6) is added to
                // cover a partially scrolled block at each edge.
                visibleTiles = Math.Min(map_data.sizex, Graphics.width / tileSize);
                MTsizex = (visibleTiles + sizeInTiles - 1) / sizeInTiles;
                if (MTsizex < (map_data.sizex + sizeInTiles - 1) / sizeInTiles)
                    MTsizex++;
                // Same sizing for rows, based on the screen height.
                visibleTiles = Math.Min(map_data.sizey, Graphics.height / tileSize);
                MTsizey = (visibleTiles + sizeInTiles - 1) / sizeInTiles;
                if (MTsizey < (map_data.sizey + sizeInTiles - 1) / sizeInTiles)
                    MTsizey++;
                // Two blocks per window slot: index 0 below characters, index 1 above.
                MaxiTiles = new Tile[MTsizex, MTsizey, 2];
                CreateTiles();
            }

            // Either index at -1 means a clear ran or this is the first update.
            if (lastI == -1 || lastJ == -1)
                InitializeGrid(this.ox, this.oy);
            else
            {
                // This is the block index under the camera. A step of exactly one block (with
                // wrap) shifts the window; any larger jump places the whole window again.
                int newI = ox / tileSize / sizeInTiles;
                int newJ = oy / tileSize / sizeInTiles;
                // Camera moved one block right, including the wrap from the last block back to 0.
                // With 13 blocks and lastI 12, newI 0 matches (12+1+13)%13 = 0. The leftmost
                // column is dropped and a new one is baked on the right.
                if (newI == (lastI + 1 + sizeinMaxiTilesX) % sizeinMaxiTilesX)
                    ShiftGridLeft(newI, newJ);
                else if (newI == (lastI - 1 + sizeinMaxiTilesX) % sizeinMaxiTilesX)
                    ShiftGridRight(newI, newJ);
                else if (newI != lastI)
                    InitializeGrid(this.ox, this.oy);
                // lastI is updated before the vertical check because ShiftGridUp and ShiftGridDown
                // bake their new row using the new column index.
                lastI = newI;
                // Camera moved one block down, with the same wrap: the top row is dropped and a
                // new bottom row is baked.
                if (newJ == (lastJ + 1 + sizeinMaxiTilesY) % sizeinMaxiTilesY)
                    ShiftGridUp(newI, newJ);
                else if (newJ == (lastJ - 1 + sizeinMaxiTilesY) % sizeinMaxiTilesY)
                    ShiftGridDown(newI, newJ);
                else if (newJ != lastJ)
                    InitializeGrid(this.ox, this.oy);
                lastJ = newJ;
            }

            // Change de source rectangle and offsets of animated tiles and auto-tiles
            int patt = pattern < 3 ? pattern : 1;
            // Map size in pixels. update_loop_xy uses it to bring a block that left by the left or
            // top edge back in on the far side.
            int tsizex = 32 * _map_data.sizex;
            int tsizey = 32 * _map_data.sizey;
            for (int i = 0; i < MTsizex; i++)
                for (int j = 0; j < MTsizey; j++)
                    for (int k = 0; k < 2; k++)
                        if (MaxiTiles[i, j, k] != null && MaxiTiles[i, j, k].bitmap != null)
                        {
                            MaxiTiles[i, j, k].update_loop_xy(ox, oy, tsizex, tsizey, patt);
                            if (visibility_check != null)
                                MaxiTiles[i, j, k].visible = visibility_check(i);
                        }

        }
        #endregion
        #region properties
        public void Propertiesbitmaps(int index)
        {
        }

        private Table _map_data;
        /// <summary>
        /// Assigning a different table clears everything built from the old one and recomputes the
        /// block counts; the next update rebuilds. Assigning the same table does nothing.
        /// </summary>
        public Table map_data
        {
            get { return _map_data; }
            set
            {
                if (_map_data != value)
                {
                    clear();
                    _map_data = value;
                    this.sizeinMaxiTilesX = map_data.sizex / sizeInTiles + ((map_data.sizex % sizeInTiles > 0) ? 1 : 0);
                    this.sizeinMaxiTilesY = map_data.sizey / sizeInTiles + ((map_data.sizey % sizeInTiles > 0) ? 1 : 0);
                }

            }
        }
        #endregion

        public void Initialize()
        {
        }
        /// <summary>
        /// A3 and A4 ids count as shadow casters.
        /// </summary>
        private bool isShadowCaster(int mapValue)
        {
            if (isTileA3(mapValue) || isTileA4(mapValue))
                return true;
            return false;
        }
        /// <summary>
        /// A2 and A5 ids count as shadow receivers.
        /// </summary>
        private bool isShadowReceiver(int mapValue)
        {
            if (isTileA2(mapValue) || isTileA5(mapValue))
                return true;
            return false;
        }

        private bool isTileA2(int mapValue)
        {
            return (mapValue >= firstTileA2 && mapValue < lastTileA2);
        }

        private bool isTileA3(int mapValue)
        {
            return (mapValue >= firstTileA3 && mapValue < lastTileA3);
        }

        private bool isTileA4(int mapValue)
        {
            // No upper bound, so any value from 5888 up is treated as A4.
            return (mapValue >= firstTileA4);
        }

        private bool isTileA5(int mapValue)
        {
            return (mapValue >= firstTileA5 && mapValue < lastTileA5);
        }

        /// <summary>
        /// Walks every cell and layer of map_data and turns each nonzero value into a Tile at its
        /// map pixel position, with z from getLayer. Plain sheets (B to E and A5) become tiles that
        /// point into the sheet. Autotile sheets (A1 to A4) are rendered by drawAutotile into small
        /// textures and cached by value. The cache is checked only after the plain ranges, so only
        /// autotile values can hit it.
        /// </summary>
        private void CreateTiles()
        {
            tiles = new Tile[map_data.sizex, map_data.sizey, map_data.sizez];
            int x, y;
            Point offset = Point.Zero;
            Rectangle autotileSource = new Rectangle(0, 0, 32, 32);
            int flags = -1;
            int mapValue = 0;
            int layer = 100;
            int index = 0;

            for (int i = 0; i < map_data.sizex; ++i)
            {
                x = i * tileSize;
                for (int j = 0; j < map_data.sizey; ++j)
                {
                    y = j * tileSize;
                    for (int k = 0; k < map_data.sizez; ++k)
                    {

                        mapValue = map_data.getValue(i, j, k);
                        bool isTile5 = false;
                        int shadowMask = 0;
                        // Only layer 1 carries a shadow mask, read from layer 3 of the same cell.
                        if (k == 1)
                            shadowMask = map_data[i, j, 3];
                        // A zero value with a shadow mask still gets a tile with no bitmap at z
                        // 30, so CreateMaxiTile can draw the shadow on its own.
                        if (mapValue == 0)
                        {
                            // Empty tile
                            if (shadowMask != 0)
                            {
                                tiles[i, j, k] = new Tile(null, x, y, 30, autotileSource, Point.Zero, shadowMask, fake_viewport);
                            }
                            continue;
                        }

                        //Get some defaults.
                        offset = Point.Zero;
                        int[] indexes = new int[] { i, j, k };
                        flags = -1;
                        // getLayer looks this id up in passages, so passages must cover every id
                        // in the map.
                        layer = getLayer(k, mapValue);
                        index = 0;
                        tileSize = 32;
                        autotileSource.Width = tileSize;
                        autotileSource.Height = tileSize;
                        // B ids are used as they are. The sheet holds 128 tiles in its left half
                        // (8 columns) and 128 more in its right half. Example: index 130 gives row
                        // 130/8 - 16 = 0 and column 130%8 + 8 = 10, so the source starts at 320,0.
                        if (mapValue >= firstTileB && mapValue < lastTileB)
                        {
                            tileSize = 32;
                            index = mapValue;
                            if (index < 128)
                            {
                                autotileSource.Y = (index / 8) * tileSize;
                                autotileSource.X = (index % 8) * tileSize;
                            }
                            else
                            {
                                autotileSource.Y = ((index / 8) - 16) * tileSize;
                                autotileSource.X = ((index % 8) + 8) * tileSize;
                            }

                            tiles[i, j, k] = new Tile(bitmaps[5], x, y, layer, autotileSource, offset, shadowMask, fake_viewport);
                        }
                        else if (mapValue >= firstTileC && mapValue < lastTileC)
                        {
                            tileSize = 32;
                            index = mapValue - firstTileC;
                            if (index < 128)
                            {
                                autotileSource.Y = (index / 8) * tileSize;
                                autotileSource.X = (index % 8) * tileSize;
                            }
                            else
                            {
                                autotileSource.Y = ((index / 8) - 16) * tileSize;
                                autotileSource.X = ((index % 8) + 8) * tileSize;
                            }
                            tiles[i, j, k] = new Tile(bitmaps[6], x, y, layer, autotileSource, offset, shadowMask, fake_viewport);
                        }
                        else if (mapValue >= firstTileD && mapValue < lastTileD)
                        {
                            tileSize = 32;
                            index = mapValue - firstTileD;
                            if (index < 128)
                            {
                                autotileSource.Y = (index / 8) * tileSize;
                                autotileSource.X = (index % 8) * tileSize;
                            }
                            else
                            {
                                autotileSource.Y = ((index / 8) - 16) * tileSize;
                                autotileSource.X = ((index % 8) + 8) * tileSize;
                            }
                            tiles[i, j, k] = new Tile(bitmaps[7], x, y, layer, autotileSource, offset, shadowMask, fake_viewport);
                        }
                        else if (mapValue >= firstTileE && mapValue < lastTileE)
                        {
                            tileSize = 32;
                            index = mapValue - firstTileE;
                            if (index < 128)
                            {
                                autotileSource.Y = (index / 8) * tileSize;
                                autotileSource.X = (index % 8) * tileSize;
                            }
                            else
                            {
                                autotileSource.Y = ((index / 8) - 16) * tileSize;
                                autotileSource.X = ((index % 8) + 8) * tileSize;
                            }
                            tiles[i, j, k] = new Tile(bitmaps[8], x, y, layer, autotileSource, offset, shadowMask, fake_viewport);
                        }
                        else if (mapValue >= firstTileA5 && mapValue < lastTileA5)
                        {
                            index = mapValue - firstTileA5;
                            if (index >= 0 && index < 128)
                            {
                                tileSize = 32;
                                autotileSource.Y = (index / 8) * tileSize;
                                autotileSource.X = (index % 8) * tileSize;
                                tiles[i, j, k] = new Tile(bitmaps[4], x, y, layer, autotileSource, offset, shadowMask, fake_viewport);
                            }
                        }
                        else if (autoTileDic.ContainsKey(mapValue))
                        {
                            Tile t = autoTileDic[mapValue];
                            tiles[i, j, k] = new Tile(t.bitmap, x, y, layer, t.src_rect, t.animation_off, shadowMask, true, fake_viewport);
                        }
                        else if (mapValue >= firstTileA1 && mapValue < firstTileA2) // A1
                        {
                            index = mapValue - firstTileA1;
                            flags = index % 48;
                            if (index >= 0 && index < firstTileA5)
                            {
                                tileSize = 32;
                                autotileSource.X = (index / 48 / 4 % 2) * tileSize * 8;
                                autotileSource.Y = (index / 48 / 4 / 2) * tileSize * 6;
                                int kindInArea = index / 48 % 4;
                                autotileSource.Width = 2 * tileSize;
                                autotileSource.Height = 3 * tileSize;
                                // The top-left area of A1 has its own layout, picked by kindInArea.
                                // Cases 0 and 1 get a 64-pixel horizontal frame offset and so are
                                // animated.
                                if (autotileSource.X == 0 && autotileSource.Y == 0)
                                {
                                    switch (kindInArea)
                                    {
                                        case 0:
                                            autotileSource.Y = autotileSource.Y;
                                            autotileSource.X = autotileSource.X;
                                            offset = new Point(2 * tileSize, 0);
                                            break;
                                        case 1:
                                            autotileSource.Y = autotileSource.Y + 3 * tileSize;
                                            autotileSource.X = autotileSource.X;
                                            offset = new Point(2 * tileSize, 0);
                                            break;
                                        case 2:
                                            autotileSource.Y = autotileSource.Y;
                                            autotileSource.X = autotileSource.X + 6 * tileSize;
                                            break;
                                        case 3:
                                            autotileSource.Y = autotileSource.Y + 3 * tileSize;
                                            autotileSource.X = autotileSource.X + 6 * tileSize;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                else
                                {
                                    // Outside the top-left area, kinds 0 and 2 animate sideways
                                    // across 64-pixel frames, while kinds 1 and 3 use a 64x32
                                    // strip at column 6 that animates downward in 32-pixel steps.
                                    switch (kindInArea)
                                    {
                                        case 0:
                                            offset = new Point(2 * tileSize, 0);
                                            break;
                                        case 2:
                                            autotileSource.Y = autotileSource.Y + 3 * tileSize;
                                            offset = new Point(2 * tileSize, 0);
                                            break;
                                        case 1:
                                            offset = new Point(0, tileSize);
                                            autotileSource.X = autotileSource.X + 6 * tileSize;
                                            autotileSource.Width = 2 * tileSize;
                                            autotileSource.Height = tileSize;
                                            break;
                                        case 3:
                                            autotileSource.Y = autotileSource.Y + 3 * tileSize;
                                            offset = new Point(0, tileSize);
                                            autotileSource.X = autotileSource.X + 6 * tileSize;
                                            autotileSource.Width = 2 * tileSize;
                                            autotileSource.Height = tileSize;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                // drawAutotile picks the piece table from the source's shape:
                                // 64x96 uses the three-by-two table and 64x32 the double-width
                                // one.
                                drawAutotile(bitmaps[0], x, y, layer, autotileSource, flags, offset, shadowMask, indexes, mapValue);
                            }
                        }
                        else if (isTileA2(mapValue)) // A2
                        {
                            index = mapValue - firstTileA2;
                            flags = index % 48;
                            if (index >= 0 && index < firstTileA5)
                            {
                                tileSize = 32;
                                autotileSource.Y = (index / 48 / 8) * 3 * tileSize;
                                autotileSource.X = (index / 48 % 8) * 2 * tileSize;
                                autotileSource.Width = 2 * tileSize;
                                autotileSource.Height = 3 * tileSize;

                                if (isTile5)
                                    drawAutotileTable(bitmaps[1], x, y, layer, autotileSource, flags, offset, shadowMask, indexes, mapValue);
                                else
                                    drawAutotile(bitmaps[1], x, y, layer, autotileSource, flags, offset, shadowMask, indexes, mapValue);
                            }
                        }
                        else if (isTileA3(mapValue)) // A3
                        {
                            index = mapValue - firstTileA3;
                            flags = index % 48;
                            if (index >= 0 && index < firstTileA5)
                            {
                                tileSize = 32;
                                autotileSource.Y = (index / 48 / 8) * 2 * tileSize;
                                autotileSource.X = (index / 48 % 8) * 2 * tileSize;
                                autotileSource.Width = 2 * tileSize;
                                autotileSource.Height = 2 * tileSize;
                                drawAutotile(bitmaps[2], x, y, layer, autotileSource, flags, offset, shadowMask, indexes, mapValue);
                            }
                        }
                        else if (isTileA4(mapValue)) // A4
                        {
                            tileSize = 32;
                            autotileSource.Width = tileSize * 2;
                            // Bands are tested from the highest down, so each value lands in the
                            // highest band whose start it reaches.
                            if (mapValue >= 7808)
                            {
                                index = mapValue - 7808;
                                autotileSource.Y = 13 * tileSize;
                                autotileSource.Height = 64;
                            }
                            else if (mapValue >= 7424)
                            {
                                index = mapValue - 7424;
                                autotileSource.Y = 10 * tileSize;
                                autotileSource.Height = 96;
                            }
                            else if (mapValue >= 7040)
                            {
                                index = mapValue - 7040;
                                autotileSource.Y = 8 * tileSize;
                                autotileSource.Height = 64;
                            }
                            else if (mapValue >= 6656)
                            {
                                index = mapValue - 6656;
                                autotileSource.Y = 5 * tileSize;
                                autotileSource.Height = 96;
                            }
                            else if (mapValue >= 6272)
                            {
                                index = mapValue - 6272;
                                autotileSource.Y = 3 * tileSize;
                                autotileSource.Height = 64;
                            }
                            else if (mapValue >= firstTileA4)
                            {
                                index = mapValue - firstTileA4;
                                autotileSource.Y = 0;
                                autotileSource.Height = 96;
                            }
                            flags = index % 48;
                            if (index >= 0 && index < firstTileA5)
                            {
                                autotileSource.X = (index / 48) * 2 * tileSize;
                                drawAutotile(bitmaps[3], x, y, layer, autotileSource, flags, offset, shadowMask, indexes, mapValue);
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Bakes one block of 4x4 cells into a render target, keeping only tiles whose z lies
        /// within the lower or upper bounds. The block index wraps, so window slots past the map's
        /// end reuse blocks from its start. If any tile in range is animated, the target holds
        /// three frames side by side. The drawn area is cropped when it is smaller than the block.
        /// An empty block yields a Tile with no bitmap.
        /// </summary>
        private Tile CreateMaxiTile(int ii, int jj, bool overCharacters)
        {
            ii = ii % sizeinMaxiTilesX;
            jj = jj % sizeinMaxiTilesY;
            Rectangle dest;
            // 128 pixels with the default sizes.
            int size = sizeInTiles * tileSize;
            Rectangle src = new Rectangle(ii * size, jj * size, size, size);
            Rectangle resultBounds = new Rectangle(0, 0, size, size);
            int[] layerBounds = overCharacters ? highestLayerBounds : lowestLayerBounds;
            int nbTilesDrawn = 0;
            dest = default(Rectangle);
            int xinit = src.X;
            int yinit = src.Y;
            int startj = src.Y / tileSize;
            int endj = startj + sizeInTiles;
            int starti = src.X / tileSize;
            int endi = starti + sizeInTiles;
            bool animated = false;
            // Check if there is at least one animated tile
            for (int i = starti; i < endi; i++)
            {
                for (int j = startj; j < endj; j++)
                {
                    for (int k = 0; k < map_data.sizez; k++)
                        if (tiles[i % map_data.sizex, j % map_data.sizey, k] != null &&
                            tiles[i % map_data.sizex, j % map_data.sizey, k].animated &&
                            tiles[i % map_data.sizex, j % map_data.sizey, k].z > layerBounds[0] &&
                                tiles[i % map_data.sizex, j % map_data.sizey, k].z <= layerBounds[1])
                        {
                            animated = true;
                            break;
                        }
                    if (animated)
                        break;
                }
                if (animated)
                    break;
            }
            // Create the target texture on which we're going to draw the tiles

            int animatedOffset = 1;
            RenderTarget2D target;
            if (animated)
            {
                // Three frames of one block width each, left to right.
                target = new RenderTarget2D(Graphics.Device, size * 3, size);
                animatedOffset = 3;
            }
            else
                target = new RenderTarget2D(Graphics.Device, size, size);

            Graphics.Device.SetRenderTarget(target);
            Graphics.Device.Clear(RGSS_XNA.Color.Transparent);
            // FrontToBack ordering lets tile depth, and the shadow's extra 0.01, decide what lands
            // on top.
            Graphics.SpriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);
            // Starts as an inverted box whose right and bottom are 0, so the first drawn tile sets
            // it; after that it grows to the union of drawn rectangles, clipped to the block. If
            // only the cell at column 1, row 2 is drawn, realDims ends as 32,64,32,32.
            Rectangle realDims = new Rectangle(size, size, -size, -size);
            int sizex = _map_data.sizex;
            int sizey = _map_data.sizey;
            for (int anim = 0; anim < animatedOffset; anim++)
            {
                for (int i = starti; i < endi; i++)
                {
                    // Iterate from left to right so the maxitile is drawn from left to right.
                    int x = i % map_data.sizex;
                    // Starts one row above the block so a tile taller than 32 pixels in that row,
                    // such as a 48-pixel table, can reach down into it.
                    for (int j = Math.Max(startj - 1, 0); j < endj; j++)
                    {
                        int y = j % map_data.sizey;
                        for (int k = 0; k < 3; k++)
                        {
                            Tile t = tiles[x, y, k];
                            if (t != null)
                            {
                                // Cells with only a shadow mask and no bitmap still count, because
                                // their shadow is drawn.
                                if (t.bitmap != null || (t.shadow != 0 && t.shadow <= 16))
                                {
                                    if (t.z > layerBounds[0] && t.z <= layerBounds[1])
                                    {
                                        dest.Width = tileSize;
                                        dest.Height = t.height;
                                        dest.X = t.x - xinit;
                                        dest.Y = t.y - yinit;
                                        // Keeps tiles that overlap the block, allowing one full
                                        // tile width or height of overlap at each edge.
                                        if ((dest.X <= resultBounds.Width && dest.X >= -dest.Width) &&
                                        (dest.Y <= resultBounds.Height && dest.Y >= -dest.Height))
                                        {
                                            // Each frame is drawn one block width further right.
                                            dest.X += (anim * size);
                                            int sx = t.src_rect.x;
                                            // Shifts the source to this frame only for the draw;
                                            // sx puts it back afterwards. Only X is used because
                                            // drawAutotile lays its frames out horizontally.
                                            t.src_rect.x += anim * t.animation_off.X;
                                            nbTilesDrawn++;
                                            // The extent is measured on frame 0 only; the other
                                            // frames share it.
                                            if (anim == 0)
                                            {
                                                int right = realDims.Right;
                                                int bottom = realDims.Bottom;
                                                realDims.X = Math.Max(Math.Min(realDims.X, dest.X), 0);
                                                realDims.Y = Math.Max(Math.Min(realDims.Y, dest.Y), 0);
                                                realDims.Width = Math.Min(Math.Max(right, dest.Right), size) - realDims.X;
                                                realDims.Height = Math.Min(Math.Max(bottom, dest.Bottom), size) - realDims.Y;
                                            }
                                            if (t.bitmap != null)
                                                Graphics.SpriteBatch.Draw(t.bitmap, dest, t.src_rect, RGSS_XNA.Color.White, 0, Vector2.Zero, SpriteEffects.None, t.depth);
                                            if (t.shadow > 0 && t.shadow <= 16)
                                            {
                                                // Picks atlas cell shadow%4, shadow/4. A mask of 5
                                                // selects 32,32, the cell whose left half is dark.
                                                shadow_source.X = this.shadow_source.Width * (t.shadow % 4);
                                                shadow_source.Y = this.shadow_source.Height * (t.shadow / 4);
                                                int h = dest.Height;
                                                // The shadow covers one 32-pixel cell, even under
                                                // taller tiles.
                                                dest.Height = this.shadow_source.Height;
                                                // The slightly larger depth sorts the shadow after
                                                // its tile, so it is drawn on top.
                                                Graphics.SpriteBatch.Draw(Tilemap.shadow_atlas, dest, this.shadow_source, RGSS_XNA.Color.White, 0, Vector2.Zero, SpriteEffects.None, t.depth + 0.01f);
                                                dest.Height = h;
                                            }

                                            t.src_rect.x = sx;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            Graphics.SpriteBatch.End();
            // A textured Tile is returned only when something was drawn and the box has area;
            // otherwise the target is released below.
            if (nbTilesDrawn > 0)
            {
                if (realDims.Width * realDims.Height > 0)
                {
                    // Crops only when the drawn box is smaller than the block. The result moves to
                    // the box's map position, and its frame step becomes the cropped width.
                    if (realDims.X > 0 || realDims.Y > 0 || realDims.Width < size || realDims.Height < size)
                    {
                        Graphics.Device.SetRenderTarget(null);

                        Texture2D cropped;
                        if (!animated)
                            cropped = Texture_ext.Crop(target, Graphics.Device, realDims);
                        else
                            cropped = Texture_ext.MultiCrop(target, Graphics.Device, realDims, 3);
                        target.Dispose();
                        // Block map position plus the box offset, so the cropped texture lands
                        // where its pixels were.
                        src.Offset(realDims.X, realDims.Y);
                        src.Width = realDims.Width;
                        src.Height = realDims.Height;
                        resultBounds = realDims;
                        resultBounds.X = 0;
                        resultBounds.Y = 0;
                        return new Tile(cropped, src.X, src.Y, layerBounds[2], resultBounds, animated ? new Point(resultBounds.Width, 0) : Point.Zero, 0, true, viewport);
                    }
                    // Nothing to crop: the full target is used, with frames one block width apart
                    // when animated.
                    return new Tile(target, src.X, src.Y, layerBounds[2], resultBounds, animated ? new Point(size, 0) : Point.Zero, 0, true, viewport);
                }
            }
            // Nothing was drawn, so the target is released.
            Graphics.Device.SetRenderTarget(null);
            target.Dispose();
            // A Tile with no bitmap, which update_tile_grid skips.
            return new Tile();
        }

        /// <summary>
        /// Places the window so the camera's block is first. Adding the map width first makes
        /// negative ox wrap. For example, ox=-32 on a 1600-pixel map gives 1568/128, which is block
        /// 12. Blocks of an earlier placement are disposed as they are replaced.
        /// </summary>
        private void InitializeGrid(int oPosX, int oPosY)
        {
            lastI = (oPosX + map_data.sizex * tileSize) % (map_data.sizex * tileSize) / (tileSize * sizeInTiles);
            lastJ = (oPosY + map_data.sizey * tileSize) % (map_data.sizey * tileSize) / (tileSize * sizeInTiles);
            for (int i = 0; i < MTsizex; i++)
            {
                for (int j = 0; j < MTsizey; j++)
                {
                    // Only the lower entry is checked because both entries are always created
                    // together below.
                    if (MaxiTiles[i, j, 0] != null)
                    {
                        MaxiTiles[i, j, 0].dispose(bitmaps);
                        MaxiTiles[i, j, 1].dispose(bitmaps);
                    }
                    // i + lastI may run past the last block; CreateMaxiTile wraps it.
                    MaxiTiles[i, j, 0] = CreateMaxiTile(i + lastI, j + lastJ, false);
                    MaxiTiles[i, j, 1] = CreateMaxiTile(i + lastI, j + lastJ, true);
                }
            }
        }

        /// <summary>
        /// Camera moved one block up: the bottom row is released, the rows move down by one and a
        /// new top row is baked at newJ.
        /// </summary>
        private void ShiftGridDown(int newI, int newJ)
        {
            for (int i = 0; i < MTsizex; i++)
            {
                // Released first, because the shift loop below overwrites this slot.
                MaxiTiles[i, MTsizey - 1, 0].dispose();
                MaxiTiles[i, MTsizey - 1, 1].dispose();
                for (int j = MTsizey - 1; j > 0; j--)
                {
                    MaxiTiles[i, j, 0] = MaxiTiles[i, j - 1, 0];
                    MaxiTiles[i, j, 1] = MaxiTiles[i, j - 1, 1];
                }
                MaxiTiles[i, 0, 0] = CreateMaxiTile(i + newI, newJ, false);
                MaxiTiles[i, 0, 1] = CreateMaxiTile(i + newI, newJ, true);
            }
        }

        /// <summary>
        /// Camera moved one block down: the top row is released, the rows move up and the new
        /// bottom row is baked at block row MTsizey - 1 + newJ, which CreateMaxiTile wraps.
        /// </summary>
        private void ShiftGridUp(int newI, int newJ)
        {
            for (int i = 0; i < MTsizex; i++)
            {
                MaxiTiles[i, 0, 0].dispose();
                MaxiTiles[i, 0, 1].dispose();
                for (int j = 1; j < MTsizey; j++)
                {
                    MaxiTiles[i, j - 1, 0] = MaxiTiles[i, j, 0];
                    MaxiTiles[i, j - 1, 1] = MaxiTiles[i, j, 1];
                }
                MaxiTiles[i, MTsizey - 1, 0] = CreateMaxiTile(i + newI, MTsizey - 1 + newJ, false);
                MaxiTiles[i, MTsizey - 1, 1] = CreateMaxiTile(i + newI, MTsizey - 1 + newJ, true);
            }
        }

        /// <summary>
        /// Camera moved one block left: the last column is released, the columns move right and a
        /// new column 0 is baked at newI.
        /// </summary>
        private void ShiftGridRight(int newI, int newJ)
        {
            for (int j = 0; j < MTsizey; j++)
            {
                MaxiTiles[MTsizex - 1, j, 0].dispose();
                MaxiTiles[MTsizex - 1, j, 1].dispose();
                for (int i = MTsizex - 1; i > 0; i--)
                {
                    MaxiTiles[i, j, 0] = MaxiTiles[i - 1, j, 0];
                    MaxiTiles[i, j, 1] = MaxiTiles[i - 1, j, 1];
                }
                MaxiTiles[0, j, 0] = CreateMaxiTile(newI, j + newJ, false);
                MaxiTiles[0, j, 1] = CreateMaxiTile(newI, j + newJ, true);
            }
        }

        /// <summary>
        /// Camera moved one block right: column 0 is released, the columns move left and the new
        /// last column is baked at MTsizex - 1 + newI.
        /// </summary>
        private void ShiftGridLeft(int newI, int newJ)
        {
            for (int j = 0; j < MTsizey; j++)
            {
                MaxiTiles[0, j, 0].dispose();
                MaxiTiles[0, j, 1].dispose();
                for (int i = 1; i < MTsizex; i++)
                {
                    MaxiTiles[i - 1, j, 0] = MaxiTiles[i, j, 0];
                    MaxiTiles[i - 1, j, 1] = MaxiTiles[i, j, 1];
                }
                MaxiTiles[MTsizex - 1, j, 0] = CreateMaxiTile(MTsizex - 1 + newI, j + newJ, false);
                MaxiTiles[MTsizex - 1, j, 1] = CreateMaxiTile(MTsizex - 1 + newI, j + newJ, true);
            }
        }

        /// <summary>
        /// Chooses a tile's z from its layer and passage flags. Layer 0 gives 2, or 12 when bit
        /// 0x01 is set. Layer 1 gives 20, or 30 when bit 0x01 is set. Any other layer gives 40, or
        /// 160 when bit 0x10 is set. Only 160 is above 65, so only those tiles go into the upper
        /// block drawn over characters.
        /// </summary>
        private int getLayer(int z, int tile_id)
        {
            int flag = passages[tile_id];
            switch (z)
            {
                case 0:
                    if ((flag & 0x01) == 0)
                        return 2;
                    return 12;
                case 1:
                    if ((flag & 0x01) == 1)
                        return 30;
                    return 20;
                default:
                    if ((flag & 0x10) == 0x10)
                        return 160;
                    return 40;
            }
        }

        /// <summary>
        /// Assembles a 32x32 autotile from four 16-pixel pieces of the sheet, chosen by the
        /// variant's entry in the table that matches the source's shape, and stores it as the
        /// cell's tile and in the cache. Animated sources get three frames side by side in a 96x32
        /// target. A source of any other shape returns without creating a tile.
        /// </summary>
        private void drawAutotile(Texture2D tile, int dX, int dY, int layer, Rectangle source, int tilemapVariant, Point animatedOff, int drawShadow, int[] indexes, int mapValue)
        {
            int i = indexes[0];
            int j = indexes[1];
            int k = indexes[2];
            int quarterSize = 16;
            short[] quarters;
            if (source.Width == source.Height)
                quarters = rectanglesSquare[tilemapVariant];
            else if (source.Width == 2 * source.Height)
                quarters = rectanglesDoubleWidth[tilemapVariant];
            else if (source.Height / 3 == source.Width / 2)
                quarters = rectanglesThreeTwo[tilemapVariant];
            else
                return;

            Rectangle dest = new Rectangle(dX, dY, tileSize / 2, tileSize / 2);
            Rectangle quarterSource = new Rectangle(0, 0, quarterSize, quarterSize);
            RenderTarget2D target;
            int frames = 1;
            if (animatedOff != Point.Zero)
            {
                frames = 3;
                target = new RenderTarget2D(Graphics.Device, tileSize * 3, tileSize);
            }
            else
                target = new RenderTarget2D(Graphics.Device, tileSize, tileSize);

            Graphics.Device.SetRenderTarget(target);
            Graphics.Device.Clear(RGSS_XNA.Color.Transparent);
            Graphics.SpriteBatch.Begin();
            for (int anim = 0; anim < frames; anim++)
            {
                for (int q = 0; q < 4; q++)
                {
                    // Each frame reads the source shifted by animatedOff times the frame number.
                    // With an offset of (0,32), frame 2 reads 64 pixels lower in the sheet but is
                    // written 64 pixels to the right in the target, which is why the tile's offset
                    // is rewritten as (32,0) below.
                    quarterSource.X = source.X + animatedOff.X * anim + ((quarters[q] - 1) % 4) * quarterSize;
                    quarterSource.Y = source.Y + animatedOff.Y * anim + ((quarters[q] - 1) / 4) * quarterSize;
                    // Pieces 0 and 1 fill the top half and pieces 2 and 3 the bottom; each frame
                    // sits 32 pixels right of the previous one.
                    dest.X = (q % 2) * dest.Width + 32 * anim;
                    dest.Y = (q / 2) * dest.Height;
                    Graphics.SpriteBatch.Draw(tile, dest, quarterSource, RGSS_XNA.Color.White, 0, Vector2.Zero, SpriteEffects.None, layer / 500f);
                }
            }
            Graphics.SpriteBatch.End();
            Graphics.Device.SetRenderTarget(null);
            source = new Rectangle(0, 0, 32, 32);
            tiles[i, j, k] = new Tile(target, dX, dY, layer, source, animatedOff == Point.Zero ? Point.Zero : new Point(32, 0), drawShadow, true, fake_viewport);
            // Later cells with the same map value copy this tile instead of rendering again.
            autoTileDic[mapValue] = tiles[i, j, k];
        }

        /// <summary>
        /// Does the same job as drawAutotile, using table layouts from rectanglesTable. Four-piece
        /// variants give a 32x32 tile. Six-piece variants give a 32x48 target with a third row of
        /// pieces and a 32x48 source, so the tile reaches below its cell. No animation frames are
        /// drawn; animatedOff is passed on to the tile as given.
        /// </summary>
        public void drawAutotileTable(Texture2D tile, int dX, int dY, int layer, Rectangle source, int tilemapVariant, Point animatedOff, int drawShadow, int[] indexes, int mapValue)
        {
            int i = indexes[0];
            int j = indexes[1];
            int k = indexes[2];
            int quarterSize = 16;
            short[] quarters = rectanglesTable[tilemapVariant];
            Rectangle dest = new Rectangle(dX, dY, tileSize / 2, tileSize / 2);
            if (quarters.Length == 4)
            {
                Rectangle quarterSource = new Rectangle(0, 0, quarterSize, quarterSize);
                RenderTarget2D target = new RenderTarget2D(Graphics.Device, tileSize, tileSize);
                Graphics.Device.SetRenderTarget(target);
                Graphics.Device.Clear(RGSS_XNA.Color.Transparent);
                Graphics.SpriteBatch.Begin();
                for (int q = 0; q < 4; q++)
                {
                    quarterSource.X = source.X + ((quarters[q] - 1) % 4) * quarterSize;
                    quarterSource.Y = source.Y + ((quarters[q] - 1) / 4) * quarterSize;
                    dest.X = (q % 2) * dest.Width;
                    dest.Y = (q / 2) * dest.Height;
                    Graphics.SpriteBatch.Draw(tile, dest, quarterSource, RGSS_XNA.Color.White, 0, Vector2.Zero, SpriteEffects.None, layer / 500f);
                }
                Graphics.SpriteBatch.End();
                Graphics.Device.SetRenderTarget(null);
                source = new Rectangle(0, 0, 32, 32);
                tiles[i, j, k] = new Tile(target, dX, dY, layer, source, animatedOff, drawShadow, true, fake_viewport);
            }
            else
            {
                Rectangle quarterSource = new Rectangle(0, 0, quarterSize, quarterSize);
                RenderTarget2D target = new RenderTarget2D(Graphics.Device, tileSize, 3 * tileSize / 2);
                Graphics.Device.SetRenderTarget(target);
                Graphics.Device.Clear(RGSS_XNA.Color.Transparent);
                // Immediate mode draws the pieces in order, so later pieces lie over earlier ones
                // where rows overlap.
                Graphics.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                for (int q = 0; q < 6; q++)
                {
                    quarterSource.X = source.X + ((quarters[q] - 1) % 4) * quarterSize;
                    quarterSource.Y = source.Y + ((quarters[q] - 1) / 4) * quarterSize;
                    dest.X = (q % 2) * dest.Width;
                    // Rows land at Y 0, 16 and 24, so the third row overlaps the second by 8
                    // pixels.
                    switch (q / 2)
                    {
                        case 0:
                            dest.Y = 0;
                            break;
                        case 1:
                            dest.Y = dest.Height;
                            break;
                        case 2:
                            dest.Y = 3 * dest.Height / 2;
                            break;
                    }
                    Graphics.SpriteBatch.Draw(tile, dest, quarterSource, RGSS_XNA.Color.White, 0, Vector2.Zero, SpriteEffects.None, layer / 500f + q / 6000f);
                }
                Graphics.SpriteBatch.End();
                Graphics.Device.SetRenderTarget(null);
                source = new Rectangle(0, 0, 32, 48);
                tiles[i, j, k] = new Tile(target, dX, dY, layer, source, animatedOff, drawShadow, true, fake_viewport);
            }
            autoTileDic[mapValue] = tiles[i, j, k];
        }

        /// <summary>
        /// Clears only when blocks exist, so it does nothing before the first update. After a
        /// clear, the next update rebuilds from the current map_data, passages and bitmaps.
        /// </summary>
        public void refresh()
        {
            if (MaxiTiles != null)
                clear();
        }

        /// <summary>
        /// Sprite with a fixed map position (ax, ay) from which its screen position is recomputed
        /// on each update, plus a frame step and a shadow mask.
        /// </summary>
        public class Tile : Sprite
        {
            /// <summary>
            /// Set exactly when animation_off is not zero.
            /// </summary>
            public bool animated;
            /// <summary>
            /// Distance in pixels between frames in the texture; only X is used when picking a
            /// frame.
            /// </summary>
            public Point animation_off;
            /// <summary>
            /// Shadow mask read from layer 3 of the map; CreateMaxiTile draws a shadow when the
            /// mask is between 1 and 16.
            /// </summary>
            public int shadow;
            /// <summary>
            /// Passed on to Sprite.dispose. In this class, the constructor without this argument is
            /// used for cells drawn straight from the shared sheets, and rendered textures pass
            /// true.
            /// </summary>
            public bool disposable;
            /// <summary>
            /// Map pixel position; x and y are derived from it on each update.
            /// </summary>
            public int ax;
            public int ay;

            /// <summary>
            /// Sets disposable to false and marks the tile animated when the frame offset is not
            /// zero.
            /// </summary>
            public Tile(Texture2D texture2D, int ax, int ay, int z, Rectangle source, Point animation_off, int shadow, Viewport viewport)
                : base(viewport)
            {
                if (texture2D != null)
                    bitmap = new Bitmap(texture2D);
                this.ax = ax;
                this.ay = ay;
                x = ax;
                y = ay;
                this.z = z;
                src_rect.set(source);
                this.animation_off = animation_off;
                animated = animation_off != Point.Zero;
                this.shadow = shadow;
                disposable = false;
            }

            /// <summary>
            /// Same as the constructor above, but disposable comes from the caller.
            /// </summary>
            public Tile(Texture2D texture2D, int ax, int ay, int z, Rectangle source, Point animation_off, int shadow, bool disposable, Viewport viewport)
                : base(viewport)
            {
                if (texture2D != null)
                    bitmap = new Bitmap(texture2D);
                this.ax = ax;
                this.ay = ay;
                x = ax;
                y = ay;
                this.z = z;
                src_rect.set(source);
                this.animation_off = animation_off;
                animated = animation_off != Point.Zero;
                this.shadow = shadow;
                this.disposable = disposable;
            }

            /// <summary>
            /// No viewport and no bitmap; it stands for an empty block.
            /// </summary>
            public Tile()
                : base((Viewport)null)
            {
            }

            /// <summary>
            /// Forwards the disposable flag to Sprite.dispose.
            /// </summary>
            public void dispose(Bitmap[] forbiddenTextures)
            {
                base.dispose(disposable);
            }

            /// <summary>
            /// Places the sprite at its map position minus the camera, without wrapping, and
            /// selects a frame. With a 128-pixel step, pattern 2 gives source X 256.
            /// </summary>
            public void update_noloop(int ox, int oy, int pattern)
            {
                x = ax - ox;
                y = ay - oy;
                if (animated)
                    src_rect.x = animation_off.X * pattern;
            }

            /// <summary>
            /// Like update_noloop, but a sprite lying entirely left of the screen (x below minus
            /// its source width) is moved right by the map width.
            /// </summary>
            public void update_loop_x(int ox, int oy, int mapw, int pattern)
            {
                x = ax - ox;
                if (x < -src_rect.width)
                    x += mapw;
                y = ay - oy;
                if (animated)
                    src_rect.x = animation_off.X * pattern;
            }

            /// <summary>
            /// Like update_noloop, but wraps vertically by the map height.
            /// </summary>
            public void update_loop_y(int ox, int oy, int maph, int pattern)
            {
                x = ax - ox;
                y = ay - oy;
                if (y < -src_rect.height)
                    y += maph;
                if (animated)
                    src_rect.x = animation_off.X * pattern;
            }

            /// <summary>
            /// Wraps both axes; update_tile_grid uses it for every block. Example: a block at ax 0
            /// that is 128 wide, on a 1600-pixel map with ox 1500, gets x = -1500, which is below
            /// -128, so x becomes 100 and the block shows again to the right of the map's end.
            /// </summary>
            public void update_loop_xy(int ox, int oy, int mapw, int maph, int pattern)
            {
                x = ax - ox;
                if (x < -src_rect.width)
                    x += mapw;
                y = ay - oy;
                if (y < -src_rect.height)
                    y += maph;
                if (animated)
                    src_rect.x = animation_off.X * pattern;
            }
        }
    }
}
