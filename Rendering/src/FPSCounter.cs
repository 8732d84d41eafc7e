using System;
using System.Collections.Generic;
using System.Linq;

namespace LineProfiler.Rendering
{
    class FPSCounter
    {
        public TimeSpan MeasurementPeriod { get; set; }
        LinkedList<DateTime> _frameTimes = new LinkedList<DateTime>();

        public FPSCounter()
        {
            this.MeasurementPeriod = TimeSpan.FromSeconds(5);
        }

        /// <summary>
        /// Timestamps older than MeasurementPeriod before this frame are dropped, so the list
        /// always keeps at least the newest frame.
        /// </summary>
        public void NotifyFrame()
        {
            var now = DateTime.Now;
            _frameTimes.AddLast(now);
            while (now - _frameTimes.First.Value > this.MeasurementPeriod)
            {
                _frameTimes.RemoveFirst();
            }
        }

        /// <summary>
        /// Frames are counted as intervals, so 11 frames spread over 2 seconds give 5 fps. Fewer
        /// than two frames, or frames all in one clock tick, give 0.
        /// </summary>
        public double CalcFPS()
        {
            if (_frameTimes.Count < 2 || _frameTimes.Last.Value == _frameTimes.First.Value)
            {
                return 0;
            }
            else
            {
                return (_frameTimes.Count - 1) / (_frameTimes.Last.Value - _frameTimes.First.Value).TotalSeconds;
            }
        }
    }
}
