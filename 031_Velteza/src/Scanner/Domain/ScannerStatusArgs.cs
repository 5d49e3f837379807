namespace Velteza.Scanner.Domain
{
    using System;

    /// <summary>
    /// Tells which step a scan reached, whether it still runs and what went wrong, if anything.
    /// </summary>
    public class ScannerStatusArgs : EventArgs
    {
        public ScannerStatusArgs(ScannerState scannerStatus, bool isScanning, Exception exception = null)
        {
            this.ScannerStatus = scannerStatus;
            this.IsScanning = isScanning;
            this.Exception = exception;
        }

        public ScannerState ScannerStatus { get; private set; }

        public bool IsScanning { get; private set; }

        public Exception Exception { get; private set; }
    }
}
