namespace Dorroro.Common.Events
{
    using System;

    /// <summary>
    /// Args for finishing of capture log processing.
    /// </summary>
    public class ProcessingFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries no data; receiving the event is the only signal.
        /// </summary>
        public ProcessingFinishedEventArgs()
        {
        }
    }
}
