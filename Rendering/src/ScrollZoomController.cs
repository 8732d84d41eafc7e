/*
 * Keeps the view state for a frame that can be zoomed and panned: the frame point shown at the
 * client centre, a scale capped at 22, the frame size and its turn. Each change runs
 * FixDisplayParams, which shifts the centre so the frame covers the control where it can and is
 * centred where it is smaller. Move, Zoom, ZoomTo and the Scale setter also invalidate the
 * control. The conversion methods use the same centre and scale that CalcRenderRect uses for
 * drawing.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace LineProfiler.Rendering
{
    class ScrollZoomController
    {
        bool hasInitialData = false;
        Control _window;
        Size _dataSize = Size.Empty;
        /// <summary>
        /// Frame coordinate shown at the client centre. The first UpdateSize sets it to the frame's
        /// middle.
        /// </summary>
        public PointF _center = PointF.Empty;
        float _scale = 1;
        bool _imageAlwaysFillsControl = false;

        /// <summary>
        /// The turn of the shown frame, in clockwise quarter turns.
        /// </summary>
        public RotateFlipType Rotation { get; private set; }

        public ScrollZoomController(Control window)
        {
            _window = window;
        }

        public void Move(Point offset)
        {
            // A drag of 100 client pixels at scale 2 moves the centre 50 frame pixels. Positive
            // offsets move the view right and down over the frame.
            _center += (offset.ToPointF().Divide(_scale)).ToSizeF();
            FixDisplayParams();
            _window.Invalidate();
        }

        public void Zoom(Point pos, float scale_factor)
        {
            // The point under the cursor becomes the new centre, so the view recentres on it
            // instead of keeping it under the cursor.
            _center = DataPointFromWindowPoint(pos.ToPointF());
            _scale = Math.Min(_scale * scale_factor, 22);
            FixDisplayParams();
            _window.Invalidate();
        }

        public float Scale
        {
            get { return _scale; }
            set
            {
                _scale = Math.Min(value, 22);
                FixDisplayParams();
                _window.Invalidate();
            }
        }

        public void ZoomTo(Point pos, float factor)
        {
            _center = DataPointFromWindowPoint(pos.ToPointF());
            _scale = Math.Min(factor, 22);
            FixDisplayParams();
            _window.Invalidate();
        }

        public void UpdateSize(Size size)
        {
            // A frame turned by a quarter shows with its sides swapped.
            if (((int)Rotation & 1) != 0)
                size = size.Swap();
            // Only the first frame sets the centre, so later frames of another size keep the
            // current view.
            if (!hasInitialData)
            {
                _center = new Point(size.Width / 2, size.Height / 2);
                hasInitialData = true;
            }
            _dataSize = size;
            FixDisplayParams();
        }

        public float ZoomFactor
        {
            get { return _scale; }
        }

        public PointF DataPointFromWindowPoint(PointF windowPoint)
        {
            // Client 400×300 has its centre at (200,150). With centre (320,240) and scale 2,
            // client point (300,150) maps to (320+50, 240), which is (370,240).
            Point clientCenter = _window.ClientRectangle.CenterPoint();
            var pointRelativeToCenter = windowPoint - clientCenter.ToPointF().ToSizeF();
            return this._center + pointRelativeToCenter.Divide(_scale).ToSizeF();
        }

        public PointF WindowPointFromDataPoint(PointF dataPoint)
        {
            Point clientCenter = _window.ClientRectangle.CenterPoint();
            // The inverse of DataPointFromWindowPoint: (370,240) maps back to (300,150) with the
            // same values.
            return (dataPoint - this._center.ToSizeF()).Multiply(_scale) + clientCenter.ToPointF().ToSizeF();
        }

        /// <summary>
        /// The frame's top-left lands at half the control size minus the scaled centre. A control
        /// 400 wide with centre X 320 and scale 2 gives left -440 and width twice the frame width.
        /// </summary>
        public RectangleF CalcRenderRect()
        {
            return new RectangleF(
                _window.Width / 2 - _center.X * _scale,
                _window.Height / 2 - _center.Y * _scale,
                _dataSize.Width * _scale,
                _dataSize.Height * _scale);
        }

        public void NotifyResize(Size size)
        {
            FixDisplayParams();
        }

        /// <summary>
        /// The order matters. First the right and bottom edges are pulled to the client edges, then
        /// the left and top, so the left/top rule wins when the two conflict. Last, on an axis
        /// where the frame is narrower than the control, the centre goes to the frame's middle,
        /// which draws the frame in the control's middle.
        /// </summary>
        private void FixDisplayParams()
        {
            var clientRect = _window.ClientRectangle;

            var renderRect = CalcRenderRect();

            // maintain aspect ratio when zooming-out really far
            if (_imageAlwaysFillsControl)
            {
                var clientAspect = clientRect.Width / (float)clientRect.Height;
                var renderRectAspect = renderRect.Width / renderRect.Height;
                if (clientAspect > renderRectAspect)
                {
                    if (renderRect.Height < clientRect.Height)
                    {
                        _scale *= clientRect.Height / renderRect.Height;
                    }
                }
                else if (renderRectAspect > clientAspect)
                {
                    if (renderRect.Width < clientRect.Width)
                    {
                        _scale *= clientRect.Width / renderRect.Width;
                    }
                }
                renderRect = CalcRenderRect();
            }

            // make sure we're always completely filling the window with the image if possible
            if (renderRect.Right < clientRect.Right)
            {
                // Control 400 wide, frame right edge at 350, scale 2: the centre moves left by 25
                // frame pixels, which shifts the frame right by 50 client pixels.
                _center.X -= (clientRect.Right - renderRect.Right) / _scale;
            }
            if (renderRect.Bottom < clientRect.Bottom)
            {
                _center.Y -= (clientRect.Bottom - renderRect.Bottom) / _scale;
            }
            renderRect = CalcRenderRect();
            if (renderRect.Left > 0)
            {
                _center.X += renderRect.Left / _scale;
            }
            if (renderRect.Top > 0)
            {
                _center.Y += renderRect.Top / _scale;
            }

            // keep render rectangle centered if it's smaller than the window
            renderRect = CalcRenderRect();
            if (renderRect.Width < clientRect.Width)
            {
                _center.X = renderRect.Width / 2 / _scale;
            }
            if (renderRect.Height < clientRect.Height)
            {
                _center.Y = renderRect.Height / 2 / _scale;
            }
        }

        /// <summary>
        /// A left turn maps frame point (x,y) to (y, width−x), so the centre keeps showing the same
        /// detail. RotateRight below uses (height−y, x).
        /// </summary>
        public void RotateLeft()
        {
            _center = new PointF(_center.Y, _dataSize.Width - _center.X);
            _dataSize = _dataSize.Swap();
            // RotateFlipType values 0 to 3 are the four unflipped clockwise quarter turns, so
            // adding 3 modulo 4 steps back one quarter: Rotate90FlipNone becomes
            // RotateNoneFlipNone.
            Rotation = (RotateFlipType)(((int)Rotation + 3) % 4);
            FixDisplayParams();
        }
        public void RotateRight()
        {
            _center = new PointF(_dataSize.Height - _center.Y, _center.X);
            _dataSize = _dataSize.Swap();
            Rotation = (RotateFlipType)(((int)Rotation + 1) % 4);
            FixDisplayParams();
        }
    }
}
