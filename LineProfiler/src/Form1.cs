using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using LineProfiler.UI;
using LineProfiler.Rendering;
using TIS.Imaging;
using System.IO;

namespace LineProfiler
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Image row in data coordinates. It is clamped to the image height only while being
        /// dragged.
        /// </summary>
        private int _lineProfileOffset = 100;

        private ICImagingControl _icImagingControl1;
        private Profile _lineProfile = null;
        private bool _isDraggingLineProfile = false;

        /// <summary>
        /// Image column in data coordinates. It is clamped to the image width only while being
        /// dragged.
        /// </summary>
        private int _columnProfileOffset = 200;
        private Profile _columnProfile = null;
        private bool _isDraggingColumnProfile = false;

        /// <summary>
        /// The chosen device is saved here and reloaded at startup.
        /// </summary>
        private readonly string _deviceStateFile = Environment.ExpandEnvironmentVariables("%TEMP%\\TIS Line Profiler\\device.xml");

        public Form1()
        {
            InitializeComponent();
        }

        #region Event Handlers

        private void Form1_Load(object sender, EventArgs e)
        {
            // The folder must exist before SaveDeviceStateToFile in btnDevice_Click writes
            // device.xml into it.
            string tempFolder = Environment.ExpandEnvironmentVariables("%TEMP%\\TIS Line Profiler");

            if (!Directory.Exists(tempFolder))
                Directory.CreateDirectory(tempFolder);

            ctrlColumnProfile.EnableRunningAverage = false;
            ctrlLineProfile.EnableRunningAverage = false;
            // The container panels' Visible flags double as the enable state. The overlay and the
            // hit tests both read them, so the guides stay hidden and ungrabbable until live video
            // runs.
            EnableLineProfile = false;
            EnableColumnProfile = false;

            _icImagingControl1 = new ICImagingControl();
            // Continuous capture makes ImageAvailable fire for each frame, which drives the
            // profile updates.
            _icImagingControl1.LiveCaptureContinuous = true;
            _icImagingControl1.ImageAvailable += _icImagingControl1_ImageAvailable;
            _icImagingControl1.DeviceLost += _icImagingControl1_DeviceLost;
            
            scrollZoomWindow1.Zoom = 0.5f;

            try
            {
                // Any exception here, including a missing state file, skips the lines below. This
                // leaves the profiles hidden and the button reading "Start Live".
                _icImagingControl1.LoadDeviceStateFromFile(_deviceStateFile, true);
                _icImagingControl1.LiveStart();

                // These run only after LiveStart returns without throwing.
                EnableLineProfile = true;
                EnableColumnProfile = true;

                btnLive.Text = "Stop Live";
            }
            catch ( Exception )
            {
                // No device has used until now so no device will be loaded
            }
        }
  
        private void _icImagingControl1_DeviceLost(object sender, ICImagingControl.DeviceLostEventArgs e)
        {
            MessageBox.Show(string.Format("{0} lost.", e.Device), "Error");
        }

        #region Live acquisition profile extraction
        /// <summary>
        /// Called when a newly available image is pending.
        /// </summary>
        private void _icImagingControl1_ImageAvailable(object sender, ICImagingControl.ImageAvailableEventArgs e)
        {
            scrollZoomWindow1.UpdateImage(e.ImageBuffer.Bitmap);

            // Line profile extraction

            // Adjust the starting position of the line profile if the user has panned the image 
            // far enough to the right that the original starting position (x = 0) isn't visible
            PointF lineStartPointOnScreen = scrollZoomWindow1.DataPointFromWindowPoint(new PointF(0.0f, 0.0f));
            // When this is true, the profile starts at the image column shown at the window's left
            // edge and ends at the one shown at its right edge. Otherwise the overload taking only
            // the row offset is used.
            if (lineStartPointOnScreen.X >= 0.0f)
            {
                Point p1 = new Point((int)lineStartPointOnScreen.X, _lineProfileOffset);

                // Make sure the line doesn't go beyond the right edge of the image
                PointF lineEndPoint = scrollZoomWindow1.DataPointFromWindowPoint(new PointF(scrollZoomWindow1.Width, _lineProfileOffset));
                // BuildCorrectedRectangle caps width and height so the rectangle ends at the
                // bitmap's right and bottom edges, and leaves the location unchanged. For example,
                // a size of 800x1 at (5,7) on a 640x480 bitmap becomes 635x1.
                Rectangle correctedLineProfileRectangle = BuildCorrectedRectangle(p1, new Size((int)lineEndPoint.X - p1.X, 1), e.ImageBuffer.Bitmap);
                _lineProfile = Profile.CreateLineProfile(e.ImageBuffer.Bitmap, correctedLineProfileRectangle);
            }
            else
                _lineProfile = Profile.CreateLineProfile(e.ImageBuffer.Bitmap, _lineProfileOffset);

            // Column profile extraction
            PointF columnStartPointOnScreen = scrollZoomWindow1.DataPointFromWindowPoint(new PointF(0.0f, 0.0f));

            // Adjust the starting position of the column profile if the user has panned the image 
            // far enough down that the original starting position (y = 0) isn't visible
            if (columnStartPointOnScreen.Y >= 0.0f)
            {
                Point p1 = new Point(_columnProfileOffset, (int)columnStartPointOnScreen.Y);

                // Make sure the line doesn't go beyond the bottom of the image
                PointF p2 = scrollZoomWindow1.DataPointFromWindowPoint(new PointF(_columnProfileOffset, scrollZoomWindow1.Height));
                Rectangle correctedColumnProfileRectangle = BuildCorrectedRectangle(p1, new Size(1, (int)p2.Y - p1.Y), e.ImageBuffer.Bitmap);
                _columnProfile = Profile.CreateColumnProfile(e.ImageBuffer.Bitmap, correctedColumnProfileRectangle);
            }
            else
                _columnProfile = Profile.CreateColumnProfile(e.ImageBuffer.Bitmap, _columnProfileOffset);

            // Both controls are refreshed on every frame, even when their panels are hidden.
            ctrlLineProfile.UpdateData(_lineProfile);
            ctrlColumnProfile.UpdateData(_columnProfile);
        }

        /// <summary>
        /// Only the size is limited. The location is passed through as given.
        /// </summary>
        private Rectangle BuildCorrectedRectangle(Point location, Size size, Bitmap bmp)
        {
            Rectangle correctContent = new Rectangle(location, size);
            if (correctContent.Bottom > bmp.Height)
                correctContent.Height = bmp.Height - correctContent.Y;
            if (correctContent.Right > bmp.Width)
                correctContent.Width = bmp.Width - correctContent.X;
            return correctContent;
        }
        #endregion Live acquisition profile extraction

        /// <summary>
        /// Visibility of the panel is the only stored enable state for the line profile.
        /// </summary>
        private bool EnableLineProfile
        {
            get
            {
                return pnlLineProfileContainer.Visible;
            }
            set
            {
                pnlLineProfileContainer.Visible = value;
            }
        }

        private bool EnableColumnProfile
        {
            get
            {
                return pnlColumnProfileContainer.Visible;
            }
            set
            {
                pnlColumnProfileContainer.Visible = value;
            }
        }

        #region Device-related user interactions
        private void btnDevice_Click(object sender, EventArgs e)
        {
            // Live video is stopped before the dialog opens. Only an OK result restarts it.
            EnableLineProfile = false;
            EnableColumnProfile = false;
            _icImagingControl1.LiveStop();
            btnLive.Text = "Start Live";

            DialogResult res = _icImagingControl1.ShowDeviceSettingsDialog();
            // If the user clicked "OK", then save the device settings to file and restart live video
            if (res == DialogResult.OK)
            {
                // The state is saved before LiveStart, so the device choice is kept even if
                // starting fails.
                _icImagingControl1.SaveDeviceStateToFile(_deviceStateFile);
                _icImagingControl1.LiveStart();

                EnableLineProfile = true;
                EnableColumnProfile = true;

                btnLive.Text = "Stop Live";
            }
        }
        #endregion Device-related user interactions

        #region ScrollZoom overlay rendering

        private void scrollZoomWindow1_OverlayUpdate(object sender, ScrollZoomWindow.OverlayUpdateEventArgs e)
        {
            // Nothing is drawn without a valid device, because LiveDisplayOutputWidth and
            // LiveDisplayOutputHeight are used below.
            bool validDevice = _icImagingControl1.DeviceValid;

            // Print a line on the screen if the line profile is being displayed.
            // Indicate that this region is not filled by image data, so it won't 
            // be filled by background color later.
            if (validDevice && EnableLineProfile)
            {
                PointF p1 = scrollZoomWindow1.WindowPointFromDataPoint(new PointF(0.0f, _lineProfileOffset));
                // The end point is the image's right edge in data coordinates, so the line spans
                // the full image width at any zoom or pan.
                PointF p2 = scrollZoomWindow1.WindowPointFromDataPoint(new PointF(_icImagingControl1.LiveDisplayOutputWidth, _lineProfileOffset));

                // The line is one window pixel thick at every zoom level.
                RectangleF rect = new RectangleF(p1.X, p1.Y, p2.X - p1.X, 1.0f);
                e.Graphics.FillRectangle(Brushes.Red, rect);
                e.Graphics.SetClip(rect, CombineMode.Exclude);
            }

            // Print a line on the screen if the column profile is being displayed.
            // Indicate that this region is not filled by image data, so it won't 
            // be filled by background color later.
            if (validDevice && EnableColumnProfile)
            {
                PointF p1 = scrollZoomWindow1.WindowPointFromDataPoint(new PointF(_columnProfileOffset, 0.0f));
                PointF p2 = scrollZoomWindow1.WindowPointFromDataPoint(new PointF(_columnProfileOffset, _icImagingControl1.LiveDisplayOutputHeight));

                RectangleF rect = new RectangleF(p1.X, p1.Y, 1.0f, p2.Y - p1.Y);
                e.Graphics.FillRectangle(Brushes.Red, rect);
                e.Graphics.SetClip(rect, CombineMode.Exclude);
            }
        }

        #endregion ScrollZoom overlay rendering

        #region Profile line positioning user interactions

        private void scrollZoomWindow1_MouseDown(object sender, MouseEventArgs e)
        {
            // Assist with line and column profile positioning by allowing the user 
            // to grab that element with the mouse to move it around. 

            if ( !_icImagingControl1.DeviceValid )
                return;

            // Only start dragging the line profile if the user clicked with the left mouse button
            if (e.Button == MouseButtons.Left)
            {
                // The line profile is tested first, so where the two bands cross, the line profile
                // wins the drag.
                if (IsPointOverLineProfile(e.Location))
                {
                    _isDraggingLineProfile = true;
                    return;
                }

                if (IsPointOverColumnProfile(e.Location))
                    _isDraggingColumnProfile = true;
            }
        }

        private bool IsPointOverLineProfile(Point e)
        {
            if ( !EnableLineProfile )
                return false;

            // Limit the check to an 8 pixel band on either side of the line
            PointF p1 = scrollZoomWindow1.WindowPointFromDataPoint(new PointF(0.0f, _lineProfileOffset));
            PointF p2 = scrollZoomWindow1.WindowPointFromDataPoint(new PointF(_icImagingControl1.LiveDisplayOutputWidth, _lineProfileOffset));
            // The hit band is measured in window pixels, so it does not scale with zoom. For a
            // line drawn at window y = 100, clicks at y 93 through 107 count as hits.
            if( e.X >= p1.X && e.X <= p2.X && e.Y > (p1.Y - 8) && e.Y < (p1.Y + 8))
                return true;

            return false;
        }

        private bool IsPointOverColumnProfile(Point e)
        {
           if ( !EnableColumnProfile )
               return false;

            // Limit the check to an 8 pixel band on either side of the line
            PointF p1 = scrollZoomWindow1.WindowPointFromDataPoint(new PointF(_columnProfileOffset, 0.0f));
            PointF p2 = scrollZoomWindow1.WindowPointFromDataPoint(new PointF(_columnProfileOffset, _icImagingControl1.LiveDisplayOutputHeight));
            if (e.Y >= p1.Y && e.Y <= p2.Y && e.X > (p1.X - 8) && e.X < (p1.X + 8))
                return true;

            return false;
        }

        private void scrollZoomWindow1_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_icImagingControl1.DeviceValid)
                return;

            // As long as the left button is held down, move the currently
            // dragged profile to follow the cursor. Keep the new position
            // inside of the image range so it doesn't get lost.
            if (_isDraggingLineProfile)
            {
                PointF p1 = scrollZoomWindow1.DataPointFromWindowPoint(e.Location);
                // The cast truncates toward zero. The result is then clamped to [0,
                // LiveDisplayOutputHeight - 1]. For example, with a height of 480, y = 500.7
                // becomes 479.
                int newLineProfileOffset = (int)p1.Y;

                if (newLineProfileOffset < 0)
                    newLineProfileOffset = 0;

                if (newLineProfileOffset >= _icImagingControl1.LiveDisplayOutputHeight)
                    newLineProfileOffset = _icImagingControl1.LiveDisplayOutputHeight - 1;

                // No repaint is requested here. The new offset is read by the next ImageAvailable
                // call and the next overlay update.
                _lineProfileOffset = newLineProfileOffset;
            }
            else if (_isDraggingColumnProfile)
            {
                PointF p1 = scrollZoomWindow1.DataPointFromWindowPoint(e.Location);
                // The column is clamped the same way, to [0, LiveDisplayOutputWidth - 1].
                int newColumnProfileOffset = (int)p1.X;

                if (newColumnProfileOffset < 0)
                    newColumnProfileOffset = 0;

                if (newColumnProfileOffset >= _icImagingControl1.LiveDisplayOutputWidth)
                    newColumnProfileOffset = _icImagingControl1.LiveDisplayOutputWidth - 1;

                _columnProfileOffset = newColumnProfileOffset;
            }

            // The cursor reflects hover state on every move, including while a drag is in
            // progress.
            if (IsPointOverLineProfile(e.Location))
                scrollZoomWindow1.Cursor = Cursors.SizeNS;
            else if (IsPointOverColumnProfile(e.Location))
                scrollZoomWindow1.Cursor = Cursors.SizeWE;
            else 
                scrollZoomWindow1.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Releasing any mouse button ends both drags.
        /// </summary>
        private void scrollZoomWindow1_MouseUp(object sender, MouseEventArgs e)
        {
            // Assume the user let go of the left button, so stop dragging
            _isDraggingLineProfile = false;
            _isDraggingColumnProfile = false;
        }
        #endregion Profile line positioning user interactions

        #region Capture handling user interactions
        private void btnProperties_Click(object sender, EventArgs e)
        {
            // The property dialog is shown only for a valid device.
            if ( _icImagingControl1.DeviceValid )
                _icImagingControl1.ShowPropertyDialog();
        }

        private void btnLive_Click(object sender, EventArgs e)
        {
            // The profiles are hidden before stopping, so the overlay and hit tests stop using
            // them. Live video is started only when a device is valid.
            if ( _icImagingControl1.LiveVideoRunning)
            {
                EnableLineProfile = false;
                EnableColumnProfile = false;

                _icImagingControl1.LiveStop();
                btnLive.Text = "Start Live";
            }
            else if ( _icImagingControl1.DeviceValid)
            {
                _icImagingControl1.LiveStart();
                EnableLineProfile = true;
                EnableColumnProfile = true;
                btnLive.Text = "Stop Live";
            }               
        }
        #endregion Capture handling user interactions

        #endregion Event Handlers
    }
}
