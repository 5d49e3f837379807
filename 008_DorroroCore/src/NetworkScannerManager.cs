using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Threading;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Domain.Factories;
using Dorroro.Scanner;
using Dorroro.Utilities;
using PcapDotNet.Core;
using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Services.Interfaces;

namespace Dorroro.Core
{
    /// <summary>
    /// Runs the product's scanner (its chain of phases) on the adapter selected in the adapters
    /// manager, maps the scanner's states onto Dorroro states and, at the end of each cycle, makes
    /// the online topology ready.
    /// </summary>
    public class NetworkScannerManager : INetworkScannerManager, IDisposable
    {
        private readonly INetworkAdaptersManager adaptersManager;
        private readonly ITopologyManager topologyManager;
        private readonly IOptionsManagerV2 optionsManager;
        private readonly Dispatcher dispatcher;
        private ScannerState scannerState = ScannerState.Stopped;
        private bool isSoftStopRequested;

        /// <summary>
        /// Built on the thread of the dispatcher that the topology belongs to: the scanner and the
        /// end of each cycle change the topology through it.
        /// </summary>
        public NetworkScannerManager(INetworkAdaptersManager adaptersManager, ITopologyManager topologyManager, IOptionsManagerV2 optionsManager)
        {
            this.adaptersManager = adaptersManager;
            this.topologyManager = topologyManager;
            this.optionsManager = optionsManager;
            this.dispatcher = Dispatcher.CurrentDispatcher;
            DomainFactory = new ScannerTopologyFactory();
            // The manager follows the adapters manager itself and connects the scanner to the
            // selected adapter, so the scanner gets none.
            Scanner = new NetworkScanner(this.dispatcher, optionsManager, DomainFactory, null);
            Scanner.ScannerStatusChanged += ScannerStatusChanged;
            adaptersManager.PropertyChanged += AdaptersManagerPropertyChanged;
        }

        public event EventHandler<DorroroStatusChangeEventArgs> StatusChanged;

        public event EventHandler<AdapterStatusChangeEventArgs> AdapterStatusChanged;

        public event EventHandler DevicesUpdate;

        public event EventHandler<ExceptionEventArgs> UnexpectedException;

        public event EventHandler<EventArgs> IdlePreprocessing;

        /// <summary>
        /// The scanner that this manager runs.
        /// </summary>
        public NetworkScanner Scanner { get; private set; }

        public IScannerDomainFactory DomainFactory { get; private set; }

        public DorroroState ScannerStatus { get; private set; } = DorroroState.ScannerStopped;

        public bool IsInitialized { get; private set; }

        public bool IsRunning => Scanner.IsScanning;

        public bool IsScanning => Scanner.IsScanning && scannerState != ScannerState.Idle;

        public bool IsScanFinished { get; private set; }

        public bool IsTopologyReady { get; private set; }

        public bool IsManuallyControlled => Scanner.Settings.ManualNetworkScanner;

        public bool IsStartPossible => adaptersManager.IsAdapterSelected && adaptersManager.SelectedAdapter.IsNetworkAvailable;

        public bool IsServiceScanning { get; private set; }

        public bool IsServiceScanRequested { get; set; }

        /// <summary>
        /// Honoured at the next state of the scanner: a running service scan stops and the flag is
        /// cleared.
        /// </summary>
        public bool IsServiceScanStopRequested { get; set; }

        public void Init()
        {
            if (IsInitialized || !IsStartPossible)
            {
                return;
            }

            var adapter = adaptersManager.SelectedAdapter;
            if (adapter is INotifyPropertyChanged notifyingAdapter)
            {
                notifyingAdapter.PropertyChanged -= AdapterPropertyChanged;
                notifyingAdapter.PropertyChanged += AdapterPropertyChanged;
            }

            Scanner.Connect((IPacketDevice)adapter.Device, adapter.MacAddress, adapter.IpAddress, adapter.SubnetMask, adapter.UserIpAddress, adapter.Gateway, adapter.IpRanges);
            ((TopologyManager)topologyManager).OnlineTopology = (Topology)Scanner.DataManager.Topology;
            IsInitialized = true;
            AdapterStatusChanged?.Invoke(this, new AdapterStatusChangeEventArgs(true));
        }

        public void Start()
        {
            Init();
            if (!IsInitialized || Scanner.IsScanning)
            {
                return;
            }

            IsServiceScanning = IsServiceScanRequested;
            Scanner.Start();
        }

        public void Stop()
        {
            Scanner.Stop();
            IsServiceScanning = false;
        }

        /// <summary>
        /// Within a cycle the scanner stops at the cycle's end; between two cycles it stops at once.
        /// </summary>
        public void SoftStop()
        {
            if (IsScanning)
            {
                isSoftStopRequested = true;
            }
            else
            {
                Stop();
            }
        }

        public bool Refresh()
        {
            Init();
            if (!IsInitialized || IsScanning)
            {
                return false;
            }

            Scanner.Stop();
            Start();
            return true;
        }

        public void SetScannerCycle(uint scannerIdleTime)
        {
            optionsManager.SetOptionValue("ScannerIdleLength", (int)scannerIdleTime);
        }

        public void StartCapture()
        {
            if (IsInitialized && !Scanner.CaptureController.IsCapturing)
            {
                Scanner.CaptureController.StartCapture(Path.Combine(DorroroPath.DorroroScannerCapturePath, $"Scanner_{DateTime.Now:yyyyMMdd_HHmmss}.pcap"));
            }
        }

        public void StopCapture()
        {
            if (Scanner.CaptureController.IsCapturing)
            {
                Scanner.CaptureController.StopCapture();
            }
        }

        public void Dispose()
        {
            adaptersManager.PropertyChanged -= AdaptersManagerPropertyChanged;
            Scanner.Dispose();
        }

        private void ScannerStatusChanged(object sender, ScannerStatusArgs e)
        {
            scannerState = e.ScannerStatus;
            if (IsServiceScanStopRequested)
            {
                IsServiceScanStopRequested = false;
                if (IsServiceScanning)
                {
                    Stop();
                    return;
                }
            }

            var state = ToDorroroState(e.ScannerStatus);
            if (state == DorroroState.IdentifyDevices && ScannerStatus != DorroroState.IdentifyDevices)
            {
                IsScanFinished = false;
            }

            if (state == DorroroState.Idle)
            {
                // Queued behind the topology changes that the scanner gave to the dispatcher.
                dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(FinishCycle));
                return;
            }

            SetStatus(state);
        }

        /// <summary>
        /// The end of a cycle: the topology takes the changed ports and devices and builds its
        /// connections, the devices get their GSDML data, and the cycle is reported.
        /// </summary>
        private void FinishCycle()
        {
            try
            {
                IdlePreprocessing?.Invoke(this, EventArgs.Empty);
                var topology = topologyManager.OnlineTopology;
                // False before true: the topology processes its changes on every set.
                topology.IsTopologyReady = false;
                topology.IsTopologyReady = true;
                topologyManager.UpdateGsdmlOnlineTopology();
                topology.IsGsdmlUpdated = true;
                IsTopologyReady = true;
                IsScanFinished = true;
                IsServiceScanning = false;
                DevicesUpdate?.Invoke(this, EventArgs.Empty);
                SetStatus(DorroroState.Idle);
                if (isSoftStopRequested)
                {
                    isSoftStopRequested = false;
                    Stop();
                }
            }
            catch (Exception exception)
            {
                Stop();
                UnexpectedException?.Invoke(this, new ExceptionEventArgs(exception));
            }
        }

        private void SetStatus(DorroroState state)
        {
            if (state == DorroroState.ScannerStopped)
            {
                IsServiceScanning = false;
            }

            ScannerStatus = state;
            StatusChanged?.Invoke(this, new DorroroStatusChangeEventArgs(state));
        }

        private void AdaptersManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(INetworkAdaptersManager.SelectedAdapter) || !IsInitialized)
            {
                return;
            }

            // The scanner leaves the old adapter; Init connects it to the new one.
            Scanner.Disconnect();
            Scanner.DataManager.Clear();
            IsInitialized = false;
            IsTopologyReady = false;
            IsScanFinished = false;
            AdapterStatusChanged?.Invoke(this, new AdapterStatusChangeEventArgs(false));
        }

        /// <summary>
        /// Reports the link of the selected adapter going up or down; an adapter that is no longer
        /// selected is left.
        /// </summary>
        private void AdapterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender != adaptersManager.SelectedAdapter)
            {
                ((INotifyPropertyChanged)sender).PropertyChanged -= AdapterPropertyChanged;
                return;
            }

            if (e.PropertyName == nameof(INetworkAdapter.IsNetworkAvailable))
            {
                AdapterStatusChanged?.Invoke(this, new AdapterStatusChangeEventArgs(((INetworkAdapter)sender).IsNetworkAvailable));
            }
        }

        private static DorroroState ToDorroroState(ScannerState state)
        {
            switch (state)
            {
                case ScannerState.Stopped:
                    return DorroroState.ScannerStopped;
                case ScannerState.Idle:
                    return DorroroState.Idle;
                case ScannerState.Identify:
                case ScannerState.IdentifyDevices:
                case ScannerState.IdentifyController:
                case ScannerState.IdentifyingInterfaces:
                case ScannerState.IdentifyingIpForwardingDevices:
                case ScannerState.IdentifyingSubnetIpRangeDevices:
                case ScannerState.AssigningParameters:
                case ScannerState.UpdateDSCtable:
                case ScannerState.UpdatingDscTable:
                case ScannerState.SearchingIcmp:
                case ScannerState.ReadEpm:
                case ScannerState.ReadSnmp:
                    return DorroroState.IdentifyDevices;
                case ScannerState.ReadPdData:
                case ScannerState.ReadPdReal:
                    return DorroroState.ReadTopology;
                case ScannerState.ReadIm:
                case ScannerState.ReadIm0:
                case ScannerState.ReadIm0Data:
                    return DorroroState.ReadIM;
                case ScannerState.ReadModules:
                    return DorroroState.ReadModules;
                default:
                    return DorroroState.ReadDetails;
            }
        }
    }
}
