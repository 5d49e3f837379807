namespace Dorroro.Common.Events
{
    using System;

    /// <summary>
    /// Args for observing the progress (10%, 11%, ...) of capture log processing.
    /// </summary>
    public class ProgressUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Percent is stored as given; nothing here clamps it to 0 to 100.
        /// </summary>
        public ProgressUpdatedEventArgs(int percent, string fileName)
        {
            this.Percent = percent;
            this.FileName = fileName;
        }

        public int Percent { get; private set; }

        public string FileName { get; private set; }
    }
}
