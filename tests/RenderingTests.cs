/*
 * Exercises ScrollZoomWindow in a form placed by hand at screen point (100, 100), and tests
 * ScrollZoomController, FPSCounter and the geometry extension methods on their own. Host gives the
 * form's client area and the view the same size and shows them. Each test therefore works with one
 * view filling its form, and Dispose disposes the form with it. Frames are solid blue with a red 4
 * x 4 top-left corner, so the colour read at a mapped data point shows whether mapping, zoom and
 * rotation agree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;
using LineProfiler.Rendering;
using Xunit;

namespace LineProfiler.Tests
{
    /// <summary>
    /// Jobs 12-16: ScrollZoomWindow in a small form of its own.
    /// </summary>
    public class RenderingTests : IDisposable
    {
        /// <summary>
        /// A manual start position keeps the form at (100, 100), so its client origin differs from
        /// the screen origin.
        /// </summary>
        readonly Form _host = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(100, 100) };
        /// <summary>
        /// The black background lets snapshots tell the area outside the image from the frame.
        /// </summary>
        readonly ScrollZoomWindow _view = new ScrollZoomWindow { Location = Point.Empty, BackColor = Color.Black };

        ScrollZoomWindow Host(int width, int height)
        {
            // The client area and the view get the same size before the view is added, so the view
            // covers the whole form.
            _host.ClientSize = new Size(width, height);
            _view.Size = _host.ClientSize;
            _host.Controls.Add(_view);
            _host.Show();
            Ui.Pump(50);
            return _view;
        }

        public void Dispose()
        {
            _host.Dispose();
        }

        /// <summary>
        /// A blue frame whose top-left 4 x 4 pixels are red.
        /// </summary>
        static Bitmap Frame(int width, int height)
        {
            var frame = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(frame))
            {
                g.Clear(Color.Blue);
                g.FillRectangle(Brushes.Red, 0, 0, 4, 4);
            }
            return frame;
        }

        static Color Shown(ScrollZoomWindow view, float dataX, float dataY)
        {
            // Maps a data point to window coordinates and reads that pixel from a snapshot of the
            // view.
            return Ui.Pixel(Ui.Snap(view), view.WindowPointFromDataPoint(new PointF(dataX, dataY)));
        }

        static void AssertColor(Color expected, Color actual)
        {
            Assert.Equal(expected.ToArgb(), actual.ToArgb());
        }

        [Fact]
        public void UpdateImageShowsBitmapsAndRawFramesAndCountsTheRates()
        {
            ScrollZoomWindow view = Host(200, 100);
            // A 40 x 20 frame is smaller than the 200 x 100 view, so window pixel (2, 2) lies
            // outside it on black.
            view.UpdateImage(Frame(40, 20));
            AssertColor(Color.Red, Shown(view, 1, 1));
            AssertColor(Color.Blue, Shown(view, 30, 10));
            AssertColor(Color.Black, Ui.Snap(view).GetPixel(2, 2));

            // The raw frame adds a lime block at columns 36..39 of the top rows, so the raw path's
            // result differs from the bitmap shown before.
            Bitmap raw = Frame(40, 20);
            using (Graphics g = Graphics.FromImage(raw))
                g.FillRectangle(Brushes.Lime, 36, 0, 4, 4);
            // The bits stay locked until after the assertions, so Scan0 stays valid while the view
            // reads it. The stride is passed along with the pointer and size.
            BitmapData data = raw.LockBits(new Rectangle(0, 0, 40, 20), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            // The 20 ms pause puts a nonzero interval between the two frames for the rate
            // counters.
            Thread.Sleep(20);
            view.UpdateImage(data.Scan0, raw.Size, data.Stride);
            AssertColor(Color.Lime, Shown(view, 38, 1));
            AssertColor(Color.Red, Shown(view, 1, 1));
            raw.UnlockBits(data);

            Assert.True(view.InputFPS > 0);
            Assert.True(view.DisplayFPS > 0);
        }

        [Fact]
        public void ViewCallsMapZoomAndMove()
        {
            ScrollZoomWindow view = Host(200, 100);
            // A 400 x 200 frame in a 200 x 100 view at zoom 1 puts data (200, 100) at the window
            // centre (100, 50). Window equals data minus (100, 50), so data (190, 95) maps to (90,
            // 45).
            view.UpdateImage(Frame(400, 200));

            Assert.Equal(new PointF(200, 100), view.DataPointFromWindowPoint(new PointF(100, 50)));
            Assert.Equal(new PointF(90, 45), view.WindowPointFromDataPoint(new PointF(190, 95)));
            Assert.Equal(new RectangleF(90, 45, 20, 10), view.WindowRectFromDataRect(new RectangleF(190, 95, 20, 10)));

            // ZoomIn multiplies the zoom by 1.2 and keeps the window centre on the same data
            // point; ZoomOut divides back to 1.
            view.ZoomIn();
            Assert.Equal(1.2f, view.Zoom, 3);
            Assert.Equal(new PointF(200, 100), view.DataPointFromWindowPoint(new PointF(100, 50)));
            view.ZoomOut();
            Assert.Equal(1, view.Zoom, 3);

            // The wheel zooms about the cursor, the form being away from the screen's corner.
            view.EnableMouseWheelZoom = true;
            Ui.Mouse(_host, "OnMouseWheel", MouseButtons.None, new PointF(100, 50), 120);
            Assert.Equal(1.2f, view.Zoom, 3);
            view.Zoom = 1;

            Func<PointF> centre = () => view.DataPointFromWindowPoint(new PointF(100, 50));
            // MoveRight and MoveDown each shift the centre by 50 data units here, and MoveLeft
            // then MoveUp bring it back.
            view.MoveRight();
            Assert.Equal(new PointF(250, 100), centre());
            view.MoveDown();
            Assert.Equal(new PointF(250, 150), centre());
            view.MoveLeft();
            view.MoveUp();
            Assert.Equal(new PointF(200, 100), centre());

            // Without wheel zoom, the wheel scrolls down, or right when that is enabled.
            view.EnableMouseWheelZoom = false;
            // A delta of -120 scrolls down 50 units. With left-right scrolling on, +120 moves left
            // 50 instead.
            Ui.Mouse(_host, "OnMouseWheel", MouseButtons.None, new PointF(100, 50), -120);
            Assert.Equal(new PointF(200, 150), centre());
            view.EnableMouseWheelScrollLeftRight = true;
            Ui.Mouse(_host, "OnMouseWheel", MouseButtons.None, new PointF(100, 50), 120);
            Assert.Equal(new PointF(150, 150), centre());
        }

        [Fact]
        public void SideAutoScrollingMovesTheViewFromTheMargins()
        {
            ScrollZoomWindow view = Host(800, 600);
            // A 1600 x 1200 frame in an 800 x 600 view starts centred on data (800, 600).
            view.UpdateImage(Frame(1600, 1200));
            view.EnableSideAutoScrolling = true;
            view.SetAutoScrollMargins(5);
            // The expected margin is a tenth of the primary screen width in whole hundredths: 1920
            // gives 19 * 10 = 190 pixels. Just inside the margin line the view stays put; 20
            // pixels past it, toward the edge, the centre moves 20 left.
            int margin = Screen.PrimaryScreen.Bounds.Width / 100 * 10;
            Func<PointF> centre = () => view.DataPointFromWindowPoint(new PointF(400, 300));

            Ui.Mouse(view, "OnMouseMove", MouseButtons.None, new PointF(margin + 2, 300));
            Assert.Equal(new PointF(800, 600), centre());
            Ui.Mouse(view, "OnMouseMove", MouseButtons.None, new PointF(margin - 20, 300));
            Assert.Equal(new PointF(780, 600), centre());

            // A right-drag let go in a margin puts the cursor back inside them.
            Cursor.Position = view.PointToScreen(new Point(margin - 20, 300));
            Ui.Mouse(view, "OnMouseUp", MouseButtons.Right, new PointF(margin - 20, 300));
            Assert.Equal(new Point(margin, 300), view.PointToClient(Cursor.Position));
        }

        [Fact]
        public void RotateTurnsTheShownFrameAndKeepsTheTurnForNewFrames()
        {
            ScrollZoomWindow view = Host(200, 100);
            // Zoom 2, then a 40 x 20 frame. RotateLeft turns it to 20 x 40, with the red corner at
            // data (1, 38), bottom-left.
            view.Zoom = 2;
            view.UpdateImage(Frame(40, 20));

            view.RotateLeft();
            AssertColor(Color.Red, Shown(view, 1, 38));
            AssertColor(Color.Blue, Shown(view, 1, 1));
            // A new frame is turned the same way, so red stays at (1, 38).
            view.UpdateImage(Frame(40, 20));
            AssertColor(Color.Red, Shown(view, 1, 38));
            // A 20 x 40 data rectangle at zoom 2 covers 40 x 80 window pixels.
            Assert.Equal(new SizeF(40, 80), view.WindowRectFromDataRect(new RectangleF(0, 0, 20, 40)).Size);

            // RotateRight undoes the turn. A second RotateRight turns the upright frame right,
            // putting red at (18, 1), top-right.
            view.RotateRight();
            AssertColor(Color.Red, Shown(view, 1, 1));
            view.RotateRight();
            view.UpdateImage(Frame(40, 20));
            AssertColor(Color.Red, Shown(view, 18, 1));
            AssertColor(Color.Blue, Shown(view, 1, 1));
        }

        [Fact]
        public void PrePaintTransformAndOverlayUpdateDrawTheirOwnPixels()
        {
            ScrollZoomWindow view = Host(200, 100);
            view.Zoom = 2;
            Bitmap frame = Frame(40, 20);
            view.UpdateImage(frame);
            var seen = new List<PrePaintTransformEventArgs>();
            var outputs = new List<Bitmap>();
            // The handler records each call, asks the event args for a 10 x 10 output, fills it
            // yellow and sets it as output. Yellow must then show at both tested data points.
            view.PrePaintTransform = (sender, e) =>
            {
                seen.Add(e);
                Bitmap output = e.AllocOutputBitmap(new Size(10, 10));
                using (Graphics g = Graphics.FromImage(output))
                    g.Clear(Color.Yellow);
                outputs.Add(output);
                e.OutputBitmap = output;
            };
            // The overlay paints a 2 x 2 magenta square at window (5, 5) and clips it out, and the
            // snapshot must show magenta there.
            view.OverlayUpdate += (sender, e) =>
            {
                e.Graphics.FillRectangle(Brushes.Magenta, 5, 5, 2, 2);
                e.Graphics.SetClip(new Rectangle(5, 5, 2, 2), System.Drawing.Drawing2D.CombineMode.Exclude);
            };

            AssertColor(Color.Yellow, Shown(view, 1, 1));
            AssertColor(Color.Yellow, Shown(view, 30, 10));
            AssertColor(Color.Magenta, Ui.Snap(view).GetPixel(5, 5));
            // The first call gets the original frame, the whole 40 x 20 as view rectangle and zoom
            // 2. The first and last outputs must be the same bitmap object.
            Assert.Same(frame, seen[0].OriginalBitmap);
            Assert.Equal(new Rectangle(0, 0, 40, 20), seen[0].ViewRect);
            Assert.Equal(2, seen[0].ZoomFactor);
            Assert.Same(outputs[0], outputs[outputs.Count - 1]);

            // Zoomed in, the handler is told the visible part only.
            view.Zoom = 10;
            Ui.Snap(view);
            // At zoom 10 the 200 x 100 view spans 20 x 10 data pixels centred on (20, 10), so the
            // rectangle starts at (10, 5).
            Assert.Equal(new Rectangle(10, 5, 20, 10), seen[seen.Count - 1].ViewRect);
        }

        [Fact]
        public void ExtensionMethodsConvertAndToggleFullscreen()
        {
            using (var form = new Form())
            {
                // Toggling twice returns to a sizable border, and a maximized window alone does
                // not count as fullscreen.
                form.ToggleFullscreen();
                Assert.True(form.IsFullscreen());
                form.ToggleFullscreen();
                Assert.False(form.IsFullscreen());
                Assert.Equal(FormBorderStyle.Sizable, form.FormBorderStyle);
                form.WindowState = FormWindowState.Maximized;
                Assert.False(form.IsFullscreen());
            }

            var rc = new Rectangle(10, 10, 100, 50);
            // Inflate takes left, top, right and bottom: the origin goes to (10 - 1, 10 - 2) and
            // the size to (100 + 1 + 3, 50 + 2 + 5). Deflate does the reverse.
            Assert.Equal(new Rectangle(9, 8, 104, 57), rc.Inflate(1, 2, 3, 5));
            Assert.Equal(new Rectangle(11, 12, 96, 43), rc.Deflate(1, 2, 3, 5));
            // Normalize turns a negative width and height positive and moves the origin to (10 -
            // 4, 0 - 3).
            Assert.Equal(new RectangleF(6, -3, 4, 3), new RectangleF(10, 0, -4, -3).Normalize());
            // Point (2.5, 3.5) becomes (2, 4), with halves rounding to even. RectangleF rounds
            // each value: 1.6 to 2, 3.4 to 3, 4.4 to 4.
            Assert.Equal(new Point(2, 4), new PointF(2.5f, 3.5f).Round());
            Assert.Equal(new Size(2, 4), new SizeF(2.4f, 3.6f).Round());
            Assert.Equal(new Rectangle(1, 2, 3, 4), new RectangleF(1.2f, 1.6f, 3.4f, 4.4f).Round());
            // CenterPoint uses integer halves: (0 + 5 / 2, 10 + 5 / 2) = (2, 12).
            Assert.Equal(new Point(2, 12), new Rectangle(0, 10, 5, 5).CenterPoint());
            Assert.Equal(new PointF(3, 9), new PointF(1, 3).Multiply(3));
            Assert.Equal(new PointF(0.5f, 1.5f), new PointF(1, 3).Divide(2));
            Assert.Equal(new SizeF(1, 3), new PointF(1, 3).ToSizeF());
            Assert.Equal(new Size(1, 3), new Point(1, 3).ToSize());
            Assert.Equal(new PointF(1, 3), new Point(1, 3).ToPointF());
            Assert.Equal(new Size(3, 1), new Size(1, 3).Swap());
        }

        [Fact]
        public void ControllerClampsToTheImageAndCentresASmallerOne()
        {
            // A 100 x 50 window over a 400 x 200 image at scale 1. Far moves clamp the render
            // rectangle's origin between 0 and -(400 - 100), -(200 - 50).
            var controller = new ScrollZoomController(new Control { Size = new Size(100, 50) });
            controller.UpdateSize(new Size(400, 200));

            controller.Move(new Point(-1000, -1000));
            Assert.Equal(new RectangleF(0, 0, 400, 200), controller.CalcRenderRect());
            controller.Move(new Point(1000, 1000));
            Assert.Equal(new RectangleF(-300, -150, 400, 200), controller.CalcRenderRect());

            // At scale 0.1 the image is 40 x 20, smaller than the window, so it is centred at
            // ((100 - 40) / 2, (50 - 20) / 2) = (30, 15).
            controller.Scale = 0.1f;
            Assert.Equal(new RectangleF(30, 15, 40, 20), controller.CalcRenderRect());
            // Scale 50 must give a ZoomFactor of 22.
            controller.Scale = 50;
            Assert.Equal(22, controller.ZoomFactor);
        }

        [Fact]
        public void FpsCounterCountsIntervalsInsideItsPeriod()
        {
            var counter = new FPSCounter();
            // No frames and a single frame both give 0. Two intervals of about 50 ms must give a
            // rate between 1 and 21.
            Assert.Equal(0, counter.CalcFPS());
            counter.NotifyFrame();
            Assert.Equal(0, counter.CalcFPS());
            Thread.Sleep(50);
            counter.NotifyFrame();
            Thread.Sleep(50);
            counter.NotifyFrame();
            Assert.InRange(counter.CalcFPS(), 1, 21);

            // With a zero period no interval falls inside it, so after another frame the rate is
            // 0.
            counter.MeasurementPeriod = TimeSpan.Zero;
            Thread.Sleep(20);
            counter.NotifyFrame();
            Assert.Equal(0, counter.CalcFPS());
        }
    }
}
