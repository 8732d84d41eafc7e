/*
 * Drives the main window end to end. Start builds a Form1, records it so Dispose can stop its live
 * video and dispose it, and shows it. ChooseDevice then picks the generated PNG through the Device
 * button. The tests check the buttons, guides, profiles and dialogs that follow. The constructor
 * points the process-wide TEMP variable at a fresh folder and writes a 256 x 240 image there, so
 * the device state each test saves lives beside its image and is deleted with it. xUnit makes a
 * new instance for each test, so every test gets its own folder and image. NextFrame compares
 * profile references, so it only returns once live video is running.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LineProfiler.Rendering;
using TIS.Imaging;
using Xunit;

namespace LineProfiler.Tests
{
    /// <summary>
    /// Jobs 1-11: Form1 as Program starts it, with TEMP pointed at a folder of this test and the
    /// stand-in camera's device a generated image.
    /// </summary>
    public class Form1Tests : IDisposable
    {
        // Red is the column, green repeats every 100 rows (so row 0 matches row 100, which Mono's
        // LockBits writes over row 0), blue falls with the column.
        const int Width = 256, Height = 240;
        /// <summary>
        /// Field initializers run before the constructor body, so this path is built from the temp
        /// path as it stands before the constructor changes TEMP.
        /// </summary>
        readonly string _temp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string _image;
        /// <summary>
        /// Every Form1 a test creates goes here, so Dispose can stop and dispose it even when an
        /// assertion fails midway.
        /// </summary>
        readonly List<Form1> _forms = new List<Form1>();

        public Form1Tests()
        {
            // TEMP is set before any Form1 exists; the tests then expect device.xml under TIS Line
            // Profiler in this folder.
            Directory.CreateDirectory(_temp);
            Environment.SetEnvironmentVariable("TEMP", _temp);
            _image = Path.Combine(_temp, "camera.png");
            using (var bitmap = new Bitmap(Width, Height))
            {
                for (int y = 0; y < Height; y++)
                    for (int x = 0; x < Width; x++)
                        bitmap.SetPixel(x, y, Color.FromArgb(x, Green(y), 255 - x));
                bitmap.Save(_image, ImageFormat.Png);
            }
        }

        static int Green(int y)
        {
            // Row y gives 2 * (y mod 100), from 0 to 198. Rows 50 and 150 both give 100, and row
            // 100 gives 0.
            return y % 100 * 2;
        }

        public void Dispose()
        {
            foreach (Form1 form in _forms)
            {
                // Live video is stopped before the form is disposed. The null-conditional call
                // runs LiveStop only when a camera object comes back.
                Camera(form)?.LiveStop();
                form.Dispose();
            }
            // The recursive delete removes the image and the saved device state together, and it
            // runs only after every form is disposed.
            Directory.Delete(_temp, true);
        }

        Form1 Start()
        {
            // The form is added to _forms before it is shown, so it is cleaned up even if Show or
            // the pump throws.
            var form = new Form1();
            _forms.Add(form);
            form.Show();
            Ui.Pump(100);
            return form;
        }

        static ICImagingControl Camera(Form1 form)
        {
            return Ui.Get<ICImagingControl>(form, "_icImagingControl1");
        }

        static T Get<T>(Form1 form, string name)
        {
            return Ui.Get<T>(form, name);
        }

        static ScrollZoomWindow View(Form1 form)
        {
            return Get<ScrollZoomWindow>(form, "scrollZoomWindow1");
        }

        static Profile Plotted(Form1 form, string chart)
        {
            // The chart control is fetched by its field name on the form, then its _data field,
            // the Profile it last plotted.
            return Ui.Get<Profile>(Get<Control>(form, chart), "_data");
        }

        static bool ProfilesShown(Form1 form)
        {
            // True only when both profile panels are visible; AssertLive expects this to match the
            // live state.
            return Get<Panel>(form, "pnlLineProfileContainer").Visible && Get<Panel>(form, "pnlColumnProfileContainer").Visible;
        }

        /// <summary>
        /// Live video runs, both profiles show and the button reads "Stop Live"; or none of these.
        /// </summary>
        static void AssertLive(Form1 form, bool live)
        {
            Assert.Equal(live, Camera(form).LiveVideoRunning);
            Assert.Equal(live, ProfilesShown(form));
            Assert.Equal(live ? "Stop Live" : "Start Live", Get<Button>(form, "btnLive").Text);
        }

        static void Click(Form1 form, string button)
        {
            Get<Button>(form, button).PerformClick();
        }

        /// <summary>
        /// Waits for a frame that arrives after this call.
        /// </summary>
        static void NextFrame(Form1 form)
        {
            // The comparison is by reference, so a new Profile object with equal values still ends
            // the wait.
            Profile before = Plotted(form, "ctrlLineProfile");
            Ui.WaitFor(() => Plotted(form, "ctrlLineProfile") != before);
        }

        /// <summary>
        /// Device, then the file typed into the open-file dialog and Open; a dialog that follows
        /// goes to then.
        /// </summary>
        static void ChooseDevice(Form1 form, string file, params Action<Form>[] then)
        {
            // The first handler types the file into the focused combo box and presses Open.
            // Handlers in then follow in order, which is how a message box shown after Open gets
            // answered.
            Ui.AnswerDialog(() => Click(form, "btnDevice"), new Action<Form>[] { dialog =>
            {
                // Single throws unless exactly one combo box has focus, so a change in the
                // dialog's focus fails here rather than typing into the wrong box.
                Ui.All(dialog).OfType<ComboBox>().Single(c => c.Focused).Text = file;
                Ui.All(dialog).OfType<Button>().Single(b => b.Text == "Open").PerformClick();
            } }.Concat(then).ToArray());
        }

        [Fact]
        public void StartShowsTheMainWindow()
        {
            Form1 form = Start();

            Assert.Equal("Line Profiler", form.Text);
            Assert.NotNull(form.Icon);
            Assert.True(View(form).Visible);
            Assert.Equal(new[] { "Device", "Properties", "Start Live" },
                new[] { "btnDevice", "btnProperties", "btnLive" }.Select(b => Get<Button>(form, b).Text));
            // The column profile panel must sit left of the image view's parent, and the line
            // profile panel below it.
            Assert.True(Get<Control>(form, "pnlColumnProfileContainer").Right <= View(form).Parent.Left);
            Assert.True(Get<Control>(form, "pnlLineProfileContainer").Top >= View(form).Parent.Bottom);
        }

        [Fact]
        public void WithoutASavedDeviceStartLiveAndPropertiesDoNothing()
        {
            Form1 form = Start();
            AssertLive(form, false);

            Click(form, "btnLive");
            // Start Live has already been clicked with no device. The handler would close any
            // dialog that Properties opened, and the assertion below expects none.
            Form dialog = Ui.AnswerDialog(() => { Click(form, "btnProperties"); Ui.Pump(300); }, d => d.Close());

            Assert.Null(dialog);
            AssertLive(form, false);
        }

        [Fact]
        public void DeviceOkSavesTheStateAndStartsLiveVideoWhileCancelLeavesItStopped()
        {
            Form1 form = Start();
            ChooseDevice(form, _image);

            // Choosing a device writes device.xml under TIS Line Profiler in the redirected TEMP
            // folder.
            Assert.True(File.Exists(Path.Combine(_temp, "TIS Line Profiler", "device.xml")));
            AssertLive(form, true);

            // The flag starts true so the assertion fails if the handler never runs. Inside, it
            // records whether live video was still running while the device dialog was open.
            bool runningWhileOpen = true;
            Ui.AnswerDialog(() => Click(form, "btnDevice"), dialog =>
            {
                runningWhileOpen = Camera(form).LiveVideoRunning;
                Ui.All(dialog).OfType<Button>().Single(b => b.Text == "Cancel").PerformClick();
            });
            Assert.False(runningWhileOpen);
            Assert.False(Camera(form).LiveVideoRunning);
        }

        [Fact]
        public void AFileThatIsNoImageIsRefusedAndTheDeviceStays()
        {
            Form1 form = Start();
            ChooseDevice(form, _image);
            // The saved state is read before the bad choice so it can be compared as text
            // afterwards.
            string state = File.ReadAllText(Path.Combine(_temp, "TIS Line Profiler", "device.xml"));
            string bad = Path.Combine(_temp, "bad.png");
            // A file with a .png name but text content, which the device must refuse.
            File.WriteAllText(bad, "no image");

            string refusal = null;
            // The second handler reads the refusal box's text and closes it.
            ChooseDevice(form, bad, d => { refusal = Ui.Get<string>(d, "msgbox_text"); d.Close(); });

            Assert.Equal("bad.png is no readable image.", refusal);
            Assert.Equal(state, File.ReadAllText(Path.Combine(_temp, "TIS Line Profiler", "device.xml")));
            // After the refusal, video stays stopped, but the earlier device is still set, since
            // Start Live goes live again.
            Assert.False(Camera(form).LiveVideoRunning);
            Click(form, "btnLive");
            AssertLive(form, true);
        }

        [Fact]
        public void ASavedDeviceIsOpenedAgainAtStart()
        {
            // The first form saves the device. The second form, started afresh, must go live from
            // the saved state without any dialog.
            ChooseDevice(Start(), _image);

            Form1 form = Start();

            AssertLive(form, true);
        }

        [Fact]
        public void EveryFrameIsShownAndProfiledWithRedGuides()
        {
            Form1 form = Start();
            ChooseDevice(form, _image);
            NextFrame(form);
            ScrollZoomWindow view = View(form);

            // Zoomed out, both profiles span the whole row 100 and column 200.
            Assert.Equal(Enumerable.Range(0, Width), Plotted(form, "ctrlLineProfile").R);
            // Every pixel on row 100 has green Green(100) = 0.
            Assert.All(Plotted(form, "ctrlLineProfile").G, g => Assert.Equal(Green(100), g));
            // Column green follows rows 0..239 through Green, wrapping at rows 100 and 200.
            Assert.Equal(Enumerable.Range(0, Height).Select(Green), Plotted(form, "ctrlColumnProfile").G);
            // Red equals the column index, so the column profile is 200 all the way down.
            Assert.All(Plotted(form, "ctrlColumnProfile").R, r => Assert.Equal(200, r));

            // At zoom 2 the guides are drawn red, at data (30, 100) on the line guide and (200,
            // 30) on the column guide. Point (50.5, 50.5) is the centre of pixel (50, 50), away
            // from both guides, so it must show the image colour (50, 100, 205).
            view.Zoom = 2;
            Bitmap shown = Ui.Snap(view);
            Assert.Equal(Color.Red.ToArgb(), Ui.Pixel(shown, view.WindowPointFromDataPoint(new PointF(30, 100))).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), Ui.Pixel(shown, view.WindowPointFromDataPoint(new PointF(200, 30))).ToArgb());
            Assert.Equal(Color.FromArgb(50, Green(50), 205).ToArgb(), Ui.Pixel(shown, view.WindowPointFromDataPoint(new PointF(50.5f, 50.5f))).ToArgb());

            // Zoomed in and panned, they hold only the visible part.
            view.Zoom = 8;
            // Each move shifts the view, and the next frame is awaited so both profiles are
            // recomputed for the new visible part.
            view.MoveRight();
            view.MoveDown();
            NextFrame(form);
            // The window's corners mapped to data give the visible range. Range(first, last -
            // first) leaves out the last partial pixel: first.X 40.3 and last.X 72.1 expect red
            // 40..71.
            PointF first = view.DataPointFromWindowPoint(PointF.Empty);
            PointF last = view.DataPointFromWindowPoint(new PointF(view.Width, view.Height));
            Assert.Equal(Enumerable.Range((int)first.X, (int)last.X - (int)first.X), Plotted(form, "ctrlLineProfile").R);
            Assert.Equal(Enumerable.Range((int)first.Y, (int)last.Y - (int)first.Y).Select(Green), Plotted(form, "ctrlColumnProfile").G);
        }

        [Fact]
        public void GuidesFollowADragInsideTheImageAndSetTheCursor()
        {
            Form1 form = Start();
            ChooseDevice(form, _image);
            ScrollZoomWindow view = View(form);
            // Maps a data point to window coordinates at the view's current zoom.
            Func<float, float, PointF> at = (x, y) => view.WindowPointFromDataPoint(new PointF(x, y));

            // Hovering on row 100, the starting line guide, shows the up-down resize cursor.
            // Dragging it to row 150.5 must leave the line offset at 150.
            Ui.Mouse(view, "OnMouseMove", MouseButtons.None, at(30, 100));
            Assert.Equal(Cursors.SizeNS, view.Cursor);
            Ui.Mouse(view, "OnMouseDown", MouseButtons.Left, at(30, 100));
            Ui.Mouse(view, "OnMouseMove", MouseButtons.Left, at(30, 150.5f));
            Ui.Mouse(view, "OnMouseUp", MouseButtons.Left, at(30, 150.5f));
            Assert.Equal(150, Get<int>(form, "_lineProfileOffset"));
            NextFrame(form);
            // Green(150) is 100 along the whole new line.
            Assert.All(Plotted(form, "ctrlLineProfile").G, g => Assert.Equal(Green(150), g));

            Ui.Mouse(view, "OnMouseMove", MouseButtons.None, at(200, 30));
            Assert.Equal(Cursors.SizeWE, view.Cursor);
            Ui.Mouse(view, "OnMouseDown", MouseButtons.Left, at(200, 30));
            // The drag ends 40 columns past the right edge, but the column offset stops at Width -
            // 1 = 255, the last column. The profile's red is then 255 on every row.
            Ui.Mouse(view, "OnMouseMove", MouseButtons.Left, at(Width + 40, 30));
            Ui.Mouse(view, "OnMouseUp", MouseButtons.Left, at(Width + 40, 30));
            Assert.Equal(Width - 1, Get<int>(form, "_columnProfileOffset"));
            NextFrame(form);
            Assert.All(Plotted(form, "ctrlColumnProfile").R, r => Assert.Equal(Width - 1, r));

            // Point (60, 60) lies away from both guides, so the cursor goes back to the default.
            Ui.Mouse(view, "OnMouseMove", MouseButtons.None, at(60, 60));
            Assert.Equal(Cursors.Default, view.Cursor);
        }

        [Fact]
        public void GuideHitBandsAndClamps()
        {
            Form1 form = Start();
            ChooseDevice(form, _image);
            ScrollZoomWindow view = View(form);
            view.Zoom = 1;
            // At zoom 1 the hit bands are measured in window pixels around the starting guides. An
            // offset of 7 on either side still hits, and 8 does not.
            PointF line = view.WindowPointFromDataPoint(new PointF(30, 100));
            // IsPointOverLineProfile is called by name with a window Point. The offset is added to
            // the guide's window y before the cast to int.
            Func<float, bool> overLine = dy => (bool)Ui.Call(form, "IsPointOverLineProfile", new Point((int)line.X, (int)(line.Y + dy)));
            PointF column = view.WindowPointFromDataPoint(new PointF(200, 30));
            Func<float, bool> overColumn = dx => (bool)Ui.Call(form, "IsPointOverColumnProfile", new Point((int)(column.X + dx), (int)column.Y));

            Assert.True(overLine(7) && overLine(-7) && overColumn(7) && overColumn(-7));
            Assert.False(overLine(8) || overLine(-8) || overColumn(8) || overColumn(-8));

            // Where the bands cross, the line guide wins; a drag above the image stops at row 0.
            PointF cross = view.WindowPointFromDataPoint(new PointF(200, 100));
            // Pressing at (200, 100) hits both bands. Releasing at y -50, above the window, must
            // move only the line offset, down to 0. The column stays 200 despite the 30 pixel
            // sideways move.
            Ui.Mouse(view, "OnMouseDown", MouseButtons.Left, cross);
            Ui.Mouse(view, "OnMouseMove", MouseButtons.Left, new PointF(cross.X + 30, -50));
            Ui.Mouse(view, "OnMouseUp", MouseButtons.Left, new PointF(cross.X + 30, -50));
            Assert.Equal(0, Get<int>(form, "_lineProfileOffset"));
            Assert.Equal(200, Get<int>(form, "_columnProfileOffset"));

            // Stopped, the guides cannot be hit.
            Click(form, "btnLive");
            Assert.False(overLine(0) || overColumn(0));
        }

        [Fact]
        public void StopLiveHidesTheProfilesAndStartLiveShowsThemAgain()
        {
            Form1 form = Start();
            ChooseDevice(form, _image);

            Click(form, "btnLive");
            AssertLive(form, false);

            Click(form, "btnLive");
            AssertLive(form, true);
        }

        [Fact]
        public void PropertiesOpensTheDevicesDialog()
        {
            Form1 form = Start();
            ChooseDevice(form, _image);

            // With a device chosen, Properties must bring up a dialog, which the handler closes.
            Form dialog = Ui.AnswerDialog(() => Click(form, "btnProperties"), d => d.Close());

            Assert.NotNull(dialog);
        }

        [Fact]
        public void ALostDeviceIsReported()
        {
            Form1 form = Start();
            ChooseDevice(form, _image);

            // The lambda deletes the image while video runs. The assertions then expect an Error
            // box naming the lost file.
            Form dialog = Ui.AnswerDialog(() => { File.Delete(_image); Ui.Pump(600); }, d => d.Close());

            Assert.Equal("camera.png lost.", Ui.Get<string>(dialog, "msgbox_text"));
            Assert.Equal("Error", dialog.Text);
        }

        [Fact]
        public void ChartMenuSwitchesModes()
        {
            Form1 form = Start();
            ChooseDevice(form, _image);
            NextFrame(form);
            Control chart = Get<Control>(form, "ctrlLineProfile");
            // _menu is the chart's context menu. mode reads one of the chart's named flags, and
            // count counts the snapshot pixels of one exact colour.
            ContextMenuStrip menu = Ui.Get<ContextMenuStrip>(chart, "_menu");
            Func<string, bool> mode = name => Ui.Get<bool>(chart, name);
            Func<Color, int> count = color => Count(Ui.Snap(chart), c => c.ToArgb() == color.ToArgb());

            // A right click at (20, 20) inside the chart must open the menu.
            Ui.Mouse(chart, "OnMouseClick", MouseButtons.Right, new PointF(20, 20));
            Assert.True(menu.Visible);
            Assert.Equal(new[] { "RGB", "Fading History", "Running Average" }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
            Assert.True(mode("EnableRGBMode") && !mode("EnableFadingHistory") && !mode("EnableRunningAverage"));
            // RGB mode starts on, with red and blue curves and no DarkSlateGray pixels.
            Assert.True(count(Color.Red) > 0 && count(Color.Blue) > 0);
            Assert.Equal(0, count(Color.DarkSlateGray));

            // Each click flips its item: RGB turns off while Fading History and Running Average
            // turn on. DarkSlateGray then appears and red is gone.
            menu.Items[0].PerformClick();
            menu.Items[1].PerformClick();
            menu.Items[2].PerformClick();
            Assert.True(!mode("EnableRGBMode") && mode("EnableFadingHistory") && mode("EnableRunningAverage"));
            Assert.True(count(Color.DarkSlateGray) > 0);
            Assert.Equal(0, count(Color.Red));
            menu.Close();
        }

        [Fact]
        public void ChartsDrawTheSettingsNumberOfDottedLinesAndFadeTheHistory()
        {
            Form1 form = Start();
            Control chart = Get<Control>(form, "ctrlLineProfile");
            // Two flat profiles are fed straight to the chart with no device, 200 first and then
            // 40, so the 200 line becomes history.
            Ui.Call(chart, "UpdateData", Flat(Color.FromArgb(200, 200, 200)));
            Ui.Call(chart, "UpdateData", Flat(Color.FromArgb(40, 40, 40)));

            // With 256 levels and 4 lines, they lie at 64, 128, 192 and 256.
            Bitmap drawn = Ui.Snap(chart);
            // A row counts as dotted if any pixel at x = 10..17 is black. Several columns are
            // scanned so a gap in the dots on one column is not missed.
            int[] dotted = Enumerable.Range(0, chart.ClientSize.Height)
                .Where(y => Enumerable.Range(0, 8).Any(x => drawn.GetPixel(10 + x, y).ToArgb() == Color.Black.ToArgb())).ToArray();
            // The count must equal both the setting and 4, which also pins the setting's value.
            Assert.Equal(Properties.Settings.Default.DottedLines, dotted.Length);
            Assert.Equal(4, dotted.Length);

            // The frame before shows, faintly, only with Fading History.
            int old = (int)(chart.ClientSize.Height / 256f * (256 - 200));
            Func<Bitmap, bool> oldShows = bitmap => Enumerable.Range(old - 1, 3).Any(y => bitmap.GetPixel(chart.Width / 2, y).ToArgb() != Color.White.ToArgb());
            Assert.False(oldShows(drawn));
            // Item 1 is Fading History, turned on here.
            Ui.Get<ContextMenuStrip>(chart, "_menu").Items[1].PerformClick();
            Assert.True(oldShows(Ui.Snap(chart)));

            // A frame from another thread waits for the UI thread, which paints the history.
            Profile gray = Flat(Color.Gray);
            // UpdateData runs on a second thread. While this thread sleeps it does no UI work, so
            // after 300 ms the chart must still hold the older profile. Gray is plotted only once
            // the thread has ended.
            var camera = new Thread(() => Ui.Call(chart, "UpdateData", gray));
            camera.Start();
            Thread.Sleep(300);
            Assert.NotSame(gray, Plotted(form, "ctrlLineProfile"));
            Ui.WaitFor(() => !camera.IsAlive);
            Assert.Same(gray, Plotted(form, "ctrlLineProfile"));
        }

        static Profile Flat(Color color)
        {
            // One row of 64 pixels in one colour becomes a line profile of row 0. The bitmap is
            // disposed on return, after the profile is built.
            using (var bitmap = new Bitmap(64, 1))
            {
                for (int x = 0; x < 64; x++)
                    bitmap.SetPixel(x, 0, color);
                return Profile.CreateLineProfile(bitmap, 0);
            }
        }

        static int Count(Bitmap bitmap, Func<Color, bool> match)
        {
            // Counts the pixels for which match is true, scanning row by row with GetPixel.
            int n = 0;
            for (int y = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++)
                    if (match(bitmap.GetPixel(x, y)))
                        n++;
            return n;
        }

        [Fact]
        public void ImageViewZoomsPansAndCentres()
        {
            Form1 form = Start();
            ChooseDevice(form, _image);
            NextFrame(form);
            ScrollZoomWindow view = View(form);
            Action centred = () =>
            {
                // Centred means the image's left and right margins, and its top and bottom
                // margins, agree within 1.01 pixels.
                RectangleF image = view.WindowRectFromDataRect(new RectangleF(0, 0, Width, Height));
                Assert.Equal(view.Width - image.Right, image.Left, 1.01);
                Assert.Equal(view.Height - image.Bottom, image.Top, 1.01);
            };
            view.Zoom = 1;
            centred();

            // The wheel zooms by 1.2, and the cursor follows the image point under it.
            Point mouse = view.WindowPointFromDataPoint(new PointF(8.5f, 10.5f)).Round();
            Ui.Mouse(form, "OnMouseWheel", MouseButtons.None, mouse + (Size)view.Parent.Location, 120);
            Assert.Equal(1.2f, view.Zoom, 3);
            // After the zoom, the data point under the screen cursor must still fall in pixel (8,
            // 10), and the image must stay centred.
            PointF under = view.DataPointFromWindowPoint(view.PointToClient(Cursor.Position));
            Assert.Equal(new Point(8, 10), new Point((int)under.X, (int)under.Y));
            centred();

            // Right-drag pans by the drag over the zoom.
            view.Zoom = 4;
            PointF before = view.DataPointFromWindowPoint(PointF.Empty);
            // The drag from (300, 200) to (276, 188) moves -24 and -12 window pixels. At zoom 4
            // the top-left data point must move by +6 and +3, against the mouse.
            Ui.Mouse(view, "OnMouseDown", MouseButtons.Right, new PointF(300, 200));
            Ui.Mouse(view, "OnMouseMove", MouseButtons.Right, new PointF(276, 188));
            Ui.Mouse(view, "OnMouseUp", MouseButtons.Right, new PointF(276, 188));
            PointF after = view.DataPointFromWindowPoint(PointF.Empty);
            Assert.Equal(6, after.X - before.X, 3);
            Assert.Equal(3, after.Y - before.Y, 3);

            // Double-click shows 1:1.
            Ui.Mouse(view, "OnMouseDoubleClick", MouseButtons.Left, new PointF(300, 200));
            Assert.Equal(1, view.Zoom);
            centred();
        }

        [Fact]
        public void BuildCorrectedRectangleCapsOnlyTheSize()
        {
            // The form is never shown; BuildCorrectedRectangle is called on it directly.
            Form1 form = new Form1();
            _forms.Add(form);
            using (var bitmap = new Bitmap(640, 480))
            {
                // Passes the location and size of r, and a 640 x 480 bitmap, to
                // BuildCorrectedRectangle.
                Func<Rectangle, Rectangle> correct = r => (Rectangle)Ui.Call(form, "BuildCorrectedRectangle", r.Location, r.Size, bitmap);

                // A width of 800 from x 5 is cut to 640 - 5 = 635, and a height of 100 from y 400
                // to 480 - 400 = 80. Locations stay as given, and a rectangle that fits passes
                // unchanged.
                Assert.Equal(new Rectangle(5, 7, 635, 1), correct(new Rectangle(5, 7, 800, 1)));
                Assert.Equal(new Rectangle(3, 400, 1, 80), correct(new Rectangle(3, 400, 1, 100)));
                Assert.Equal(new Rectangle(3, 2, 100, 50), correct(new Rectangle(3, 2, 100, 50)));
            }
        }
    }
}
