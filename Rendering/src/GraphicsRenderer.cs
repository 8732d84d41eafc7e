/*
 * Draws the latest frame bitmap into a control during its paint, either scaled straight into the
 * render rectangle or through a bitmap that a PrePaintTransform handler produces for the visible
 * part only. Frames come in through Update, either as a Bitmap or as raw pixel memory wrapped in a
 * Bitmap, and a non-zero turn makes a turned copy. After drawing, Paint fills the rest of the
 * client area with the control's back colour. Init has to be given the control first; until then
 * Paint only fills the render rectangle dark blue. The handler's output bitmap is kept and offered
 * back through AllocOutputBitmap while its size matches.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LineProfiler.Rendering
{
    class GraphicsRenderer
    {
        Control _window;
        /// <summary>
        /// The frame that gets painted: the caller's bitmap, the raw-memory wrapper, or a turned
        /// copy of one of them.
        /// </summary>
        Bitmap _data;
        bool _disposed;
        /// <summary>
        /// The last bitmap a handler returned. It is disposed when a different one replaces it, or
        /// on Dispose.
        /// </summary>
        Bitmap _output;
        /// <summary>
        /// Bitmap built over the pixel memory passed to the pointer overload of Update.
        /// </summary>
        Bitmap _wrapper;

        public EventHandler<PrePaintTransformEventArgs> PrePaintTransform { get; set; }

        public void Init(Control window)
        {
            _window = window;
        }

        public void NotifyResize(Size size)
        {
        }

        /// <summary>
        /// A same-sized request gets the previous output back, so a handler can reuse it. Otherwise
        /// the handler gets a fresh 32-bit bitmap, and DoPrepaintTransform stores that bitmap in
        /// place of the old one once the handler returns it.
        /// </summary>
        internal Bitmap AllocOutputBitmap(Size size)
        {
            if (_output != null && _output.Size == size)
            {
                return _output;
            }
            else
            {
                return new Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            }
        }

        public void Paint(PaintEventArgs pe, RectangleF renderRect)
        {
            if (_window == null)
            {
                pe.Graphics.FillRectangle(Brushes.DarkBlue, renderRect);
                return;
            }

            var rc = _window.ClientRectangle;
            // Starts as the whole client area. The drawn frame is cut out below, so only the
            // uncovered border receives the background fill.
            var reg = new Region(rc);

            if (_data != null)
            {
                // Nearest-neighbour keeps zoomed pixels as sharp squares instead of blending them.
                pe.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                if (this.PrePaintTransform != null)
                {
                    DoPrepaintTransform(renderRect, rc, pe);
                }
                else
                {
                    pe.Graphics.DrawImage(_data, renderRect);
                }

                reg.Exclude(renderRect);
            }
            using (var brush = new SolidBrush(_window.BackColor))
                pe.Graphics.FillRegion(brush, reg);
            reg.Dispose();
        }

        /// <summary>
        /// Works out which part of the frame is visible, in frame pixels, and hands it to the
        /// handler. With factor 2, a render rectangle starting at X -100 and a client width of 400
        /// give a view left of 50 and a view width of 200. On an axis where the render rectangle is
        /// not larger than the client, the full frame extent is used.
        /// </summary>
        private void DoPrepaintTransform(RectangleF renderRect, Rectangle clientRect, PaintEventArgs pe)
        {
            var factor = renderRect.Width / _data.Width;
            int left = renderRect.Left < 0 ? (int)(-renderRect.Left / factor) : 0;
            int top = renderRect.Top < 0 ? (int)(-renderRect.Top / factor) : 0;
            int width = renderRect.Width > clientRect.Width ? (int)(clientRect.Width / factor) : _data.Width;
            int height = renderRect.Height > clientRect.Height ? (int)(clientRect.Height / factor) : _data.Height;
            var viewRect = new Rectangle(left, top, width, height);
            var e = new PrePaintTransformEventArgs(this, _data, viewRect, factor);
            this.PrePaintTransform(this, e);
            if (e.OutputBitmap != null)
            {
                // A handler that returns the bitmap it got from AllocOutputBitmap hands back the
                // same object, so that object must not be disposed here.
                if (!object.ReferenceEquals(_output, e.OutputBitmap))
                {
                    if (_output != null)
                    {
                        _output.Dispose();
                    }
                    _output = e.OutputBitmap;
                }

                // Where the render rectangle starts inside the client area, the output goes at its
                // position and size. Otherwise it starts at the client edge with the client size.
                // Both are then clipped to the client size, and the output bitmap is stretched to
                // fill the result.
                var left2 = renderRect.Left > 0 ? (int)renderRect.Left : 0;
                var top2 = renderRect.Top > 0 ? (int)renderRect.Top: 0;
                var width2 = renderRect.Left > 0 ? ((int)renderRect.Width) : clientRect.Width;
                var height2 = renderRect.Top > 0 ? ((int)renderRect.Height) : clientRect.Height;

                if (width2 > clientRect.Width) width2 = clientRect.Width;
                if (height2 > clientRect.Height) height2 = clientRect.Height;
                var renderRect2 = new Rectangle(left2, top2, width2, height2);
                pe.Graphics.DrawImage(e.OutputBitmap, renderRect2);
            }
            else
            {
                // Without an output bitmap the full frame is drawn, as if no handler were set.
                pe.Graphics.DrawImage(_data, renderRect);
            }
        }

        /// <summary>
        /// A turned frame is drawn from a turned copy, so the caller's bitmap stays as it is.
        /// </summary>
        public void Update(Bitmap image, RotateFlipType rotation)
        {
            // Null clears the frame, so the next Paint fills the whole client area with the back
            // colour.
            _data = image;
            if (image != null && rotation != RotateFlipType.RotateNoneFlipNone)
            {
                _data = (Bitmap)image.Clone();
                _data.RotateFlip(rotation);
            }
        }

        public void Update(IntPtr ptr, Size size, int stride, RotateFlipType rotation)
        {
            // This Bitmap reads straight from the memory at ptr. That memory has to stay valid
            // while this frame can still be painted. The previous frame's Bitmap is released.
            Bitmap previous = _wrapper;
            // Update runs before the old wrapper is disposed, so _data never refers to a disposed
            // bitmap.
            _wrapper = new Bitmap(size.Width, size.Height, stride, System.Drawing.Imaging.PixelFormat.Format32bppRgb, ptr);
            Update(_wrapper, rotation);
            if (previous != null)
            {
                previous.Dispose();
            }
        }

        /// <summary>
        /// Turns the frame that is shown now. Later frames get the whole turn through Update.
        /// </summary>
        public void Rotate(RotateFlipType turn)
        {
            // The turn passed here is never RotateNoneFlipNone, so Update always clones and the
            // turns add up on the copy: two left turns leave a half-turned copy.
            Update(_data, turn);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~GraphicsRenderer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only the output bitmap is released, and only on an explicit Dispose. The finalizer path
        /// skips it because other managed objects may already be finalized.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this._disposed && disposing && _output != null)
            {
                _output.Dispose();
            }
            this._disposed = true;
        }
        #endregion
    }
}
