using System;

namespace Velteza.Common.Timing.Args
{
    /// <summary>
    /// How a <see cref="TimerRT"/> ended: stopped (no exception) or by an exception of its work.
    /// </summary>
    public class TimerRtOnFinishedArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments.
        /// </summary>
        public TimerRtOnFinishedArgs(Exception exception)
        {
            Exception = exception;
        }

        /// <summary>
        /// The exception that ended the timer, or null when it was stopped.
        /// </summary>
        public Exception Exception { get; }
    }
}
