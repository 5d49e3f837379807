/*
 * Implements the interop contract as a thin adapter over services resolved from the Prism
 * container. Init resolves the adapter, scanner, core, indication, topology and I/O check managers
 * and subscribes to their events, after which each public method forwards to one of them. Scanner
 * status and device-update notifications arrive from the scanner manager and are re-raised on the
 * dispatcher of the thread that constructed the object, so subscribers run on that thread.
 * Topology-based properties read the topology manager's current online topology on each access.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;

using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Core;
using Dorroro.Domain;
using Dorroro.Domain.Interfaces;
using Dorroro.Interop.Abstract;
using Dorroro.IoCheckerApplication;

using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Domain.Interfaces;

using Prism.Ioc;

namespace Dorroro.Interop.Concrete
{
    /// <summary>
    /// Exported through MEF under the interface type, so consumers obtain it as IDorroroInterop;
    /// the IoCheckEvent declared below is reachable only through this concrete type.
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(IDorroroInterop))]
    public class DorroroInterop : IDorroroInterop
    {
        private DorroroState state;
        private INetworkAdaptersManager networkAdaptersManager;
        private INetworkScannerManager networkScannerManager;
        private INetworkCoreManager networkCoreManager;
        private IDeviceIndicationManager deviceIndicationManager;
        private ITopologyManager topologyManager;
        private DorroroCore core;
        private IoCheckCore ioCheckCore;
        private IIoCheckManager ioCheckManager;
        private readonly Dispatcher dispatcher;

        public event EventHandler DevicesUpdate;
        public event EventHandler<DorroroStatusChangeEventArgs> ScannerStatusChange;
        /// <summary>
        /// Every assignment raises ScannerStatusChange, even when the new state equals the old one.
        /// </summary>
        public DorroroState ScannerStatus
        {
            get => state;
            private set
            {
                state = value;
                OnStatusChanged(state);
            }
        }
        public bool IsInitialized { get; private set; }

        public IEnumerable<INetworkAdapter> Adapters => networkAdaptersManager.AvailableAdapters;

        public DorroroInterop()
        {
            // Captures the constructing thread's dispatcher, so construct this on the thread whose
            // subscribers must receive DevicesUpdate and ScannerStatusChange.
            dispatcher = Dispatcher.CurrentDispatcher;

            core = new DorroroCore(null, null);
            ioCheckCore = new IoCheckCore();
        }

        public event EventHandler<IoCheckEventArgs> IoCheckEvent;

        /// <summary>
        /// Must run before any other member, since every manager field stays null until here, and
        /// it requires ContainerLocator.Container to be set; call it once, as each call adds the
        /// event subscriptions again.
        /// </summary>
        public void Init()
        {
            var container = ContainerLocator.Container;
            networkAdaptersManager = container.Resolve<INetworkAdaptersManager>();
            networkScannerManager = container.Resolve<INetworkScannerManager>();
            networkCoreManager = container.Resolve<INetworkCoreManager>();
            deviceIndicationManager = container.Resolve<IDeviceIndicationManager>();

            networkScannerManager.StatusChanged += NetworkScannerManager_StatusChanged;
            networkScannerManager.DevicesUpdate += NetworkScannerManager_DevicesUpdate;

            topologyManager = container.Resolve<ITopologyManager>();
            ioCheckManager = container.Resolve<IIoCheckManager>();
            ioCheckManager.SetIoCheckMode(true);
            ioCheckManager.IoCheckEvent += IoCheckManager_IoCheckEvent;

            // Setting the status raises ScannerStatusChange with ScannerStopped before
            // IsInitialized becomes true.
            ScannerStatus = DorroroState.ScannerStopped;
            IsInitialized = true;
        }

        private void IoCheckManager_IoCheckEvent(object sender, IoCheckEventArgs e)
        {
            IoCheckEvent?.Invoke(sender, e);
        }

        private void NetworkScannerManager_DevicesUpdate(object sender, EventArgs e)
        {
            // Invoke blocks the scanner manager's calling thread until the handlers on the
            // dispatcher thread have finished.
            dispatcher.Invoke(() =>
            {
                OnDevicesUpdate();
            });
        }

        private void NetworkScannerManager_StatusChanged(object sender, DorroroStatusChangeEventArgs e)
        {
            dispatcher.Invoke(() => ScannerStatus = e.State);
        }

        public void StartScan()
        {
            networkScannerManager.Start();
        }

        public void SetScannerCycle(uint scannerIdleTime)
        {
            networkScannerManager.SetScannerCycle(scannerIdleTime);
        }

        public void StopScan()
        {
            networkScannerManager.Stop();
        }

        public void FlashStop()
        {
            // Devices is non-null only while an online topology exists, so indication is stopped
            // only then.
            if (Devices != null)
            {
                deviceIndicationManager.StopIpIndicateDevices();
            }
        }

        public ObservableCollection<IDevice> Devices
        {
            get
            {
                if (topologyManager.OnlineTopology != null)
                {
                    return topologyManager.OnlineTopology.DeviceCollection;
                }

                return null;
            }
        }

        public Topology OnlineTopology => topologyManager.OnlineTopology;
        /// <summary>
        /// Unlike Devices, this reads OnlineTopology without a null check, so it needs an online
        /// topology to exist.
        /// </summary>
        public IEnumerable<IConnection> Connections => topologyManager.OnlineTopology.Connections;

        public void SetNetworkAdapter(string uniqueName)
        {
            // When no adapter has that unique name, FirstOrDefault yields null and null is passed
            // to SelectAdapter.
            var adapter = Adapters.FirstOrDefault(a => a.UniqueName == uniqueName);
            networkAdaptersManager.SelectAdapter(adapter);
        }

        public void InitializeIoCheck(IDevice device, Action onInitSuccess)
        {
            // A null device is ignored, and onInitSuccess is then not passed on.
            if (device != null)
            {
                ioCheckManager.InitializeIoCheck(device, onInitSuccess);
             }
        }

        public void StartIoCheck()
        {
            ioCheckManager.StartIoCheck(null);
        }

        public void StopIoCheck()
        {
            ioCheckManager.StopIoCheck(null);
        }

        public void LoadModuleParameters(string path)
        {
            ioCheckManager.LoadParameters(path);
        }

        /// <summary>
        /// The as cast turns any element that is not an IModuleChannel into null rather than
        /// dropping it, so the list keeps the same count; three items of which one does not
        /// implement it give a list of three with one null.
        /// </summary>
        public IList<IModuleChannel> GetModuleChannels(IModule module) => ioCheckManager.GetModuleChannels(module).Select(p => p as IModuleChannel).ToList();

        /// <summary>
        /// Raises DevicesUpdate event
        /// </summary>
        private void OnDevicesUpdate()
        {
            DevicesUpdate?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Raises <see cref="ScannerStatusChange"/> event
        /// </summary>
        /// <param name="state"></param>
        private void OnStatusChanged(DorroroState state)
        {
            var eventArgs = new DorroroStatusChangeEventArgs(state);
            ScannerStatusChange?.Invoke(this, eventArgs);
        }
    }
}
