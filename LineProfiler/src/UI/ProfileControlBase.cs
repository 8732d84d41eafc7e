/*
 * Abstract control that paints the current Profile, either as one luminance curve or as red, green
 * and blue curves, over dotted grid lines. It can also show a fading trail of earlier frames and a
 * per-sample running average. UpdateData moves the current frame into a bounded queue and requests
 * a repaint, and the Paint handler draws from that state. Subclasses only supply
 * TransformCoordinate, and every line drawn passes through it. A right-click menu toggles the
 * three display flags through data bindings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;

namespace LineProfiler.UI
{
    abstract class ProfileControlBase : UserControl
    {
        public int HistoryLength { get; private set; }

        public bool EnableRGBMode { get; set; }

        public bool EnableFadingHistory { get; set; }

        public bool EnableRunningAverage { get; set; }

        protected Profile _data = Profile.CreateDefault();

        /// <summary>
        /// Holds only earlier frames, never the one in _data. It is capped at HistoryLength
        /// entries, with the oldest at the front.
        /// </summary>
        Queue<Profile> _history = new Queue<Profile>();

        public ProfileControlBase()
        {
            HistoryLength = 12;

            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            // Opaque stops the background from being erased, so the Paint handler fills the area
            // white itself.
            this.SetStyle(ControlStyles.Opaque, true);
            this.Paint += new PaintEventHandler(ProfileControlBase_Paint);
            this.MouseClick += new MouseEventHandler(ProfileControlBase_MouseClick);
            // OnPropertyChanged pushes a checkbox change to the bound property straight away, not
            // when focus leaves.
            this.DataBindings.DefaultDataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            _menu = new ContextMenuStrip();
            ToolStripMenuItem channelItem = (ToolStripMenuItem)_menu.Items.Add("RGB");
            // RGB mode starts on. Fading history and running average start off.
            channelItem.Checked = channelItem.CheckOnClick = true;
            ToolStripMenuItem fadingItem = (ToolStripMenuItem)_menu.Items.Add("Fading History");
            fadingItem.CheckOnClick = true;
            ToolStripMenuItem averageItem = (ToolStripMenuItem)_menu.Items.Add("Running Average");
            averageItem.CheckOnClick = true;
            averageItem.Checked = false;

            this.DataBindings.Add("EnableRGBMode", channelItem, "Checked");
            this.DataBindings.Add("EnableFadingHistory", fadingItem, "Checked");
            this.DataBindings.Add("EnableRunningAverage", averageItem, "Checked");
        }

        void ProfileControlBase_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                _menu.Show(PointToScreen(e.Location));
            }
        }

        /// <summary>
        /// This is taken from the Y array. TransformCoordinate(PixelCount, v) therefore reaches the
        /// far edge of the graph.
        /// </summary>
        protected int PixelCount { get { return _data.Y.Length; } }

        protected Size GraphSize { get { return ClientSize; } }

        protected abstract PointF TransformCoordinate(int x, int y);

        void DrawProfile(Graphics g, Color color, int alpha, int width, int[] data)
        {
            // Each array element becomes one point: its index is the x argument and its value is
            // the y argument.
            PointF[] points = data.Select((val, index) => TransformCoordinate(index, val)).ToArray();

            using (Pen pen = new Pen(Color.FromArgb(alpha, color), width))
                g.DrawLines(pen, points);
        }

        void DrawProfile(Graphics g, Color color, int width, int[] data)
        {
            DrawProfile(g, color, 255, width, data);
        }

        private int[] CalcAverage(Profile head, IEnumerable<Profile> tail, Func<Profile, int[]> dataSelector)
        {
            // Copies the head's array so the sums don't change the frame itself. The result has
            // the head's length, and any extra elements in older frames are ignored.
            int[] average = dataSelector(head).ToArray();

            int count = 1;
            foreach (var p in tail)
            {
                var temp = dataSelector(p);
                for (int i = 0; i < average.Length; i++)
                    if (i < average.Length && i < temp.Length)
                        average[i] += temp[i];
                        
                count++;
            }

            // Uses integer division, so results round down. For example, 10 and 11 give 21 / 2 =
            // 10.
            return average.Select(x => x / count).ToArray();
        }

        void ProfileControlBase_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.FillRectangle(Brushes.White, e.ClipRectangle);

            Pen dashedLine = new Pen(Color.Black);
            dashedLine.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            // Integer division. For example, MaxValue 255 with 4 lines gives a gap of 63, so lines
            // are drawn at values 63, 126, 189 and 252.
            int gapSize = _data.MaxValue / Properties.Settings.Default.DottedLines;
            for (int i = 1; i <= Properties.Settings.Default.DottedLines; ++i)
            {
                e.Graphics.DrawLine(dashedLine, TransformCoordinate(0, gapSize * i), TransformCoordinate(PixelCount, gapSize * i));
            }
            dashedLine.Dispose();

            if (EnableRGBMode)
            {
                if (EnableFadingHistory)
                {
                    for (int i = 0; i < _history.Count; ++i)
                    {
                        // Alpha rises with queue position. The oldest frame (i = 0) is fully
                        // transparent, and the newest of 12 gets alpha 44.
                        DrawProfile(e.Graphics, Color.Red, 4 * i, 1, _history.ElementAt(i).R);
                        DrawProfile(e.Graphics, Color.Green, 4 * i, 1, _history.ElementAt(i).G);
                        DrawProfile(e.Graphics, Color.Blue, 4 * i, 1, _history.ElementAt(i).B);
                    }
                }
                if (EnableRunningAverage)
                {
                    // Averages the current frame together with every frame in the history queue.
                    var average = CalcAverage(_data, _history, (p) => p.R);
                    DrawProfile(e.Graphics, Color.Red, 2, average);
                    average = CalcAverage(_data, _history, (p) => p.G);
                    DrawProfile(e.Graphics, Color.Green, 2, average);
                    average = CalcAverage(_data, _history, (p) => p.B);
                    DrawProfile(e.Graphics, Color.Blue, 2, average);
                }
                else
                {
                    DrawProfile(e.Graphics, Color.Red, 2, _data.R);
                    DrawProfile(e.Graphics, Color.Green, 2, _data.G);
                    DrawProfile(e.Graphics, Color.Blue, 2, _data.B);
                }
            }
            else
            {
                if (EnableFadingHistory)
                {
                    for (int i = 0; i < _history.Count; ++i)
                        DrawProfile(e.Graphics, Color.DarkSlateGray, 4 * i, 1, _history.ElementAt(i).Y);
                }
                if (EnableRunningAverage)
                {
                    var average = CalcAverage(_data, _history, (p) => p.Y);
                    DrawProfile(e.Graphics, Color.DarkSlateGray, 2, average);
                }
                else
                {
                    DrawProfile(e.Graphics, Color.DarkSlateGray, 2, _data.Y);
                }
            }
        }

        public void UpdateData(Profile data)
        {
            // A frame from another thread is handed to the UI thread, which paints from the queue.
            if (InvokeRequired)
            {
                try
                {
                    // If Invoke throws InvalidOperationException, the frame is dropped without
                    // being stored.
                    this.Invoke(new Action<Profile>(UpdateData), data);
                }
                catch (InvalidOperationException) { }
                return;
            }

            // The outgoing frame is queued before it is replaced. Once the count passes
            // HistoryLength, the oldest frame is discarded, so the queue never holds more than 12
            // frames.
            _history.Enqueue(_data);
            if (_history.Count > HistoryLength)
            {
                _history.Dequeue();
            }
            _data = data;
            try
            {
                if (Created)
                {
                    // The control is only invalidated once its window has been created, and the
                    // repaint itself happens later, in the Paint handler.
                    this.Invoke(new Action(Invalidate));
                }
            }
            catch (InvalidOperationException) { }
        }

        #region InitializeComponent
        /// <summary>
        /// Builds a context menu with a single checkable item, using the fields declared below.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.aToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(83, 26);
            // 
            // aToolStripMenuItem
            // 
            this.aToolStripMenuItem.CheckOnClick = true;
            this.aToolStripMenuItem.Name = "aToolStripMenuItem";
            this.aToolStripMenuItem.Size = new System.Drawing.Size(82, 22);
            this.aToolStripMenuItem.Text = "A";
            // 
            // ProfileControlBase
            // 
            this.Name = "ProfileControlBase";
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        private ContextMenuStrip contextMenuStrip1;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripMenuItem aToolStripMenuItem;
        /// <summary>
        /// Built in the constructor and shown at the cursor on a right click. Its three items are
        /// bound to the display flags.
        /// </summary>
        private ContextMenuStrip _menu;
    }
}
