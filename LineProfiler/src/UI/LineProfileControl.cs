/*
 * Draws the profile as a horizontal curve. The sample index runs left to right across the width,
 * and larger values are plotted higher up.
 */
using System.Windows.Forms;
using System.Drawing;

namespace LineProfiler.UI
{
    class LineProfileControl : ProfileControlBase
    {
        private float TransformCoordinateX(int x)
        {
            return (float)GraphSize.Width / (float)PixelCount * x;
        }

        private float TransformCoordinateY(int y)
        {
            // The value is flipped so that a larger value sits higher. For example, with MaxValue
            // 255 and height 510, a value of 255 maps to 0 (the top) and 0 maps to 510.
            return (float)GraphSize.Height / (float)_data.MaxValue * (_data.MaxValue - y);
        }

        protected override PointF TransformCoordinate(int x, int y)
        {
            return new PointF(TransformCoordinateX(x), TransformCoordinateY(y));
        }
    }
}
