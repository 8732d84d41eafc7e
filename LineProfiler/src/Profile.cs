/*
 * Builds brightness and colour profiles from one row or one column of a bitmap. Each factory locks
 * the region as 32-bit ARGB and passes its start pointer, a pixel count and a byte step to the
 * shared extractor, then unlocks the bitmap and wraps the arrays with MaxValue 256. Rows step 4
 * bytes between adjacent pixels, while columns step by the bitmap's row stride to move down one
 * pixel at a time.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;

namespace LineProfiler
{
  public class Profile
  {
    public int[] Y { get; private set; }
    public int[] R { get; private set; }
    public int[] G { get; private set; }
    public int[] B { get; private set; }
    public int MaxValue { get; private set; }

    static private void ExtractLineProfileData(IntPtr rgb32data, int count, int stride,
      out int[] y, out int[] r, out int[] g, out int[] b)
    {
      y = new int[count];
      r = new int[count];
      g = new int[count];
      b = new int[count];

      for (int x = 0; x < count; ++x)
      {
        // The offset is x times stride, so the same loop walks either across a row or down a
        // column.
        var rgb = Marshal.ReadInt32(rgb32data, x * stride);
        // Read as an int, a 32bpp ARGB pixel is 0xAARRGGBB, so blue is the low byte and alpha is
        // ignored.
        b[x] = rgb & 0xff;
        g[x] = (rgb & 0xff00) >> 8;
        r[x] = (rgb & 0xff0000) >> 16;

        // The plain integer mean truncates, for example (91 + 60 + 30) / 3 = 60.
        y[x] = (b[x] + g[x] + r[x]) / 3;
      }
    }

    static public Profile CreateLineProfile(Bitmap image, int line)
    {
      var DataRect = new Rectangle(0, line, image.Width, 1);
      var data = image.LockBits(DataRect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

      int[] y, r, g, b;
      ExtractLineProfileData(data.Scan0, data.Width, 4, out y, out r, out g, out b);

      image.UnlockBits(data);

      return new Profile(y, r, g, b, 256);
    }

    static public Profile CreateLineProfile(Bitmap Image, Rectangle DataRect)
    {
      var data = Image.LockBits(DataRect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

      int[] y, r, g, b;
      ExtractLineProfileData(data.Scan0, data.Width, 4, out y, out r, out g, out b);

      Image.UnlockBits(data);

      return new Profile(y, r, g, b, 256);
    }

    static public Profile CreateColumnProfile(Bitmap image, int column)
    {
      var DataRect = new Rectangle(column, 0, 1, image.Height);
      var data = image.LockBits(DataRect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

      int[] y, r, g, b;
      ExtractLineProfileData(data.Scan0, data.Height, data.Stride, out y, out r, out g, out b);

      image.UnlockBits(data);

      return new Profile(y, r, g, b, 256);
    }

    static public Profile CreateColumnProfile(Bitmap Image, Rectangle DataRect)
    {
      var data = Image.LockBits(DataRect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

      int[] y, r, g, b;
      ExtractLineProfileData(data.Scan0, data.Height, data.Stride, out y, out r, out g, out b);

      Image.UnlockBits(data);

      return new Profile(y, r, g, b, 256);
    }

    static public Profile CreateDefault()
    {
      // The curve spans about one sine period over 640 samples, giving values from 0 to 255 around
      // 128. The same array is shared by all four channels.
      var data = Enumerable.Range(0, 640).Select(n => (int)(128 + 128 * Math.Sin(n / 100.0))).ToArray();
      return new Profile(data, data, data, data, 256);
    }

    private Profile(int[] y, int[] r, int[] g, int[] b, int maxValue)
    {
      this.Y = y;
      this.R = r;
      this.G = g;
      this.B = b;
      this.MaxValue = maxValue;
    }
  }
}
