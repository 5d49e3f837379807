using System;
using System.Diagnostics;
using System.Threading;
using Velteza.Common.Timing.Args;

namespace Velteza.Common.Timing
{
    /// <summary>
    /// A periodic timer on its own high-priority thread that keeps a steady period in milliseconds.
    /// It starts at once; when it is stopped, or its work throws, the finished callback runs once on the timer thread.
    /// </summary>
    public sealed class TimerRT : IDisposable
    {
        private readonly Action work;
        private readonly Action<TimerRtOnFinishedArgs> finished;
        private readonly long periodTicks;
        private readonly Thread thread;
        private volatile bool stopRequested;

        /// <summary>
        /// Starts a timer that runs <paramref name="work"/> every <paramref name="periodMilliseconds"/>.
        /// </summary>
        public TimerRT(Action work, Action<TimerRtOnFinishedArgs> finished, int periodMilliseconds)
        {
            if (periodMilliseconds <= 0)
                throw new ArgumentOutOfRangeException(nameof(periodMilliseconds));

            this.work = work ?? throw new ArgumentNullException(nameof(work));
            this.finished = finished;
            periodTicks = Stopwatch.Frequency * periodMilliseconds / 1000;
            thread = new Thread(Run) { IsBackground = true, Priority = ThreadPriority.Highest, Name = nameof(TimerRT) };
            thread.Start();
        }

        /// <summary>
        /// Asks the timer to stop after the current run of its work.
        /// </summary>
        public void Stop()
        {
            stopRequested = true;
        }

        /// <summary>
        /// Stops the timer and waits for its thread to end (unless called from the timer thread).
        /// </summary>
        public void Dispose()
        {
            Stop();
            if (Thread.CurrentThread != thread && thread.IsAlive)
                thread.Join();
        }

        private void Run()
        {
            Exception failure = null;
            var clock = Stopwatch.StartNew();
            var due = periodTicks;
            try
            {
                while (!stopRequested)
                {
                    var wait = due - clock.ElapsedTicks;
                    if (wait > 0)
                    {
                        var milliseconds = (int)(wait * 1000 / Stopwatch.Frequency);
                        if (milliseconds > 1)
                            Thread.Sleep(milliseconds - 1);
                        else
                            Thread.Yield();
                        continue;
                    }

                    work();
                    due += periodTicks;
                    if (clock.ElapsedTicks - due > periodTicks * 10)
                        due = clock.ElapsedTicks + periodTicks;
                }
            }
            catch (Exception e)
            {
                failure = e;
                stopRequested = true;
            }

            finished?.Invoke(new TimerRtOnFinishedArgs(failure));
        }
    }
}
