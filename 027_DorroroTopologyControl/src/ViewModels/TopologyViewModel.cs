namespace Dorroro.TopologyControl.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;
    using Dorroro.Domain;
    using Dorroro.Gui.Common.Controls;
    using Dorroro.TopologyControl.CustomGraph;
    using Dorroro.TopologyControl.DataStructures;
    using Dorroro.TopologyControl.DeviceEncapsulations;
    using Dorroro.TopologyControl.Helpers;
    using Velteza.Common.Base;
    using Velteza.Common.Interfaces;
    using Velteza.Common.ViewModels;

    /// <summary>
    /// View model class for Real topology.
    /// </summary>
    public class TopologyViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Device id of the fiber optic coupler devices.
        /// </summary>
        private const int CouplerDeviceId = 2147483644;

        /// <summary>
        /// Device id of the unknown devices.
        /// </summary>
        private const int UnknownDeviceId = 2147483645;

        /// <summary>
        /// Device id of the switch placeholder devices.
        /// </summary>
        private const int SwitchDummyDeviceId = 2147483646;

        /// <summary>
        /// Device id of the PC device.
        /// </summary>
        private const int DorroroPcDeviceId = int.MaxValue;

        /// <summary>
        /// The real topology.
        /// </summary>
        private Topology topology;

        /// <summary>
        /// The online topology.
        /// </summary>
        private readonly Topology onlineTopology;

        /// <summary>
        /// The graph.
        /// </summary>
        private DorroroGraph graph;

        /// <summary>
        /// UI dispatcher.
        /// </summary>
        private readonly Dispatcher dispatcher;

        /// <summary>
        /// The highlighted vertex.
        /// </summary>
        private DorroroVertex highlightedVertex;

        /// <summary>
        /// IsOnline flag.
        /// </summary>
        private bool isOnline;

        /// <summary>
        /// IsConfigured flag.
        /// </summary>
        private bool isConfigured;

        /// <summary>
        /// IsConfigurable flag.
        /// </summary>
        private bool isConfigurable;

        /// <summary>
        /// A list of added connections.
        /// </summary>
        private readonly TopologyItemTable<Connection> addedConnections = new TopologyItemTable<Connection>();

        /// <summary>
        /// A list of removed connections.
        /// </summary>
        private readonly TopologyItemTable<Connection> removedConnections = new TopologyItemTable<Connection>();

        /// <summary>
        /// The created devices.
        /// </summary>
        private ObservableDictionary<IDevice, DorroroVertex> createdDevices;

        /// <summary>
        /// The created connections.
        /// </summary>
        private IList<DorroroEdge> createdConnections;

        /// <summary>
        /// The possible matches.
        /// </summary>
        private ObservableDictionary<DeviceLabel, ObservableCollection<DorroroVertex>> possibleMatches;

        /// <summary>
        /// The list of unknown devices.
        /// </summary>
        private readonly List<DorroroVertex> unknownDevices = new List<DorroroVertex>();

        /// <summary>
        /// The list of unknown edges.
        /// </summary>
        private readonly List<DorroroEdge> unknownEdges = new List<DorroroEdge>();

        /// <summary>
        /// The device types.
        /// </summary>
        private ObservableDictionary<string, string> deviceTypes;

        /// <summary>
        /// The positions.
        /// </summary>
        private ObservableDictionary<DorroroVertex, Point> positions;

        /// <summary>
        /// Is position addicted.
        /// </summary>
        private bool isPositionAddicted;

        /// <summary>
        /// Is added vertex position addicted.
        /// </summary>
        private bool isAddedVertexPositionAddicted;

        /// <summary>
        /// The limited graph
        /// </summary>
        private DorroroGraph limitedGraph;

        /// <summary>
        /// Device fiber optic coupler and dictionary
        /// </summary>
        private readonly Dictionary<DorroroVertex, List<DorroroEdge>> fiberOpticCouplerAndEdges = new Dictionary<DorroroVertex, List<DorroroEdge>>();

        /// <summary>
        /// Edge and fiber optic edge dictionary which used to store edges that iregular part of fiber optic connection.
        /// </summary>
        private readonly Dictionary<DorroroEdge, DorroroEdge> fiberOpticToNormalEdgesDict = new Dictionary<DorroroEdge, DorroroEdge>();

        /// <summary>
        /// Edges of fiber item collection
        /// </summary>
        private readonly List<DorroroEdge> fiberOpticEdges = new List<DorroroEdge>();

        /// <summary>
        /// Guards addedConnections and removedConnections. RealConnectionsCollectionChanged fills
        /// them on whatever thread raises the event, and the queued action in
        /// ProcessChangedConnections drains them on the dispatcher thread. AddDetectedConnections
        /// takes the same lock again while it is already held, which Monitor allows on the same
        /// thread.
        /// </summary>
        private object addConnectionsLock = new object();

        /// <summary>
        /// The topology loop finder
        /// </summary>
        private readonly TopologyLoopFinder loopFinder;

        /// <summary>
        ///  Shows that edge lists are changed.
        /// </summary>
        private bool edgeListUpdateNeeded;

        /// <summary>
        /// The OptionsManager
        /// </summary>
        private readonly IOptionsManagerV2 optionsManager;

        /// <summary>
        /// Original device collection
        /// </summary>
        private readonly List<IDevice> originalCollection;

        /// <summary>
        /// Indicates if we couplers are already created
        /// </summary>
        private bool areCouplersCreated;

        /// <summary>
        /// Indicates if the dorroroPc is visible or not.
        /// </summary>
        private bool isDorroroPcVisible;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates empty collections and captures the dispatcher of the constructing thread. Every
        /// later Invoke or BeginInvoke targets that dispatcher, so handlers only reach the UI
        /// thread if the view model was built there. Dispatcher.CurrentDispatcher creates a new
        /// dispatcher for a thread that has none.
        /// </summary>
        public TopologyViewModel()
        {            
            loopFinder = new TopologyLoopFinder();
            dispatcher = Dispatcher.CurrentDispatcher;
            CreatedDevices = new ObservableDictionary<IDevice, DorroroVertex>();
            CreatedConnections = new List<DorroroEdge>();
            PossibleMatches = new ObservableDictionary<DeviceLabel, ObservableCollection<DorroroVertex>>();
            DeviceTypes = new ObservableDictionary<string, string>();
            Graph = new DorroroGraph();
            Positions = new ObservableDictionary<DorroroVertex, Point>();
            IsDorroroPcVisible = true;
            originalCollection = new List<IDevice>();
        }

        public TopologyViewModel(Topology topology, bool isOnline, bool isConfigured = false, bool isConfigurable = false, IOptionsManagerV2 optionsManager = null, bool areCouplersCreated = false, bool isDorroroPcVisible = true) : this()
        {
            this.Topology = topology;
            IsOnline = isOnline;
            IsConfigured = isConfigured;
            IsConfigurable = isConfigurable;
            this.AreCouplersCreated = areCouplersCreated;
            this.IsDorroroPcVisible = isDorroroPcVisible;
            this.optionsManager = optionsManager;
            // The mode flags, the coupler flag and optionsManager are all assigned before
            // CreateGraph. CreateVertices reads IsConfigured, IsConfigurable and IsOnline,
            // CreateEdges reads AreCouplersCreated, and UpdateUnknownRemoteDevices reads
            // optionsManager.
            CreateGraph();
        }
        
        public TopologyViewModel(Topology topology, IOptionsManagerV2 optionsManager) : this()
        {
            // Only the first device is tested. If it exists and is online, every original device
            // gets a DevicePropertyChanged handler before the clone is made, so later name and IP
            // changes on the live devices are copied onto the matching cloned devices. An empty
            // collection or an offline first device skips the subscription.
            if (topology.DeviceCollection.FirstOrDefault() != null && topology.DeviceCollection.FirstOrDefault().IsOnline)
            {
                this.AddDeviceHandlers(topology.DeviceCollection);
            }
            // The graph is built from a deep clone with every mode flag off, so edits made through
            // this view model act on the copy and not on the topology that was passed in.
            Topology = topology.DeepClone();
            IsOnline = false;
            IsConfigured = false;
            IsConfigurable = false;
            this.optionsManager = optionsManager;
            CreateGraph();
        }

        public TopologyViewModel(Topology topology, Topology onlineTopology, bool isOnline, bool isConfigured, bool isConfigurable, IOptionsManagerV2 optionsManager) : this()
        {
            // onlineTopology is set before CreateGraph because CreateVertices pairs each vertex
            // with the online device that has the same ChassisId.
            this.onlineTopology = onlineTopology;
            Topology = topology;
            IsOnline = isOnline;
            IsConfigured = isConfigured;
            IsConfigurable = isConfigurable;
            this.optionsManager = optionsManager;
            CreateGraph();
        }

        /// <summary>
        /// Wraps an existing graph and device map without calling CreateGraph. Topology,
        /// onlineTopology and optionsManager stay null, and no topology or device handlers are
        /// attached.
        /// </summary>
        public TopologyViewModel(DorroroGraph graph, ObservableDictionary<IDevice, DorroroVertex> createdDevices) : this()
        {
            Graph = graph;
            CreatedDevices = createdDevices;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// The real topology.
        /// </summary>
        public Topology Topology
        {
            get
            {
                return this.topology;
            }
            set
            {
                // Assigning Topology only swaps the reference and raises the notification. It
                // neither rebuilds the graph nor moves event handlers; only CreateGraph does that.
                this.topology = value;
                OnPropertyChanged("Topology");
            }
        }

        /// <summary>
        /// The graph.
        /// </summary>
        public DorroroGraph Graph
        {
            get
            {
                return this.graph;
            }
            set
            {
                this.graph = value;
                OnPropertyChanged("Graph");
            }
        }

        /// <summary>
        /// The Limited Topology Graph.
        /// </summary>
        public DorroroGraph LimitedGraph
        {
            get
            {
                return this.limitedGraph;
            }
            set
            {
                this.limitedGraph = value;
                OnPropertyChanged("LimitedGraph");
            }
        }

        /// <summary>
        /// The highlighted vertex.
        /// </summary>
        public DorroroVertex HighlightedVertex
        {
            get
            {
                return highlightedVertex;
            }
            set
            {
                highlightedVertex = value;
                OnPropertyChanged("HighlightedVertex");
            }
        }

        /// <summary>
        /// The created devices.
        /// </summary>
        public ObservableDictionary<IDevice, DorroroVertex> CreatedDevices
        {
            get
            {
                return createdDevices;
            }
            set
            {
                // Maps each source device to its vertex. Coupler and unknown placeholder vertices
                // are never stored here, so UpdatePositions, ChangeDevices and the device removal
                // methods leave them alone.
                createdDevices = value;
                OnPropertyChanged("CreatedDevices");
            }
        }

        /// <summary>
        /// The created connections.
        /// </summary>
        public IList<DorroroEdge> CreatedConnections
        {
            get { return this.createdConnections; }
            set 
            { 
                this.createdConnections = value;
                this.OnPropertyChanged("CreatedConnections");
            }
        }

        /// <summary>
        /// The Original connections.
        /// </summary>
        public IList<DorroroEdge> OriginalConnections
        {
            get
            {
                // Returns the connections as the topology sees them. Edges that end at a coupler
                // vertex are dropped, and the one direct edge each coupler pair replaced is added
                // back. For example, a fiber port on A linked to B through coupler C is stored as
                // A→C and B→C. Both are dropped because their target is C, and A–B is added once:
                // both dictionary entries map to the same edge, and the Contains check skips the
                // second. Edges to unknown devices stay in the list.
                List<DorroroEdge> list = this.CreatedConnections.Where(p => p.Target.DeviceData.Device.DeviceID != CouplerDeviceId).ToList();
                foreach (KeyValuePair<DorroroEdge, DorroroEdge> edgePair in this.fiberOpticToNormalEdgesDict)
                {
                    if (!list.Contains(edgePair.Value))
                    {
                        list.Add(edgePair.Value);
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// The possible matches.
        /// </summary>
        public ObservableDictionary<DeviceLabel, ObservableCollection<DorroroVertex>> PossibleMatches
        {
            get
            {
                return possibleMatches;
            }
            set
            {
                possibleMatches = value;
                OnPropertyChanged("PossibleMatches");
            }
        }

        /// <summary>
        /// IsOnline flag.
        /// </summary>
        public bool IsOnline
        {
            get
            {
                return isOnline;
            }
            set
            {
                // The flag is read again when each event is handled, so changing it stops or
                // resumes update processing. Handlers are only attached or detached in
                // CreateGraph, though.
                isOnline = value;
                OnPropertyChanged("IsOnline");
            }
        }

        /// <summary>
        /// IsConfigured flag.
        /// </summary>
        public bool IsConfigured
        {
            get
            {
                return isConfigured;
            }
            set
            {
                isConfigured = value;
                OnPropertyChanged("IsConfigured");
            }
        }

        /// <summary>
        /// IsConfigurable flag.
        /// </summary>
        public bool IsConfigurable
        {
            get
            {
                return isConfigurable;
            }
            set
            {
                isConfigurable = value;
                OnPropertyChanged("IsConfigurable");
            }
        }

        /// <summary>
        /// The device types.
        /// </summary>
        public ObservableDictionary<string, string> DeviceTypes
        {
            get
            {
                return deviceTypes;
            }
            set
            {
                deviceTypes = value;
                OnPropertyChanged("DeviceTypes");
            }
        }

        /// <summary>
        /// The positions.
        /// </summary>
        public ObservableDictionary<DorroroVertex, Point> Positions
        {
            get
            {
                return positions;
            }
            set
            {
                positions = value;
                OnPropertyChanged("Positions");
            }
        }

        /// <summary>
        /// Is position addicted.
        /// </summary>
        public bool IsPositionAddicted
        {
            get
            {
                return isPositionAddicted;
            }
            set
            {
                isPositionAddicted = value;
                OnPropertyChanged("IsPositionAddicted");
            }
        }

        /// <summary>
        /// Is added vertex position addicted.
        /// </summary>
        public bool IsAddedVertexPositionAddicted
        {
            get
            {
                return this.isAddedVertexPositionAddicted;
            }
            set
            {
                this.isAddedVertexPositionAddicted = value;
                this.OnPropertyChanged("IsAddedVertexPositionAddicted");
            }
        }

        /// <summary>
        /// Indicates whether Opticcoupler created or not.
        /// </summary>
        public bool AreCouplersCreated
        {
            get { return this.areCouplersCreated; }
            set
            {
                this.areCouplersCreated = value;
                this.OnPropertyChanged("AreCouplersCreated");
            }
        }

        /// <summary>
        /// Indicates wheter the dorroropc is visible.
        /// </summary>
        public bool IsDorroroPcVisible
        {
            get { return this.isDorroroPcVisible; }
            set
            {
                this.isDorroroPcVisible = value;
                this.OnPropertyChanged("IsDorroroPcVisible");
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Clears the graph.
        /// </summary>
        public void ClearGraph()
        {
            // Listeners receive two notifications, first with no graph and then with the fresh
            // empty one.
            Graph = null;
            Graph = new DorroroGraph();

            ClearDevices();
            ClearConnections();
            // The fiber optic bookkeeping is cleared as well. UpdateOpticCouplerDevices skips any
            // port found in fiberOpticEdges, so stale entries would stop a later build from
            // creating couplers for the same ports.
            fiberOpticCouplerAndEdges.Clear();
            fiberOpticEdges.Clear();
            fiberOpticToNormalEdgesDict.Clear();
            PossibleMatches.Clear();

            // Detaching the handlers stops live topology events from writing into the emptied
            // graph.
            RemoveRealTopologyHandlers();
            Positions.Clear();
        }

        /// <summary>
        /// Clears the collection of created devices.
        /// </summary>
        public void ClearDevices()
        {
            // Each vertex gets its own Clear call before the map is emptied. The loop reads the
            // field, so it walks whatever dictionary was last assigned through CreatedDevices.
            foreach (var item in createdDevices)
            {
                item.Value.Clear();
            }
            CreatedDevices.Clear();
        }

        /// <summary>
        /// Clears the collection of created connections.
        /// </summary>
        public void ClearConnections()
        {
            // Each edge is cleared before the list is emptied, mirroring ClearDevices.
            foreach (var connection in CreatedConnections)
            {
                connection.Clear();
            }
            CreatedConnections.Clear();
        }

        /// <summary>
        /// Adds a new vertex to the collection of created devices.
        /// </summary>
        public void AddDevice(DorroroVertex vertex)
        {
            ObservableCollection<DorroroVertex> list;
            // Vertices are grouped by DeviceLabel in PossibleMatches. A bucket is created the
            // first time a label is seen, and later vertices with a matching label join it.
            if (!PossibleMatches.TryGetValueBasedOnLabel(vertex.Label, out list))
            {
                list = new ObservableCollection<DorroroVertex>();
                PossibleMatches[vertex.Label] = list;
            }
            // Removing the handler before adding it leaves exactly one Device_PropertyChanged
            // subscription, even when the same device is added more than once.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(vertex.DeviceData.Device, "PropertyChanged", Device_PropertyChanged);
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(vertex.DeviceData.Device, "PropertyChanged", Device_PropertyChanged);
            list.Add(vertex);
            // The indexer replaces any vertex already stored for this device. The replaced vertex
            // remains in its PossibleMatches bucket.
            CreatedDevices[vertex.DeviceData.Device] = vertex;
            // Positions is rebuilt from every device's X and Y, including the new one, before the
            // vertex is added to Graph.
            UpdatePositions();
            Graph.AddVertex(vertex);
        }

        /// <summary>
        /// Removes a vertex from the collection of created devices.
        /// 
        /// </summary>
        public void RemoveDevice(DorroroVertex vertex)
        {
            RemoveDevice(vertex.DeviceData.Device);
        }

        /// <summary>
        /// Removes a device from the collection of created devices.
        /// 
        /// </summary>
        public void RemoveDevice(IDevice device)
        {
            DorroroVertex removedVertex;
            // First pass: takes every created edge touching the vertex out of the graph. Each
            // removal is guarded by checks that both endpoints and the edge are present. The edges
            // remain in CreatedConnections; ClearNotExistingConnections() or RemoveEdge drops them
            // later.
            if (createdDevices.TryGetValue(device, out removedVertex))
            {
                foreach (var edge in createdConnections.Where(p => p.Source == removedVertex || p.Target == removedVertex))
                {
                    if (Graph.ContainsVertex(edge.Source) && Graph.ContainsVertex(edge.Target) && Graph.ContainsEdge(edge))
                    {
                        Graph.RemoveEdge(edge);
                    }
                }
            }

            // Second pass: removes the vertex itself and its map entry. A device with no vertex,
            // such as a duplicated or placeholder one, leaves everything unchanged.
            if (createdDevices.TryGetValue(device, out removedVertex))
            {
                if (Graph.ContainsVertex(removedVertex))
                {
                    Graph.RemoveVertex(removedVertex);
                }
                CreatedDevices.Remove(device);
            }
        }

        #endregion 

        #region Private methods

        /// <summary>
        /// Creates graph data.
        /// </summary>
        private void CreateGraph()
        {
            // Handlers are detached before the rebuild and reattached afterwards. No topology
            // event therefore runs against a half-built graph, and repeated CreateGraph calls do
            // not stack subscriptions.
            if (IsOnline)
            {
                RemoveRealTopologyHandlers();
            }

            EraseHighlightedGraph();
           

            // The whole graph is built separately and then swapped in; the null assignment first
            // gives listeners a cleared state.
            DorroroGraph graph = CreateGraphFromTopology();

            Graph = null;
            Graph = graph;

            if (IsOnline)
            {
                AddRealTopologyHandlers();
            }
        }

        /// <summary>
        /// Creates graph from real topology data.
        /// </summary>
        private DorroroGraph CreateGraphFromTopology()
        {
            DorroroGraph graph = new DorroroGraph(true);

            // The order matters. Vertices, including the PC vertex, must be in CreatedDevices
            // before CreateEdges looks up connection endpoints there. CreateEdges may add coupler
            // vertices straight into the graph. UpdateUnknownRemoteDevices needs the real
            // connections in place to know which ports already have one. CreateEdgeLists must
            // follow every edge addition and come before loop marking.
            CreateVertices();
            CreateDorroroPCVertex();
            graph.AddVertexRange(CreatedDevices.Values);
            CreateEdges(graph);
            // The list is copied first because AddEdge removes an edge from CreatedConnections
            // when the graph rejects it, which would otherwise change the collection being
            // enumerated.
            AddEdgeRange(CreatedConnections.ToList(), graph);
            UpdateUnknownRemoteDevices(graph);
            CreateEdgeLists(graph);
            MarkLoopEdges(graph);
            UpdatePositions();
            NormalizePositions(Positions);
            return graph;
        }

        /// <summary>
        /// Updates the positions.
        /// </summary>
        public void UpdatePositions()
        {
            // Positions is rebuilt from scratch from each device's X and Y. Only CreatedDevices
            // entries get an entry, so coupler and unknown vertices have none.
            this.Positions.Clear();
            foreach (var createdDevice in CreatedDevices)
            {
                Positions[createdDevice.Value] = new Point(createdDevice.Key.X, createdDevice.Key.Y);
            }
        }

        /// <summary>
        /// Normalizes the position coordinates.
        /// </summary>
        /// <param name="vertexPositions"></param>
        private void NormalizePositions(ObservableDictionary<DorroroVertex, Point> vertexPositions)
        {
            // Shifts all positions so the smallest X and the smallest Y become 0. Example: (10,20)
            // and (30,5) give minimums (10,5) and end as (0,15) and (20,0). With an empty map the
            // minimums stay at MaxValue, but the second loop has nothing to shift.
            double minX = double.MaxValue;
            double minY = double.MaxValue;

            this.IsPositionAddicted = false;
            //for grid positioning we need to check only one of the vertices are placed correctly.
            foreach (var vertexPosition in vertexPositions)
            {
                minX = Math.Min(minX, vertexPosition.Value.X);
                minY = Math.Min(minY, vertexPosition.Value.Y);
                // The flag is set when any vertex has a nonzero coordinate, or when there is
                // exactly one vertex. Two vertices both at (0,0) leave it false.
                if (Math.Abs(vertexPosition.Value.X) > 0 || (Math.Abs(vertexPosition.Value.Y) > 0 || vertexPositions.Count == 1))
                {
                    IsPositionAddicted = true;
                }
            }

            // The entries are copied first because each one is written back while the loop runs.
            foreach (var vertexPosition in vertexPositions.ToList())
            {
                vertexPositions[vertexPosition.Key] = new Point(vertexPosition.Value.X - minX, vertexPosition.Value.Y - minY);
            }
        }

        /// <summary>
        /// Creates the vertices.
        /// </summary>
        private void CreateVertices()
        {
            // CreatedDevices and PossibleMatches start empty, but DeviceTypes is not cleared, so
            // labels from earlier builds keep their types.
            CreatedDevices.Clear();
            PossibleMatches.Clear();

            foreach (IDevice device in this.Topology.DeviceCollection)
            {
                // Duplicated devices get no vertex. CreateEdges then cannot resolve them, so their
                // connections are skipped.
                if (device.IsDuplicated)
                {
                    continue;
                }

                // The flags are copied into DeviceData when it is built. Changing IsConfigured or
                // IsConfigurable later does not update existing vertices until the graph is
                // rebuilt.
                var deviceData = new DeviceData(device, IsConfigured, IsConfigurable, this.topology);
                deviceData.IsOnline = IsOnline;
                DorroroVertex vertex = new DorroroVertex(deviceData);

                // Port list changes are only followed in online mode. Removing before adding keeps
                // a single subscription per device.
                if (IsOnline)
                {
                    WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(device, "PropertyChanged", Device_PropertyChanged);
                    WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(device, "PropertyChanged", Device_PropertyChanged);
                }

                ObservableCollection<DorroroVertex> list;
                if (!PossibleMatches.TryGetValueBasedOnLabel(new DeviceLabel(device), out list))
                {
                    list = new ObservableCollection<DorroroVertex>();
                    this.PossibleMatches[new DeviceLabel(deviceData.Device)] = list;
                }
                list.Add(vertex);

                string deviceType;
                // DeviceTypes is keyed by the hex label from GetDeviceLabel. The first device type
                // seen for a label is kept, and later devices with that label do not overwrite it.
                if (!this.DeviceTypes.TryGetValue(GetDeviceLabel(device), out deviceType))
                {
                    this.DeviceTypes.Add(GetDeviceLabel(device), device.DeviceType);
                }

                if (onlineTopology != null)
                {
                    // The first online device with the same ChassisId becomes OnlineDevice. With
                    // no match, OnlineDevice is left unset.
                    var onlineDevices = onlineTopology.DeviceCollection.Where(p => p.ChassisId == device.ChassisId);
                    if (onlineDevices.Any())
                    {
                        deviceData.OnlineDevice = onlineDevices.First();
                    }
                }

                CreatedDevices.Add(device, vertex);
            }
        }

        /// <summary>
        /// Handles the device property changed event.
        /// </summary>
        private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only PortList changes cause a rebuild. Invoke is synchronous, so the raising thread
            // waits until the UI thread, at Render priority, has recreated the vertex's
            // interfaces. IsOnline is checked on the UI thread when the action runs.
            if (e.PropertyName == "PortList")
            {
                dispatcher.Invoke(DispatcherPriority.Render,
                    new Action(() =>
                        {
                            if (this.IsOnline)
                            {
                                // The sender is cast to the concrete Device. Any other IDevice
                                // gives null, which RecreatePorts ignores.
                                IDevice device = sender as Device;
                                this.RecreatePorts(device);
                            }
                        }));
            }
            
        }

        /// <summary>
        /// Recreates the device ports.
        /// </summary>
        private void RecreatePorts(IDevice device)
        {
            DorroroVertex vertex;
            // Devices without a vertex are ignored. Otherwise the vertex's port data is rebuilt
            // from the device's current ports.
            if (device != null && CreatedDevices.TryGetValue(device, out vertex))
            {
                vertex.DeviceData.CreateInterfaces(device);
            }
        }

        /// <summary>
        /// Creates the DorroRoPC vertex.
        /// </summary>
        private void CreateDorroroPCVertex()
        {
            // The PC vertex is always created with IsConfigurable false. When DorroroPC is null
            // nothing changes, and any PC vertex already stored stays.
            if (this.Topology.DorroroPC != null)
            {
                var vertex =
                    new DorroroVertex(new DeviceData(this.Topology.DorroroPC, IsConfigured, false, Topology)
                                          {IsOnline = IsOnline});
                // Any entry whose DeviceID is DorroroPcDeviceId is removed before the new vertex
                // is added, so CreatedDevices holds at most one PC vertex even when the PC device
                // object has been replaced.
                var key = CreatedDevices.FirstOrDefault(p => p.Key.DeviceID == DorroroPcDeviceId).Key;
                if (key != null)
                {
                    this.CreatedDevices.Remove(key);
                }
                CreatedDevices.Add(vertex.DeviceData.Device, vertex);
            }
        }

        /// <summary>
        /// Handles the DorroRo PC property changed event.
        /// </summary>
        private void Topology_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The old PC vertex is captured before CreateDorroroPCVertex replaces it. If it was
            // replaced, it is taken out of the graph, and the new vertex is added if the graph
            // lacks it. Edges of the old vertex are not touched here.
            if (e.PropertyName == "DorroroPC")
            {
                DorroroVertex oldVertex = CreatedDevices.FirstOrDefault(p => p.Key.DeviceID == DorroroPcDeviceId).Value;
                this.CreateDorroroPCVertex();
                if (oldVertex != null && !CreatedDevices.Values.Contains(oldVertex) && Graph.ContainsVertex(oldVertex))
                {
                    Graph.RemoveVertex(oldVertex);
                }

                DorroroVertex newVertex;
                if (this.Topology.DorroroPC != null && CreatedDevices.TryGetValue(this.Topology.DorroroPC, out newVertex) && !Graph.ContainsVertex(newVertex))
                {
                    Graph.AddVertex(newVertex);
                }
            }
        }

        /// <summary>
        /// Creates edges from real topology graph.
        /// </summary>
        /// <param name="graph"></param> 
        private void CreateEdges(DorroroGraph graph)
        {
            // CreatedConnections is rebuilt from the topology's connections. A connection is
            // skipped when either device has no vertex or either port is missing from that
            // vertex's PortDataDict.
            CreatedConnections.Clear();
            foreach (var connection in topology.Connections.Connections.ToList())
            {
                DorroroVertex source;
                DorroroVertex target;
                if (CreatedDevices.TryGetValue(connection.DeviceA, out source) && CreatedDevices.TryGetValue(connection.DeviceB, out target))
                {
                    PortData sourcePort;
                    PortData targetPort;
                    if (source.DeviceData.PortDataDict.TryGetValue(connection.PortA, out sourcePort) && target.DeviceData.PortDataDict.TryGetValue(connection.PortB, out targetPort))
                    {
                        var edge = CreateGraphEdge(source, sourcePort, target, targetPort);
                        // A half fiber optic edge, when couplers are enabled, is replaced by the
                        // two coupler edges. If its fiber port is already coupled,
                        // UpdateOpticCouplerDevices returns an empty list and nothing is added for
                        // that connection.
                        if (edge.IsHalfFiberOptic && AreCouplersCreated)
                        {
                            List<DorroroEdge> edges = UpdateOpticCouplerDevices(graph, edge);
                            foreach (var item in edges)
                            {
                                CreatedConnections.Add(item);
                            }
                            continue;
                        }
                        CreatedConnections.Add(edge);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the fiber Optic coupler devices if the edge is OpticFiber edge.
        /// </summary>
        /// <param name="graph">The graph.</param>
        /// <param name="opticFiberEdge">The optic fiber edge.</param>
        private List<DorroroEdge> UpdateOpticCouplerDevices(DorroroGraph graph, DorroroEdge opticFiberEdge)
        {
            List<DorroroEdge> edges = new List<DorroroEdge>();
            // Nothing is created when an existing coupler edge already uses this edge's SourcePort
            // at either end. This stops a second coupler from being built for the same link. Only
            // SourcePort is compared.
            if (!this.fiberOpticEdges.Any(p => p.TargetPort == opticFiberEdge.SourcePort || p.SourcePort == opticFiberEdge.SourcePort))
            {
                DorroroVertex opticFiberDevice;
                PortData opticFiberPort;
                DorroroVertex connectedDevice;
                PortData connectedDevicePort;
                // The fiber side is the source when SourcePort.IsFiberOptic is true; otherwise the
                // target is taken as the fiber side.
                if (opticFiberEdge.SourcePort.IsFiberOptic)
                {
                    opticFiberDevice = opticFiberEdge.Source;
                    opticFiberPort = opticFiberEdge.SourcePort;
                    connectedDevice = opticFiberEdge.Target;
                    connectedDevicePort = opticFiberEdge.TargetPort;
                }
                else
                {
                    opticFiberDevice = opticFiberEdge.Target;
                    opticFiberPort = opticFiberEdge.TargetPort;
                    connectedDevice = opticFiberEdge.Source;
                    connectedDevicePort = opticFiberEdge.SourcePort;
                }

                // These strings must match the port NameOfStation values given to
                // CreateOpticCouplerDevice, because the two lookups below find the coupler's ports
                // by them. The copper name is the first argument.
                string opticFiberNOS = "Fiber Optic";
                string copperNOS = "Copper";
                DorroroVertex couplerVertex = CreateOpticCouplerDevice(copperNOS, opticFiberNOS);
                // The coupler vertex goes straight into the given graph and not into
                // CreatedDevices. It therefore gets no Positions entry and is not removed by
                // ChangeDevices.
                graph.AddVertex(couplerVertex);
                PortData fiberOpticPort = couplerVertex.DeviceData.PortDataDict.FirstOrDefault(p => p.Key.NameOfStation == opticFiberNOS).Value;
                PortData copperPort = couplerVertex.DeviceData.PortDataDict.FirstOrDefault(p => p.Key.NameOfStation == copperNOS).Value;

                // Both new edges point into the coupler. The fiber device's port connects to the
                // coupler's fiber port, and the other device's port connects to its copper port.
                // Example: fiber port on A linked to B becomes A→C and B→C.
                DorroroEdge opticCouplerEdge = CreateGraphEdge(opticFiberDevice, opticFiberPort, couplerVertex, fiberOpticPort);
                DorroroEdge connectedToCopperEdge = CreateGraphEdge(connectedDevice, connectedDevicePort, couplerVertex, copperPort);
                edges.Add(connectedToCopperEdge);
                edges.Add(opticCouplerEdge);

                // Both new edges map back to the replaced direct edge. OriginalConnections uses
                // this map to report the link as a single connection.
                this.fiberOpticToNormalEdgesDict[connectedToCopperEdge] = opticFiberEdge;
                this.fiberOpticToNormalEdgesDict[opticCouplerEdge] = opticFiberEdge;

                this.fiberOpticEdges.Add(opticCouplerEdge);
                this.fiberOpticEdges.Add(connectedToCopperEdge);
                // The list order is fixed as fiber edge then copper edge, with exactly two
                // entries. ClearDisconnectedCouplerDevices reads indexes 0 and 1.
                this.fiberOpticCouplerAndEdges[couplerVertex] = new List<DorroroEdge> { opticCouplerEdge, connectedToCopperEdge };
            }

            return edges;
        }

        /// <summary>
        /// Removes the unused fiber optic coupler devices from grpha and the inner edge of fiber optic connection.
        /// </summary>
        /// <param name="graph">The graph.</param>
        private void ClearDisconnectedCouplerDevices(DorroroGraph graph)
        {
            // The dictionary is copied because entries are removed inside the loop. A coupler is
            // removed only when both of its edges report IsSourceDisconnected.
            foreach (var item in this.fiberOpticCouplerAndEdges.ToList())
            {
                DorroroVertex couplerDevice = item.Key;
                DorroroEdge normalEdgeOne = item.Value[0];
                DorroroEdge normalEdgeTwo = item.Value[1];

                if (normalEdgeOne.IsSourceDisconnected && normalEdgeTwo.IsSourceDisconnected)
                {
                    // Mapping entries and edges are dropped only while both sources and the
                    // coupler are still in the graph. The coupler vertex and its dictionary entry
                    // are removed in either case.
                    if (graph.ContainsVertex(normalEdgeOne.Source) && graph.ContainsVertex(normalEdgeTwo.Source) && graph.ContainsVertex(normalEdgeOne.Target))
                    {
                        this.fiberOpticToNormalEdgesDict.Remove(normalEdgeOne);
                        this.fiberOpticToNormalEdgesDict.Remove(normalEdgeTwo);

                        if (graph.ContainsEdge(normalEdgeOne))
                        {                            
                            graph.RemoveEdge(normalEdgeOne);
                            this.fiberOpticEdges.Remove(normalEdgeOne);
                        }

                        if (graph.ContainsEdge(normalEdgeTwo))
                        {
                            graph.RemoveEdge(normalEdgeTwo);
                            this.fiberOpticEdges.Remove(normalEdgeTwo);
                        }
                    }

                    if (graph.ContainsVertex(couplerDevice))
                    {
                        graph.RemoveVertex(couplerDevice);
                    }

                    this.fiberOpticCouplerAndEdges.Remove(couplerDevice);
                }
            }            
        }

        /// <summary>
        /// Creates the optic coupler device and the dictionary
        /// </summary>
        /// <param name="copperNameOfStation">The copper name of station.</param>
        /// <param name="fiberOpticNameOfStation">The fiber optic name of station.</param>
        private DorroroVertex CreateOpticCouplerDevice(string copperNameOfStation, string fiberOpticNameOfStation)
        {
            // Builds a device with CouplerDeviceId and two ports that differ in PortDesc and in
            // NameOfStation, which is copper for one and fiber for the other. The device's own
            // NameOfStation is the copper name. Its DeviceData gets a null topology and both flags
            // false.
            var device = new Device();
            device.NameOfStation = copperNameOfStation;
            device.DeviceType = "Coupler";
            device.DeviceID = CouplerDeviceId;

            IPort port = new Port();
            port.PortID = "port-001";
            port.PortDesc = "PN-IO-01";
            port.NameOfStation = copperNameOfStation;
            device.AddPort(port);

            port = new Port();
            port.PortID = "port-001";
            port.PortDesc = "PN-IO-02";
            port.NameOfStation = fiberOpticNameOfStation;
            device.AddPort(port);

            var deviceData = new DeviceData(device, false, false, null);
            return new DorroroVertex(deviceData);
        }

        /// <summary>
        /// Creates unknownDevice Vertex
        /// </summary>
        private void UpdateUnknownRemoteDevices(DorroroGraph graph)
        {
            // The ShowUnknownDevices option defaults to false when reading it fails.
            // optionsManager is dereferenced without a null check.
            bool showUnknownDevices = false;
            Result<bool> showUnknownDevicesOMResult = this.optionsManager.GetOptionValue<bool>("ShowUnknownDevices");
            if(showUnknownDevicesOMResult.IsSuccess)
            {
                showUnknownDevices = showUnknownDevicesOMResult.Value;
            }

            if (showUnknownDevices)
            {
                // Stale placeholders are removed before new ones are added, so the Any check below
                // does not count edges that were just invalidated.
                ClearDisconnectedUnknownDevices(graph);
                foreach (KeyValuePair<IDevice, DorroroVertex> vertex in this.CreatedDevices)
                {
                    DorroroVertex v = vertex.Value;
                    // Devices flagged Missing get no placeholders.
                    if (!v.DeviceData.Device.RunState.HasFlag(DeviceTopologyState.Missing))
                    {
                        foreach (KeyValuePair<IPort, PortData> item in v.DeviceData.PortDataDict)
                        {
                            IPort port = item.Key;
                            // A placeholder is added for a port that is Up and whose RemoteMAC
                            // equals the literal compared here, unless an unknown edge already
                            // starts at that port. This keeps repeated refreshes from adding
                            // duplicates.
                            if (port.OperStatus == PortState.Up && port.RemoteMAC == "00:00:00:00:00:00")
                            {
                                if (!this.unknownEdges.Any(p => p.SourcePort.Port == port))
                                {
                                    AddUnknownDevice(v, item.Value, graph);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                ClearUnknownDevices(graph);
            }
        }

        /// <summary>
        /// Adds unknown device Vertex.
        /// </summary>
        /// <param name="remoteVertex">The remote vertex.</param>
        /// <param name="remotePortData">The remote port.</param>
        /// <param name="graph">The graph.</param>
        private void AddUnknownDevice(DorroroVertex remoteVertex, PortData remotePortData, DorroroGraph graph)
        {
            IPort remotePort = remotePortData.Port;
            // A port used by any topology connection gets no placeholder; the real connection
            // takes priority.
            if (!this.topology.Connections.Connections.Any(p => p.PortA == remotePort || p.PortB == remotePort))
            {
                // The placeholder is named after the port's RemoteNameOfStation, or after the
                // fallback in CreateUnknownDevice.
                DorroroVertex unknownDevice = this.CreateUnknownDevice(remotePort.RemoteNameOfStation);
                // The placeholder is registered in unknownDevices, the graph, PossibleMatches,
                // unknownEdges and CreatedConnections, but not in CreatedDevices. Both clearing
                // methods undo each of these steps.
                this.unknownDevices.Add(unknownDevice);
                graph.AddVertex(unknownDevice);

                IDevice unknownDeviceItem = unknownDevice.DeviceData.Device;
                ObservableCollection<DorroroVertex> list;
                if (!PossibleMatches.TryGetValueBasedOnLabel(new DeviceLabel(unknownDeviceItem), out list))
                {
                    list = new ObservableCollection<DorroroVertex>();
                    PossibleMatches[new DeviceLabel(unknownDeviceItem)] = list;
                }
                list.Add(unknownDevice);

                // An unknown device has exactly one port, so the first entry is its only one.
                PortData unknownDevicePort = unknownDevice.DeviceData.PortDataDict.First().Value;
                // The edge always has the real port as source and the placeholder as target, and
                // the clearing methods rely on that when they treat Target as the unknown vertex.
                DorroroEdge edge = CreateGraphEdge(remoteVertex, remotePortData, unknownDevice, unknownDevicePort);
                this.unknownEdges.Add(edge);
                this.CreatedConnections.Add(edge);
                this.AddEdge(edge, graph);  
            }
        }        

        /// <summary>
        /// Removes unused unknownDevice Vertex and edges
        /// </summary>
        /// <param name="graph">The graph.</param>
        private void ClearDisconnectedUnknownDevices(DorroroGraph graph)
        {
            // The list is copied because entries are removed. A placeholder goes when its source
            // device is Missing, its port is Down, the port has no neighbor, or a topology
            // connection now uses that port.
            foreach (DorroroEdge edge in this.unknownEdges.ToList())
            {
                if (edge.Source.DeviceData.Device.RunState.HasFlag(DeviceTopologyState.Missing) ||
                    edge.SourcePort.Port.OperStatus == PortState.Down || !edge.SourcePort.Port.HasNeighbor
                    || topology.Connections.Connections.Any(p => p.PortA == edge.SourcePort.Port || p.PortB == edge.SourcePort.Port))
                {
                    // The edge is removed only when both endpoints and the edge are in the graph.
                    // The vertex is then removed on its own check.
                    if (graph.ContainsVertex(edge.Source) && graph.ContainsVertex(edge.Target) && graph.ContainsEdge(edge))
                    {
                        graph.RemoveEdge(edge);
                    }

                    if (graph.ContainsVertex(edge.Target))
                    {
                        graph.RemoveVertex(edge.Target);
                    }

                    this.unknownDevices.Remove(edge.Target);
                    this.unknownEdges.Remove(edge);
                    IDevice unknownDevice = edge.Target.DeviceData.Device;
                    ObservableCollection<DorroroVertex> list;
                    if (this.PossibleMatches.TryGetValueBasedOnLabel(new DeviceLabel(unknownDevice), out list))
                    {
                        list.Remove(edge.Target);
                    }

                    this.CreatedConnections.Remove(edge);
                }
            }
        }

        /// <summary>
        /// Removes all unknown Devices and edges
        /// </summary>
        /// <param name="graph">The graph.</param>
        private void ClearUnknownDevices(DorroroGraph graph)
        {
            // Removes every placeholder and its edge without conditions, used when the option is
            // off. Each step is guarded by presence checks, so a partial earlier removal does not
            // stop the rest.
            foreach (DorroroEdge edge in this.unknownEdges.ToList())
            {
                if (graph.ContainsEdge(edge))
                {
                    graph.RemoveEdge(edge);
                }

                if (graph.ContainsVertex(edge.Target))
                {
                    graph.RemoveVertex(edge.Target);
                }

                this.unknownDevices.Remove(edge.Target);
                this.unknownEdges.Remove(edge);
                ObservableCollection<DorroroVertex> list;
                if (this.PossibleMatches.TryGetValueBasedOnLabel(new DeviceLabel(edge.Target.DeviceData.Device), out list))
                {
                    list.Remove(edge.Target);
                }

                this.CreatedConnections.Remove(edge);
            }
        }

        /// <summary>
        /// Creates the unknown device.
        /// </summary>
        /// <param name="remoteNameOfStation">The remote name of station.</param>
        /// <returns>DorroroVertex</returns>
        private DorroroVertex CreateUnknownDevice(string remoteNameOfStation)
        {
            var device = new Device();
            // A null or empty remote name falls back to "Unknown".
            device.NameOfStation = string.IsNullOrEmpty(remoteNameOfStation) ? "Unknown" : remoteNameOfStation;
            device.DeviceType = "Unknown";
            device.DeviceID = UnknownDeviceId;

            IPort port = new Port();
            port.PortID = "port-001";
            port.PortDesc = "port-001";
            device.AddPort(port);
            // First() expects AddPort to have filled Interfaces and throws on an empty sequence.
            device.Interfaces.First().NameOfStation = "Unknown";
            var deviceData = new DeviceData(device, false, false, null);
            return new DorroroVertex(deviceData);
        }

        /// <summary>
        /// Erases the highlighted graph.
        /// </summary>
        private void EraseHighlightedGraph()
        {
            HighlightedVertex = null;
        }

        /// <summary>
        /// Adds all event handlers to the real topology.
        /// </summary>
        private void AddRealTopologyHandlers()
        {
            // Each subscription is made only when its source is not null. TopologyUpdated is
            // subscribed only when Connections exists. The weak event managers do not keep this
            // view model alive through the topology's events.
            if (topology != null)
            {
                WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler
                    (topology, "PropertyChanged", Topology_PropertyChanged);

                if (topology.DeviceCollection != null)
                {
                    WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler
                        (topology.DeviceCollection, "CollectionChanged", RealDeviceCollectionChanged);
                }

                if (topology.Connections != null)
                {
                    WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler
                    (topology.Connections, "CollectionChanged", RealConnectionsCollectionChanged);
                    WeakEventManager<Topology, EventArgs>.AddHandler(topology, "TopologyUpdated", TopologyUpdated);
                }
            }
        }

        /// <summary>
        /// Removes real topology event handlers.
        /// </summary>
        private void RemoveRealTopologyHandlers()
        {
            // Detaches the PropertyChanged handler and both CollectionChanged handlers when a
            // topology is set; the collections themselves are passed without null checks.
            if (topology != null)
            {
                WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler
                    (topology, "PropertyChanged", Topology_PropertyChanged);

                WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler
                    (topology.DeviceCollection, "CollectionChanged", RealDeviceCollectionChanged);

                WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler
                    (topology.Connections, "CollectionChanged", RealConnectionsCollectionChanged);
            }
        }

        /// <summary>
        /// The devices are remembered in originalCollection, so RemoveDeviceHandlers detaches
        /// exactly the set that was subscribed. The previous list is cleared first.
        /// </summary>
        private void AddDeviceHandlers(IEnumerable<IDevice> devices)
        {
            originalCollection.Clear();
            foreach (var item in devices)
            {
                this.originalCollection.Add(item);
                WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(item, "PropertyChanged", DevicePropertyChanged);
            }
        }

        private void RemoveDeviceHandlers()
        {
            foreach (var item in this.originalCollection)
            {
                WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(item, "PropertyChanged", DevicePropertyChanged);
            }
        }

        /// <summary>
        /// Copies name and IP changes from an original device onto the matching created device,
        /// which is the first one whose MAC set contains the sender's ChassisId. A "DeviceName"
        /// change copies NameOfStation. Senders that are not IDevice and devices with no match are
        /// ignored.
        /// </summary>
        public void DevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var device = sender as IDevice;
            if (device != null)
            {
                if (e.PropertyName == "DeviceName")
                {
                    var dev = this.createdDevices.Keys.FirstOrDefault(p => p.HasMac(device.ChassisId));
                    if (dev != null)
                    {
                        dev.NameOfStation = device.NameOfStation;
                    }
                }
                if (e.PropertyName == "IPAddress")
                {
                    var dev = this.createdDevices.Keys.FirstOrDefault(p => p.HasMac(device.ChassisId));
                    if (dev != null)
                    {
                        dev.IPAddress = device.IPAddress;
                    }                    
                }
            }            
        }

        /// <summary>
        /// Handles the real device collection changes.
        /// </summary>
        private void RealDeviceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Runs synchronously on the UI thread and only while online. New items are added and
            // old items removed, so a Replace action, which carries both, does both. A Reset
            // carries neither and falls through to ChangeDevices, which works out the difference.
            dispatcher.Invoke(DispatcherPriority.Normal,
                              new Action(() =>
                                             {
                                                 if (IsOnline)
                                                 {
                                                     if (e.NewItems != null)
                                                     {
                                                         AddDetectedDevices(e.NewItems);
                                                     }

                                                     if (e.OldItems != null)
                                                     {
                                                         RemoveDisconnectedDevices(e.OldItems);
                                                     }
                                                     if (e.Action == NotifyCollectionChangedAction.Reset)
                                                     {
                                                         ChangeDevices();
                                                     }
                                                 }
                                             }));
        }

        /// <summary>
        /// Creates the list of new devices, and the list of removed devices
        /// </summary>
        private void ChangeDevices()
        {
            // Compares the current DeviceCollection with CreatedDevices to find devices to add and
            // devices to remove.
            var newDevices = new List<IDevice>();
            var oldDevices = new List<IDevice>();

            var list = this.topology.DeviceCollection.ToList();
            foreach (var item in list)
            {
                DorroroVertex itemV;
                if (!this.CreatedDevices.TryGetValue(item, out itemV))
                {
                    newDevices.Add(item);
                }
            }            

            foreach (var key in this.CreatedDevices.Keys)
            {
                // The PC vertex is excluded because it lives in CreatedDevices but not in
                // DeviceCollection. Coupler and unknown vertices are never in CreatedDevices, so
                // they are not affected.
                if (!list.Contains(key) && topology.DorroroPC != key)
                {
                    oldDevices.Add(key);
                }
            }

            this.AddDetectedDevices(newDevices);
            this.RemoveDisconnectedDevices(oldDevices);
        }

        /// <summary>
        /// Adds newly detected devices to created devices.
        /// </summary>
        /// <param name="newDevices">Newly detected devices.</param>
        private void AddDetectedDevices(IList newDevices)
        {
            // Every item is cast to IDevice. Duplicated devices are skipped, and a device that
            // already has a vertex keeps it. New vertices get IsConfigured false, and Positions is
            // not updated for them.
            foreach (IDevice device in newDevices)
            {
                if (device.IsDuplicated)
                {
                    continue;
                }

                DorroroVertex deviceV;
                if (!this.CreatedDevices.TryGetValue(device, out deviceV))
                {
                    var deviceData = new DeviceData(device, false, IsConfigurable, topology);
                    WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(device, "PropertyChanged", Device_PropertyChanged);
                    WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(device, "PropertyChanged", Device_PropertyChanged);
                    var vertex = new DorroroVertex(deviceData);

                    ObservableCollection<DorroroVertex> list;
                    if (!PossibleMatches.TryGetValueBasedOnLabel(new DeviceLabel(deviceData.Device), out list))
                    {
                        list = new ObservableCollection<DorroroVertex>();
                        PossibleMatches[new DeviceLabel(deviceData.Device)] = list;
                    }
                    list.Add(vertex);

                    CreatedDevices[deviceData.Device] = vertex;
                    Graph.AddVertex(vertex);
                }
            }
        }

        /// <summary>
        /// Gets the device label with the following format :Deviceid+ManufacturerId(ex: 0A000A00).
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>device label as string.</returns>
        public string GetDeviceLabel(IDevice device)
        {
            // Both numbers are printed in hex, padded to at least four digits: DeviceID 10 and
            // ManufacturerID 42 give "000A002A". Values above 0xFFFF print more than four digits.
            return device.DeviceID.ToString("X4") + device.ManufacturerID.ToString("X4");
        }

        /// <summary>
        /// Removes disconnected devices from created devices.
        /// </summary>
        /// <param name="oldDevices">Recently disconnected devices.</param>
        private void RemoveDisconnectedDevices(IList oldDevices)
        {
            // Works in two passes like RemoveDevice: first every edge of every removed device is
            // taken out of the graph, then the vertices and map entries. The edges stay in
            // createdConnections.
            DorroroVertex removedVertex;
            foreach (IDevice device in oldDevices)
            {
                if (createdDevices.TryGetValue(device, out removedVertex))
                {
                    foreach (var item in this.createdConnections.Where(p => p.Source == removedVertex || p.Target == removedVertex))
                    {
                        if (Graph.ContainsVertex(item.Source) && Graph.ContainsVertex(item.Target) && Graph.ContainsEdge(item))
                        {
                            Graph.RemoveEdge(item);
                        }
                    }
                }
            }

            foreach (IDevice device in oldDevices)
            {
                if (createdDevices.TryGetValue(device, out removedVertex))
                {
                    if (Graph.ContainsVertex(removedVertex))
                    {
                        Graph.RemoveVertex(removedVertex);
                    }
                    CreatedDevices.Remove(device);
                }
            }
        }

        /// <summary>
        /// Handles real connection collection changes.
        /// </summary>
        private void RealConnectionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The lock keeps the two tables from being changed while the dispatcher flush reads
            // them. On Reset, pending added connections whose DeviceB has SwitchDummyDeviceId are
            // dropped, and the other pending entries are kept.
            lock (this.addConnectionsLock)
            {
                if (IsOnline && e.NewItems != null)
                {
                    this.RegisterAddedConnections(e.NewItems);
                }

                if (IsOnline && e.OldItems != null)
                {
                    this.RegisterRemovedConnections(e.OldItems);
                }

                if (IsOnline && e.Action == NotifyCollectionChangedAction.Reset)
                {
                    foreach (Connection connection in this.addedConnections.ToList())
                    {
                        if (connection.DeviceB.DeviceID == SwitchDummyDeviceId)
                        {
                            this.addedConnections.Remove(connection);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers the added connections.
        /// </summary>
        /// <param name="connections">The connections.</param>
        private void RegisterAddedConnections(IList connections)
        {
            foreach (Connection connection in connections)
            {
                this.RegisterAddedConnection(connection);
            }
        }

        /// <summary>
        /// Registers the removed connections.
        /// </summary>
        /// <param name="connections">The connections.</param>
        private void RegisterRemovedConnections(IList connections)
        {
            foreach (Connection connection in connections)
            {
                this.RegisterRemovedConnection(connection);
            }
        }

        /// <summary>
        /// Registers the added connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        private void RegisterAddedConnection(Connection connection)
        {
            // The tables hold the net change. Adding a port pair that was pending removal cancels
            // that removal and records an add. Ports are matched in either order and regardless of
            // Connection instance: remove P1–P2 and then add P2–P1, and removedConnections loses
            // the entry while addedConnections gains one.
            if (this.removedConnections.Any(c => c.ContainsPort(connection.PortA) && c.ContainsPort(connection.PortB)))
            {
                // Single finds exactly one entry because neither table ever gets a second entry
                // for the same port pair, as the Any guard before each insert shows.
                Connection prevRemovedConn = this.removedConnections.Single(c => c.ContainsPort(connection.PortA) && c.ContainsPort(connection.PortB));
                this.removedConnections.Remove(prevRemovedConn);
            }

            if (!this.addedConnections.Any(c => c.ContainsPort(connection.PortA) && c.ContainsPort(connection.PortB)))
            {
                this.addedConnections.Add(connection);
            }
        }

        /// <summary>
        /// Registers the removed connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        private void RegisterRemovedConnection(Connection connection)
        {
            // Mirrors RegisterAddedConnection: removing a pair that was pending addition cancels
            // the add and records the removal once.
            if (this.addedConnections.Any(c => c.ContainsPort(connection.PortA) && c.ContainsPort(connection.PortB)))
            {
                Connection prevAddedConn = this.addedConnections.Single(c => c.ContainsPort(connection.PortA) && c.ContainsPort(connection.PortB));
                this.addedConnections.Remove(prevAddedConn);
            }

            if (!this.removedConnections.Any(c => c.ContainsPort(connection.PortA) && c.ContainsPort(connection.PortB)))
            {
                this.removedConnections.Add(connection);
            }
        }

        /// <summary>
        /// Handles the connections updated event.
        /// </summary>
        private void TopologyUpdated(object sender, EventArgs e)
        {
            // This event is the signal to apply the buffered connection additions to the graph.
            this.ProcessChangedConnections();
        }

        /// <summary>
        /// Processes the changed connections.
        /// </summary>
        private void ProcessChangedConnections()
        {
            // BeginInvoke queues the work and returns at once. The flush runs only while online
            // and when additions are pending, and the table is cleared afterwards so the next
            // update sees only newer changes.
            this.dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Action(() =>
                    {
                        lock (this.addConnectionsLock)
                        {
                            if (this.IsOnline && this.addedConnections.Count() != 0)
                            {                            
                                AddDetectedConnections(this.addedConnections);

                                this.addedConnections.Clear();
                            }
                        }
                    }));
        }

        /// <summary>
        /// Adds newly detected connections to created connections.
        /// </summary>
        /// <param name="newConnections">Newly detected connections.</param>
        private void AddDetectedConnections(TopologyItemTable<Connection> newConnections)
        {
            // The passed list is treated as the full set of connections that should exist.
            // ClearNotExistingConnections removes every created edge not in it, except unknown and
            // coupler edges. Couplers whose edges are both disconnected are then dropped, and only
            // missing edges are created. edgeListUpdateNeeded starts false, and the helpers set it
            // when anything changes.
            lock (this.addConnectionsLock)
            {
                List<Connection> connectionList = newConnections.ToList();
                this.edgeListUpdateNeeded = false;
                ClearNotExistingConnections(connectionList);
                ClearDisconnectedCouplerDevices(this.Graph);

                foreach (var addedConnection in connectionList)
                {
                    // Switch placeholder edges are handled first, so an old edge to the same
                    // placeholder switch is gone before the duplicate check below.
                    RemoveSwitchConnections(addedConnection);
                    // An edge is created only when no created edge joins the same two ports in
                    // either direction.
                    if (this.CreatedConnections.FirstOrDefault(c => (c.SourcePort.Port == addedConnection.PortA && c.TargetPort.Port == addedConnection.PortB) || (c.SourcePort.Port == addedConnection.PortB && c.TargetPort.Port == addedConnection.PortA)) == null)
                    {
                        CreateNewEdge(addedConnection.PortA, addedConnection.PortB);
                    }
                }

                // Placeholders are refreshed after the real connections, because a new real
                // connection on a port removes that port's placeholder.
                UpdateUnknownRemoteDevices(graph);

                // Edge trees and loop marks are rebuilt only when an edge was actually added or
                // removed.
                if (this.edgeListUpdateNeeded)
                {
                    CreateEdgeLists(this.graph);
                    MarkLoopEdges(this.graph);
                }
            }
        }

        /// <summary>
        /// If one device is connected to more ports from one switch then the connection of other port has to be removed.
        /// </summary>
        /// <param name="addedConnection">The added connection.</param>
        private void RemoveSwitchConnections(Connection addedConnection)
        {
            // Applies only when the new connection's DeviceB has SwitchDummyDeviceId. Example:
            // port P had an edge to placeholder port 1, and the new connection is P to port 3 on a
            // device with that id. The old edge is removed and the flag set, and CreateNewEdge
            // then adds P to port 3. A connection to the same target port leaves the old edge.
            if (addedConnection.DeviceB.DeviceID == SwitchDummyDeviceId)
            {
                var connection = this.CreatedConnections.FirstOrDefault(p => p.SourcePort.Port == addedConnection.PortA && p.Target.DeviceData.Device.DeviceID == addedConnection.DeviceB.DeviceID);
                if (connection != null && addedConnection.PortB != connection.TargetPort.Port)
                {
                    RemoveEdge(connection);
                    edgeListUpdateNeeded = true;
                }
            }
        }

        /// <summary>
        /// Gets the edge on ports.
        /// </summary>
        /// <param name="sourcePort">The source port.</param>
        /// <param name="targetPort">The target port.</param>
        /// <returns>edge object</returns>
        public DorroroEdge GetEdgeOnPorts(IPort sourcePort, IPort targetPort)
        {
            // Returns the first created edge that has either port at either end, not only an exact
            // pair. An edge P1–P2 is returned for the arguments (P1, P9).
            return this.CreatedConnections.FirstOrDefault(p => p.SourcePort.Port == sourcePort || p.TargetPort.Port == sourcePort || p.SourcePort.Port == targetPort || p.TargetPort.Port == targetPort);
        }

        /// <summary>
        /// Creates the new connection.
        /// </summary>
        /// <param name="sourcePort">The source port.</param>
        /// <param name="targetPort">The target port.</param>
        public DorroroEdge CreateNewEdge(IPort sourcePort, IPort targetPort)
        {
            // Returns null when a port is null, when either endpoint cannot be resolved, or when
            // an edge between the two ports already exists. In the coupler case it returns the
            // direct edge, which is not itself stored.
            PortData sourcePortData = null;
            PortData targetPortData = null;
            DorroroEdge dorroroEdge = null;
            if (sourcePort == null || targetPort == null)
            {
                return null;
            }
            // The endpoint is the first vertex whose device's PortList contains the port.
            DorroroVertex source = this.CreatedDevices.Values.FirstOrDefault(p => p.DeviceData.Device.PortList.Contains(sourcePort));
            if (source != null)
            {
                sourcePortData = GetConnectionPort(source.DeviceData, sourcePort);
            }

            DorroroVertex target = this.CreatedDevices.Values.FirstOrDefault(p => p.DeviceData.Device.PortList.Contains(targetPort));
            if (target != null)
            {
                targetPortData = GetConnectionPort(target.DeviceData, targetPort);
            }

            // The duplicate check covers both directions, so P2–P1 is not added when P1–P2 exists.
            if (!CreatedConnections.Any(p => (p.SourcePort.Port == sourcePort && p.TargetPort.Port == targetPort) || (p.SourcePort.Port == targetPort && p.TargetPort.Port == sourcePort))
                && source != null && target != null && sourcePortData != null && targetPortData != null)
            {
                dorroroEdge = CreateGraphEdge(source, sourcePortData, target, targetPortData);

                // Online additions follow the same coupler split as CreateEdges. Each returned
                // edge is added to CreatedConnections and to the graph.
                if (dorroroEdge.IsHalfFiberOptic && AreCouplersCreated)
                {
                    List<DorroroEdge> edges = UpdateOpticCouplerDevices(this.graph, dorroroEdge);
                    foreach (var item in edges)
                    {
                        this.CreatedConnections.Add(item);
                        AddEdge(item, this.Graph);
                    }
                }
                else
                {

                    CreatedConnections.Add(dorroroEdge);
                    AddEdge(dorroroEdge, this.Graph);
                }

                // The flag tells AddDetectedConnections to rebuild edge trees and loop marks.
                edgeListUpdateNeeded = true;
            }

            return dorroroEdge;
        }

        /// <summary>
        /// Gets the connection port.
        /// </summary>
        /// <param name="deviceData">The device data.</param>
        /// <param name="port">The port.</param>
        /// <returns></returns>
        private PortData GetConnectionPort(DeviceData deviceData, IPort port)
        {
            // When the port has no data, the vertex's port data is rebuilt once from the device
            // and the lookup is repeated. The method returns null if the port is still unknown.
            PortData portData;
            deviceData.PortDataDict.TryGetValue(port, out portData);
            if (portData == null)
            {
                this.RecreatePorts(deviceData.Device);
                deviceData.PortDataDict.TryGetValue(port, out portData);
            }

            return portData;
        }


        /// <summary>
        /// Adds the range of edges.
        /// </summary>
        /// <param name="edges">The edges.</param>
        /// <param name="graph">The graph.</param>
        private void AddEdgeRange(IEnumerable<DorroroEdge> edges, DorroroGraph graph)
        {
            foreach (DorroroEdge edge in edges)
            {
                AddEdge(edge, graph);
            }
        }

        /// <summary>
        /// Adds the edge.
        /// </summary>
        /// <param name="edge">The edge.</param>
        public void AddEdge(DorroroEdge edge)
        {
            AddEdge(edge, this.Graph);
        }

        /// <summary>
        /// Adds the edge.
        /// </summary>
        /// <param name="edge">The edge.</param>
        /// <param name="graph">The graph.</param>
        private void AddEdge(DorroroEdge edge, DorroroGraph graph)
        {
            // When the graph's AddEdge throws KeyNotFoundException, the edge is removed from
            // CreatedConnections, so that list does not keep an edge the graph lacks. Other
            // exceptions propagate.
            try
            {
                graph.AddEdge(edge);
            }
            catch (KeyNotFoundException)
            {
                DorroroEdge createdConnection = CreatedConnections.FirstOrDefault(p => p == edge);
                if (createdConnection != null)
                {
                    CreatedConnections.Remove(createdConnection);
                }
            }
        }

        /// <summary>
        /// Clear not existing connections.
        /// </summary>
        /// <param name="newConnections">The oldConnection.</param>
        private void ClearNotExistingConnections(List<Connection> newConnections)
        {
            // Example: created edges P1–P2 and P3–P4 with an incoming list holding only P2–P1
            // leaves P1–P2, because the comparison ignores order, and removes P3–P4. Edges ending
            // at unknown or coupler vertices are never removed here. The lazy query is only read
            // in the loop, and removal happens afterwards, so the collection is not changed during
            // enumeration.
            var edgesToRemove = new List<DorroroEdge>();
            var createdConnectionsCopy = this.CreatedConnections.Where(c => c.Target.DeviceData.Device.DeviceID != UnknownDeviceId
                                                                        && c.Target.DeviceData.Device.DeviceID != CouplerDeviceId);

            foreach (var edge in createdConnectionsCopy)
            {
                bool isEdgeConnection = false;
                foreach (var connection in newConnections)
                {
                    if (this.CompareConnectionAndEdge(connection, edge))
                    {
                        isEdgeConnection = true;
                    }
                }

                if (!isEdgeConnection)
                {
                    edgesToRemove.Add(edge);
                }
            }

            if (edgesToRemove.Any())
            {
                this.RemoveEdgeRange(edgesToRemove);
                this.edgeListUpdateNeeded = true;
            }

            // A second sweep takes graph edges that are absent from CreatedConnections, except
            // edges into unknown vertices, and passes them to RemoveEdge, which matches by port
            // pair.
            var graphEdges = this.Graph.Edges.Where(c => !CreatedConnections.Any(p => p == c) && c.Target.DeviceData.Device.DeviceID != UnknownDeviceId).ToList();
            if (graphEdges.Any())
            {
                this.RemoveEdgeRange(graphEdges);
                this.edgeListUpdateNeeded = true;
            }
        }
        
        /// <summary>
        /// Clears the not existing connections in device.
        /// </summary>
        /// <param name="device">Device with port lists to update.</param>
        public void ClearNotExistingConnections(IDevice device)
        {
            // Selects edges attached to the device whose port at that end is no longer in the
            // device's PortList.
            var edgesToRemove = this.CreatedConnections.Where(c => c.Source.DeviceData.Device == device || c.Target.DeviceData.Device == device).ToList()
                .Where(c => (c.Source.DeviceData.Device == device && !device.PortList.Contains(c.SourcePort.Port)) || (c.Target.DeviceData.Device == device && !device.PortList.Contains(c.TargetPort.Port))).ToList();

            if (edgesToRemove.Any())
            {
                this.RemoveEdgeRange(edgesToRemove);
                this.edgeListUpdateNeeded = true;
            }

            var graphEdges = this.Graph.Edges.Where(c => !CreatedConnections.Any(p => p == c) && c.Target.DeviceData.Device.DeviceID != UnknownDeviceId).ToList();
            if (graphEdges.Any())
            {
                this.RemoveEdgeRange(graphEdges);
                this.edgeListUpdateNeeded = true;
            }
        }

        /// <summary>
        /// Clears the not existing connections in topology.
        /// </summary>
        public void ClearNotExistingConnections()
        {
            // Selects edges whose source or target device is missing from CreatedDevices. Coupler
            // and unknown vertices are never stored there, so edges into them match too.
            var edgesToRemove = this.CreatedConnections.Where(c => !this.CreatedDevices.ContainsKey(c.Source.DeviceData.Device) || !this.CreatedDevices.ContainsKey(c.Target.DeviceData.Device)).ToList();
            if (edgesToRemove.Any())
            {
                this.RemoveEdgeRange(edgesToRemove);
                this.edgeListUpdateNeeded = true;
            }

            var graphEdges = this.Graph.Edges.Where(c => !CreatedConnections.Any(p => p == c) && c.Target.DeviceData.Device.DeviceID != UnknownDeviceId).ToList();
            if (graphEdges.Any())
            {
                this.RemoveEdgeRange(graphEdges);
                this.edgeListUpdateNeeded = true;
            }

        }

        /// <summary>
        /// Compares the connection and edge.
        /// </summary>
        /// <param name="newConnection">The new connection.</param>
        /// <param name="oldEdge">The old edge.</param>
        /// <returns></returns>
        private bool CompareConnectionAndEdge(Connection newConnection, DorroroEdge oldEdge)
        {
            bool isSame = false;

            // Order-insensitive: a connection A=P1, B=P2 matches an edge P1→P2 or P2→P1, compared
            // by port reference.
            if ((newConnection.PortA == oldEdge.SourcePort.Port && newConnection.PortB == oldEdge.TargetPort.Port) ||
                (newConnection.PortA == oldEdge.TargetPort.Port && newConnection.PortB == oldEdge.SourcePort.Port))
            {
                isSame = true;
            }

            return isSame;
        }

        /// <summary>
        /// Creates the graph edge.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="sourcePort">The source port.</param>
        /// <param name="target">The target.</param>
        /// <param name="targetPort">The target port.</param>
        /// <returns></returns>
        private static DorroroEdge CreateGraphEdge(DorroroVertex source, PortData sourcePort, DorroroVertex target, PortData targetPort)
        {
            // Both ports are stamped with the new edge's number. A port that is used again by a
            // later edge keeps the later number.
            var dorroroEdge = new DorroroEdge(source, sourcePort, target, targetPort);

            sourcePort.EdgeControlNumber = dorroroEdge.EdgeNumber;
            targetPort.EdgeControlNumber = dorroroEdge.EdgeNumber;

            return dorroroEdge;
        }

        /// <summary>
        /// Removes the edge range.
        /// </summary>
        /// <param name="edges">The edges.</param>
        private void RemoveEdgeRange(IEnumerable<DorroroEdge> edges)
        {
            foreach (var edge in edges)
            {
                RemoveEdge(edge);
            }
        }

        /// <summary>
        /// Remove edge and reversed edge.
        /// </summary>
        public void RemoveEdge(DorroroEdge edge)
        {
            if (edge != null)
            {
                // Matches by port pair in either direction rather than by reference. A different
                // edge object, or the reverse orientation, with the same ports removes the stored
                // edges.
                var existingEdges = this.CreatedConnections.Where(p =>
                                          p.SourcePort.Port == edge.SourcePort.Port && p.TargetPort.Port == edge.TargetPort.Port ||
                                          p.TargetPort.Port == edge.SourcePort.Port && p.SourcePort.Port == edge.TargetPort.Port).ToList();

                if (existingEdges.Any())
                {
                    foreach (var existingEdge in existingEdges)
                    {
                        this.CreatedConnections.Remove(existingEdge);
                        // Each edge is removed from the graph only when both endpoints and the
                        // edge are present. Removal from CreatedConnections does not depend on
                        // that check.
                        if (this.Graph.ContainsVertex(existingEdge.Source) && this.Graph.ContainsVertex(existingEdge.Target) && this.Graph.ContainsEdge(existingEdge))
                        {
                            this.Graph.RemoveEdge(existingEdge);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates edge lists.
        /// </summary>
        /// <param name="graph"></param>
        private void CreateEdgeLists(DorroroGraph graph)
        {
            // Every vertex gets a fresh tree first, so edges removed since the last build do not
            // remain.
            foreach (var vertex in graph.Vertices)
            {
                vertex.Edges = new GraphSharp.Algorithms.AlgorithmDataStructures.AATree<DorroroEdge>();
            }

            foreach (var edge in graph.Edges)
            {
                // The forward edge is stored at the source under its port index, and the reversed
                // edge at the target under the target's port index. Each vertex can then walk all
                // its links from its own side.
                edge.Source.Edges.Add(edge.SourcePortIndex, edge);
                edge.ReversedEdge.IsReversed = true;
                edge.Target.Edges.Add(edge.TargetPortIndex, edge.ReversedEdge);
                edge.Original = edge;
            }
        }

        /// <summary>
        /// Marks loop edges.
        /// </summary>
        /// <param name="graph">The graph.</param>
        private void MarkLoopEdges(DorroroGraph graph)
        {
            // Loop finding runs on the edge trees, so CreateEdgeLists must run before it, as both
            // callers do.
            this.loopFinder.FindLoops(graph);
        }

        /// <summary>
        /// Marks loop edges. Use on network load and save.
        /// </summary>
        public void MarkLoopEdges()
        {
            // Rebuilds the edge trees first, so loop marking sees the current edges of Graph.
            this.CreateEdgeLists(this.graph);
            this.MarkLoopEdges(this.graph);
        }
        #endregion


        /// <summary>
        /// Gets the limited TopologyGraph
        /// </summary>
        /// <param name="vertex">The vertex.</param>
        /// <param name="limit">The limit.</param>
        public void GetLimitedTopologyGraph(DorroroVertex vertex, int limit)
        {
            // Collects the vertices reachable from the start vertex, together with the edges used,
            // into LimitedGraph. IsChecked marks visited vertices and is reset before returning.
            // The walk uses the Edges trees, so CreateEdgeLists must have run.
            int currentLevel = 0;
            DorroroGraph newGraph = new DorroroGraph();
            List<DorroroVertex> vertices = new List<DorroroVertex>();
            List<DorroroEdge> edges = new List<DorroroEdge>();
            List<DorroroVertex> frontier = new List<DorroroVertex>();

            DorroroVertex next = vertex;
            vertices.Add(next);
            frontier.Add(next);

            next.IsChecked = true;

            // currentLevel counts expanded vertices, not hops. Example: limit 2, start A with
            // neighbors B and C. The first pass expands A and queues B and C, the second expands
            // B, and the loop stops with C collected but not expanded. The walk also ends early
            // when the frontier empties.
            while (limit > currentLevel && next != null)
            {
                currentLevel++;
                // The first frontier entry is always the vertex being expanded, because next was
                // taken from frontier.First().
                frontier.Remove(frontier.First());
                // The trees hold forward edges and reversed edges, so neighbors are reached
                // whichever end this vertex was on originally.
                foreach (var edge in next.Edges)
                {
                    if (!edge.Value.Target.IsChecked)
                    {
                        frontier.Add(edge.Value.Target);
                        if (!edges.Contains(edge.Value))
                        {
                            edges.Add(edge.Value);
                        }
                        if (!vertices.Contains(edge.Value.Target))
                        {
                            vertices.Add(edge.Value.Target);
                        }
                        edge.Value.Target.IsChecked = true;
                    }
                }

                next = frontier.FirstOrDefault();
            }

            // Every vertex marked during the walk was added to vertices, so this loop clears all
            // the marks.
            foreach (var vertex1 in vertices)
            {
                vertex1.IsChecked = false;
            }

            newGraph.AddVertexRange(vertices);
            // The new graph reuses the same vertex and edge instances as Graph. If the new graph
            // rejects an edge, AddEdge's fallback removes that edge from CreatedConnections.
            this.AddEdgeRange(edges, newGraph);

            // The result is published through LimitedGraph rather than returned, and Graph is
            // unchanged.
            this.LimitedGraph = newGraph;
        }

        /// <summary>
        /// Removes the devices.
        /// </summary>
        /// <param name="devices">The devices.</param>
        public void RemoveDevices(IList<IDevice> devices)
        {
            // Each device goes through RemoveDevice, so its edges leave the graph but stay in
            // CreatedConnections.
            foreach (var item in devices)
            {
                this.RemoveDevice(item);
            }
        }
    }
}
