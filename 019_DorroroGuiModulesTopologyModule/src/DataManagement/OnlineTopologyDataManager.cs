/*
 * Keeps a device list view model and a device details view model, both set up for online
 * diagnostics, bound to the topology manager's current online topology, and republishes its
 * devices to other views through Prism events. The constructor resolves and configures both view
 * models and listens for refresh and adapter-change events, which clear the loaded flag so the
 * next load republishes. SubscribeEvents attaches weak handlers to scanner status, topology
 * replacement and collection changes, then tries to load. UnsubscribeEvents detaches them and
 * stops device indication, so the two are called as a pair. Scanner and collection callbacks run
 * through the dispatcher captured at construction.
 */
#region using

using Prism.Events;
using Prism.Ioc;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Static;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.WpfControls.ViewModels;
using Velteza.Common.Base;
using Velteza.Common.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

#endregion

namespace Dorroro.Gui.Modules.TopologyModule.DataManagement
{
    public class OnlineTopologyDataManager : ViewModelBase, IOnlineTopologyDataManager
    {
        #region fields

        private readonly INetworkScannerManager scannerManager;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Dispatcher of the thread that built this instance; scanner and collection callbacks go
        /// through it before they publish or touch view models.
        /// </summary>
        private readonly Dispatcher dispatcher;
        private readonly ISyncDialogManager syncDialogManager;
        /// <summary>
        /// Guards LoadTopology so ShowOnlineTopologyEvent is published once per loaded topology;
        /// RefreshTopology, NetworkAdapterChanged and a successful Refresh clear it to force the
        /// next load.
        /// </summary>
        private bool isTopologyLoaded;
        private readonly ITopologyManager topologyManager;
        private readonly IDeviceIndicationManager deviceIndicationManager;
        private DeviceListViewModel deviceListVm;
        private bool isTopologyWaiting;
        private DeviceDetailsViewModel deviceDetailsVm;

        #endregion

        #region constructors

        public OnlineTopologyDataManager(IContainerProvider container,
                                         INetworkScannerManager scannerManager,
                                         ITopologyManager topologyManager,
                                         IEventAggregator eventAggregator,
                                         IDeviceIndicationManager deviceIndicationManager,
                                         ISyncDialogManager syncDialogManager)
        {
            this.dispatcher = Dispatcher.CurrentDispatcher;
            this.scannerManager = scannerManager;
            this.topologyManager = topologyManager;
            this.eventAggregator = eventAggregator;
            this.deviceIndicationManager = deviceIndicationManager;
            this.DeviceListVm = container.Resolve<DeviceListViewModel>();
            this.DeviceListVm.IsReadOnly = false;
            this.DeviceListVm.ShowOnlineDiagInfo = true;
            // The same key is copied to the details view model below, so both view models share
            // one details key.
            this.DeviceListVm.DeviceDetailsKey = "OnlineTopologyDetails";
            this.DeviceListVm.AreDeviceDetailsVisible = false;
            this.DeviceDetailsVm = container.Resolve<DeviceDetailsViewModel>();
            this.DeviceDetailsVm.IsReadOnly = false;
            this.DeviceDetailsVm.IsAllExpanded = true;
            this.DeviceDetailsVm.DeviceDetailsKey = this.DeviceListVm.DeviceDetailsKey;
            this.syncDialogManager = syncDialogManager;

            // If a topology already exists, the list is bound now; a later replacement is picked
            // up by TopologyManagerPropertyChanged once SubscribeEvents has attached it.
            if (topologyManager.OnlineTopology != null)
            {
                this.DeviceListVm.SetDeviceList(topologyManager.OnlineTopology.DeviceCollection);
                this.DeviceListVm.Topology = topologyManager.OnlineTopology;
            }

            // These two subscriptions are made once here and stay active across SubscribeEvents
            // and UnsubscribeEvents calls.
            this.eventAggregator.GetEvent<RefreshEvent>().Subscribe(this.RefreshTopology);
            this.eventAggregator.GetEvent<SetNetworkAdapterEvent>().Subscribe(this.NetworkAdapterChanged);
        }

        /// <summary>
        /// The flag argument is ignored; any adapter change marks the topology as not loaded so the
        /// next LoadTopology republishes it.
        /// </summary>
        private void NetworkAdapterChanged(bool obj)
        {
            this.isTopologyLoaded = false;
        }

        /// <summary>
        /// Marks the topology stale and, if a scan is running, also shows the waiting state; the
        /// payload is ignored.
        /// </summary>
        private void RefreshTopology(object obj)
        {
            this.isTopologyLoaded = false;
            if (this.scannerManager.IsScanning)
            {
                this.IsTopologyWaiting = true;
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// The setters in this region raise PropertyChanged on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public DeviceListViewModel DeviceListVm
        {
            get { return this.deviceListVm; }
            set
            {
                this.deviceListVm = value;
                this.OnPropertyChanged("DeviceListVm");
            }
        }

        public DeviceDetailsViewModel DeviceDetailsVm
        {
            get { return this.deviceDetailsVm; }
            set
            {
                this.deviceDetailsVm = value;
                this.OnPropertyChanged("DeviceDetailsVm");
            }
        }

        /// <summary>
        /// Set to true by a refresh or a subscription that arrives during a scan, and set directly
        /// by ToggleOnlineTopologyWaitingEvent.
        /// </summary>
        public bool IsTopologyWaiting
        {
            get { return this.isTopologyWaiting; }
            set
            {
                this.isTopologyWaiting = value;
                this.OnPropertyChanged("IsTopologyWaiting");
            }
        }

        #endregion

        #region methods

        public void SubscribeEvents()
        {
            // Weak handlers let the scanner and topology manager raise events to this instance
            // without keeping it alive.
            WeakEventManager<INetworkScannerManager, DorroroStatusChangeEventArgs>.AddHandler(this.scannerManager, "StatusChanged", this.ScannerManagerStatusChanged);
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler((INotifyPropertyChanged)this.topologyManager, "PropertyChanged", this.TopologyManagerPropertyChanged);

            this.DeviceListVm.SubscribeEvents();
            this.DeviceDetailsVm.SubscribeEvents();

            if (this.topologyManager.OnlineTopology != null)
            {
                // Removing before adding keeps a single CollectionChanged handler on the
                // collection when SubscribeEvents runs again or TopologyManagerPropertyChanged has
                // already attached one.
                WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(this.topologyManager.OnlineTopology.DeviceCollection, "CollectionChanged", this.DeviceCollectionCollectionChanged);
                WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(this.topologyManager.OnlineTopology.DeviceCollection, "CollectionChanged", this.DeviceCollectionCollectionChanged);
                // Publishes the current devices at once, so listeners are up to date without
                // waiting for a collection change.
                this.eventAggregator.GetEvent<UpdateDevicesEvent>().Publish(this.topologyManager.OnlineTopology.DeviceCollection);
                // A null collection is searched as an empty list.
                var deviceCollection = this.topologyManager.OnlineTopology.DeviceCollection?.ToList() ?? new List<Domain.IDevice>();
                this.eventAggregator.GetEvent<SearchEvent>().Publish(new SearchEventArgs("NetworkAnalysis", deviceCollection.ToList(), DataGridIds.DeviceList));

                // Subscribed only inside this branch, so without a topology the waiting flag does
                // not follow ToggleOnlineTopologyWaitingEvent.
                this.eventAggregator.GetEvent<ToggleOnlineTopologyWaitingEvent>().Subscribe(this.IsDcpNetworkParametersResetRunning);
            }

            // Loads right away if the scanner already has a topology; otherwise the Idle status
            // handler loads it later.
            this.LoadTopology();

            // A running scan with no ready topology shows the waiting state; nothing here clears
            // the flag when the topology is ready.
            if (!this.scannerManager.IsTopologyReady && this.scannerManager.IsScanning)
            {
                this.IsTopologyWaiting = true;
            }
        }

        public void UnsubscribeEvents()
        {
            WeakEventManager<INetworkScannerManager, DorroroStatusChangeEventArgs>.RemoveHandler(this.scannerManager, "StatusChanged", this.ScannerManagerStatusChanged);
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler((INotifyPropertyChanged)this.topologyManager, "PropertyChanged", this.TopologyManagerPropertyChanged);
            // Prism ignores unsubscribing a delegate that was never subscribed, so this runs
            // whether or not a topology existed at subscribe time.
            this.eventAggregator.GetEvent<ToggleOnlineTopologyWaitingEvent>().Unsubscribe(this.IsDcpNetworkParametersResetRunning);

            if (this.topologyManager.OnlineTopology != null)
            {
                WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(this.topologyManager.OnlineTopology.DeviceCollection, "CollectionChanged", this.DeviceCollectionCollectionChanged);
            }

            this.DeviceListVm.UnsubscribeEvents();
            this.DeviceDetailsVm.UnsubscribeEvents();
            this.deviceIndicationManager.StopIndicateDevices();
            this.deviceIndicationManager.StopIpIndicateDevices();
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        /// <returns></returns>
        public bool Refresh()
        {
            // The refresh counts only when the call succeeds and reports true; for example
            // IsSuccess true with Value false returns false and leaves the loaded flag alone, so
            // no reload happens.
            Result<bool> refreshResult = this.syncDialogManager.RefreshScanner();
            bool isScanningUpdated = refreshResult.IsSuccess && refreshResult.Value;

            if (isScanningUpdated)
            {
                // Clearing the flag lets the next LoadTopology, run when the scanner reports Idle,
                // publish the new topology.
                this.isTopologyLoaded = false;
            }

            return isScanningUpdated;
        }

        #endregion

        #region eventhandling

        /// <summary>
        /// Copies the published running state into the waiting flag, so false clears a waiting
        /// state set by a refresh or subscription.
        /// </summary>
        private void IsDcpNetworkParametersResetRunning(bool isRunning)
        {
            this.IsTopologyWaiting = isRunning;
        }

        private void TopologyManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Replacing the topology object rebinds the list and attaches the
            // CollectionChanged handler to the new collection.
            if (e.PropertyName == "OnlineTopology" && this.topologyManager.OnlineTopology != null)
            {
                WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(this.topologyManager.OnlineTopology.DeviceCollection, "CollectionChanged", this.DeviceCollectionCollectionChanged);
                WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(this.topologyManager.OnlineTopology.DeviceCollection, "CollectionChanged", this.DeviceCollectionCollectionChanged);
                this.DeviceListVm.SetDeviceList(this.topologyManager.OnlineTopology.DeviceCollection);
                this.DeviceListVm.Topology = this.topologyManager.OnlineTopology;
                // Republishing after a replacement lets other listeners switch to the new device
                // collection.
                this.eventAggregator.GetEvent<UpdateDevicesEvent>().Publish(this.topologyManager.OnlineTopology.DeviceCollection);
                var deviceCollection = this.topologyManager.OnlineTopology.DeviceCollection?.ToList() ?? new List<Domain.IDevice>();
                this.eventAggregator.GetEvent<SearchEvent>().Publish(new SearchEventArgs("NetworkAnalysis", deviceCollection.ToList(), DataGridIds.DeviceList));
            }
        }

        private void ScannerManagerStatusChanged(object sender, DorroroStatusChangeEventArgs e)
        {
            // BeginInvoke queues the work, so the thread raising the status change does not wait
            // for the load.
            this.dispatcher.BeginInvoke((Action)delegate
                                                {
                                                    // Only the Idle state triggers a load; LoadTopology
                                                    // itself checks readiness and the loaded flag.
                                                    if (e.State == Domain.DorroroState.Idle) this.LoadTopology();
                                                });
        }

        private void LoadTopology()
        {
            // Example: ready and not loaded sets the flag, publishes and rebinds the list; a
            // second Idle status then does nothing until the flag is cleared.
            if (this.scannerManager.IsTopologyReady && !this.isTopologyLoaded)
            {
                // Setting the flag before publishing stops a reentrant call during the publish
                // from publishing the same topology twice.
                this.isTopologyLoaded = true;
                this.eventAggregator.GetEvent<ShowOnlineTopologyEvent>().Publish(this.topologyManager.OnlineTopology);
                this.DeviceListVm.SetDeviceList(this.topologyManager.OnlineTopology.DeviceCollection);
            }
        }

        private void DeviceCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Invoke is synchronous, so the thread that changed the collection waits until the
            // search update is published.
            this.dispatcher.Invoke((Action)delegate
                                                    {
                                                        // Reads the manager's current collection rather than
                                                        // the sender, with null treated as empty.
                                                        var deviceCollection = this.topologyManager.OnlineTopology.DeviceCollection?.ToList() ?? new List<Domain.IDevice>();
                                                        this.eventAggregator.GetEvent<SearchEvent>().Publish(new SearchEventArgs("NetworkAnalysis", deviceCollection.ToList(), DataGridIds.DeviceList));
                                                    }
               );
        }

        #endregion
    }
}
