/*
 * Draws the profile vertically. The sample index runs down the control and the sample value runs
 * across it, scaled so that the data's MaxValue reaches the right edge.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LineProfiler.UI
{
    class ColumnProfileControl : ProfileControlBase
    {
        private float TransformCoordinateX(int x)
        {
            return (float)GraphSize.Width / (float)_data.MaxValue * x;
        }

        private float TransformCoordinateY(int y)
        {
            return (float)GraphSize.Height / (float)PixelCount * y;
        }

        protected override PointF TransformCoordinate(int x, int y)
        {
            // The arguments are swapped here: the value (y) sets the horizontal position and the
            // index (x) sets the vertical one.
            return new PointF(TransformCoordinateX(y), TransformCoordinateY(x));
        }
    }
}
