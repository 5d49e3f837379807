/*
 * Keeps an online-topology entry in the topology manager's snapshot list in step with the selected
 * network adapter and the scanner's state, and asks the comparison view to refresh by publishing
 * RefreshTopologyComparisonEvent. Subscribe resets the load flags, syncs the entry and attaches a
 * weak handler for scanner status changes; Unsubscribe detaches it and stops device indication.
 * Refresh starts a scanner refresh through the sync dialog manager and publishes
 * RefreshTopologyEvent. When the scanner later reports Idle, the handler loads the topology on the
 * dispatcher thread and syncs the entry again. Two flags, isTopologyLoaded and refreshActive, make
 * loading happen once per finished scan.
 */
using System;
using System.Linq;
using System.Windows;
using Prism.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Common.Snapshots;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Modules.ComparisonModule.Properties;
using Dorroro.Domain;
using Velteza.Scanner.Common.Interfaces;
using Dorroro.Common.Events;
using Velteza.Common.ViewModels;
using System.Windows.Threading;
using Velteza.Common.Base;

namespace Dorroro.Gui.Modules.ComparisonModule.DataManagement
{
    public class ComparisonOnlineTopologyManager : ViewModelBase, IComparisonOnlineTopologyManager
    {
        private readonly IComparisonDataManager comparisonDataManager;
        private readonly INetworkScannerManager scannerManager;
        private readonly IEventAggregator eventAggregator;
        private readonly IDeviceIndicationManager deviceIndicationManager;
        private readonly INetworkAdaptersManager adaptersManager;
        /// <summary>
        /// Captured from the thread that constructs the manager. Status-change work is posted to
        /// it, so the snapshot list and the flags are updated there.
        /// </summary>
        private readonly Dispatcher dispatcher;

        /// <summary>
        /// True from a successful Refresh until the next Idle status, so LoadTopology does nothing
        /// while a refresh is pending.
        /// </summary>
        private bool refreshActive;

        /// <summary>
        /// Set when LoadTopology acts, so it acts once. It is cleared by Subscribe, by Refresh and
        /// by an adapter change.
        /// </summary>
        private bool isTopologyLoaded;
        private readonly ITopologyManager topologyManager;
        private OfflineSnapshot onlineTopologySnapshot;
        private readonly ISyncDialogManager syncDialogManager;

        #region Constructor(s) & Destructor(s)

        public ComparisonOnlineTopologyManager(IComparisonDataManager comparisonDataManager, INetworkScannerManager scannerManager,
            ITopologyManager topologyManager, IEventAggregator eventAggregator, INetworkAdaptersManager adaptersManager,
            IDeviceIndicationManager deviceIndicationManager, ISyncDialogManager syncDialogManager)
        {
            dispatcher = Dispatcher.CurrentDispatcher;
            this.comparisonDataManager = comparisonDataManager;
            this.scannerManager = scannerManager;
            this.topologyManager = topologyManager;
            this.eventAggregator = eventAggregator;
            this.adaptersManager = adaptersManager;
            this.syncDialogManager = syncDialogManager;
            this.deviceIndicationManager = deviceIndicationManager;
            // Subscribed for the object's whole lifetime, not only between Subscribe and
            // Unsubscribe. All it does is clear isTopologyLoaded so the next Idle status reloads.
            this.eventAggregator.GetEvent<SetNetworkAdapterEvent>().Subscribe(NetworkAdapterChanged);
        }

        #endregion

        #region  Method(s)

        public void Subscribe()
        {
            isTopologyLoaded = false;
            refreshActive = false;

            CreateOnlineTopology();

            // A weak handler, so the scanner manager's event does not keep this object alive.
            WeakEventManager<INetworkScannerManager, DorroroStatusChangeEventArgs>.AddHandler(scannerManager, nameof(INetworkScannerManager.StatusChanged), ScannerManagerStatusChanged);
        }

        public void Unsubscribe()
        {
            WeakEventManager<INetworkScannerManager, DorroroStatusChangeEventArgs>.RemoveHandler(scannerManager, nameof(INetworkScannerManager.StatusChanged), ScannerManagerStatusChanged);
            deviceIndicationManager.StopIndicateDevices();
            deviceIndicationManager.StopIpIndicateDevices();
        }

        public void Refresh()
        {
            var refreshResult = syncDialogManager.RefreshScanner();

            // Only a successful result whose value is true starts a refresh; a failure or false
            // leaves the flags unchanged.
            if (refreshResult.IsSuccess && refreshResult.Value == true)
            {
                isTopologyLoaded = false;
                refreshActive = true;
                eventAggregator.GetEvent<RefreshTopologyEvent>().Publish(true);
            }
        }

        #endregion

        #region Event Handlers

        private void ScannerManagerStatusChanged(object sender, DorroroStatusChangeEventArgs e)
        {
            // Status changes other than Idle are ignored. refreshActive is cleared before
            // LoadTopology so the refresh that just finished does not block loading.
            dispatcher.BeginInvoke(new Action(() =>
            {
                if (e.State == DorroroState.Idle)
                {
                    refreshActive = false;
                    LoadTopology();
                    // Runs even if LoadTopology already synced the entry. With the entry present
                    // and an adapter selected, it only reassigns Topology when it differs.
                    CreateOnlineTopology();
                }
            }));
        }

        private void LoadTopology()
        {
            // All four conditions must hold. For example, after Refresh sets refreshActive, the
            // next Idle clears it, and loading proceeds only if the scanner is ready and the GSDML
            // is updated.
            if (scannerManager.IsTopologyReady && topologyManager.OnlineTopology.IsGsdmlUpdated && !isTopologyLoaded && !refreshActive)
            {
                isTopologyLoaded = true;
                CreateOnlineTopology();

                // Both checks can be true together. If FirstTopology is the online entry and
                // SecondTopology is null, the event is published twice.
                if (comparisonDataManager.FirstTopology == null || comparisonDataManager.SecondTopology == null)
                {
                    eventAggregator.GetEvent<RefreshTopologyComparisonEvent>().Publish(null);
                }

                if (comparisonDataManager.FirstTopology == onlineTopologySnapshot)
                {
                    eventAggregator.GetEvent<RefreshTopologyComparisonEvent>().Publish(null);
                }
            }
        }

        private void CreateOnlineTopology()
        {
            // The online entry is recognised as the first non-removable snapshot in the list.
            onlineTopologySnapshot = topologyManager.OfflineSnapshots.FirstOrDefault(p => !p.IsRemovable);

            if (onlineTopologySnapshot == null)
            {
                if (adaptersManager.IsAdapterSelected)
                {
                    onlineTopologySnapshot = new OfflineSnapshot(Resources.Msg_ComparisonModule_FileList_OnlineTopology, true);
                    onlineTopologySnapshot.Topology = topologyManager.OnlineTopology;
                    // Inserted at index 0 so the online entry heads the list.
                    topologyManager.OfflineSnapshots.Insert(0, onlineTopologySnapshot);
                }
                else
                {
                    topologyManager.OfflineSnapshots.Remove(onlineTopologySnapshot);
                    comparisonDataManager.FirstTopology = null;
                    eventAggregator.GetEvent<RefreshTopologyComparisonEvent>().Publish(null);
                }
            }
            else
            {
                if (adaptersManager.IsAdapterSelected)
                {
                    // A reference comparison: Topology is reassigned only when the manager holds a
                    // different OnlineTopology object.
                    if (onlineTopologySnapshot.Topology != topologyManager.OnlineTopology)
                    {
                        onlineTopologySnapshot.Topology = topologyManager.OnlineTopology;
                    }
                }
                else
                {
                    // With no adapter, the entry is removed and the first comparison slot is
                    // cleared whatever it held, then a refresh is published.
                    topologyManager.OfflineSnapshots.Remove(onlineTopologySnapshot);
                    comparisonDataManager.FirstTopology = null;
                    eventAggregator.GetEvent<RefreshTopologyComparisonEvent>().Publish(null);
                }
            }
        }

        /// <summary>
        /// The event's value is not used.
        /// </summary>
        private void NetworkAdapterChanged(bool obj)
        {
            isTopologyLoaded = false;
        }
        #endregion
    }
}
