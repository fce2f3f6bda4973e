/*
 * Wraps the Windows multimedia timer to raise Tick periodically at Interval milliseconds. Start
 * sets the system timer resolution to 1 ms, creates a periodic native timer whose callback raises
 * Tick, and records its id. Stop kills that timer and releases the resolution. A nonzero timerID
 * marks a running timer, so repeated Start or Stop calls do nothing. Tick is raised from the
 * native callback, not from the thread that called Start.
 */
using System;
using System.Runtime.InteropServices;

namespace SyriRio.UI.Playback
{
    public class MultimediaTimer
    {
        /// <summary>
        /// Held in a field so the delegate stays reachable while native code holds its callback
        /// pointer.
        /// </summary>
        private TimerEventHandler handler;
        private const int TIME_PERIODIC = 1;
        private const int EVENT_TYPE = TIME_PERIODIC;
        private int timerID;

        [DllImport("winmm.dll")]
        static extern Int32 timeSetEvent(Int32 delay, Int32 resolution,
                                         TimerEventHandler handler,
                                         IntPtr user, Int32 eventType);
        [DllImport("winmm.dll")]
        static extern Int32 timeKillEvent(Int32 id);

        [DllImport("winmm.dll")]
        static extern Int32 timeBeginPeriod(Int32 msec);
        [DllImport("winmm.dll")]
        static extern Int32 timeEndPeriod(Int32 msec);

        private delegate void TimerEventHandler(Int32 id, Int32 msg, IntPtr user,
                                                Int32 dw1, Int32 dw2);

        public event EventHandler Tick;

        private int interval = 1;
        public int Interval
        {
            get { return interval; }
            set
            {
                // Zero or negative values are ignored and the previous interval is kept, so new
                // MultimediaTimer(0) runs at the default 1 ms.
                if (value <= 0) { return; }
                interval = value;
            }
        }

        public MultimediaTimer(int interval)
        {
            Interval = interval;
        }

        public void Start()
        {
            if (timerID != 0) { return; }
            timeBeginPeriod(1);
            handler = new TimerEventHandler(TimerHandler);
            // Interval is read only here, so changing it later takes effect on the next Start.
            timerID = timeSetEvent(interval, 0, handler, IntPtr.Zero, EVENT_TYPE);
            // A timer that could not be created leaves nothing for Stop, so the resolution is
            // released here.
            if (timerID == 0) { timeEndPeriod(1); }
        }

        private void TimerHandler(Int32 id, Int32 msg, IntPtr user, Int32 dw1, Int32 dw2)
        {
            Tick?.Invoke(this, new EventArgs());
        }

        public void Stop()
        {
            // Each successful Start is matched by exactly one timeEndPeriod here.
            if (timerID == 0) { return; }
            timeKillEvent(timerID);
            timeEndPeriod(1);
            timerID = 0;
        }

        public bool Enabled
        {
            get { return (timerID != 0); }
        }
    }
}
