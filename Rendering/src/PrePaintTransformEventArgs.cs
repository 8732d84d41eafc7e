/*
 * Carries one paint's transform request from the renderer to a handler: the full frame, its
 * visible part in frame pixels and the zoom factor.
 */
using System;
using System.Drawing;

namespace LineProfiler.Rendering
{
    public class PrePaintTransformEventArgs : EventArgs
    {
        GraphicsRenderer _renderer;

        public Bitmap OriginalBitmap { get; private set; }
        public Rectangle ViewRect { get; private set; }
        public float ZoomFactor { get; private set; }

        /// <summary>
        /// Left null, the renderer draws the original frame instead.
        /// </summary>
        public Bitmap OutputBitmap { get; set; }

        internal PrePaintTransformEventArgs(GraphicsRenderer renderer, Bitmap original, Rectangle viewRect, float zoomFactor)
        {
            _renderer = renderer;
            this.OriginalBitmap = original;
            this.ViewRect = viewRect;
            this.ZoomFactor = zoomFactor;
        }

        public Bitmap AllocOutputBitmap(Size size)
        {
            return _renderer.AllocOutputBitmap(size);
        }
    }
}
