/*
 * Drives the topology view for the live network. It holds an online TopologyViewModel built from a
 * scanner-supplied Topology, plus an offline copy made by deep-cloning it whenever online mode is
 * switched off. ActiveTopology points at whichever of the two the view shows, and most highlight,
 * search and AR domain requests act on it. The constructor subscribes permanently to the load,
 * clear, refresh, waiting and subscribe events. SubscribeEvents(true) adds the interaction
 * handlers and the scanner status handler, and SubscribeEvents(false) removes the same set.
 * Scanner status changes are marshalled to the dispatcher captured at construction and drive
 * IsTopologyAvailable, IsWaitingTriggered and a 20-second reset timer.
 */
using GraphSharp.Controls;
using Prism.Events;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Domain.Interfaces;
using Dorroro.Gui.Common.DeviceContextMenu;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Modules.TopologyModule.DataManagement;
using Dorroro.TopologyControl;
using Dorroro.TopologyControl.CustomGraph;
using Dorroro.TopologyControl.Enums;
using Dorroro.TopologyControl.ViewModels;
using Velteza.Common.Extensions;
using Velteza.Common.Interfaces;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using WPFExtensions.Controls;

namespace Dorroro.Gui.Modules.TopologyModule.ViewModels {
    public class OnlineTopologyControlViewModel : TopologyControlViewModel {

        #region fields

        /// <summary>
        /// Null after ClearTopology; after ChangeState it is the same object as onlineTopology or
        /// offlineTopology.
        /// </summary>
        private TopologyViewModel activeTopology;
        private TopologyViewModel onlineTopology;
        private TopologyViewModel offlineTopology;

        /// <summary>
        /// Last search results, kept so that ChangeState can apply them again to whichever topology
        /// becomes active.
        /// </summary>
        private IList<ISearchable> searchResults;

        private bool isOnline;
        private bool isWaitingTriggered;
        private bool isTopologyAvailable;

        private DorroroVertex highlightedVertex;
        private DorroroVertex onlineRootVertex;
        private DorroroEdge highlightedEdge;

        /// <summary>
        /// Set when the scanner enters IdentifyDevices outside a reset and consumed by the next
        /// ReadDetails, so waiting ends only after a full IdentifyDevices-then-ReadDetails pass
        /// that follows ShowWaiting.
        /// </summary>
        private bool isNewCycle;

        private INetworkScannerManager scannerManager;
        private readonly ITopologyManager topologyManager;

        /// <summary>
        /// Started when a reset's scan reaches ReadTopology; if it elapses, StopReset ends the
        /// reset.
        /// </summary>
        private Timer resetWaitingTimer;
        /// <summary>
        /// Dispatcher of the thread that constructs the view model; scanner and timer callbacks are
        /// marshalled onto it.
        /// </summary>
        private readonly Dispatcher dispatcher;
        private IOnlineTopologyDataManager dataManager;

        /// <summary>
        /// True only while HighlightVertex(device, bool) clears the old highlight, so the
        /// HighlightedVertex setter does not send that temporary null to the device list.
        /// </summary>
        private bool isClearingActive;

        #endregion

        #region constructor

        public OnlineTopologyControlViewModel(IEventAggregator eventAggregator
            , IMessageBoxService messageBoxService, IOptionsManagerV2 optionsMnager
            , IDialogService dialogService, ICommunicationManager communicationManager
            , INetworkScannerManager scannerManager, ITopologyManager topologyManager
            , IOnlineTopologyDataManager dataManager, INetworkCoreManager networkCoreManager, IArDomainManager arDomainManager)
            : base(eventAggregator, messageBoxService, optionsMnager, dialogService, communicationManager, networkCoreManager, arDomainManager) {
            ScannerManager = scannerManager;
            this.topologyManager = topologyManager;
            dispatcher = Dispatcher.CurrentDispatcher;
            this.dataManager = dataManager;

            // Runs after the services are stored, because the handlers it wires up read
            // ScannerManager and DataManager.
            Initialize();
        }

        #endregion

        #region properties

        public IOnlineTopologyDataManager DataManager {
            get {
                return dataManager;
            }
            set {
                dataManager = value;
                OnPropertyChanged("DataManager");
            }
        }

        public INetworkScannerManager ScannerManager {
            get {
                return scannerManager;
            }
            set {
                scannerManager = value;
                OnPropertyChanged("ScannerManager");
            }
        }

        public TopologyViewModel ActiveTopology {
            get {
                return activeTopology;
            }
            set {
                activeTopology = value;
                OnPropertyChanged("ActiveTopology");
            }
        }

        public TopologyViewModel OnlineTopology {
            get {
                return onlineTopology;
            }
            set {
                onlineTopology = value;
                OnPropertyChanged("OnlineTopology");
            }
        }

        public TopologyViewModel OfflineTopology {
            get {
                return offlineTopology;
            }
            set {
                offlineTopology = value;
                OnPropertyChanged("OfflineTopology");
            }
        }

        public bool IsOnline {
            get {
                return isOnline;
            }
            set {
                isOnline = value;
                OnPropertyChanged("IsOnline");
            }
        }

        public bool IsTopologyAvailable {
            get {
                return isTopologyAvailable;
            }
            set {
                isTopologyAvailable = value;
                // Keeps DataManager.IsTopologyWaiting as the inverse of this flag, so DataManager
                // must be set before this setter is used.
                DataManager.IsTopologyWaiting = !IsTopologyAvailable;
                OnPropertyChanged("IsTopologyAvailable");
            }
        }

        public bool IsWaitingTriggered {
            get {
                return isWaitingTriggered;
            }
            set {
                isWaitingTriggered = value;
                OnPropertyChanged("IsWaitingTriggered");
            }
        }

        public DorroroVertex OnlineRootVertex {
            get {
                return onlineRootVertex;
            }
            set {
                onlineRootVertex = value;
                OnPropertyChanged("OnlineRootVertex");
            }
        }

        public DorroroVertex HighlightedVertex {
            get {
                return highlightedVertex;
            }
            set {
                highlightedVertex = value;
                // When IsClearingActive is set, the temporary null is skipped, so only the vertex
                // that is finally chosen reaches the device list.
                if(!IsClearingActive) {
                    HighlightDeviceInDeviceList(highlightedVertex);
                }
                OnPropertyChanged("HighlightedVertex");
            }
        }

        public DorroroEdge HighlightedEdge {
            get {
                return highlightedEdge;
            }
            set {
                highlightedEdge = value;
                OnPropertyChanged("HighlightedEdge");
            }
        }

        public bool IsClearingActive {
            get {
                return isClearingActive;
            }
            set {
                isClearingActive = value;
                OnPropertyChanged("IsClearingActive");
            }
        }

        #endregion

        #region private methods

        private void Initialize() {
            // Interval in milliseconds (20000 ms = 20 s). Elapsed fires on a pool thread, which is
            // why its handler dispatches.
            resetWaitingTimer = new Timer(20000);
            resetWaitingTimer.Elapsed += ResetResponseTimer_Elapsed;

            // Starts in physical view and online mode, so the first ChangeState shows the live
            // topology.
            ActiveView = ViewEnum.Physical;
            DeviceDoubleClickCommand = new RelayCommand(DeviceDoubleClick);
            IsOnline = true;
            IsMapControlEnabled = true;

            // These subscriptions last for the object's lifetime; the interaction events are
            // toggled separately by SubscribeEvents.
            EventAggregator.GetEvent<ShowOnlineTopologyEvent>().Subscribe(LoadOnlineTopology);
            EventAggregator.GetEvent<SubscribeTopologyEvent>().Subscribe(SubscribeEvents);
            EventAggregator.GetEvent<NetworkAdapterChangedEvent>().Subscribe(Refresh);
            EventAggregator.GetEvent<ShowWaitingEvent>().Subscribe(ShowWaiting);
            EventAggregator.GetEvent<ClearOnlineTopologyEvent>().Subscribe(ClearOnlineTopology);
        }

        #endregion


        #region public methods

        /// <summary>
        /// With true, besides subscribing, it looks up the remembered highlighted device again
        /// without translating the view, refreshes the availability flags from the scanner, and
        /// flips UpdateLayoutTrigger so that bound listeners see a change.
        /// </summary>
        public void SubscribeEvents(bool subscribe) {
            if(subscribe) {
                EventAggregator.GetEvent<HighlightDeviceInTopologyEvent>().Subscribe(HighlightVertex);
                EventAggregator.GetEvent<ShowSearchResultsEvent>().Subscribe(HighlightSearchResults);

                EventAggregator.GetEvent<ChangeIsOnlineTopologyEvent>().Subscribe(ChangeIsOnline);
                EventAggregator.GetEvent<RefreshTopologyEvent>().Subscribe(Refresh);
                EventAggregator.GetEvent<PrintTopologyEvent>().Subscribe(PrintElement);
                EventAggregator.GetEvent<HighlightPortInTopologyEvent>().Subscribe(HighlightPort);

                EventAggregator.GetEvent<RelayoutTopologyEvent>().Subscribe(Relayout);
                EventAggregator.GetEvent<SetRootDeviceEvent>().Subscribe(SetRootVertex);

                EventAggregator.GetEvent<OrderedResetAllEvent>().Subscribe(OrderedResetAll);
                EventAggregator.GetEvent<HighlightArDomainEvent>().Subscribe(HighlightArDomain);
                EventAggregator.GetEvent<HideArDomainEvent>().Subscribe(HideArDomain);
                // Weak registration, so the scanner manager does not keep this view model alive
                // through the handler; the removal below passes the same handler.
                WeakEventManager<INetworkScannerManager, DorroroStatusChangeEventArgs>.AddHandler(ScannerManager, "StatusChanged", ScannerManager_StatusChanged);

                // A remembered vertex without device data cannot be looked up again, so the
                // highlight is dropped instead.
                if (HighlightedVertex != null && HighlightedVertex.DeviceData != null) {
                    HighlightVertex(HighlightedVertex.DeviceData.Device, false);
                } else {
                    HighlightedVertex = null;
                }
                UpdateScannerStatus();
                UpdateLayoutTrigger = !UpdateLayoutTrigger;
            } else {
                EventAggregator.GetEvent<HighlightDeviceInTopologyEvent>().Unsubscribe(HighlightVertex);
                EventAggregator.GetEvent<ShowSearchResultsEvent>().Unsubscribe(HighlightSearchResults);

                EventAggregator.GetEvent<ChangeIsOnlineTopologyEvent>().Unsubscribe(ChangeIsOnline);
                EventAggregator.GetEvent<RefreshTopologyEvent>().Unsubscribe(Refresh);
                EventAggregator.GetEvent<PrintTopologyEvent>().Unsubscribe(PrintElement);
                EventAggregator.GetEvent<HighlightPortInTopologyEvent>().Unsubscribe(HighlightPort);

                EventAggregator.GetEvent<RelayoutTopologyEvent>().Unsubscribe(Relayout);
                EventAggregator.GetEvent<SetRootDeviceEvent>().Unsubscribe(SetRootVertex);

                EventAggregator.GetEvent<OrderedResetAllEvent>().Unsubscribe(OrderedResetAll);
                EventAggregator.GetEvent<HighlightArDomainEvent>().Unsubscribe(HighlightArDomain);
                EventAggregator.GetEvent<HideArDomainEvent>().Unsubscribe(HideArDomain);
                WeakEventManager<INetworkScannerManager, DorroroStatusChangeEventArgs>.RemoveHandler(ScannerManager, "StatusChanged", ScannerManager_StatusChanged);
            }
        }

        /// <summary>
        /// Zoom is reset to 0.1 and details are restored on every call. A null topology keeps the
        /// previous OnlineTopology, but the size check still runs on it. Example: 101 created
        /// devices sets ReduceDetails, and exactly 100 does not.
        /// </summary>
        public void LoadOnlineTopology(Topology topology) {
            Zoom = 0.1;
            ReduceDetails = false;
            if (topology != null) {
                IsTopologyAvailable = true;
                OnlineTopology = new TopologyViewModel(topology, true, false, true, OptionsManager, true, true);
                OnlineTopology.IsPositionAddicted = false;
                // Picks the topology the view shows: the new one in online mode, or a fresh
                // offline clone of it in offline mode.
                ChangeState();
            }

            if (OnlineTopology != null && OnlineTopology.CreatedDevices.Count > 100) {
                ReduceDetails = true;
            }

            ZoomMode = ZoomControlModes.Original;
        }

        public void ClearOnlineTopology() {
            ClearTopology();
        }

        /// <summary>
        /// Only a boxed true while the scanner is scanning marks the topology as unavailable.
        /// False, null or any non-bool parameter sets it to available before the graphs are
        /// cleared.
        /// </summary>
        private void Refresh(object parameter) {
            if (parameter is bool b && b && ScannerManager.IsScanning) {
                IsTopologyAvailable = false;
            } else {
                IsTopologyAvailable = true;
            }


            IsClearNeeded = true;

            IsWaitingTriggered = false;
            ClearTopology();
        }
        /// <summary>
        /// Acts only when ActiveTopology is set. It clears the graphs but keeps the OnlineTopology
        /// and OfflineTopology references, so HighlightPort and ChangeState can still reach them.
        /// </summary>
        private void ClearTopology() {
            if(ActiveTopology != null) {
                ActiveTopology.ClearGraph();
                if(OnlineTopology != null) {
                    OnlineTopology.ClearGraph();
                }
                if(OfflineTopology != null) {
                    OfflineTopology.ClearGraph();
                }
                ActiveTopology = null;
            }
        }

        /// <summary>
        /// The parameter is ignored; each event toggles the mode.
        /// </summary>
        private void ChangeIsOnline(object parameter) {
            IsOnline = !IsOnline;

            ChangeState();

        }

        /// <summary>
        /// In offline mode, handlers are removed before they are re-added, so each live device has
        /// at most one registration. The clone is wrapped together with the live topology, and the
        /// re-added handlers forward device changes to the new copy. Offline mode without an online
        /// topology leaves ActiveTopology unchanged. In every case the stored search results are
        /// applied again.
        /// </summary>
        private void ChangeState() {
            if (IsOnline) {
                ActiveTopology = OnlineTopology;
            } else if (OnlineTopology != null) {
                AssignDeviceHandlers(false);
                Topology topology = OnlineTopology.Topology.DeepClone();
                OfflineTopology = new TopologyViewModel(topology, OnlineTopology.Topology, false, false, true, OptionsManager);
                AssignDeviceHandlers(true);

                ActiveTopology = OfflineTopology;
            }
            HighlightSearchResults(searchResults);
        }

        private void HighlightVertex(IDevice device) {
            HighlightVertex(device, true);
        }

        /// <summary>
        /// Setting null first means listeners see the old root cleared before the lookup result,
        /// which may itself be null, arrives.
        /// </summary>
        private void SetRootVertex(IDevice device) {
            if (device != null && ActiveTopology != null) {
                OnlineRootVertex = null;
                OnlineRootVertex = HighlightVertex(device, ActiveTopology.CreatedDevices);
            }
        }

        /// <summary>
        /// Translation is enabled only while this highlight is applied. A null device unselects
        /// everything, even when no topology is active.
        /// </summary>
        private void HighlightVertex(IDevice device, bool translate) {
            if (device != null) {
                if (ActiveTopology != null) {
                    IsTranslateToObjectEnabled = translate;
                    IsClearingActive = true;
                    HighlightedVertex = null;
                    IsClearingActive = false;
                    HighlightedVertex = HighlightVertex(device, ActiveTopology.CreatedDevices);
                    IsTranslateToObjectEnabled = false;
                }

            } else {
                UnselectAll();
            }
        }

        /// <summary>
        /// Expects non-null args, since SearchResults is read directly.
        /// </summary>
        public void HighlightSearchResults(ShowSearchResultsEventArgs args) {
            HighlightSearchResults(args.SearchResults);
        }

        /// <summary>
        /// The results are stored even when no topology is active, so a later ChangeState can show
        /// them. A null match flows into HighlightVertex and unselects all.
        /// </summary>
        public void HighlightSearchResults(IList<ISearchable> results) {
            searchResults = results;
            if (ActiveTopology != null) {
                IDevice device = HighlightSearchResults(results, ActiveTopology.CreatedDevices);
                HighlightVertex(device);
            }
        }

        private void HighlightArDomain(HighlightArDomainEventArgs args) {
            if (ActiveTopology != null) {
                HighlightArDomain(args, ActiveTopology.CreatedDevices);
            }
        }

        private void HideArDomain() {
            if (ActiveTopology != null) {
                HideArDomain(ActiveTopology.CreatedDevices, ContextMenuType.Online);
            }
        }

        /// <summary>
        /// The edge is found in the online graph first; if none is found, the previous highlight
        /// stays. When the offline copy is displayed, its matching edge is preferred so that the
        /// highlight belongs to the graph on screen, and the online edge is kept as the fallback.
        /// </summary>
        public void HighlightPort(IPort port) {
            if (port != null && OnlineTopology != null) {
                List<DorroroEdge> edges = OnlineTopology.CreatedConnections.Where(p => port == p.SourcePort.Port || port == p.TargetPort.Port).ToList();
                if (edges.Any()) {
                    DorroroEdge matchedConnection = edges.First();
                    if (ActiveTopology != OnlineTopology) {
                        edges = OfflineTopology.CreatedConnections.Where(p => port == p.SourcePort.Port || port == p.TargetPort.Port).ToList();
                        if (edges.Any()) {
                            matchedConnection = edges.FirstOrDefault();
                        }
                    }
                    HighlightedEdge = matchedConnection;
                }
            }
        }

        /// <summary>
        /// Iterates the live devices of OnlineTopology.Topology, not the cloned ones.
        /// </summary>
        private void AssignDeviceHandlers(bool assign) {
            if (OnlineTopology != null) {
                if (assign) {
                    foreach (IDevice device in OnlineTopology.Topology.DeviceCollection) {
                        WeakEventManager<System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.AddHandler(device, "PropertyChanged", Device_PropertyChanged);
                    }
                } else {
                    foreach (IDevice device in OnlineTopology.Topology.DeviceCollection) {
                        WeakEventManager<System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.RemoveHandler(device, "PropertyChanged", Device_PropertyChanged);
                    }
                }
            }
        }

        /// <summary>
        /// While offline, the frozen copy follows the name and IP changes of the live devices.
        /// </summary>
        private void Device_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            OfflineTopology?.DevicePropertyChanged(sender, e);
        }

        /// <summary>
        /// Resets always work on the online topology, whichever view is displayed.
        /// </summary>
        private void OrderedResetAll(List<IPnInterfaceBase> resetDevices) {
            if (OnlineTopology != null) {
                OrderedResetAll(resetDevices, OnlineTopology);
            }
        }

        /// <summary>
        /// Clearing isNewCycle here means a cycle already in progress cannot end the new waiting;
        /// the next IdentifyDevices must come first.
        /// </summary>
        private void ShowWaiting(object parameter) {
            isNewCycle = false;
            IsWaitingTriggered = true;
        }

        /// <summary>
        /// Clears waiting when the scanner is idle or the topology is ready; otherwise both flags
        /// stay as they are.
        /// </summary>
        private void UpdateScannerStatus() {
            if (!ScannerManager.IsScanning || ScannerManager.IsTopologyReady) {
                IsTopologyAvailable = true;
                IsWaitingTriggered = false;
            }
        }

        #endregion

        #region eventHandler

        /// <summary>
        /// Invoke blocks the scanner's thread until the UI thread has applied the state. During a
        /// reset, Idle ends it and ReadTopology shows waiting and starts the timer. Availability:
        /// ReadTopology always sets it; with a ready topology only IdentifyDevices sets it; without
        /// one, Idle clears it. Example: Idle with a ready topology leaves it unchanged.
        /// </summary>
        private void ScannerManager_StatusChanged(object sender, DorroroStatusChangeEventArgs e) {
            dispatcher.Invoke(() => {
                if (IsInResetState) {
                    if (e.State == DorroroState.Idle) {
                        StopReset();
                    }
                    if (e.State == DorroroState.ReadTopology) {
                        IsWaitingTriggered = true;
                        resetWaitingTimer.Start();
                    }

                } else {
                    if (e.State == DorroroState.IdentifyDevices) {
                        isNewCycle = true;
                    }
                    if (e.State == DorroroState.ReadDetails && isNewCycle) {
                        isNewCycle = false;
                        IsWaitingTriggered = false;
                    }
                }
                if (e.State == DorroroState.ReadTopology) {
                    IsTopologyAvailable = true;
                } else if (topologyManager.OnlineTopology.IsTopologyReady) {
                    if (e.State == DorroroState.IdentifyDevices) {
                        IsTopologyAvailable = true;
                    }
                } else if (e.State == DorroroState.Idle) {
                    IsTopologyAvailable = false;
                }
            });
        }

        private void ResetResponseTimer_Elapsed(object sender, ElapsedEventArgs e) {
            // Queues StopReset asynchronously on the UI thread, because the timer callback runs on
            // a pool thread.
            dispatcher.BeginInvoke((Action)StopReset);
        }
        /// <summary>
        /// Reached either from an Idle status or from the timer. If the scanner is no longer
        /// scanning when the reset ends, a warning is shown.
        /// </summary>
        private void StopReset() {
            IsInResetState = false;
            resetWaitingTimer.Stop();
            IsWaitingTriggered = false;
            if (!scannerManager.IsScanning) {
                string title = Properties.Resources.Msg_TopologyModule_ViewModels_OnlineTopologyControl_BrokenConnectionTitle;
                string message = Properties.Resources.Msg_TopologyModule_ViewModels_OnlineTopologyControl_BrokenConnectionMsg;
                MessageBoxService.ShowWarning(title, message);
            }
        }
        #endregion

        #region Command stuff

        /// <summary>
        /// Acts on the current HighlightedVertex; the command parameter is ignored.
        /// </summary>
        private void DeviceDoubleClick(object parameter) {
            DorroroVertex vertex = HighlightedVertex;
            if (vertex != null) {
                IDevice device = vertex.DeviceData.Device;
                // One fixed DeviceID is excluded from configuration.
                if (device != null && device.DeviceID != 2147483646 && vertex.DeviceData.IsConfigurable && device.IsDcpEditable) {
                    EventAggregator.GetEvent<ConfigureDeviceEvent>().Publish(device);
                }
            }
        }

        /// <summary>
        /// HighlightedVertex is assigned through its setter while IsClearingActive is normally
        /// false, so the null also reaches the device list.
        /// </summary>
        public override void UnselectAll() {
            HighlightedVertexControl = null;
            HighlightedVertex = null;
            HighlightedEdge = null;
            SelectedVertices.Clear();
        }
        #endregion
    }
}
