/*
 * Extension methods that copy rectangular regions of a texture into new textures on the given
 * graphics device. Each reads the region's pixels with GetData into a Color array and writes them
 * with SetData. Crop takes either edge margins or a rectangle, and MultiCrop gathers n evenly
 * spaced regions into one horizontal strip.
 */
using Microsoft;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace RGSS_XNA
{
    static class Texture_ext
    {
        /// <summary>
        /// The result size is the source minus the margins. A 100x80 source with left 10, right 20,
        /// top 5 and bottom 5 gives a 70x70 texture copied from the rectangle at (10, 5). The
        /// margins must leave a positive width and height.
        /// </summary>
        public static Texture2D Crop(this Texture2D source, GraphicsDevice device, int left, int top, int right, int bottom)
        {
            var result = new Texture2D(device, source.Width - left - right, source.Height - top - bottom);
            var subSection = new Microsoft.Xna.Framework.Color[result.Width * result.Height];
            source.GetData(0, new Rectangle(left, top, result.Width, result.Height), subSection, 0, subSection.Length);
            result.SetData(subSection);
            return result;
        }
        /// <summary>
        /// Copies rect as given, so it must lie inside the source.
        /// </summary>
        public static Texture2D Crop(this Texture2D source, GraphicsDevice device, Rectangle rect)
        {
            var result = new Texture2D(device, rect.Width, rect.Height);
            var subSection = new Microsoft.Xna.Framework.Color[result.Width * result.Height];
            source.GetData(0, rect, subSection, 0, subSection.Length);
            result.SetData(subSection);
            return result;
        }

        /// <summary>
        /// Reads n regions of rect's size, moving right by source.Width / n each time, and lays
        /// them side by side in a strip rect.Width * n wide. With a 96-wide source, n of 3 and rect
        /// (0, 0, 24, 48), it reads at x 0, 32 and 64 and writes at 0, 24 and 48 of a 72-wide
        /// result.
        /// </summary>
        public static Texture2D MultiCrop(this Texture2D source, GraphicsDevice device, Rectangle rect, int n)
        {
            var result = new Texture2D(device, rect.Width * n, rect.Height);
            var dest_rect = rect;
            dest_rect.X = 0;
            dest_rect.Y = 0;
            for (int i = 0; i < n; i++)
            {
                var subSection = new Microsoft.Xna.Framework.Color[rect.Width * rect.Height];
                source.GetData(0, rect, subSection, 0, subSection.Length);
                // Rectangle is a struct, so offsetting rect changes only this method's copy.
                rect.Offset(source.Width / n, 0);
                result.SetData(0, dest_rect , subSection, 0, subSection.Length);
                dest_rect.Offset(dest_rect.Width, 0);
            }
            return result;
        }

    }        
}
