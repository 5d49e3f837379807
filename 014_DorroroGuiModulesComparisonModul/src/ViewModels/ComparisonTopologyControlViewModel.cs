/*
 * Compares two network topologies and shows the result. A model topology and a compared topology
 * arrive through event aggregator events and are wrapped in TopologyViewModel instances. Refresh
 * either publishes RefreshEvent to rescan an online topology or calls UpdateComparison, which
 * configures the advanced comparison helper and starts CreateTopologyWithChanges. The helper
 * returns through SetComparisonTopologyCallback, which builds ComparisonTopology, marks devices as
 * online, and rebuilds the search list and the list of differences. Highlighting a vertex expands
 * the details area and asks the helper to compare ports. Next and previous stepping uses a cursor
 * into the differences list, and the flags isOnlineTopologyCompared, isRefreshTriggered and
 * isTopologyBusy decide between rescanning and recomparing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GraphSharp.Controls;
using WPFExtensions.Controls;
using Prism.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.TopologyControl;
using Dorroro.Domain.Interfaces;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.WpfControls.Controls;
using Dorroro.Gui.Modules.ComparisonModule.DataManagement;
using Dorroro.Gui.Modules.ComparisonModule.Properties;
using Dorroro.Gui.Modules.ComparisonModule.Views;
using Dorroro.TopologyControl.Comparison;
using Dorroro.TopologyControl.CustomGraph;
using Dorroro.TopologyControl.DeviceEncapsulations;
using Dorroro.TopologyControl.Enums;
using Dorroro.TopologyControl.Helpers;
using Dorroro.TopologyControl.ViewModels;
using Velteza.PlatformDependent.Collections.SerializableCollections;
using Velteza.Scanner.Common;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Scanner.Domain.Utils;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Services;
using Velteza.UI.Common.Services.Events;
using Visibility = System.Windows.Visibility;

namespace Dorroro.Gui.Modules.ComparisonModule.ViewModels
{
    /// <summary>
    /// Extends the shared topology view model with a second input topology, a merged comparison
    /// graph, per-vertex detail graphs and stepping through differences.
    /// </summary>
    public class ComparisonTopologyControlViewModel : TopologyControlViewModel
    {
        #region Attributes

        /// <summary>
        /// Wrapper for the first input topology. LoadModelTopology replaces it only when a
        /// different Topology instance arrives.
        /// </summary>
        private TopologyViewModel modelTopology;
        /// <summary>
        /// Wrapper for the second input topology. LoadComparedTopology sets it, and ClearComparison
        /// clears it.
        /// </summary>
        private TopologyViewModel comparedTopology;
        /// <summary>
        /// Merged result from the advanced comparison helper. Highlighting, searching, root
        /// selection and stepping through differences all read its graph or CreatedDevices.
        /// </summary>
        private TopologyViewModel comparisonTopology;
        private DorroroVertex comparisonRootVertex;

        /// <summary>
        /// Vertex of the merged graph that is selected now. Its setter also drives list
        /// highlighting and port comparison.
        /// </summary>
        private DorroroVertex highlightedVertex;
        private DorroroVertex highlightedModelVertex;
        private DorroroVertex highlightedComparedVertex;
        private DorroroGraph highlightedComparedGraph;
        private DorroroGraph highlightedModelGraph;
        /// <summary>
        /// Written only by the HighlightedModelGraph setter.
        /// </summary>
        private DorroroVertex oldHighlightedVertex;

        private bool isSplitterEnabled;
        private GridLength topRowHeight;
        private GridLength bottomRowHeight;
        /// <summary>
        /// These three position maps start empty in Initialize. ClearHighlightedGraphs empties the
        /// model and comparison maps.
        /// </summary>
        private IDictionary<DorroroVertex, Point> comparisonPositions;
        private IDictionary<DorroroVertex, Point> modelPositions;
        private IDictionary<DorroroVertex, Point> allPositions;

        /// <summary>
        /// Vertices of the merged graph whose DifferenceState is DifferentDevice, kept in graph
        /// enumeration order. The next and previous commands are enabled only while this list has
        /// entries.
        /// </summary>
        private List<DorroroVertex> differences;
        /// <summary>
        /// Cursor for next and previous stepping. SetDifferencesCollection resets it to null on
        /// every new comparison result.
        /// </summary>
        private DorroroVertex differentVertex;
        /// <summary>
        /// Chooses which snapshot side the details and the difference filter refer to.
        /// ChangeSnapshot toggles it between Model and Comparison.
        /// </summary>
        private ViewDetails currentViewDetails;

        /// <summary>
        /// Dispatcher of the thread that built this instance. SetComparisonTopologyCallback uses it
        /// to run AddDorroro synchronously.
        /// </summary>
        private readonly Dispatcher dispatcher;
        private readonly ITopologyAdvancedComparisonFactory topologyAdvancedComparisonFactory;

        private INetworkScannerManager scannerManager;
        /// <summary>
        /// Set when an explicit refresh is requested, or when an online topology arrives without
        /// GSDML updates. Refresh resets it after every call.
        /// </summary>
        private bool isRefreshTriggered;
        /// <summary>
        /// True while the model topology came from an online source. This enables rescans,
        /// AddDorroro, SetOnlineDevices and editable model details.
        /// </summary>
        private bool isOnlineTopologyCompared;
        private SplitterState detailsState;
        private RelayCommand changeDeviceNameCommand;
        private RelayCommand changeIpAddressCommand;
        private RelayCommand compareModulesCommand;
        private IComparisonDataManager comparisonDataManager;

        private ZoomControlModes snapshot2SubgraphZoom;
        private ZoomControlModes snapshot1SubgraphZoom;
        private RelayCommand goToPreviousDifferenceCommand;
        private RelayCommand refreshCommand;
        private RelayCommand goToNextDifferenceCommand;
        private RelayCommand changeSnapshotCommand;
        private bool isTopologyAvailable;
        /// <summary>
        /// Guard read by the IsTopologyAvailable setter. Only IsTopologyBusy changes it.
        /// </summary>
        private bool isTopologyBusy;
        private bool isTopologyWaiting;
        private bool isReadOnly;

        #endregion

        #region Constructors

        /// <summary>
        /// Dispatcher.CurrentDispatcher returns the dispatcher of the calling thread, creating one
        /// if that thread has none. Construction therefore has to happen on the UI thread for the
        /// later synchronous Invoke to reach the UI.
        /// </summary>
        public ComparisonTopologyControlViewModel(IEventAggregator eventAggregator, IMessageBoxService messageBoxService, Velteza.Common.Interfaces.IOptionsManagerV2 optionsManager,
            IDialogService dialogService, ICommunicationManager communicationManager, INetworkScannerManager scannerManager,
            IComparisonDataManager comparisonDataManager, INetworkCoreManager networkCoreManager, IArDomainManager arDomainManager,
            ITopologyAdvancedComparisonFactory topologyAdvancedComparisonFactory)
            : base(eventAggregator, messageBoxService, optionsManager, dialogService, communicationManager, networkCoreManager, arDomainManager)
        {
            this.dispatcher = Dispatcher.CurrentDispatcher;

            this.ScannerManager = scannerManager;
            this.ComparisonDataManager = comparisonDataManager;

            // The factory must be stored before Initialize runs, because Initialize calls Create
            // on it.
            this.topologyAdvancedComparisonFactory = topologyAdvancedComparisonFactory;
            Initialize();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Holds the comparison configuration and the snapshot selection. It also carries the two
        /// devices passed to the module comparison window.
        /// </summary>
        public IComparisonDataManager ComparisonDataManager
        {
            get
            {
                return this.comparisonDataManager;
            }
            set
            {
                this.comparisonDataManager = value;
                this.OnPropertyChanged("ComparisonDataManager");
            }
        }

        /// <summary>
        /// Its IsScanFinished, IsScanning and IsTopologyReady flags decide whether availability and
        /// busy changes are accepted.
        /// </summary>
        public INetworkScannerManager ScannerManager
        {
            get
            {
                return this.scannerManager;
            }
            set
            {
                this.scannerManager = value;
                this.OnPropertyChanged("ScannerManager");
            }
        }

        /// <summary>
        /// Gets or sets the current topology.
        /// </summary>
        public TopologyViewModel ModelTopology
        {
            get
            {
                return this.modelTopology;
            }

            set
            {
                this.modelTopology = value;
                this.OnPropertyChanged("ModelTopology");
            }
        }

        /// <summary>
        /// Gets the topology we must compare to.
        /// </summary>
        public TopologyViewModel ComparedTopology
        {
            get
            {
                return this.comparedTopology;
            }
            set
            {
                this.comparedTopology = value;
                this.OnPropertyChanged("ComparedTopology");
            }
        }

        public TopologyViewModel ComparisonTopology
        {
            get
            {
                return this.comparisonTopology;
            }
            set
            {
                this.comparisonTopology = value;
                this.OnPropertyChanged("ComparisonTopology");
            }
        }

        public DorroroVertex ComparisonRootVertex
        {
            get
            {
                return this.comparisonRootVertex;
            }
            set
            {
                this.comparisonRootVertex = value;
                this.OnPropertyChanged("ComparisonRootVertex");
            }
        }

        /// <summary>
        /// The setter highlights the vertex in the device list, then its model counterpart, then
        /// its comparison counterpart. Port comparison runs only for a non-null vertex, and a null
        /// value just raises the change notification.
        /// </summary>
        public DorroroVertex HighlightedVertex
        {
            set
            {
                this.highlightedVertex = value;
                this.HighlightDeviceInDeviceList(highlightedVertex);
                if (this.highlightedVertex != null)
                {
                    if (highlightedVertex.ModelVertex != null)
                    {
                        this.HighlightDeviceInDeviceList(highlightedVertex.ModelVertex);
                    }
                    if (highlightedVertex.ComparisonVertex != null)
                    {
                        HighlightDeviceInDeviceList(highlightedVertex.ComparisonVertex);
                    }
                    CreateHighlightedGraphs(highlightedVertex);
                }
                this.OnPropertyChanged("HighlightedVertex");
            }
            get
            {
                return this.highlightedVertex;
            }
        }

        public DorroroVertex HighlightedModelVertex
        {
            set
            {
                this.highlightedModelVertex = value;
                this.OnPropertyChanged("HighlightedModelVertex");
            }
            get
            {
                return this.highlightedModelVertex;
            }
        }

        public DorroroVertex HighlightedComparedVertex
        {
            set
            {
                this.highlightedComparedVertex = value;
                this.OnPropertyChanged("HighlightedComparedVertex");
            }
            get
            {
                return this.highlightedComparedVertex;
            }
        }

        /// <summary>
        /// Assigning any graph resets both detail zoom modes to Fill. Positions are recomputed only
        /// when the new graph has at least one vertex, so assigning an empty graph skips
        /// UpdatePositions.
        /// </summary>
        public DorroroGraph HighlightedModelGraph
        {
            get
            {
                return this.highlightedModelGraph;
            }
            set
            {
                this.highlightedModelGraph = value;
                this.Snapshot1SubgraphZoom = ZoomControlModes.Fill;
                this.Snapshot2SubgraphZoom = ZoomControlModes.Fill;
                if (this.HighlightedVertex != this.oldHighlightedVertex)
                {
                    this.oldHighlightedVertex = highlightedModelVertex;
                }

                if (this.highlightedModelGraph != null && this.highlightedModelGraph.VertexCount != 0)
                {
                    this.UpdatePositions();
                }
                this.OnPropertyChanged("HighlightedModelGraph");
            }
        }

        /// <summary>
        /// Like the model graph setter, except that the zoom modes are left untouched.
        /// </summary>
        public DorroroGraph HighlightedComparedGraph
        {
            get
            {
                return this.highlightedComparedGraph;
            }
            set
            {
                this.highlightedComparedGraph = value;
                if (this.highlightedComparedGraph != null && this.highlightedComparedGraph.VertexCount != 0)
                {
                    this.UpdatePositions();
                }

                this.OnPropertyChanged("HighlightedComparedGraph");
            }
        }

        public IDictionary<DorroroVertex, Point> AllPositions
        {
            get
            {
                return this.allPositions;
            }
            set
            {
                allPositions = value;
                this.OnPropertyChanged("AllPositions");
            }
        }

        public IDictionary<DorroroVertex, Point> ModelPositions
        {
            get
            {
                return this.modelPositions;
            }
            set
            {
                modelPositions = value;
                this.OnPropertyChanged("ModelPositions");
            }
        }

        public IDictionary<DorroroVertex, Point> ComparisonPositions
        {
            get
            {
                return this.comparisonPositions;
            }
            set
            {
                comparisonPositions = value;
                this.OnPropertyChanged("ComparisonPositions");
            }
        }

        public ZoomControlModes Snapshot1SubgraphZoom
        {
            get
            {
                return this.snapshot1SubgraphZoom;
            }
            set
            {
                this.snapshot1SubgraphZoom = value;
                this.OnPropertyChanged("Snapshot1SubgraphZoom");
            }
        }

        public ZoomControlModes Snapshot2SubgraphZoom
        {
            get
            {
                return this.snapshot2SubgraphZoom;
            }
            set
            {
                this.snapshot2SubgraphZoom = value;
                this.OnPropertyChanged("Snapshot2SubgraphZoom");
            }
        }

        public bool IsSplitterEnabled
        {
            get
            {
                return this.isSplitterEnabled;
            }
            set
            {
                this.isSplitterEnabled = value;
                this.OnPropertyChanged("IsSplitterEnabled");
            }
        }

        public ViewDetails CurrentViewDetails
        {
            get
            {
                return this.currentViewDetails;
            }
            set
            {
                this.currentViewDetails = value;
                this.OnPropertyChanged("CurrentViewDetails");
            }
        }

        public GridLength TopRowHeight
        {
            get
            {
                return this.topRowHeight;
            }
            set
            {
                this.topRowHeight = value;
                this.OnPropertyChanged("TopRowHeight");
            }
        }

        public GridLength BottomRowHeight
        {
            get
            {
                return this.bottomRowHeight;
            }
            set
            {
                this.bottomRowHeight = value;
                this.OnPropertyChanged("BottomRowHeight");
            }
        }

        /// <summary>
        /// Reads both topologies without a null check. UpdateComparison reads it only after
        /// confirming both are non-null.
        /// </summary>
        public bool IsStep7Comparison
        {
            get
            {
                return this.ModelTopology.Topology.IsStep7 || this.ComparedTopology.Topology.IsStep7;
            }
        }

        public SplitterState DetailsState
        {
            get
            {
                return this.detailsState;
            }
            set
            {
                this.detailsState = value;
                this.OnPropertyChanged("DetailsState");
            }
        }

        /// <summary>
        /// Created lazily on first read. This command and ChangeIpAddressCommand both run
        /// ChangeConfiguration, so they differ only in which view element binds them.
        /// </summary>
        public RelayCommand ChangeDeviceNameCommand
        {
            get
            {
                this.changeDeviceNameCommand = changeDeviceNameCommand ?? (changeDeviceNameCommand = new RelayCommand(ChangeConfiguration));
                return this.changeDeviceNameCommand;
            }
        }

        public RelayCommand ChangeIpAddressCommand
        {
            get
            {
                this.changeIpAddressCommand = changeIpAddressCommand ?? (changeIpAddressCommand = new RelayCommand(ChangeConfiguration));
                return this.changeIpAddressCommand;
            }
        }

        /// <summary>
        /// Created lazily. It receives the clicked vertex as the command parameter.
        /// </summary>
        public RelayCommand CompareModulesCommand
        {
            get
            {
                this.compareModulesCommand = compareModulesCommand ?? (compareModulesCommand = new RelayCommand(CompareModules));
                return this.compareModulesCommand;
            }
        }

        /// <summary>
        /// Assigned once in Initialize. Running it only publishes RefreshTopologyComparisonEvent.
        /// </summary>
        public RelayCommand LoadCommand { get; set; }

        /// <summary>
        /// The plain comparison of two graphs (ports and connections of a highlighted pair).
        /// </summary>
        public TopologyComparison ComparisonHelper { get; set; }

        /// <summary>
        /// Assigned in Initialize. It can execute only while the model, compared and comparison
        /// topologies all exist.
        /// </summary>
        public RelayCommand RefreshCommand
        {
            get
            {
                return refreshCommand;
            }
            set
            {
                refreshCommand = value;
                OnPropertyChanged("RefreshCommand");
            }
        }

        public RelayCommand GoToPreviousDifferenceCommand
        {
            get
            {
                return goToPreviousDifferenceCommand;
            }
            set
            {
                goToPreviousDifferenceCommand = value;
                OnPropertyChanged("GoToPreviousDifferenceCommand");
            }
        }

        public RelayCommand GoToNextDifferenceCommand
        {
            get
            {
                return goToNextDifferenceCommand;
            }
            set
            {
                goToNextDifferenceCommand = value;
                OnPropertyChanged("GoToNextDifferenceCommand");
            }
        }

        public RelayCommand ChangeSnapshotCommand
        {
            get
            {
                return changeSnapshotCommand;
            }
            set
            {
                changeSnapshotCommand = value;
                OnPropertyChanged("ChangeSnapshotCommand");
            }
        }

        /// <summary>
        /// Specifies whether there is already a topology prepared
        /// </summary>
        public bool IsTopologyAvailable
        {
            // Ignores the new value unless the scan has finished and the view model is not busy.
            // When the value is accepted, IsTopologyWaiting becomes its inverse. Whether or not
            // the value was accepted, a true current value re-resolves the highlighted vertex
            // against the present comparison graph.
            get
            {
                return this.isTopologyAvailable;
            }
            set
            {
                if (ScannerManager.IsScanFinished && !this.isTopologyBusy)
                {
                    this.isTopologyAvailable = value;
                    this.IsTopologyWaiting = !this.isTopologyAvailable;
                    this.OnPropertyChanged("IsTopologyAvailable");
                }

                if (IsTopologyAvailable)
                {
                    LoadHighlightedVertex();
                }
            }
        }

        public bool IsTopologyWaiting
        {
            get
            {
                return this.isTopologyWaiting;
            }

            set
            {
                this.isTopologyWaiting = value;
                OnPropertyChanged("IsTopologyWaiting");
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
            set
            {
                this.isReadOnly = value;
                this.OnPropertyChanged("IsReadOnly");
            }
        }
        #endregion

        #region Methods

        #region Initialize

        /// <summary>
        /// Sets defaults and commands, creates the comparison helpers and wires the helper
        /// callback. It then subscribes only to the two lifetime events, SubscribeComparisonEvent
        /// and ClearTopologyComparisonEvent. All other events wait for SubscribeEvents(true).
        /// </summary>
        private void Initialize()
        {
            this.DetailsState = SplitterState.Collapsed;
            this.Snapshot1SubgraphZoom = ZoomControlModes.Fill;
            this.Snapshot2SubgraphZoom = ZoomControlModes.Fill;
            this.CurrentViewDetails = ViewDetails.Model;
            this.ModelPositions = new Dictionary<DorroroVertex, Point>();
            this.ComparisonPositions = new Dictionary<DorroroVertex, Point>();
            this.AllPositions = new Dictionary<DorroroVertex, Point>();
            this.differences = new List<DorroroVertex>();
            // An empty graph, so the setter resets zoom but skips UpdatePositions.
            this.HighlightedModelGraph = new DorroroGraph();
            this.ActiveView = Dorroro.TopologyControl.Enums.ViewEnum.Comparison;

            this.LoadCommand = new RelayCommand(LoadComparisonTopologies);
            this.RefreshCommand = new RelayCommand(RefreshComparisonTopologies, TopologiesCompared);
            // Both stepping commands share the HasDifferences predicate. They become executable
            // once SetDifferencesCollection has found at least one different device.
            this.GoToNextDifferenceCommand = new RelayCommand(GoToNextDifference, HasDifferences);
            this.GoToPreviousDifferenceCommand = new RelayCommand(GoToPreviousDifference, HasDifferences);
            this.ChangeSnapshotCommand = new RelayCommand(ChangeSnapshot, TopologiesCompared);

            this.ComparisonHelper = new TopologyComparison();
            // The callback must be in place before any UpdateComparison call, because the helper
            // delivers its result only through it.
            AdvancedComparisonHelper = this.topologyAdvancedComparisonFactory.Create();
            AdvancedComparisonHelper.Callback = SetComparisonTopologyCallback;

            // Removing the handlers before adding them keeps a handler from being registered twice
            // through the same method group.
            this.EventAggregator.GetEvent<ComparisonModelTopologyEvent>().Unsubscribe(this.LoadModelTopology);
            this.EventAggregator.GetEvent<ComparisonComparedTopologyEvent>().Unsubscribe(this.LoadComparedTopology);
            this.EventAggregator.GetEvent<SubscribeComparisonEvent>().Unsubscribe(this.SubscribeEvents);
            this.EventAggregator.GetEvent<ClearTopologyComparisonEvent>().Unsubscribe(p => this.ClearComparison());

            this.EventAggregator.GetEvent<SubscribeComparisonEvent>().Subscribe(this.SubscribeEvents);
            this.EventAggregator.GetEvent<ClearTopologyComparisonEvent>().Subscribe(p => this.ClearComparison());
        }

        /// <summary>
        /// Adds or removes every working event handler as a group, as told by
        /// SubscribeComparisonEvent. Subscribing also republishes the searchable device list and
        /// restores the previous highlight without moving the view. It then resynchronises the busy
        /// state with the scanner.
        /// </summary>
        private void SubscribeEvents(bool subscribe)
        {
            if (subscribe)
            {
                this.EventAggregator.GetEvent<ComparisonModelTopologyEvent>().Subscribe(this.LoadModelTopology);
                this.EventAggregator.GetEvent<ComparisonComparedTopologyEvent>().Subscribe(this.LoadComparedTopology);

                this.EventAggregator.GetEvent<HighlightDeviceInTopologyEvent>().Subscribe(this.HighlightVertex);
                this.EventAggregator.GetEvent<ShowSearchResultsEvent>().Subscribe(this.HighlightSearchResults);
                this.EventAggregator.GetEvent<Gui.Common.Events.Topology.PrintTopologyEvent>().Subscribe(this.PrintElement);

                this.EventAggregator.GetEvent<RelayoutTopologyEvent>().Subscribe(this.Relayout);
                this.EventAggregator.GetEvent<SetRootDeviceEvent>().Subscribe(this.SetRootVertex);

                this.EventAggregator.GetEvent<ShowComparisonTopologyEvent>().Subscribe(this.Refresh);

                this.SetFindCollection();
                // A previous highlight is looked up again by its device, because the comparison
                // graph may have been rebuilt since then. Without device data the highlight is
                // cleared.
                if (HighlightedVertex != null && HighlightedVertex.DeviceData != null)
                {
                    this.HighlightVertex(HighlightedVertex.DeviceData.Device, false);
                }
                else
                {
                    HighlightedVertex = null;
                }
                // Busy only while a scan is running and the scanner has no topology ready yet. For
                // example, IsScanning true and IsTopologyReady false gives busy.
                this.IsTopologyBusy(this.ScannerManager.IsScanning && !this.scannerManager.IsTopologyReady);
            }
            else
            {
                this.EventAggregator.GetEvent<ComparisonModelTopologyEvent>().Unsubscribe(this.LoadModelTopology);
                this.EventAggregator.GetEvent<ComparisonComparedTopologyEvent>().Unsubscribe(this.LoadComparedTopology);
                this.EventAggregator.GetEvent<HighlightDeviceInTopologyEvent>().Unsubscribe(this.HighlightVertex);
                this.EventAggregator.GetEvent<ShowSearchResultsEvent>().Unsubscribe(this.HighlightSearchResults);
                this.EventAggregator.GetEvent<Gui.Common.Events.Topology.PrintTopologyEvent>().Unsubscribe(this.PrintElement);
                this.EventAggregator.GetEvent<RelayoutTopologyEvent>().Unsubscribe(this.Relayout);
                this.EventAggregator.GetEvent<SetRootDeviceEvent>().Unsubscribe(this.SetRootVertex);
                this.EventAggregator.GetEvent<ShowComparisonTopologyEvent>().Unsubscribe(this.Refresh);
            }
        }

        #endregion

        #region Enable/Disable Functions

        /// <summary>
        /// CanExecute for both stepping commands. The parameter is ignored.
        /// </summary>
        private bool HasDifferences(object parameter)
        {
            return this.differences.Any();
        }

        /// <summary>
        /// CanExecute for refresh and snapshot switching. All three topologies must be present.
        /// </summary>
        private bool TopologiesCompared(object parameter)
        {
            return this.ComparisonTopology != null && this.ModelTopology != null && this.ComparedTopology != null;
        }

        #endregion

        /// <summary>
        /// The busy flag is cleared first so that the IsTopologyAvailable setter's guard can pass,
        /// and the new value is stored afterwards. For example, IsTopologyBusy(true) with a
        /// finished scan leaves available false, waiting true and busy true. If the scan has not
        /// finished, availability is left unchanged.
        /// </summary>
        public void IsTopologyBusy(bool isBusy)
        {
            this.isTopologyBusy = false;
            this.IsTopologyAvailable = !isBusy;
            this.isTopologyBusy = isBusy;
        }

        #region Loading Topologies

        /// <summary>
        /// Handles a new model topology. The graph of any previous wrapper is cleared first. For an
        /// online topology it decides whether a rescan is needed, reuses the wrapper when the same
        /// Topology instance arrives, and pushes the current snapshot side to the data manager. A
        /// null topology just drops the model.
        /// </summary>
        private void LoadModelTopology(Topology topology)
        {
            this.Zoom = 0.1;
            if (this.ModelTopology != null)
            {
                this.ModelTopology.ClearGraph();
            }
            if (topology != null)
            {
                if (topology.IsOnline)
                {
                    this.isOnlineTopologyCompared = true;
                    // An online topology with devices whose GSDML data is not updated schedules a
                    // rescan. Without devices, or with updated data, it ends the busy state
                    // instead.
                    if (!topology.IsGsdmlUpdated && topology.DeviceCollection.Any())
                    {
                        // Inside this branch IsGsdmlUpdated is false, so this expression is always
                        // true here.
                        this.isRefreshTriggered = !topology.IsGsdmlUpdated || this.ScannerManager.IsManuallyControlled;
                        IsTopologyWaiting = true;
                    }
                    else
                    {
                        this.IsTopologyBusy(false);
                    }
                }
                else
                {
                    this.isOnlineTopologyCompared = false;
                }

                if (this.ModelTopology == null || this.ModelTopology.Topology != topology)
                {
                    this.ModelTopology = new TopologyViewModel(topology, OptionsManager);
                }
            }
            else
            {
                this.ModelTopology = null;
            }

            this.ResolveDetails();
            ZoomMode = ZoomControlModes.Fill;
            this.ComparisonDataManager.ChangeSnapshot(CurrentViewDetails);
            // Both flags are true only after the GSDML branch above, so Refresh takes the
            // RefreshTopology path and publishes RefreshEvent.
            if (this.isOnlineTopologyCompared && isRefreshTriggered)
            {
                Refresh(null);
            }
        }

        /// <summary>
        /// Handles a new compared topology. Unlike the model path, a null topology clears the whole
        /// comparison, including ModelTopology and the merged graph.
        /// </summary>
        private void LoadComparedTopology(Topology topology)
        {
            Zoom = 0.1;
            if (this.ComparedTopology != null)
            {
                this.ComparedTopology.ClearGraph();
            }

            if (topology != null)
            {
                if (this.ComparedTopology == null || this.ComparedTopology.Topology != topology)
                {
                    this.ComparedTopology = new TopologyViewModel(topology, OptionsManager);
                }
            }
            else
            {
                ClearComparison();
            }
            ResolveDetails();
            ZoomMode = ZoomControlModes.Fill;
        }

        /// <summary>
        /// Only the compared wrapper recomputes positions. Both highlighted graph setters call
        /// this.
        /// </summary>
        private void UpdatePositions()
        {
            if (this.ComparedTopology != null)
            {
                this.ComparedTopology.UpdatePositions();
            }
        }

        /// <summary>
        /// Looks up the vertex for the same device in the current comparison graph. Assigning it
        /// through the property repeats list highlighting and port comparison for the new vertex.
        /// </summary>
        private void LoadHighlightedVertex()
        {
            if (HighlightedVertex != null)
            {
                HighlightedVertex = HighlightComparisonVertex(HighlightedVertex?.DeviceData?.Device);
            }
        }

        /// <summary>
        /// Reduced detail is turned on when either topology holds more than 100 created devices.
        /// For example, 101 and 5 gives true, while 100 and 100 gives false.
        /// </summary>
        private void ResolveDetails()
        {
            this.ReduceDetails = false;
            if (this.ModelTopology != null && this.ModelTopology.CreatedDevices.Count > 100)
            {
                this.ReduceDetails = true;
            }
            if (this.ComparedTopology != null && this.ComparedTopology.CreatedDevices.Count > 100)
            {
                this.ReduceDetails = true;
            }
        }

        #region Load topologies

        /// <summary>
        /// Only publishes a request with a null payload; the topologies arrive later through the
        /// load events.
        /// </summary>
        private void LoadComparisonTopologies(object parameter)
        {
            EventAggregator.GetEvent<RefreshTopologyComparisonEvent>().Publish(null);
        }

        /// <summary>
        /// Sets the flag so that an online comparison is rescanned rather than only recompared.
        /// </summary>
        private void RefreshComparisonTopologies(object parameter)
        {
            this.isRefreshTriggered = true;
            Refresh(null);
        }

        /// <summary>
        /// Also the handler for ShowComparisonTopologyEvent. Clearing the flag after either path
        /// means a later call recompares unless a refresh is requested again.
        /// </summary>
        private void Refresh(object parameter)
        {
            if (this.isRefreshTriggered && this.isOnlineTopologyCompared)
            {
                RefreshTopology();
            }
            else
            {
                UpdateComparison();
            }
            isRefreshTriggered = false;
        }

        /// <summary>
        /// Marks the view busy before publishing RefreshEvent. The busy state stays until
        /// IsTopologyBusy(false) is called, for example by LoadModelTopology or SubscribeEvents.
        /// </summary>
        private void RefreshTopology()
        {
            this.IsTopologyBusy(true);
            EventAggregator.GetEvent<RefreshEvent>().Publish(null);
        }

        /// <summary>
        /// Needs both inputs; otherwise it clears everything. It marks the view busy and copies the
        /// criteria and the device IP range from the data manager into the helper. It then starts
        /// the comparison, whose result comes back through SetComparisonTopologyCallback. The
        /// detail graphs are cleared and snapshot names are requested right after the start.
        /// </summary>
        private void UpdateComparison()
        {
            if (ComparedTopology != null && ModelTopology != null)
            {
                IsTopologyBusy(true);

                // The configuration is read at each comparison, so criteria changes made in
                // between take effect on the next refresh.
                var comparisonConfiguration = this.ComparisonDataManager.ComparisonConfiguration;
                AdvancedComparisonHelper.SetConfiguration(comparisonConfiguration.Criteria, comparisonConfiguration.DevicesFromIpAddress,
                    comparisonConfiguration.DevicesToIpAddress);

                AdvancedComparisonHelper.CreateTopologyWithChanges(
                    ModelTopology.PossibleMatches,
                    ModelTopology.OriginalConnections,
                    ComparedTopology.PossibleMatches,
                    ComparedTopology.OriginalConnections,
                    this.IsStep7Comparison);

                this.ClearHighlightedGraphs();
                EventAggregator.GetEvent<RequestSnapshotNamesEvent>().Publish(null);
            }
            else
            {
                ClearComparison();
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Hides the base member through new. A fresh empty TopologyViewModel replaces the
        /// comparison only when one existed, so the property stays null if it was null.
        /// </summary>
        private new void ClearComparison()
        {
            this.ModelTopology = null;
            this.ComparedTopology = null;
            // Assigning empty graphs resets the model zoom modes without recomputing positions.
            this.HighlightedComparedGraph = new DorroroGraph();
            this.HighlightedModelGraph = new DorroroGraph();
            differences.Clear();

            if (ComparisonTopology != null)
            {
                this.ComparisonTopology.ClearGraph();
                this.ComparisonTopology = new TopologyViewModel();
            }
        }

        #region Callbacks

        /// <summary>
        /// This is the callback given to the advanced comparison helper. The order matters:
        /// AddDorroro must finish before ComparisonTopology is published, so it runs synchronously
        /// on the captured UI dispatcher. SetDifferencesCollection also resets the difference
        /// cursor, so stepping starts over on every new result.
        /// </summary>
        private void SetComparisonTopologyCallback(TopologyViewModel currentComparisonTopology)
        {
            dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => AddDorroro(currentComparisonTopology)));
            ComparisonTopology = currentComparisonTopology;
            // Runs after ComparisonTopology is assigned, with the same instance that AddDorroro
            // has already extended.
            SetOnlineDevices(currentComparisonTopology);
            // Needs the new ComparisonTopology, because the search list is built from its
            // CreatedDevices.
            this.SetFindCollection();
            this.SetDifferencesCollection();
            ZoomMode = ZoomControlModes.Fill;
        }

        /// <summary>
        /// Runs for online comparisons only. It copies into the merged graph the model vertex whose
        /// device has DeviceID int.MaxValue, together with the first model connection that touches
        /// it. Only that first connection is copied.
        /// </summary>
        private void AddDorroro(TopologyViewModel currentComparisonTopology)
        {
            if (currentComparisonTopology == null)
            {
                return;
            }
            // Reads ModelTopology without a null check. UpdateComparison starts comparisons only
            // while it is set.
            DorroroVertex dorroroPc = ModelTopology.CreatedDevices.Values.FirstOrDefault(p => p.DeviceData.Device.DeviceID == int.MaxValue);
            if (isOnlineTopologyCompared && dorroroPc != null)
            {
                currentComparisonTopology.Graph.AddVertex(dorroroPc);
                DorroroEdge connection = ModelTopology.CreatedConnections.FirstOrDefault(p => p.Target == dorroroPc || p.Source == dorroroPc);
                if (connection != null)
                {
                    // The new edge always starts at the copied vertex. When that vertex was the
                    // model edge's target, Target and TargetPort become the new source side.
                    if (connection.Source == dorroroPc)
                    {
                        DorroroVertex tmp = connection.Target;
                        // The far end is mapped to the merged vertex whose ModelVertex holds the
                        // same device object. If no such vertex exists, only the vertex is added,
                        // without an edge.
                        var vertex = currentComparisonTopology.Graph.Vertices.FirstOrDefault(p => p.ModelVertex != null && p.ModelVertex.DeviceData.Device == tmp.DeviceData.Device);
                        if (vertex != null)
                        {
                            // The port is looked up by the model port's key. If no key matches,
                            // FirstOrDefault returns a default pair and port.Value is that type's
                            // default.
                            var port = vertex.DeviceData.PortDataDict.FirstOrDefault(p => p.Key == connection.TargetPort.Port);
                            var newDorroroConnection = new DorroroEdge(connection.Source, connection.SourcePort, vertex, port.Value, ComparisonDeviceEnum.Unchanged);
                            // Original keeps the model edge. Both directions are marked Unchanged
                            // so the copied link does not show as a difference.
                            newDorroroConnection.Original = connection;
                            newDorroroConnection.ReversedEdge.ComparisonState = ComparisonDeviceEnum.Unchanged;
                            currentComparisonTopology.Graph.AddEdge(newDorroroConnection);
                        }
                    }
                    else
                    {
                        DorroroVertex tmp = connection.Source;
                        var vertex = currentComparisonTopology.Graph.Vertices.FirstOrDefault(p => p.ModelVertex != null && p.ModelVertex.DeviceData.Device == tmp.DeviceData.Device);
                        if (vertex != null)
                        {
                            var port = vertex.DeviceData.PortDataDict.FirstOrDefault(p => p.Key == connection.SourcePort.Port);
                            var newDorroroConnection = new DorroroEdge(connection.Target, connection.TargetPort, vertex, port.Value, ComparisonDeviceEnum.Unchanged);
                            newDorroroConnection.Original = connection;
                            newDorroroConnection.ReversedEdge.ComparisonState = ComparisonDeviceEnum.Unchanged;
                            currentComparisonTopology.Graph.AddEdge(newDorroroConnection);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For online comparisons, marks devices as online on the model side. Devices whose IDs are
        /// in ExtraTreatment.ArtifitialDevices are skipped. A Removed vertex gets the model device
        /// attached as OnlineDevice on its comparison side, and that device is flagged online. An
        /// Unchanged vertex has its model device flagged online. Other states are left alone.
        /// </summary>
        private void SetOnlineDevices(TopologyViewModel currentComparisonTopology)
        {
            if (currentComparisonTopology == null)
            {
                return;
            }

            if (isOnlineTopologyCompared)
            {
                foreach (var vertex in currentComparisonTopology.Graph.Vertices)
                {
                    IDevice device = vertex.DeviceData.Device;
                    ComparisonDeviceEnum state = vertex.DeviceData.ComparisonState;
                    if (!ExtraTreatment.ArtifitialDevices.Contains(device.DeviceID))
                    {
                        if (state == ComparisonDeviceEnum.Removed)
                        {
                            // Dereferences both ModelVertex and ComparisonVertex, so a Removed
                            // vertex is assumed to carry both.
                            IDevice onlineDevice = vertex.ModelVertex.DeviceData.Device;
                            vertex.ComparisonVertex.DeviceData.OnlineDevice = onlineDevice;
                            onlineDevice.IsOnline = true;
                        }
                        if (state == ComparisonDeviceEnum.Unchanged)
                        {
                            vertex.ModelVertex.DeviceData.Device.IsOnline = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the stepping list from the merged graph and resets the cursor. With no
        /// comparison the list stays empty, which disables both stepping commands.
        /// </summary>
        private void SetDifferencesCollection()
        {
            this.differences.Clear();
            this.differentVertex = null;
            if (ComparisonTopology != null)
            {
                foreach (var vertex in ComparisonTopology.Graph.Vertices)
                {
                    if (vertex.DeviceData.DifferenceState == DifferenceStateEnum.DifferentDevice)
                    {
                        differences.Add(vertex);
                    }
                }
            }
        }

        /// <summary>
        /// Publishes the device keys of the comparison to the device list and to search under the
        /// scope string NetworkAnalysis. Any exception is shown in an error box instead of being
        /// rethrown. Nothing is published while ComparisonTopology is null.
        /// </summary>
        private void SetFindCollection()
        {
            try
            {
                if (ComparisonTopology != null)
                {
                    var collection = new SerializableCollection<IDevice>();

                    foreach (var vertex in ComparisonTopology.CreatedDevices)
                    {
                        collection.Add(vertex.Key);
                    }

                    this.EventAggregator.GetEvent<UpdateDevicesEvent>().Publish(collection);
                    this.EventAggregator.GetEvent<SearchEvent>().Publish(new SearchEventArgs("NetworkAnalysis", collection.Cast<ISearchable>().ToList()));
                }
            }
            catch (Exception exception)
            {
                this.MessageBoxService.ShowError("Error", exception.Message);
            }
        }

        /// <summary>
        /// Needs both a device and a comparison graph. Assigning null first raises a change with no
        /// root before the new root is set.
        /// </summary>
        private void SetRootVertex(IDevice device)
        {
            if (device != null && ComparisonTopology != null)
            {
                ComparisonRootVertex = null;
                this.ComparisonRootVertex = this.HighlightVertex(device, this.ComparisonTopology.CreatedDevices);
            }
        }

        #endregion

        #region Device Highlight Operation

        /// <summary>
        /// Event handler for HighlightDeviceInTopologyEvent. It always lets the view move to the
        /// highlighted object.
        /// </summary>
        private void HighlightVertex(IDevice device)
        {
            HighlightVertex(device, true);
        }

        /// <summary>
        /// A null device clears all selection. With no comparison graph nothing happens.
        /// Translation is enabled only around the property assignment, so later highlight changes
        /// do not move the view.
        /// </summary>
        private void HighlightVertex(IDevice device, bool translate)
        {
            if (device != null)
            {
                if (this.ComparisonTopology != null)
                {
                    this.IsTranslateToObjectEnabled = translate;

                    // Clearing first makes the setter run for null before the new vertex, even
                    // when the same vertex is found again.
                    HighlightedVertex = null;
                    HighlightedVertex = HighlightComparisonVertex(device);

                    IsTranslateToObjectEnabled = false;
                }
            }
            else
            {
                UnselectAll();
            }
        }

        /// <summary>
        /// Matches a device to a merged vertex through a key: NameOfStation followed by DeviceID
        /// and ManufacturerID, each as four uppercase hex digits. For example, station plc,
        /// DeviceID 26 and ManufacturerID 43 give plc001A002B. Either side's NameLabel may match,
        /// the first match in enumeration order wins, and null is returned for a null device or no
        /// match.
        /// </summary>
        public DorroroVertex HighlightComparisonVertex(IDevice device)
        {
            DorroroVertex returnVertex = null;
            bool wasFound = false;
            if (device != null)
            {
                string deviceId = device.NameOfStation + device.DeviceID.ToString("X4") + device.ManufacturerID.ToString("X4");
                foreach (var keyValuePair in ComparisonTopology.CreatedDevices)
                {
                    // After a match the flag skips the remaining entries, but the loop still runs
                    // to the end.
                    if (!wasFound)
                    {
                        DorroroVertex vertex = keyValuePair.Value;
                        if ((vertex.ComparisonVertex != null && vertex.ComparisonVertex.NameLabel == deviceId)
                            || (vertex.ModelVertex != null && vertex.ModelVertex.NameLabel == deviceId))
                        {
                            returnVertex = keyValuePair.Value;
                            wasFound = true;
                        }
                    }
                }
            }
            return returnVertex;
        }

        /// <summary>
        /// The base helper picks one device from the search results, which is then highlighted with
        /// view translation.
        /// </summary>
        public void HighlightSearchResults(ShowSearchResultsEventArgs args)
        {
            if (this.ComparisonTopology != null)
            {
                IDevice deviceToShow = this.HighlightSearchResults(args.SearchResults, ComparisonTopology.CreatedDevices);

                this.HighlightVertex(deviceToShow);
            }
        }

        #endregion

        /// <summary>
        /// Collects up to numberOfDevices vertices from the model graph breadth-first and writes
        /// their devices to a new topology. The walk starts at the vertex whose station name is
        /// demo-station-01. If that vertex is missing, the topology is empty.
        /// </summary>
        private void CreateSliceOfTopology()
        {
            int numberOfDevices = 10;

            DialogResult result = DialogService.ShowSaveFileDialog("", DialogType.TopologyDialog);
            if (result.PathSelected)
            {
                // Two characters from index 7 of the chosen name set the count. For example,
                // abcdefg12x gives 12. Int32.Parse throws when the name is shorter than 9
                // characters or these characters are not digits.
                numberOfDevices = Int32.Parse(result.Name.Substring(7, 2));
            }

            var rootVertex = ModelTopology.Graph.Vertices.FirstOrDefault(p => p.DeviceData.Device.NameOfStation == "demo-station-01");

            List<DorroroVertex> currentStateVertices = new List<DorroroVertex>();
            List<DorroroVertex> processedVertices = new List<DorroroVertex>();

            if (rootVertex != null)
            {
                currentStateVertices.Add(rootVertex);
                // The list acts as a queue: the first entry is taken, and unseen edge targets are
                // appended. This gives breadth-first order, and the processed count caps the
                // result.
                while (currentStateVertices.Count > 0 && processedVertices.Count < numberOfDevices)
                {
                    rootVertex = currentStateVertices.First();
                    currentStateVertices.Remove(rootVertex);
                    processedVertices.Add(rootVertex); //Link vertex to topology

                    if (rootVertex.Edges.Count > 0)
                    {
                        foreach (var edge in rootVertex.Edges)
                        {
                            // Checking both lists keeps a vertex from being queued or processed
                            // twice in graphs with cycles.
                            if (!processedVertices.Contains(edge.Value.Target) && !currentStateVertices.Contains(edge.Value.Target))
                            {
                                currentStateVertices.Add(edge.Value.Target);
                            }
                        }
                    }
                }
            }

            Topology topology = new Topology();
            foreach (var vertex in processedVertices)
            {
                topology.DeviceCollection.Add(vertex.DeviceData.Device);
            }
            // Without a chosen path the slice is built but not written.
            if (result.PathSelected)
            {
                topology.Serialize(result.FullPath);
            }
        }

        #region Details Operation

        /// <summary>
        /// Opens the details area only when it is collapsed, leaving other states as they are.
        /// Ports marked for the previous vertex are cleared before the helper compares the ports of
        /// the new one.
        /// </summary>
        private void CreateHighlightedGraphs(DorroroVertex highLightedVertex)
        {
            if (this.DetailsState == SplitterState.Collapsed)
            {
                this.DetailsState = SplitterState.Expanded;
            }

            this.AdvancedComparisonHelper.ClearDifferentPorts();
            this.AdvancedComparisonHelper.ComparePorts(highLightedVertex);
        }

        #endregion

        private void GoToNextDifference(object parameter)
        {
            // The filter depends on the snapshot side: the Model view accepts Removed or
            // Unchanged, and the Comparison view accepts Removed or Added.
            ComparisonDeviceEnum currentState = this.CurrentViewDetails == ViewDetails.Model ? ComparisonDeviceEnum.Unchanged : ComparisonDeviceEnum.Added;

            // With no cursor, the first qualifying entry from the start of the list is taken. If a
            // full pass finds no qualifying entry, the cursor becomes null and nothing is
            // highlighted, so the next press starts from the start again.
            if (this.differences.Any())
            {
                if (this.differentVertex != null)
                {
                    if (this.differences.Contains(differentVertex))
                    {
                        int index = this.differences.IndexOf(this.differentVertex);
                        DorroroVertex newVertex = null;
                        // The loop stops after at most one pass round the list. If the current
                        // vertex qualifies, the search goes once round the list and comes back to it. For
                        // example, with 3 entries and the cursor at index 2, the candidates are 0,
                        // 1, then 2.
                        int steps = 0;
                        while (newVertex == null && steps++ < this.differences.Count)
                        {
                            index++;
                            if (index == differences.Count)
                            {
                                index = 0;
                            }

                            DorroroVertex dorroroVertex = this.differences[index];
                            if (this.CurrentViewDetails == ViewDetails.Model)
                            {
                                ComparisonDeviceEnum vertexState = dorroroVertex.DeviceData.ComparisonState;
                                if (vertexState == ComparisonDeviceEnum.Removed || vertexState == currentState)
                                {
                                    newVertex = dorroroVertex;
                                }
                            }
                            if (this.CurrentViewDetails == ViewDetails.Comparison)
                            {
                                ComparisonDeviceEnum vertexState = dorroroVertex.DeviceData.ComparisonState;
                                if (vertexState == ComparisonDeviceEnum.Removed || vertexState == currentState)
                                {
                                    newVertex = dorroroVertex;
                                }
                            }
                        }
                        this.differentVertex = newVertex;
                    }
                }
                else
                {
                    this.differentVertex =
                        this.differences.FirstOrDefault(
                            p =>
                                p.DeviceData.ComparisonState == ComparisonDeviceEnum.Removed ||
                                p.DeviceData.ComparisonState == currentState);
                }

                if (this.differentVertex != null)
                {
                    // Highlighting with translation moves the view to the device and runs port
                    // comparison through the HighlightedVertex setter.
                    HighlightVertex(differentVertex.DeviceData.Device, true);
                }
            }
        }

        /// <summary>
        /// Mirror of GoToNextDifference that walks backwards, wrapping from index 0 to the last
        /// entry. For example, with 3 entries and the cursor at 0, the candidates are 2, then 1,
        /// then 0. With no cursor it still takes the first qualifying entry from the start, not
        /// from the end.
        /// </summary>
        private void GoToPreviousDifference(object parameter)
        {
            ComparisonDeviceEnum currentState = this.CurrentViewDetails == ViewDetails.Model ? ComparisonDeviceEnum.Unchanged : ComparisonDeviceEnum.Added;

            if (this.differences.Any())
            {
                if (this.differentVertex != null)
                {
                    if (this.differences.Contains(differentVertex))
                    {
                        int index = this.differences.IndexOf(this.differentVertex);
                        DorroroVertex newVertex = null;
                        int steps = 0;
                        while (newVertex == null && steps++ < this.differences.Count)
                        {
                            index--;
                            if (index < 0)
                            {
                                index = this.differences.Count - 1;
                            }

                            DorroroVertex dorroroVertex = this.differences[index];
                            ComparisonDeviceEnum vertexState = dorroroVertex.DeviceData.ComparisonState;
                            if (this.CurrentViewDetails == ViewDetails.Model)
                            {
                                if (vertexState == ComparisonDeviceEnum.Removed || vertexState == currentState)
                                {
                                    newVertex = dorroroVertex;
                                }
                            }
                            if (this.CurrentViewDetails == ViewDetails.Comparison)
                            {
                                if (vertexState == ComparisonDeviceEnum.Removed || vertexState == currentState)
                                {
                                    newVertex = dorroroVertex;
                                }
                            }
                        }
                        this.differentVertex = newVertex;
                    }
                }
                else
                {
                    this.differentVertex =
                        this.differences.FirstOrDefault(
                            p =>
                                p.DeviceData.ComparisonState == ComparisonDeviceEnum.Removed ||
                                p.DeviceData.ComparisonState == currentState);
                }

                if (this.differentVertex != null)
                {
                    HighlightVertex(differentVertex.DeviceData.Device, true);
                }
            }
        }

        /// <summary>
        /// Only with a comparison present, it toggles the side and tells the data manager. Details
        /// are editable only on the Model side of an online comparison. For example, Model and
        /// online gives read-only false, while any other combination gives true.
        /// </summary>
        private void ChangeSnapshot(object parameter)
        {
            if (this.ComparisonTopology != null)
            {
                this.CurrentViewDetails = this.CurrentViewDetails == ViewDetails.Model ? ViewDetails.Comparison : ViewDetails.Model;
                this.ComparisonDataManager.ChangeSnapshot(CurrentViewDetails);

                this.IsReadOnly = CurrentViewDetails != ViewDetails.Model || !this.isOnlineTopologyCompared;
            }
        }

        /// <summary>
        /// The position maps are emptied before the empty graphs are assigned. Because both graphs
        /// are empty, neither setter calls UpdatePositions.
        /// </summary>
        private void ClearHighlightedGraphs()
        {
            DorroroGraph newModelGraph = new DorroroGraph();

            DorroroGraph newComparedGraph = new DorroroGraph();

            this.ModelPositions.Clear();
            this.ComparisonPositions.Clear();
            HighlightedModelGraph = newModelGraph;
            HighlightedComparedGraph = newComparedGraph;
        }

        #region Rename Device

        /// <summary>
        /// Shared by the device name and IP address commands. It acts only on a merged vertex whose
        /// model device is online, and any other parameter is ignored.
        /// </summary>
        private void ChangeConfiguration(object parameter)
        {
            DorroroVertex vertex = parameter as DorroroVertex;
            if (vertex != null && vertex.ModelVertex != null && vertex.ModelVertex.DeviceData.Device.IsOnline)
            {
                EventAggregator.GetEvent<ConfigureDeviceEvent>().Publish(vertex.ModelVertex.DeviceData.Device);
            }
        }

        /// <summary>
        /// Needs a vertex with both sides. The two devices are stored in the data manager before
        /// the module check. If either device has no modules, an information box is shown and the
        /// window does not open.
        /// </summary>
        private void CompareModules(object parameter)
        {
            var vertex = parameter as DorroroVertex;
            if (vertex != null && vertex.ModelVertex != null && vertex.ComparisonVertex != null)
            {
                this.ComparisonDataManager.FirstDevice = vertex.ModelVertex.DeviceData.Device;
                this.ComparisonDataManager.SecondDevice = vertex.ComparisonVertex.DeviceData.Device;

                if (!ComparisonDataManager.FirstDevice.Modules.Any() || !ComparisonDataManager.SecondDevice.Modules.Any())
                {
                    string title = Resources.Msg_ComparisonModule_ViewModels_ComparisonTopologyControl_ComparisonImpossibleTitle;
                    string message = Resources.Msg_ComparisonModule_ViewModels_ComparisonTopologyControl_ComparisonImpossibleMsg;
                    MessageBoxService.ShowInformation(title, message);
                    return;
                }

                // Modal window owned by the application's main window. It reads the two devices
                // from the shared data manager.
                Window window = new ModuleComparisonWindow(this.ComparisonDataManager);
                window.Owner = Application.Current.MainWindow;
                window.ShowDialog();
            }
        }
        #endregion

        /// <summary>
        /// Clears the control highlight, the merged and compared vertex highlights, and the
        /// selection list. Setting HighlightedVertex to null skips port comparison.
        /// </summary>
        public override void UnselectAll()
        {
            this.HighlightedVertexControl = null;
            HighlightedVertex = null;
            HighlightedComparedVertex = null;
            this.SelectedVertices.Clear();
        }
        #endregion
    }
}
