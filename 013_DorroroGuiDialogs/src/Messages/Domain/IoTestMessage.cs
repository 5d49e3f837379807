namespace Dorroro.Gui.Dialogs.Messages.Domain
{
    /// <summary>
    /// What a dialog shows for one IO test message: its text, the state of the running job and
    /// which follow-up step it offers.
    /// </summary>
    public class IoTestMessage
    {
        public string Message { get; set; }

        public bool IsPreparing { get; set; }

        public bool IsProcessing { get; set; }

        public bool IsSuccessful { get; set; }

        public bool IsFailed { get; set; }

        /// <summary>
        /// The device is not configured as the job needs; the dialog offers the device setup.
        /// </summary>
        public bool ShowConfiguration { get; set; }

        /// <summary>
        /// The device holds modules that no device description names; the dialog offers the
        /// device description manager.
        /// </summary>
        public bool ShowGsdml { get; set; }
    }
}
