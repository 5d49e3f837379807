namespace Dorroro.Common.Interfaces
{
    using System;
    using Dorroro.Common.Events;
    using Dorroro.Domain;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Runs the cyclic network scan on the selected adapter and reports its state.
    /// </summary>
    public interface INetworkScannerManager
    {
        /// <summary>
        /// Raised when the state of the scan changes.
        /// </summary>
        event EventHandler<DorroroStatusChangeEventArgs> StatusChanged;

        /// <summary>
        /// Raised when the selected adapter goes up or down.
        /// </summary>
        event EventHandler<AdapterStatusChangeEventArgs> AdapterStatusChanged;

        /// <summary>
        /// Raised after a scan cycle updated the devices of the online topology.
        /// </summary>
        event EventHandler DevicesUpdate;

        /// <summary>
        /// Raised at the end of a scan cycle, before the online topology takes the cycle's changes.
        /// </summary>
        event EventHandler<EventArgs> IdlePreprocessing;

        /// <summary>
        /// Raised when the scan stopped on an exception nobody expected.
        /// </summary>
        event EventHandler<ExceptionEventArgs> UnexpectedException;

        /// <summary>
        /// The factory the scanner builds its domain objects with.
        /// </summary>
        IScannerDomainFactory DomainFactory { get; }

        DorroroState ScannerStatus { get; }

        bool IsInitialized { get; }

        /// <summary>
        /// True while the scanner is started on an adapter.
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// True while a scan cycle runs.
        /// </summary>
        bool IsScanning { get; }

        /// <summary>
        /// True once a scan cycle has finished.
        /// </summary>
        bool IsScanFinished { get; }

        /// <summary>
        /// True once the devices of the current cycle are in the online topology.
        /// </summary>
        bool IsTopologyReady { get; }

        /// <summary>
        /// True while the user starts and stops scans himself instead of the cycle.
        /// </summary>
        bool IsManuallyControlled { get; }

        /// <summary>
        /// True when an adapter is selected and the scanner may start.
        /// </summary>
        bool IsStartPossible { get; }

        /// <summary>
        /// True while a scan runs that a service (not the user) asked for.
        /// </summary>
        bool IsServiceScanning { get; }

        bool IsServiceScanRequested { get; set; }

        bool IsServiceScanStopRequested { get; set; }

        /// <summary>
        /// Prepares the scanner on the selected adapter.
        /// </summary>
        void Init();

        void Start();

        void Stop();

        /// <summary>
        /// Stops after the running cycle has finished.
        /// </summary>
        void SoftStop();

        /// <summary>
        /// Starts a new scan cycle; false when none could be started.
        /// </summary>
        bool Refresh();

        /// <summary>
        /// Sets the idle time between two scan cycles.
        /// </summary>
        void SetScannerCycle(uint scannerIdleTime);

        /// <summary>
        /// Starts capturing the frames of the adapter.
        /// </summary>
        void StartCapture();

        void StopCapture();
    }
}
