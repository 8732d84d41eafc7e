/*
 * Checks Profile's row and column extractors and LineProfileControl's CalcAverage, which is called
 * by name. The 4 x 3 test image encodes each pixel's coordinates in its channels, so a pixel read
 * from the wrong place shows up as a wrong value in R, G, B or Y.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using LineProfiler.UI;
using Xunit;

namespace LineProfiler.Tests
{
    public class ProfileTests
    {
        /// <summary>
        /// A fresh 4 x 3 image whose pixel (x, y) is (10x + y, 20 + y, 200 - x).
        /// </summary>
        static Bitmap Image()
        {
            var image = new Bitmap(4, 3);
            for (int y = 0; y < 3; y++)
                for (int x = 0; x < 4; x++)
                    image.SetPixel(x, y, Color.FromArgb(10 * x + y, 20 + y, 200 - x));
            return image;
        }

        static void AssertPixels(Profile profile, IEnumerable<Point> pixels)
        {
            Assert.Equal(pixels.Select(p => 10 * p.X + p.Y), profile.R);
            Assert.Equal(pixels.Select(p => 20 + p.Y), profile.G);
            Assert.Equal(pixels.Select(p => 200 - p.X), profile.B);
            // Y is the integer mean of the three channels. Pixel (1, 1) has 11, 21 and 199, giving
            // 231 / 3 = 77. MaxValue must be 256 for every profile.
            Assert.Equal(pixels.Select(p => (10 * p.X + p.Y + 20 + p.Y + 200 - p.X) / 3), profile.Y);
            Assert.Equal(256, profile.MaxValue);
        }

        [Fact]
        public void ExtractorsReadTheirRowOrColumn()
        {
            AssertPixels(Profile.CreateLineProfile(Image(), 1), Enumerable.Range(0, 4).Select(x => new Point(x, 1)));
            // A rectangle limits what is read. From (1, 2) with width 2 the profile reads pixels
            // (1, 2) and (2, 2); for the column, the rectangle's y and height choose the rows.
            AssertPixels(Profile.CreateLineProfile(Image(), new Rectangle(1, 2, 2, 1)), new[] { new Point(1, 2), new Point(2, 2) });
            AssertPixels(Profile.CreateColumnProfile(Image(), 2), Enumerable.Range(0, 3).Select(y => new Point(2, y)));
            AssertPixels(Profile.CreateColumnProfile(Image(), new Rectangle(3, 1, 1, 2)), new[] { new Point(3, 1), new Point(3, 2) });
        }

        [Fact]
        public void CalcAverageTakesTheHeadAndEveryQueuedProfile()
        {
            Func<int[], Profile> profile = values =>
            {
                using (var image = new Bitmap(values.Length, 1))
                {
                    for (int x = 0; x < values.Length; x++)
                        image.SetPixel(x, 0, Color.FromArgb(values[x], 0, 0));
                    return Profile.CreateLineProfile(image, 0);
                }
            };
            // Picks the red channel, the only one the profiles below carry values in.
            Func<Profile, int[]> red = p => p.R;
            using (var chart = new LineProfileControl())
            {
                // With an empty queue the average is the head profile itself.
                Assert.Equal(new[] { 10, 20 }, (int[])Ui.Call(chart, "CalcAverage", profile(new[] { 10, 20 }), new Profile[0], red));
                // Integer division; a shorter queued profile adds to the samples it has only.
                var tail = new[] { profile(new[] { 11, 21 }), profile(new[] { 11 }) };
                // The first sample is (10 + 11 + 11) / 3 = 10. The second is (20 + 21) / 3 = 13,
                // with the divisor still counting the shorter profile.
                Assert.Equal(new[] { 10, 13 }, (int[])Ui.Call(chart, "CalcAverage", profile(new[] { 10, 20 }), tail, red));
            }
        }
    }
}
