/*
 * Small geometry and window helpers for the rendering code: point and size arithmetic and
 * conversions, rounding float shapes to integer ones, growing and shrinking rectangles edge by
 * edge, and a full-screen toggle for forms. The geometric helpers work on structs, so each one
 * returns a new value and leaves its argument as it was.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LineProfiler.Rendering
{
    public static class ExtensionMethods
    {
        public static PointF Multiply(this PointF pt, float val)
        {
            return new PointF(pt.X * val, pt.Y * val);
        }

        public static PointF Divide(this PointF pt, float val)
        {
            return new PointF(pt.X / val, pt.Y / val);
        }

        public static SizeF ToSizeF(this PointF pt)
        {
            return new SizeF(pt.X, pt.Y);
        }

        public static Size ToSize(this Point pt)
        {
            return new Size(pt.X, pt.Y);
        }

        /// <summary>
        /// Integer division truncates, so a rectangle 5 pixels wide at Left 10 gives X 12, not
        /// 12.5.
        /// </summary>
        public static Point CenterPoint(this Rectangle rc)
        {
            return new Point(
                rc.Left + rc.Width / 2,
                rc.Top + rc.Height / 2);
        }

        public static PointF ToPointF(this Point pt)
        {
            return new PointF(pt.X, pt.Y);
        }

        /// <summary>
        /// Math.Round rounds halves to the even neighbour by default, so 2.5 gives 2 and 3.5 gives
        /// 4.
        /// </summary>
        public static Point Round(this PointF pt)
        {
            return new Point(
                (int)Math.Round(pt.X),
                (int)Math.Round(pt.Y));
        }

        public static Size Round(this SizeF sz)
        {
            return new Size(
                (int)Math.Round(sz.Width),
                (int)Math.Round(sz.Height));
        }

        /// <summary>
        /// Location and size are rounded separately, so the right edge can be one off from rounding
        /// the float right edge: X 0.4 and width 0.4 give X 0 and width 0, while the float right
        /// edge 0.8 would round to 1.
        /// </summary>
        public static Rectangle Round(this RectangleF sz)
        {
            return new Rectangle(
                Round(sz.Location),
                Round(sz.Size));
        }

        /// <summary>
        /// A maximized window that still has a border goes back to a normal sizable window here,
        /// even though IsFullscreen reports false for it. Any other state, including minimized,
        /// becomes borderless and maximized.
        /// </summary>
        public static void ToggleFullscreen(this Form form)
        {
            if (form.WindowState != FormWindowState.Maximized)
            {
                form.FormBorderStyle = FormBorderStyle.None;
                form.WindowState = FormWindowState.Maximized;
            }
            else
            {
                form.FormBorderStyle = FormBorderStyle.Sizable;
                form.WindowState = FormWindowState.Normal;
            }
        }

        public static bool IsFullscreen(this Form form)
        {
            return form.WindowState == FormWindowState.Maximized
                && form.FormBorderStyle == FormBorderStyle.None;
        }

        public static Size Swap(this Size sz)
        {
            return new Size(sz.Height, sz.Width);
        }

        /// <summary>
        /// Each edge moves outward by its own amount. A rectangle (10,10,100,50) with left 5 and
        /// right 3 becomes X 5 and width 108. Negative amounts move edges inward.
        /// </summary>
        public static Rectangle Inflate(this Rectangle rc, int left, int top, int right, int bottom)
        {
            var ret = rc;
            ret.X -= left;
            ret.Y -= top;
            ret.Width += left + right;
            ret.Height += top + bottom;
            return ret;
        }

        /// <summary>
        /// Width or height goes negative when the margins exceed the size, because nothing is
        /// clamped.
        /// </summary>
        public static Rectangle Deflate(this Rectangle rc, int left, int top, int right, int bottom)
        {
            var ret = rc;
            ret.X += left;
            ret.Y += top;
            ret.Width -= left + right;
            ret.Height -= top + bottom;
            return ret;
        }

        /// <summary>
        /// Gives the same area with positive extents: X 10 with width -4 becomes X 6 with width 4.
        /// </summary>
        public static RectangleF Normalize(this RectangleF rc)
        {
            var x = rc.X;
            var y = rc.Y;
            var width = rc.Width;
            var height = rc.Height;
            if (width < 0)
            {
                x += width;
                width = -width;
            }
            if (height < 0)
            {
                y += height;
                height = -height;
            }
            return new RectangleF(x, y, width, height);
        }

    }
}
