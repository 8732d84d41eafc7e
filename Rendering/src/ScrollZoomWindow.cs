/*
 * A Windows Forms control that shows a stream of frames and supports panning and zooming by mouse
 * and keyboard, plus quarter turns. It owns a ScrollZoomController for the view state and a
 * GraphicsRenderer for drawing. Incoming frames go to both, input handlers change the controller,
 * and each paint raises OverlayUpdate and then gives the controller's render rectangle to the
 * renderer. Wheel input is taken from the nearest ancestor Form, or else the topmost ancestor, and
 * is hooked again when the parent chain changes. Two counters track frame arrivals over five
 * seconds and paints over half a second.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LineProfiler.Rendering
{
    public partial class ScrollZoomWindow : Control
    {
        Control _oldParent;
        ScrollZoomController _controller;
        GraphicsRenderer _renderer;
        /// <summary>
        /// Inset in pixels from each client edge that defines the scroll rectangle. Side
        /// auto-scrolling uses it, and so does the cursor clamp when the right button is released.
        /// </summary>
        private int _AutoScrollMarginX = 96;
        private int _AutoScrollMarginY = 96;
        private Rectangle _scrollRect;
        /// <summary>
        /// Last mouse position during a right-button drag; null when no drag is running.
        /// </summary>
        private Point? _dragOrigin;
        FPSCounter _inputFPS = new FPSCounter()
        {
            MeasurementPeriod = TimeSpan.FromSeconds(5)
        };
        FPSCounter _displayFPS = new FPSCounter()
        {
            MeasurementPeriod = TimeSpan.FromMilliseconds(500)
        };

        /// <summary>
        /// Wheel zoom replaces wheel scrolling. When zoom is off, the next flag makes the wheel
        /// scroll sideways. Side auto-scrolling pans while the cursor is outside the scroll
        /// rectangle and the right button is up.
        /// </summary>
        public bool EnableMouseWheelZoom { get; set; }
        public bool EnableMouseWheelScrollLeftRight { get; set; }
        public bool EnableSideAutoScrolling { get; set; }

        /// <summary>
        /// Both rates are computed on each read from the stored frame times.
        /// </summary>
        public double InputFPS { get { return _inputFPS.CalcFPS(); } }
        public double DisplayFPS { get { return _displayFPS.CalcFPS(); } }

        public EventHandler<PrePaintTransformEventArgs> PrePaintTransform
        {
            get 
            {
                return _renderer == null ? null : _renderer.PrePaintTransform; 
            }
            set 
            {
                if (_renderer == null)
                {
                    throw new InvalidOperationException("Only the Graphics Renderer supports PrePaintTransform");
                }
                _renderer.PrePaintTransform = value; 
            }
        }

        public event EventHandler<OverlayUpdateEventArgs> OverlayUpdate;
        protected virtual void OnOverlayUpdate(OverlayUpdateEventArgs e)
        {
            if (OverlayUpdate != null)
            {
                OverlayUpdate(this, e);
            }
        }
        /// <summary>
        /// Graphics is the paint's own Graphics. The event is raised before the renderer draws the
        /// frame and fills the rest of the client area.
        /// </summary>
        public class OverlayUpdateEventArgs : EventArgs
        {
            public Graphics Graphics { get; internal set; }
        }

        

        public ScrollZoomWindow()
        {
            InitializeComponent();
            // Opaque skips background erasing because the renderer paints the whole client area.
            // Selectable together with TabStop lets the control take focus for keyboard use.
            SetStyle(
                ControlStyles.Opaque
                | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.Selectable
                , true);
            this.TabStop = true;
            _controller = new ScrollZoomController(this);
            _renderer =  new GraphicsRenderer();
            _renderer.Init(this);

            // The control subscribes to its own events. The overrides below call their base
            // methods, which raise these events.
            this.MouseDoubleClick += control_MouseDoubleClick;
            this.MouseDown += control_MouseDown;
            this.MouseMove += control_MouseMove;
            this.MouseUp += control_MouseUp;
            this.ParentChanged += control_ParentChanged;
            this.Paint += control_Paint;
            this.Resize += control_Resize;
        }

        private void control_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-click centres the clicked point at scale 1.
            _controller.ZoomTo(e.Location, 1);
        }


        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Any click takes focus, so keyboard movement applies to this control.
            this.Focus();
            base.OnMouseDown(e);
        }

        protected override void OnEnter(EventArgs e)
        {
            Invalidate();
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            Invalidate();
            base.OnLeave(e);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        #region forwarding

        /// <summary>
        /// The arrival is counted first. The size goes to the controller before the renderer gets
        /// the frame, so the next paint uses a matching render rectangle. The bitmap is kept by
        /// reference and is copied only while the view is turned.
        /// </summary>
        public void UpdateImage(Bitmap img)
        {
            _inputFPS.NotifyFrame();
            _controller.UpdateSize(img.Size);
            _renderer.Update(img, _controller.Rotation);
            Invalidate();
        }


        /// <summary>
        /// Same order as the Bitmap overload, except that the renderer wraps the pointer instead of
        /// taking a Bitmap.
        /// </summary>
        public void UpdateImage(IntPtr ptr, Size size, int stride)
        {
            _inputFPS.NotifyFrame();
            _controller.UpdateSize(size);
            _renderer.Update(ptr, size, stride, _controller.Rotation);
            Invalidate();
        }

        #endregion

        public void RotateLeft()
        {
            // The controller turns its centre and size and records the total turn. The renderer
            // turns only the frame now on screen, because the next UpdateImage turns new frames by
            // the controller's total.
            _controller.RotateLeft();
            _renderer.Rotate(RotateFlipType.Rotate270FlipNone);
            Invalidate();
        }

        public void RotateRight()
        {
            _controller.RotateRight();
            _renderer.Rotate(RotateFlipType.Rotate90FlipNone);
            Invalidate();
        }

        public void ZoomIn()
        {
            // Zooming about the client centre keeps the current centre, since that point maps to
            // itself.
            _controller.Zoom(ClientRectangle.CenterPoint(), 1.2f);
        }

        public void ZoomOut()
        {
            _controller.Zoom(ClientRectangle.CenterPoint(), 1 / 1.2f);
        }

        /// <summary>
        /// Unhooks the previous ancestor first so wheel events are not handled twice. ParentChanged
        /// is also hooked on the found ancestor, so re-parenting higher up runs this search again.
        /// </summary>
        private void control_ParentChanged(object sender, EventArgs e)
        {
            if (_oldParent != null)
            {
                _oldParent.MouseWheel -= parent_MouseWheel;
                _oldParent.ParentChanged -= control_ParentChanged;
            }

            Control parent = Parent;
            while (!(parent is Form) && parent != null && parent.Parent != null)
            {
                parent = parent.Parent;
            }

            if (parent != null)
            {
                parent.MouseWheel += parent_MouseWheel;
                parent.ParentChanged += control_ParentChanged;
            }

            _oldParent = parent;
        }

        private void control_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the right button starts a pan.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
                _dragOrigin = e.Location;
        }

        private void control_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                if (_dragOrigin != null)
                {
                    // Moving the mouse from (100,50) to (110,50) gives offset (-10,0), which moves
                    // the centre left so the frame follows the mouse.
                    var diff = _dragOrigin.Value - e.Location.ToSize();
                    _controller.Move(diff);
                }
                _dragOrigin = e.Location;
            }
            else if (EnableSideAutoScrolling)
            {
                // Each axis gets a signed distance outside the scroll rectangle: negative before
                // it, positive past it, zero inside. With the rectangle spanning X 96 to 304, X 80
                // gives -16 and X 320 gives 16.
                int xDistToEdge = Math.Min(e.Location.X - _scrollRect.Left, 0);
                int xDistFromEdge = Math.Max(e.Location.X - _scrollRect.Right, 0);
                int yDistToEdge = Math.Min(e.Location.Y - _scrollRect.Top, 0);
                int yDistFromEdge = Math.Max(e.Location.Y - _scrollRect.Bottom, 0);
                int xMove = xDistToEdge != 0 ? xDistToEdge : xDistFromEdge;
                int yMove = yDistToEdge != 0 ? yDistToEdge : yDistFromEdge;
                if (xMove != 0)
                {
                    var moveWindowOffset = new Point(xMove, 0);
                    // The offset is multiplied by the zoom and Move divides it again, so the
                    // centre moves xMove frame pixels and the view scrolls xMove times the zoom in
                    // client pixels.
                    var moveDataOffset = new Point((int)(xMove * _controller.ZoomFactor), 0);
                    Rectangle oldRenderRect = ExtensionMethods.Round(_controller.CalcRenderRect());
                    _controller.Move(moveDataOffset);
                    Rectangle newRenderRect = ExtensionMethods.Round(_controller.CalcRenderRect());
                    // The cursor is pulled back only when the view really moved. At the frame's
                    // edge, where FixDisplayParams undoes the move, the cursor stays where it is.
                    if (oldRenderRect != newRenderRect)
                    {
                        var p = Cursor.Position;
                        p -= moveWindowOffset.ToSize();
                        Cursor.Position = p;
                    }
                }
                if (yMove != 0)
                {
                    var moveWindowOffset = new Point(0, yMove);
                    var moveDataOffset = new Point(0, (int)(yMove * _controller.ZoomFactor));
                    Rectangle oldRenderRect = ExtensionMethods.Round(_controller.CalcRenderRect());
                    _controller.Move(moveDataOffset);
                    Rectangle newRenderRect = ExtensionMethods.Round(_controller.CalcRenderRect());
                    if (oldRenderRect != newRenderRect)
                    {
                        var p = Cursor.Position;
                        p -= moveWindowOffset.ToSize();
                        Cursor.Position = p;
                    }
                }
            }
        }


        private void control_MouseUp(object sender, MouseEventArgs e)
        {
             if (e.Button == System.Windows.Forms.MouseButtons.Right)
             {
                 if (EnableSideAutoScrolling)
                 {
                     // After a right-button drag the cursor is put back inside the scroll
                     // rectangle, one axis at a time.
                     var newPos = PointToClient(Cursor.Position);
                     if (newPos.X < _scrollRect.X)
                     {
                         newPos.X = _scrollRect.X;
                         Cursor.Position = PointToScreen(newPos);
                     }
                     if (newPos.Y < _scrollRect.Y)
                     {
                         newPos.Y = _scrollRect.Y;
                         Cursor.Position = PointToScreen(newPos);
                     }
                     if (newPos.X > _scrollRect.X + _scrollRect.Width)
                     {
                         newPos.X = _scrollRect.X + _scrollRect.Width;
                         Cursor.Position = PointToScreen(newPos);
                     }
                     if (newPos.Y > _scrollRect.Y + _scrollRect.Height)
                     {
                         newPos.Y = _scrollRect.Y + _scrollRect.Height;
                         Cursor.Position = PointToScreen(newPos);
                     }
                 }
                 _dragOrigin = null;
             }
        }

        private void parent_MouseWheel(object sender, MouseEventArgs e)
        {
            if (this.EnableMouseWheelZoom)
            {
                // The event comes in the hooked ancestor's client coordinates, however deep this
                // control sits below it.
                Point localMouse = PointToClient(((Control)sender).PointToScreen(e.Location));

                if (this.ClientRectangle.Contains(localMouse))
                {
                    // The frame point under the cursor is taken before zooming, because Zoom
                    // recentres the view on it. If that point was over the frame, the cursor then
                    // moves to where the point now appears.
                    var zoomFixPoint = this._controller.DataPointFromWindowPoint(localMouse.ToPointF());
                    bool zoomFixPointVisible = false;
                    if (this._controller.CalcRenderRect().Contains(localMouse))
                    {
                        zoomFixPointVisible = true;
                    }
                    if (e.Delta < 0)
                    {
                        _controller.Zoom(localMouse, 1 / 1.2f);
                    }
                    else if (e.Delta > 0)
                    {
                        _controller.Zoom(localMouse, 1.2f);
                    }
                    if (zoomFixPointVisible)
                    {
                        Cursor.Position = this.PointToScreen(_controller.WindowPointFromDataPoint(zoomFixPoint).Round());
                    }
                }
            }
            else
            {                
                // The step is 50 times the zoom, capped at 200 client pixels. At zoom 2 one notch
                // moves the view 100 client pixels, which is 50 frame pixels.
                int shiftAmount = (int)(50 * _controller.ZoomFactor);
                shiftAmount = Math.Min(shiftAmount, 200);
                // A negative delta scrolls down, or right when left-right scrolling is on.
                if (e.Delta < 0)
                {
                    if (this.EnableMouseWheelScrollLeftRight)
                    {
                        _controller.Move(new Point(shiftAmount, 0));
                    }
                    else
                    {
                        _controller.Move(new Point(0, shiftAmount));
                    }
                }
                if (e.Delta > 0)
                {
                    if (this.EnableMouseWheelScrollLeftRight)
                    {
                        _controller.Move(new Point(-shiftAmount, 0));
                    }
                    else
                    {
                        _controller.Move(new Point(0, -shiftAmount));
                    }
                }
            }
        }

        private void control_Paint(object sender, PaintEventArgs pe)
        {
            // Counts every paint for DisplayFPS.
            _displayFPS.NotifyFrame();
            this.OnOverlayUpdate(new OverlayUpdateEventArgs() { Graphics = pe.Graphics });
            _renderer.Paint(pe, _controller.CalcRenderRect());
        }

        private void control_Resize(object sender, EventArgs e)
        {
            // The controller corrects the centre for the new client size before the repaint is
            // queued. The scroll rectangle is rebuilt from the new client area.
            _controller.NotifyResize(ClientRectangle.Size);
            _renderer.NotifyResize(ClientRectangle.Size);
            Invalidate();
            ResizeScrollRect();
        }

        public void ResizeScrollRect()
        {
            _scrollRect = this.ClientRectangle;
            // Negative values shrink each side by the margin: a 400×300 client with margins of 96
            // gives a rectangle at (96,96) sized 208×108.
            _scrollRect.Inflate(-_AutoScrollMarginX, -_AutoScrollMarginY);
        }

        public PointF DataPointFromWindowPoint(PointF wp)
        {
            return _controller.DataPointFromWindowPoint(wp);
        }
        public PointF WindowPointFromDataPoint(PointF dp)
        {
            return _controller.WindowPointFromDataPoint(dp);
        }
        /// <summary>
        /// Both corners are converted, so the rectangle keeps its shape and is scaled by the zoom.
        /// </summary>
        public RectangleF WindowRectFromDataRect(RectangleF rc)
        {
            var p1 = _controller.WindowPointFromDataPoint(rc.Location);
            var p2 = _controller.WindowPointFromDataPoint(rc.Location + rc.Size);
            return new RectangleF(p1, (p2 - p1.ToSizeF()).ToSizeF());
        }

        /// <summary>
        /// Setting the zoom caps it at 22 and keeps the current centre, unlike the wheel, which
        /// recentres on the cursor.
        /// </summary>
        public float Zoom
        {
            get
            {
                return _controller.Scale;
            }
            set
            {
                _controller.Scale = value;
            }
        }

        /// <summary>
        /// The percentage is clamped to 10 to 50 and applied to the primary screen size. The
        /// integer division runs first, so a screen 1920 wide at 10 gives 19 × 10, which is 190
        /// pixels.
        /// </summary>
        public void SetAutoScrollMargins(int percentFromScreenEdge)
        {
            percentFromScreenEdge = Math.Max(percentFromScreenEdge, 10);
            percentFromScreenEdge = Math.Min(percentFromScreenEdge, 50);
            this._AutoScrollMarginX = Screen.PrimaryScreen.Bounds.Width / 100 * percentFromScreenEdge;
            this._AutoScrollMarginY = Screen.PrimaryScreen.Bounds.Height / 100 * percentFromScreenEdge;
            ResizeScrollRect();
        }

        #region keyboard movement
        /// <summary>
        /// Same step rule as the wheel: 50 times the zoom in client pixels, capped at 200, so the
        /// step in frame pixels shrinks once the cap applies.
        /// </summary>
        public void MoveRight()
        {
            int shiftAmount = (int)(50 * _controller.ZoomFactor);
            shiftAmount = Math.Min(shiftAmount, 200);
            _controller.Move(new Point(shiftAmount, 0));
            return;
        }
        public void MoveLeft()
        {
            int shiftAmount = (int)(50 * _controller.ZoomFactor);
            shiftAmount = Math.Min(shiftAmount, 200);
            _controller.Move(new Point(-shiftAmount, 0));
            return;
        }
        public void MoveDown()
        {
            int shiftAmount = (int)(50 * _controller.ZoomFactor);
            shiftAmount = Math.Min(shiftAmount, 200);
            _controller.Move(new Point(0, shiftAmount));
            return;
        }
        public void MoveUp()
        {
            int shiftAmount = (int)(50 * _controller.ZoomFactor);
            shiftAmount = Math.Min(shiftAmount, 200);
            _controller.Move(new Point(0, -shiftAmount));
            return;
        }
        #endregion
    }
}
