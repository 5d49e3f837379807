/*
 * Runs a callback on the creating thread's dispatcher once each interval; the timer is not started
 * here, and Reset starts or restarts the countdown.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Dorroro.Utilities.SerializableCollections
{
    public class RefreshTimer : DispatcherTimer
    {
        public RefreshTimer(int milliseconds, EventHandler<EventArgs> callback) : base(DispatcherPriority.Normal, Dispatcher.CurrentDispatcher)
        {
            // Clamps to at least one millisecond, so 0 or -5 becomes 1 ms.
            Interval = new TimeSpan(0, 0, 0, 0, Math.Max(milliseconds, 1));
            WeakEventManager<RefreshTimer, EventArgs>.AddHandler(this, "Tick", callback);
        }

        public void Reset()
        {
            Stop();
            // Stopping first makes the full interval count again from now.
            Start();
        }
    }
}
