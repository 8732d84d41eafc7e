// Stand-in for the camera library TIS.Imaging, which no package registry serves. It holds only
// the members that Form1 calls. Its "device" is an image file: live video reads that file afresh
// about ten times a second, so an edited file shows at once and a deleted one loses the device.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;

namespace TIS.Imaging
{
    public class ImageBuffer
    {
        public Bitmap Bitmap { get; internal set; }
    }

    public class ICImagingControl
    {
        public class ImageAvailableEventArgs : EventArgs
        {
            public ImageBuffer ImageBuffer { get; internal set; }
        }

        public class DeviceLostEventArgs : EventArgs
        {
            public string Device { get; internal set; }
        }

        private readonly Timer _timer = new Timer { Interval = 100 };

        /// <summary>
        /// Path of the image file that is the open device, or null.
        /// </summary>
        private string _device;

        public event EventHandler<ImageAvailableEventArgs> ImageAvailable;
        public event EventHandler<DeviceLostEventArgs> DeviceLost;

        public ICImagingControl()
        {
            _timer.Tick += (sender, e) => CaptureFrame();
        }

        public bool LiveCaptureContinuous { get; set; }

        public bool DeviceValid { get { return _device != null; } }

        public bool LiveVideoRunning { get { return _timer.Enabled; } }

        public int LiveDisplayOutputWidth { get; private set; }

        public int LiveDisplayOutputHeight { get; private set; }

        /// <summary>
        /// Throws when the file is no readable image; the device then stays as it was.
        /// </summary>
        private void OpenDevice(string file)
        {
            using (Bitmap frame = ReadFrame(file))
            {
                LiveDisplayOutputWidth = frame.Width;
                LiveDisplayOutputHeight = frame.Height;
            }
            _device = file;
        }

        private static Bitmap ReadFrame(string file)
        {
            // Read from memory, so the file is not held open and can be edited or deleted.
            using (Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(file))))
                return new Bitmap(image);
        }

        private void CaptureFrame()
        {
            Bitmap frame;
            try
            {
                frame = ReadFrame(_device);
            }
            catch (Exception)
            {
                string name = Path.GetFileName(_device);
                LiveStop();
                _device = null;
                DeviceLost?.Invoke(this, new DeviceLostEventArgs { Device = name });
                return;
            }
            LiveDisplayOutputWidth = frame.Width;
            LiveDisplayOutputHeight = frame.Height;
            if (LiveCaptureContinuous)
                ImageAvailable?.Invoke(this, new ImageAvailableEventArgs { ImageBuffer = new ImageBuffer { Bitmap = frame } });
        }

        /// <summary>
        /// The state is the device's file. Throws when the state file or the image is missing.
        /// The device is always opened, whatever the second argument says.
        /// </summary>
        public void LoadDeviceStateFromFile(string file, bool openDevice)
        {
            OpenDevice((string)XElement.Load(file).Attribute("file"));
        }

        public void SaveDeviceStateToFile(string file)
        {
            new XElement("device", new XAttribute("file", _device)).Save(file);
        }

        /// <summary>
        /// Lets the user pick an image file as the device. OK opens it; a file that is no readable
        /// image is refused, the device stays as it was and the result is Cancel.
        /// </summary>
        public DialogResult ShowDeviceSettingsDialog()
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = "Device";
                dialog.Filter = "Images|*.png;*.bmp;*.jpg;*.jpeg;*.gif;*.tif;*.tiff|All files|*.*";
                // Start in a folder that exists, so that a typed path is taken.
                dialog.InitialDirectory = DeviceValid ? Path.GetDirectoryName(_device) : Environment.CurrentDirectory;
                DialogResult result = dialog.ShowDialog();
                try
                {
                    if (result == DialogResult.OK)
                        OpenDevice(dialog.FileName);
                    return result;
                }
                catch (Exception)
                {
                    MessageBox.Show(string.Format("{0} is no readable image.", Path.GetFileName(dialog.FileName)), "Device");
                    return DialogResult.Cancel;
                }
            }
        }

        public void ShowPropertyDialog()
        {
            MessageBox.Show(string.Format("{0}\n{1} x {2}", Path.GetFileName(_device), LiveDisplayOutputWidth, LiveDisplayOutputHeight), "Properties");
        }

        public void LiveStart()
        {
            if (!DeviceValid)
                throw new InvalidOperationException("No device is open.");
            _timer.Start();
        }

        public void LiveStop()
        {
            _timer.Stop();
        }
    }
}
