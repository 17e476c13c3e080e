/*
 * Describes a drawable layer that holds a bitmap, a draw order z and a source rectangle whose
 * origin, ox and oy, scrolls the image. Assigning viewport keeps the plane's membership in the
 * owning Viewport's collection in step, and the plane reports itself visible only while its bitmap
 * has a texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Color = Microsoft.Xna.Framework.Color;
using System.Collections.Generic;

namespace RGSS_XNA
{
    public class Plane
    {
        private bool _disposed;
        public Bitmap bitmap;
        private Viewport _viewport;
        public int z;
        public Rect src_rect;
        
        public Plane(Viewport viewport)
        {
            // Goes through the viewport setter, so the new plane is added to that viewport's
            // collection.
            this.viewport = viewport;
            this.src_rect = new Rect(0, 0, Graphics.width, Graphics.height);
        }
        public void dispose()
        {
            // Only sets the flag; the plane stays in its viewport's collection.
            _disposed = true;
        }
        public bool disposed
        {
            get { return _disposed; }
        }
        public Viewport viewport 
        {
            get { return this._viewport; } 
            // Removes the plane from its previous viewport before it joins the new one; a null on
            // either side skips that step, so setting null detaches the plane.
            set
            {
                if (this._viewport != null)
                    this._viewport.Remove(this);
                this._viewport = value;
                if (this._viewport != null)
                    this._viewport.Add(this);
            } 
        }
        public int ox
        {
            get { return src_rect.x; }
            set { src_rect.x = value; }
        }
        public int oy
        {
            get { return src_rect.y; }
            set { src_rect.y = value; }
        }
        public bool visible
        {
            get { return bitmap != null && bitmap.has_texture; }
        }
        
        internal void prepare()
        {
        }
    }
}
