/*
 * Lets a user pair devices of a configured network topology with devices of a scanned online
 * topology, then send the configured names and settings to the online devices. Prism events drive
 * it: one subscribe event switches the whole set of handlers on or off, and those handlers load
 * either topology, highlight devices, and set or reset pairings. Pairings live in three
 * dictionaries that change together, and each change also updates ConfigurationState and
 * ConfiguredDevice on both devices' data. Matches for a selected configured vertex come from the
 * online topology's PossibleMatches, keyed by label and ordered by the advanced comparison helper.
 * That helper's callback also returns the comparison topology, which automatic name assignment
 * turns into pairings.
 */
using Prism.Events;
using Dorroro.Common.Domain;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Static;
using Dorroro.Domain;
using Dorroro.Domain.Interfaces;
using Dorroro.Gui.Common.DeviceContextMenu;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.WpfControls.Controls;
using Dorroro.Gui.Modules.ConfigurationModule.Converters;
using Dorroro.TopologyControl;
using Dorroro.TopologyControl.DeviceEncapsulations;
using Velteza.UI.Common.Services;
using Dorroro.Gui.Modules.ConfigurationModule.Properties;
using Dorroro.TopologyControl.Comparison;
using Dorroro.TopologyControl.CustomGraph;
using Velteza.PlatformDependent.Collections.SerializableCollections;
using Velteza.Scanner.Domain.Interfaces;
using Dorroro.TopologyControl.Helpers;
using Dorroro.TopologyControl.ViewModels;
using WPFExtensions.Controls;
using Dorroro.TopologyControl.Enums;
using GraphSharp.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Point = System.Windows.Point;

namespace Dorroro.Gui.Modules.ConfigurationModule.ViewModels;

/// <summary>
/// View model behind the configuration view, adding to the inherited TopologyControlViewModel the
/// two loaded topologies, drag-and-drop pairing, match browsing and a comparison topology.
/// </summary>
public class ConfigurationTopologyControlViewModel : TopologyControlViewModel
{

    private Rect popupPlacementRect;
    private bool isPopupVertexOpened;
    private DorroroVertex popupVertex;
    private bool isDragging;
    private VertexControl onlineSelectedVertex;
    private VertexControl configuredSelectedVertex;
    /// <summary>
    /// Pairings keyed by the online vertex, with the configured vertex as value; only this one
    /// direction is kept here, unlike allConfiguredVertices.
    /// </summary>
    private Dictionary<DorroroVertex, DorroroVertex> configuredVertices;
    /// <summary>
    /// Pairings of device data stored in both directions, so each pairing is two entries; when this
    /// map becomes empty, setting and resetting the configuration are turned off.
    /// </summary>
    private Dictionary<DeviceData, DeviceData> configuredDevices;
    private TopologyViewModel configurationTopology;
    private TopologyViewModel onlineTopology;
    private FrameworkElement popupElement;
    /// <summary>
    /// Serves only as the out target of TryGetValue calls; its value is not read afterwards.
    /// </summary>
    private ObservableCollection<DorroroVertex> possibleMatchesList;
    private DorroroGraph highlightedGraph;
    private DorroroGraph configuredHighlightedGraph;
    private DorroroVertex highlightedVertex;
    private DorroroVertex configuredHighlightedVertex;
    private DorroroVertex configuredRootVertex;
    private DorroroVertex onlineRootVertex;
    private bool isOnlineTopologyVisible;
    private bool isTopologyAvailable;
    private readonly IDcpSetNetworkParametersManager dcpSetManager;
    private readonly ITopologyAdvancedComparisonFactory topologyAdvancedComparisonFactory;
    /// <summary>
    /// Set by AssignNamesAutomaticaly and consumed by the next comparison callback, which turns
    /// that comparison result into pairings and then clears it.
    /// </summary>
    private bool isAutomaticDeviceNameAssignment;
    private TopologyViewModel comparisonTopology;
    /// <summary>
    /// Dispatcher of the thread that built this view model; collection change notifications are
    /// marshalled onto it.
    /// </summary>
    private Dispatcher dispatcher;
    private SplitterState detailsState;
    private GridLength topRowHeight;
    private GridLength bottomRowHeight;
    private bool isSplitterEnabled;
    private IDictionary<DorroroVertex, Point> onlinePositions;
    private IDictionary<DorroroVertex, Point> configuredPositions;
    private MatchesParameters matchesParameters;
    private ObservableCollection<DorroroVertex> possibleMatches;
    private bool matchesAvailable;
    private int matchesIndex;
    private Velteza.UI.Common.Commands.RelayCommand increaseMatchesIndexCommand;
    private Velteza.UI.Common.Commands.RelayCommand matchSelectionCommand;
    private Velteza.UI.Common.Commands.RelayCommand decreaseMatchesIndexCommand;
    private Size matchesSize;
    /// <summary>
    /// Size that last raised a change notification; MatchesSize compares new widths against it.
    /// </summary>
    private Size oldMatchesSize;
    private readonly IDeviceIndicationManager deviceIndicationManager;
    private bool isTopologyWaiting;
    /// <summary>
    /// While true, the IsTopologyAvailable setter ignores assignments; only IsTopologyBusy changes
    /// this flag.
    /// </summary>
    private bool isTopologyBusy;
    private ZoomControlModes highlightedGraphZoomMode;
    private ZoomControlModes configuredHighlightedGraphZoomMode;
    /// <summary>
    /// Pairings of vertices in both directions, online to configured and configured to online, so
    /// ResetDeviceConfiguration can find the other side from either vertex.
    /// </summary>
    private Dictionary<DorroroVertex, DorroroVertex> allConfiguredVertices;
    private readonly INetworkScannerManager scannerManager;

    #region Properties

    public SplitterState DetailsState
    {
        get => detailsState;
        set
        {
            detailsState = value;
            OnPropertyChanged(nameof(DetailsState));
        }
    }

    public GridLength TopRowHeight
    {
        get => topRowHeight;
        set
        {
            topRowHeight = value;
            OnPropertyChanged(nameof(TopRowHeight));
        }
    }

    public GridLength BottomRowHeight
    {
        get => bottomRowHeight;
        set
        {
            bottomRowHeight = value;
            OnPropertyChanged(nameof(BottomRowHeight));
        }
    }

    public bool IsSplitterEnabled
    {
        get => isSplitterEnabled;
        set
        {
            isSplitterEnabled = value;
            OnPropertyChanged(nameof(IsSplitterEnabled));
        }
    }

    /// <summary>
    /// Drag drop act
    /// </summary>
    public bool IsDragging
    {
        get => isDragging;
        set
        {
            isDragging = value;
            OnPropertyChanged(nameof(IsDragging));
        }
    }

    /// <summary>
    /// Element that shows while dragging
    /// </summary>
    public DorroroVertex PopupVertex
    {
        get => popupVertex;
        set
        {
            popupVertex = value;
            OnPropertyChanged(nameof(PopupVertex));
        }
    }

    /// <summary>
    /// The vertex, wich should be highlighted on root topology
    /// </summary>
    public DorroroVertex ConfiguredRootVertex
    {
        get => configuredRootVertex;
        set
        {
            configuredRootVertex = value;
            OnPropertyChanged(nameof(ConfiguredRootVertex));
        }
    }

    /// <summary>
    /// The vertex, wich should be highlighted on root topology
    /// </summary>
    public DorroroVertex OnlineRootVertex
    {
        get => onlineRootVertex;
        set
        {
            onlineRootVertex = value;
            OnPropertyChanged(nameof(OnlineRootVertex));
        }
    }

    public bool IsPopupVertexOpened
    {
        get => isPopupVertexOpened;
        set
        {
            isPopupVertexOpened = value;
            OnPropertyChanged(nameof(IsPopupVertexOpened));
        }
    }

    public Rect PopupPlacementRect
    {
        get => popupPlacementRect;
        set
        {
            popupPlacementRect = value;
            OnPropertyChanged(nameof(PopupPlacementRect));
        }
    }

    public VertexControl OnlineSelectedVertex
    {
        get => onlineSelectedVertex;
        set
        {
            // The previous control is kept so ValidateOnlineVertex can clear its drop-target flag
            // before the new one is judged.
            var oldVertexControl = onlineSelectedVertex;
            onlineSelectedVertex = value;
            ValidateOnlineVertex(oldVertexControl, onlineSelectedVertex);
            OnPropertyChanged(nameof(OnlineSelectedVertex));
        }
    }

    public VertexControl ConfiguredSelectedVertex
    {
        get => configuredSelectedVertex;
        set
        {
            configuredSelectedVertex = value;
            OnPropertyChanged(nameof(ConfiguredSelectedVertex));
        }
    }

    public TopologyViewModel ConfigurationTopology
    {
        get => configurationTopology;
        set
        {
            configurationTopology = value;
            OnPropertyChanged(nameof(ConfigurationTopology));
        }
    }

    public TopologyViewModel OnlineTopology
    {
        get => onlineTopology;
        set
        {
            onlineTopology = value;
            OnPropertyChanged(nameof(OnlineTopology));
        }
    }

    public TopologyViewModel ComparisonTopology
    {
        get => comparisonTopology;
        set
        {
            comparisonTopology = value;
            OnPropertyChanged(nameof(ComparisonTopology));
        }
    }

    public DorroroGraph HighlightedGraph
    {
        get => highlightedGraph;
        set
        {
            highlightedGraph = value;
            // Flags each vertex of the new graph that has an entry in the configuration's
            // PossibleMatches; for a null or empty graph this does nothing.
            FindConfigurationMatches();
            // Positions are refreshed only for a graph with vertices; the empty graph set when a
            // vertex has no matches skips it. The zoom mode is reset to Original either way.
            if (highlightedGraph != null && highlightedGraph.VertexCount != 0)
            {
                UpdatePositions();
            }
            HighlightedGraphZoomMode = ZoomControlModes.Original;
            OnPropertyChanged(nameof(HighlightedGraph));
        }
    }

    public ZoomControlModes HighlightedGraphZoomMode
    {
        get => highlightedGraphZoomMode;
        set
        {
            highlightedGraphZoomMode = value;
            OnPropertyChanged(nameof(HighlightedGraphZoomMode));
        }
    }


    public DorroroGraph ConfiguredHighlightedGraph
    {
        get => configuredHighlightedGraph;
        set
        {
            configuredHighlightedGraph = value;
            if (configuredHighlightedGraph != null && configuredHighlightedGraph.VertexCount != 0)
            {
                UpdatePositions();
            }
            ConfiguredHighlightedGraphZoomMode = ZoomControlModes.Original;
            OnPropertyChanged(nameof(ConfiguredHighlightedGraph));
        }
    }

    public ZoomControlModes ConfiguredHighlightedGraphZoomMode
    {
        get => configuredHighlightedGraphZoomMode;
        set
        {
            configuredHighlightedGraphZoomMode = value;
            OnPropertyChanged(nameof(ConfiguredHighlightedGraphZoomMode));
        }
    }


    public Dictionary<DorroroVertex, DorroroVertex> ConfiguredVertices
    {
        get => configuredVertices;
        set
        {
            configuredVertices = value;
            OnPropertyChanged(nameof(ConfiguredVertices));
        }
    }

    public FrameworkElement PopupElement
    {
        get => popupElement;
        set
        {
            popupElement = value;
            OnPropertyChanged(nameof(PopupElement));
        }
    }

    public DorroroVertex ConfiguredHighlightedVertex
    {
        get => configuredHighlightedVertex;
        set
        {
            configuredHighlightedVertex = value;
            // The new value, null included, is passed on so the device list follows the
            // highlighted vertex.
            HighlightDeviceInDeviceList(configuredHighlightedVertex);
            OnPropertyChanged(nameof(ConfiguredHighlightedVertex));
        }
    }

    public bool IsOnlineTopologyVisible
    {
        get => isOnlineTopologyVisible;
        set
        {
            isOnlineTopologyVisible = value;
            OnPropertyChanged(nameof(IsOnlineTopologyVisible));
        }
    }

    public DorroroVertex HighlightedVertex
    {
        get => highlightedVertex;
        set
        {
            highlightedVertex = value;
            HighlightDeviceInDeviceList(highlightedVertex);
            OnPropertyChanged(nameof(HighlightedVertex));
        }
    }

    /// <summary>
    /// Positions of highlighted graph
    /// </summary>
    public IDictionary<DorroroVertex, Point> ConfiguredPositions
    {
        get => configuredPositions;
        set
        {
            configuredPositions = value;
            OnPropertyChanged(nameof(ConfiguredPositions));
        }
    }

    /// <summary>
    /// Positions of highlighted graph
    /// </summary>
    public IDictionary<DorroroVertex, Point> OnlinePositions
    {
        get => onlinePositions;
        set
        {
            onlinePositions = value;
            OnPropertyChanged(nameof(OnlinePositions));
        }
    }

    /// <summary>
    /// basic matching parameters
    /// </summary>
    public MatchesParameters MatchesParameters
    {
        get => matchesParameters;
        set
        {
            matchesParameters = value;
            OnPropertyChanged(nameof(MatchesParameters));
        }
    }


    /// <summary>
    /// Possibile matches for selected vertex
    /// </summary>
    public ObservableCollection<DorroroVertex> PossibleMatches
    {
        get => possibleMatches;
        set
        {
            possibleMatches = value;
            OnPropertyChanged(nameof(PossibleMatches));
        }
    }

    /// <summary>
    /// Set true by FindMatches only when more than one match exists, which is when the browse
    /// commands have somewhere to go.
    /// </summary>
    public bool MatchesAvailable
    {
        get => matchesAvailable;
        set
        {
            matchesAvailable = value;
            OnPropertyChanged(nameof(MatchesAvailable));
        }
    }

    /// <summary>
    /// Reset to 0 by each FindMatches; the increase and decrease commands move it without bounds
    /// checks.
    /// </summary>
    public int MatchesIndex
    {
        get => matchesIndex;
        set
        {
            matchesIndex = value;
            OnPropertyChanged(nameof(MatchesIndex));
        }
    }


    /// <summary>
    /// The possible match the matches index points at; none outside the list.
    /// </summary>
    public DorroroVertex SelectedItem => MatchesIndex >= 0 && MatchesIndex < PossibleMatches.Count ? PossibleMatches[MatchesIndex] : null;

    public Velteza.UI.Common.Commands.RelayCommand IncreaseMatchesIndexCommand
    {
        get => increaseMatchesIndexCommand;
        set
        {
            increaseMatchesIndexCommand = value;
            OnPropertyChanged(nameof(IncreaseMatchesIndexCommand));
        }
    }

    public Velteza.UI.Common.Commands.RelayCommand DecreaseMatchesIndexCommand
    {
        get => decreaseMatchesIndexCommand;
        set
        {
            decreaseMatchesIndexCommand = value;
            OnPropertyChanged(nameof(DecreaseMatchesIndexCommand));
        }
    }


    public Velteza.UI.Common.Commands.RelayCommand MatchSelectionCommand
    {
        get => matchSelectionCommand;
        set
        {
            matchSelectionCommand = value;
            OnPropertyChanged(nameof(MatchSelectionCommand));
        }
    }


    public Size MatchesSize
    {
        get => matchesSize;
        set
        {
            matchesSize = value;
            // Notification fires only when the width moved more than 10 from the last notified
            // width; height is not compared. Example: last notified width 200, then 205 is stored
            // silently, and 211 notifies and becomes the new reference. Small steps add up because
            // they are measured against that reference, not against the previous value.
            var diff = Math.Abs(oldMatchesSize.Width - matchesSize.Width);
            if (diff > 10)
            {
                oldMatchesSize = matchesSize;
                OnPropertyChanged(nameof(MatchesSize));
            }
        }
    }

    /// <summary>
    /// True when either loaded topology reports IsStep7; a null topology counts as false through
    /// the property pattern. The result is passed to every comparison run.
    /// </summary>
    public bool IsStep7Comparison => IsStep7Topology(OnlineTopology) || IsStep7Topology(ConfigurationTopology);
    private bool IsStep7Topology(TopologyViewModel topology) => topology is { Topology.IsStep7: true };

    public bool IsTopologyAvailable
    {
        get => isTopologyAvailable;
        set
        {
            // Assignments made while busy are dropped, so the waiting indicator cannot be cleared
            // from outside; IsTopologyBusy lowers this guard for its own assignment.
            if (isTopologyBusy)
                return;

            isTopologyAvailable = value;
            // Waiting always mirrors availability: available false means waiting true.
            IsTopologyWaiting = !isTopologyAvailable;
            OnPropertyChanged(nameof(IsTopologyAvailable));
        }
    }

    public bool IsTopologyWaiting
    {
        get => isTopologyWaiting;
        set
        {
            isTopologyWaiting = value;
            OnPropertyChanged(nameof(IsTopologyWaiting));
        }
    }

    #endregion


    public ConfigurationTopologyControlViewModel(IEventAggregator eventAggregator, IMessageBoxService messageBoxService, Velteza.Common.Interfaces.IOptionsManagerV2 optionsManager, IDialogService dialogService, ICommunicationManager communicationManager, IDeviceIndicationManager deviceIndicationManager, INetworkScannerManager scannerManager, INetworkCoreManager networkCoreManager, IArDomainManager arDomainManager, IDcpSetNetworkParametersManager dcpSetManager, ITopologyAdvancedComparisonFactory topologyAdvancedComparisonFactory)
        : base(eventAggregator, messageBoxService, optionsManager, dialogService, communicationManager, networkCoreManager, arDomainManager)
    {
        this.deviceIndicationManager = deviceIndicationManager;
        this.scannerManager = scannerManager;
        this.dcpSetManager = dcpSetManager;
        this.topologyAdvancedComparisonFactory = topologyAdvancedComparisonFactory;

        Initialize();
    }


    #region Source Data Management

    private void Initialize()
    {
        // The match commands only move or use MatchesIndex; SelectedItem returns null once the
        // index leaves the list, and MatchSelection then does nothing.
        PossibleMatches = new ObservableCollection<DorroroVertex>();
        IncreaseMatchesIndexCommand = new Velteza.UI.Common.Commands.RelayCommand(_ => IncreaseMatchesIndex());
        DecreaseMatchesIndexCommand = new Velteza.UI.Common.Commands.RelayCommand(_ => DecreaseMatchesIndex());
        MatchSelectionCommand = new Velteza.UI.Common.Commands.RelayCommand(_ => MatchSelection());

        ConfiguredPositions = new Dictionary<DorroroVertex, Point>();
        OnlinePositions = new Dictionary<DorroroVertex, Point>();

        // Captured here so DeviceCollection_CollectionChanged can run FindMatches on this thread
        // even when the collection is changed from another one.
        dispatcher = Dispatcher.CurrentDispatcher;
        ActiveView = ViewEnum.ConfigurationView;

        DetailsState = SplitterState.Close;
        MatchesParameters = new MatchesParameters();
        configuredDevices = new Dictionary<DeviceData, DeviceData>();
        ConfiguredVertices = new Dictionary<DorroroVertex, DorroroVertex>();

        // Going through the setters resets both zoom modes to Original; nothing else happens
        // because both graphs start empty.
        HighlightedGraph = new DorroroGraph(true);
        ConfiguredHighlightedGraph = new DorroroGraph(true);
        allConfiguredVertices = new Dictionary<DorroroVertex, DorroroVertex>();

        // The helper is created once, and every comparison it finishes reports through
        // SetComparisonTopologyCallback, both for UpdateComparison and for automatic name
        // assignment.
        var externAdvancedComparison = topologyAdvancedComparisonFactory.Create();
        externAdvancedComparison.Callback = SetComparisonTopologyCallback;
        AdvancedComparisonHelper = externAdvancedComparison;

        // Only this event stays subscribed for the lifetime of the view model; all other handlers
        // are attached and detached by SubscribeConfigurationEvents according to the flag this
        // event carries.
        EventAggregator.GetEvent<SubscribeConfigurationEvent>().Subscribe(SubscribeConfigurationEvents);
    }

    /// <summary>
    /// The unsubscribe branch mirrors the subscribe branch handler for handler, so a handler added
    /// to one list must also be added to the other, or it would keep receiving events after
    /// detaching.
    /// </summary>
    private void SubscribeConfigurationEvents(bool subscribe)
    {
        if (subscribe)
        {
            EventAggregator.GetEvent<ConfigurationOnlineTopologyEvent>().Subscribe(LoadOnlineTopology);
            EventAggregator.GetEvent<ShowConfigurationTopologyEvent>().Subscribe(LoadConfigurationTopology);
            EventAggregator.GetEvent<HighlightDeviceInTopologyEvent>().Subscribe(HighlightVertex);
            EventAggregator.GetEvent<ShowSearchResultsEvent>().Subscribe(HighlightSearchResults);
            EventAggregator.GetEvent<SetConfigurationEvent>().Subscribe(SetConfiguration);
            EventAggregator.GetEvent<ResetConfigurationEvent>().Subscribe(ResetConfiguration);
            EventAggregator.GetEvent<ShowOnlineConfiguredTopologyEvent>().Subscribe(ShowOnlineTopology);
            EventAggregator.GetEvent<ResetDeviceConfigurationEvent>().Subscribe(ResetDeviceConfiguration);
            EventAggregator.GetEvent<SetDeviceConfigurationEvent>().Subscribe(SetDeviceConfiguration);
            EventAggregator.GetEvent<RelayoutTopologyEvent>().Subscribe(Relayout);
            EventAggregator.GetEvent<SetRootDeviceEvent>().Subscribe(SetRootVertex);
            EventAggregator.GetEvent<OrderedResetAllEvent>().Subscribe(OrderedResetAll);
            EventAggregator.GetEvent<HighlightArDomainEvent>().Subscribe(HighlightArDomain);
            EventAggregator.GetEvent<HideArDomainEvent>().Subscribe(HideArDomain);
            EventAggregator.GetEvent<AssignDeviceNamesEvent>().Subscribe(AssignNamesAutomaticaly);

            // After re-subscribing, previously highlighted vertices are highlighted again without
            // translation, so the view does not pan; a vertex without device data is cleared
            // instead.
            if (HighlightedVertex is { DeviceData: not null })
            {
                HighlightVertex(HighlightedVertex.DeviceData.Device, false);
            }
            else
            {
                HighlightedVertex = null;
            }

            if (ConfiguredHighlightedVertex is { DeviceData: not null })
            {
                HighlightVertex(ConfiguredHighlightedVertex.DeviceData.Device, false);
            }
            else
            {
                ConfiguredHighlightedVertex = null;
            }
            // Busy only while a scan runs and its topology is not ready yet; otherwise the
            // topology is marked available.
            IsTopologyBusy(scannerManager.IsScanning && !scannerManager.IsTopologyReady);

        }
        else
        {
            EventAggregator.GetEvent<ConfigurationOnlineTopologyEvent>().Unsubscribe(LoadOnlineTopology);
            EventAggregator.GetEvent<ShowConfigurationTopologyEvent>().Unsubscribe(LoadConfigurationTopology);
            EventAggregator.GetEvent<HighlightDeviceInTopologyEvent>().Unsubscribe(HighlightVertex);
            EventAggregator.GetEvent<ShowSearchResultsEvent>().Unsubscribe(HighlightSearchResults);
            EventAggregator.GetEvent<SetConfigurationEvent>().Unsubscribe(SetConfiguration);
            EventAggregator.GetEvent<ResetConfigurationEvent>().Unsubscribe(ResetConfiguration);
            EventAggregator.GetEvent<ShowOnlineConfiguredTopologyEvent>().Unsubscribe(ShowOnlineTopology);
            EventAggregator.GetEvent<ResetDeviceConfigurationEvent>().Unsubscribe(ResetDeviceConfiguration);
            EventAggregator.GetEvent<SetDeviceConfigurationEvent>().Unsubscribe(SetDeviceConfiguration);
            EventAggregator.GetEvent<RelayoutTopologyEvent>().Unsubscribe(Relayout);
            EventAggregator.GetEvent<SetRootDeviceEvent>().Unsubscribe(SetRootVertex);
            EventAggregator.GetEvent<OrderedResetAllEvent>().Unsubscribe(OrderedResetAll);
            EventAggregator.GetEvent<HighlightArDomainEvent>().Unsubscribe(HighlightArDomain);
            EventAggregator.GetEvent<HideArDomainEvent>().Unsubscribe(HideArDomain);
            EventAggregator.GetEvent<AssignDeviceNamesEvent>().Unsubscribe(AssignNamesAutomaticaly);
        }
    }

    /// <summary>
    /// The guard is lowered first so the IsTopologyAvailable setter accepts the new value, then set
    /// to isBusy. Example: IsTopologyBusy(true) sets available false and waiting true, then blocks
    /// outside assignments; IsTopologyBusy(false) sets available true and waiting false and leaves
    /// the guard open.
    /// </summary>
    public void IsTopologyBusy(bool isBusy)
    {
        isTopologyBusy = false;
        IsTopologyAvailable = !isBusy;
        isTopologyBusy = isBusy;
    }

    /// <summary>
    /// Load online topology structure
    /// </summary>
    /// <param name="topology">Topology data to load</param>
    private void LoadOnlineTopology(Topology topology)
    {
        // Zoom starts at 0.1 for each load; ZoomMode is set back to Original after the matches and
        // details are recomputed.
        Zoom = 0.1;
        if (topology != null)
        {
            IsTopologyBusy(true);
            // Assigning the backing field instead of the property makes the getter already return
            // the new view model inside ResetConfigurationState and UpdateDeviceTypes, while the
            // change notification waits until OnlineTopology is assigned below.
            onlineTopology = new TopologyViewModel(topology, true, optionsManager: OptionsManager);
            // ConfiguredVertices is cleared and vertex states reset before the new topology is
            // published.
            ResetConfigurationState();
            if (ConfigurationTopology != null)
            {
                // Configured devices take the type names the new online topology knows for their
                // labels.
                UpdateDeviceTypes(ConfigurationTopology.Topology, onlineTopology.DeviceTypes);
            }

            OnlineTopology = onlineTopology;
            // Removing before adding keeps a single handler when the same topology object is
            // loaded again; the weak manager does not keep this view model alive through the
            // collection.
            WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler(topology.DeviceCollection, nameof(INotifyCollectionChanged.CollectionChanged), DeviceCollection_CollectionChanged);
            WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(topology.DeviceCollection, nameof(INotifyCollectionChanged.CollectionChanged), DeviceCollection_CollectionChanged);
            UpdateComparison();
        }
        
        // These three also run for a null topology, so search, match flags and the detail level
        // follow whatever is currently loaded.
        SetFindCollection();
        FindMatches();
        ResolveDetails();
        ZoomMode = ZoomControlModes.Original;
    }

    /// <summary>
    /// Gives the planned devices the type names that the scanned devices of their type carry.
    /// </summary>
    private void UpdateDeviceTypes(Topology topology, ObservableDictionary<string, string> deviceTypes)
    {
        // Each device's label, as the online view model computes it, is looked up in deviceTypes;
        // a missing or empty type leaves the device unchanged. Example: if deviceTypes maps a
        // label to "X", every device with that label gets DeviceType "X". The label comes from the
        // onlineTopology field, so it must be set before this runs.
        foreach (var device in topology.DeviceCollection)
        {
            if (deviceTypes.TryGetValue(onlineTopology.GetDeviceLabel(device), out var deviceType) && !string.IsNullOrEmpty(deviceType))
            {
                device.DeviceType = deviceType;
            }
        }
    }

    private void DeviceCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Invoke blocks the caller until FindMatches has run on the dispatcher thread at Render
        // priority.
        dispatcher.Invoke(DispatcherPriority.Render, new Action(FindMatches));
    }

    private void LoadConfigurationTopology(Topology topology)
    {
        Zoom = 0.1;

        if (topology != null)
        {
            var createTopology = true;
            IsTopologyBusy(true);
            // Existing pairings ask for confirmation first; answering No keeps the current
            // configuration topology and its pairings, and only the search, match and detail
            // refresh below run.
            if (ConfiguredVertices.Count > 0)
            {
                var caption = Resources.Msg_ConfigurationModule_ViewModels_ConfigurationTopologyControl_ResetAssignmentTitle;
                var message = Resources.Msg_ConfigurationModule_ViewModels_ConfigurationTopologyControl_ResetAssignmentMsg;
                if (MessageBoxService.ShowQuestion(caption, message) == MessageBoxResult.No)
                {
                    createTopology = false;
                }
            }

            if (createTopology)
            {
                if (ConfigurationTopology != null)
                {
                    // The previous graph is cleared before it is replaced.
                    ConfigurationTopology.ClearGraph();
                }
                // Backing field first, as in LoadOnlineTopology: ResetConfigurationState and
                // UpdateDeviceTypes see the new view model before bindings are notified.
                configurationTopology = new TopologyViewModel(topology, false, true, false, optionsManager: OptionsManager);
                ResetConfigurationState();
                
                // Automatic name assignment becomes possible as soon as a configuration is loaded.
                EventAggregator.GetEvent<AssignDeviceNamesPossibleEvent>().Publish(true);

                //1st execute if configuration comes after online topology and new devices are created for configuration
                if (OnlineTopology != null)
                {
                    UpdateDeviceTypes(topology, OnlineTopology.DeviceTypes);
                }

                ConfigurationTopology = configurationTopology;
                UpdateComparison();
            }
        }
        else
        {
            // A null topology leaves an empty view model in place and turns off setting, resetting
            // and automatic naming.
            ConfigurationTopology = new TopologyViewModel();
            EventAggregator.GetEvent<SetConfigurationPossibleEvent>().Publish(false);
            EventAggregator.GetEvent<ResetConfigurationPossibleEvent>().Publish(false);
            EventAggregator.GetEvent<AssignDeviceNamesPossibleEvent>().Publish(false);
        }
        SetFindCollection();
        FindMatches();
        ResolveDetails();
        ZoomMode = ZoomControlModes.Original;
    }

    //optimize visualization if too many devices assigned
    private void ResolveDetails()
    {
        // Each topology is checked on its own, and more than 100 created devices in either one
        // reduces details. Example: 80 online and 90 configured keep full details; 101 online
        // reduce them.
        ReduceDetails = false;
        if (OnlineTopology != null && OnlineTopology.CreatedDevices.Count > 100)
        {
            ReduceDetails = true;
        }

        if (ConfigurationTopology != null && ConfigurationTopology.CreatedDevices.Count > 100)
        {
            ReduceDetails = true;
        }
    }

    /// <summary>
    /// Save all devices together to search on its properties
    /// </summary>
    private void SetFindCollection()
    {
        try
        {
            if (OnlineTopology is not null || ConfigurationTopology is not null)
            {
                // Keys of CreatedDevices are the devices themselves; online devices are added
                // first, then configured ones.
                SerializableCollection<IDevice> devices = [];
                if (OnlineTopology is not null)
                {
                    foreach (var vertex in OnlineTopology.CreatedDevices)
                    {
                        devices.Add(vertex.Key);
                    }
                }

                if (ConfigurationTopology is not null)
                {
                    foreach (var vertex in ConfigurationTopology.CreatedDevices)
                    {
                        devices.Add(vertex.Key);
                    }
                }
                // The ShowSearchResultsEvent published below also reaches HighlightSearchResults
                // in this class while the handlers are subscribed.
                EventAggregator.GetEvent<UpdateDevicesEvent>().Publish(devices);
                EventAggregator.GetEvent<SearchEvent>().Publish(new SearchEventArgs("NetworkAnalysis", devices.ToList(),
                    DataGridIds.DeviceList));
                EventAggregator.GetEvent<ShowSearchResultsEvent>().Publish(new ShowSearchResultsEventArgs());
            }
        }
        catch (Exception exception)
        {
            // Any failure while collecting or publishing ends in an error box instead of
            // propagating.
            MessageBoxService.ShowError("Error", exception.Message);
        }
    }

    private void ShowOnlineTopology(object parameter)
    {
        // This flag decides which root vertex SetRootVertex sets and whether highlighting may pan
        // the configuration view.
        IsOnlineTopologyVisible = !IsOnlineTopologyVisible;
    }

    /// <summary>
    /// Start Drag to assign device
    /// </summary>
    public void StartDragging()
    {
        // Only a vertex selected in the configured topology can be dragged; it becomes the popup
        // content.
        if (ConfiguredSelectedVertex != null)
        {
            PopupVertex = ConfiguredSelectedVertex.Vertex as DorroroVertex;
            IsDragging = true;
        }
    }

    /// <summary>
    /// Dragging from source device target device is shown and follow the mouse
    /// </summary>
    public void DraggedMouseMove()
    {
        if (PopupElement != null && IsDragging)
        {
            if (!IsPopupVertexOpened)
            {
                IsPopupVertexOpened = true;
            }

            // The popup is placed 10 units right of and below the pointer position relative to
            // PopupElement, keeping that element's current size.
            PopupPlacementRect = new Rect(Mouse.GetPosition(PopupElement) + new System.Windows.Vector(10, 10),
                new Size(PopupElement.ActualWidth, PopupElement.ActualHeight));
        }
    }

    /// <summary>
    /// Drop act - if online device selected, configured device assigned online device
    /// </summary>
    public void StopDragging()
    {
        // The drop pairs only when an online vertex is selected at release; either way the popup
        // closes and any cursor override is removed.
        if (IsDragging)
        {
            //Stop dragging and hide popup
            IsDragging = false;

            if (OnlineSelectedVertex != null)
            {
                //object found
                var selectedOnlineVertex = OnlineSelectedVertex.Vertex as DorroroVertex;
                // PopupVertex is the configured source and the selected online vertex the target.
                SetConfiguredDeviceToRealDevice(PopupVertex, selectedOnlineVertex);
            }

            IsPopupVertexOpened = false;
            Mouse.OverrideCursor = null;
        }
    }

    private void ValidateOnlineVertex(VertexControl oldVertex, VertexControl newVertex)
    {
        // The previous target loses its valid flag unconditionally.
        if (oldVertex is not null)
        {
            if (oldVertex.Vertex is DorroroVertex oldDorroroVertex)
            {
                oldDorroroVertex.IsValidTarget = false;
            }
        }

        if (newVertex is not null)
        {
            // A new target is judged only while a dragged vertex with device data exists;
            // otherwise its flag is left as it was. It is valid when both devices report the same
            // DeviceID.
            if (OnlineSelectedVertex.Vertex is DorroroVertex newDorroroVertex && PopupVertex is not null && PopupVertex.DeviceData is not null)
            {
                // Type needs to be equal.
                newDorroroVertex.IsValidTarget = PopupVertex?.DeviceData?.Device.DeviceID == newDorroroVertex?.DeviceData?.Device.DeviceID;
            }
        }
    }

    /// <summary>
    /// Set configured device to real device
    /// </summary>
    /// <param name="vertexSource">Configured vertex</param>
    /// <param name="vertexTarget">Target vertex</param>
    private void SetConfiguredDeviceToRealDevice(DorroroVertex vertexSource, DorroroVertex vertexTarget)
    {
        // Validation runs before anything changes, so a rejected pair leaves every dictionary and
        // state untouched.
        var isValid = AllowDeviceConfiguration(vertexSource, vertexTarget);
        var deviceSource = vertexSource.DeviceData;
        var deviceTarget = vertexTarget.DeviceData;
        if (isValid)
        {
            // Clears any earlier pairing of either vertex in every map, so the two Add calls below
            // do not meet an existing key.
            ResetDeviceConfiguration(vertexSource, vertexTarget);
            deviceSource.ConfiguredDevice = deviceTarget.Device;
            deviceTarget.ConfiguredDevice = deviceSource.Device;
            // ConfiguredVertices holds only online to configured, while allConfiguredVertices and
            // configuredDevices hold both directions, so one pairing is five entries in all.
            ConfiguredVertices[vertexTarget] = vertexSource;
            allConfiguredVertices[vertexTarget] = vertexSource;
            allConfiguredVertices[vertexSource] = vertexTarget;
            deviceSource.ConfigurationState = DeviceConfigState.Exist;
            deviceTarget.ConfigurationState = DeviceConfigState.Exist;
            //zuordnen
            configuredDevices.Add(deviceSource, deviceTarget);
            configuredDevices.Add(deviceTarget, deviceSource);
            // With at least one pairing, setting and resetting the configuration become possible.
            EventAggregator.GetEvent<SetConfigurationPossibleEvent>().Publish(true);
            EventAggregator.GetEvent<ResetConfigurationPossibleEvent>().Publish(true);
        }
    }

    private bool AllowDeviceConfiguration(DorroroVertex vertexSource, DorroroVertex vertexTarget)
    {
        // Labels must match exactly; a mismatch warns and refuses. The online target must also
        // accept DCP changes, otherwise the warning names it by ReadableRoutingGatewayName.
        if (!vertexSource.Label.Equals(vertexTarget.Label))
        {
            var caption = Resources.Msg_ConfigurationModule_ViewModels_ConfigurationTopologyControl_TypeNotMatchTitle;
            var message = Resources.Msg_ConfigurationModule_ViewModels_ConfigurationTopologyControl_TypeNotMatchMsg;
            MessageBoxService.ShowWarning(caption, message);
            return false;
        }

        if (!vertexTarget.DeviceData.Device.IsDcpEditable)
        {
            var caption = Resources.Msg_ConfigurationModule_ViewModels_ConfigurationTopologyControl_IsNotEditableTitle;
            var message = string.Format(Resources.Msg_ConfigurationModule_ViewModels_ConfigurationTopologyControl_IsNotEditableMsg, vertexTarget.DeviceData.Device.ReadableRoutingGatewayName);
            MessageBoxService.ShowWarning(caption, message);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reset configured device to new state
    /// </summary>
    /// <param name="vertexSource">configured vertex from source</param>
    /// <param name="vertexTarget">device vertex from target</param>
    public void ResetDeviceConfiguration(DorroroVertex vertexSource, DorroroVertex vertexTarget)
    {
        // Either vertex may be null; the missing side is looked up in allConfiguredVertices. If it
        // is not paired, it stays null and only the given side is reset.
        if (vertexSource == null)
        {
            allConfiguredVertices.TryGetValue(vertexTarget, out vertexSource);
        }

        if (vertexTarget == null)
        {
            allConfiguredVertices.TryGetValue(vertexSource, out vertexTarget);
        }


        // The configured side goes back to Assigned, and its old online partner to NotExist,
        // inside ResetDeviceState.
        ResetDeviceState(vertexSource);
        // If the online target is paired, its configured partner returns to Assigned with no
        // configured device, and the pairing is dropped from configuredDevices and
        // allConfiguredVertices; the target's ConfiguredVertices entry is not removed here.
        if (vertexTarget != null && configuredDevices.TryGetValue(vertexTarget.DeviceData, out var targetCounterpart))
        {
            //From old connected vertex
            targetCounterpart.ConfigurationState = DeviceConfigState.Assigned;
            if (targetCounterpart.ConfiguredDevice != null &&
                configuredDevices.TryGetValue(vertexTarget.DeviceData, out var newSource))
            {
                configuredDevices.Remove(newSource);
                newSource.ConfigurationState = DeviceConfigState.Assigned;
                newSource.ConfiguredDevice = null;
            }

            targetCounterpart.ConfiguredDevice = null;
            configuredDevices.Remove(vertexTarget.DeviceData);
            allConfiguredVertices.Remove(vertexTarget);
        }

        if (vertexTarget != null && configuredDevices.TryGetValue(vertexTarget.DeviceData, out _))
        {
            vertexTarget.DeviceData.ConfigurationState = DeviceConfigState.NotExist;
            vertexTarget.DeviceData.ConfiguredDevice = null;
            configuredDevices.Remove(vertexTarget.DeviceData);
            allConfiguredVertices.Remove(vertexTarget);
        }
        // Once no pairing is left, setting and resetting are turned off.
        if (!configuredDevices.Any())
        {
            EventAggregator.GetEvent<SetConfigurationPossibleEvent>().Publish(false);
            EventAggregator.GetEvent<ResetConfigurationPossibleEvent>().Publish(false);
        }
    }

    /// <summary>
    /// Reset configured device state to new state
    /// </summary>
    /// <param name="vertexSource">configured vertex to be cleared</param>
    private void ResetDeviceState(DorroroVertex vertexSource)
    {
        //from
        if (vertexSource != null)
        {
            //from
            if (configuredDevices.TryGetValue(vertexSource.DeviceData, out var newTarget))
            {
                // The second lookup uses the same key, so newSource is the same partner object;
                // removing it drops the reverse entry keyed by the partner.
                newTarget.ConfigurationState = DeviceConfigState.NotExist;
                if (newTarget.ConfiguredDevice != null && configuredDevices.TryGetValue(vertexSource.DeviceData, out var newSource))
                {
                    configuredDevices.Remove(newSource);
                    newSource.ConfigurationState = DeviceConfigState.NotExist;
                    newSource.ConfiguredDevice = null;
                }

                newTarget.ConfiguredDevice = null;
                configuredDevices.Remove(vertexSource.DeviceData);
                allConfiguredVertices.Remove(vertexSource);
                // ConfiguredVertices is keyed by the online vertex, so the entry whose value is
                // this configured vertex is found by a linear scan.
                DorroroVertex vertexToRemove = null;
                foreach (var kvp in ConfiguredVertices)
                {
                    if (kvp.Value == vertexSource)
                    {
                        vertexToRemove = kvp.Key;
                        break;
                    }
                }

                if (vertexToRemove != null)
                {
                    ConfiguredVertices.Remove(vertexToRemove);
                }
            }

            // Even an unpaired configured vertex ends in Assigned with no configured device.
            vertexSource.DeviceData.ConfigurationState = DeviceConfigState.Assigned;
            vertexSource.DeviceData.ConfiguredDevice = null;
        }

        if (!configuredDevices.Any())
        {
            EventAggregator.GetEvent<SetConfigurationPossibleEvent>().Publish(false);
            EventAggregator.GetEvent<ResetConfigurationPossibleEvent>().Publish(false);
        }
    }

    /// <summary>
    /// Only the topology currently shown gets a new root; the other keeps its root vertex.
    /// </summary>
    private void SetRootVertex(IDevice device)
    {
        if (device != null)
        {
            if (IsOnlineTopologyVisible)
            {
                if (OnlineTopology != null)
                {
                    // Poor man's passing of property data.
                    OnlineRootVertex = null;
                    OnlineRootVertex = HighlightVertex(device, OnlineTopology.CreatedDevices);
                }
            }
            else
            {
                if (ConfigurationTopology != null)
                {
                    ConfiguredRootVertex = null;
                    ConfiguredRootVertex = HighlightVertex(device, ConfigurationTopology.CreatedDevices);
                }
            }
        }
    }

    private void HighlightVertex(IDevice device)
    {
        // Event handler entry point: highlighting from outside may pan the view.
        HighlightVertex(device, true);
    }

    private void HighlightVertex(IDevice device, bool translate)
    {
        if (device != null)
        {
            if (ConfigurationTopology != null)
            {
                // Translation is allowed only while the configuration view is showing, and only
                // during the assignment below; it is switched off afterwards so later changes do
                // not pan the view.
                IsTranslateToObjectEnabled = !IsOnlineTopologyVisible && translate;
                // Setting null first forces a change notification even when the same vertex is
                // highlighted again.
                ConfiguredHighlightedVertex = null;
                ConfiguredHighlightedVertex = HighlightVertex(device, ConfigurationTopology.CreatedDevices);

                // Looks up matches for the newly highlighted configured vertex, which also
                // highlights the first online match.
                SelectConfiguredHighlightedVertex();
                IsTranslateToObjectEnabled = false;
            }
        }
        else
        {
            // Restrict reset to the editable topology only.
            UnselectAll();
        }
    }

    public void HighlightSearchResults(ShowSearchResultsEventArgs args)
    {
        if (ConfigurationTopology != null)
        {
            // Both topologies are searched in turn. The result from the online topology goes
            // through the configuration-side HighlightVertex only when the configuration gave none.
            var device = HighlightSearchResults(args.SearchResults, ConfigurationTopology.CreatedDevices);
            // A null result here reaches UnselectAll, which clears ConfiguredHighlightedVertex and
            // so lets the online result through below.
            HighlightVertex(device, true);
        }
        if (OnlineTopology != null)
        {
            // The online result still goes to the configuration-side HighlightVertex, which looks
            // the device up among configured vertices only.
            var device = HighlightSearchResults(args.SearchResults, OnlineTopology.CreatedDevices);
            if (ConfiguredHighlightedVertex == null)
            {
                HighlightVertex(device, true);
            }
        }
    }

    public void SelectOnlineHighlightedVertex()
    {
        // Recomputes the match list using the online highlighted vertex as the selected vertex.
        FindMatches(HighlightedVertex);
    }

    public void SelectConfiguredHighlightedVertex()
    {
        FindMatches(ConfiguredHighlightedVertex);
    }

    /// <summary>
    /// SetConfiguration
    /// </summary>
    /// <param name="parameter"></param>
    private void SetConfiguration(object parameter)
    {
        var caption = Resources.Msg_ConfigurationModule_ViewModel_ConfigrationTopologyControl_AssignDeviceNames_Title;
        var message = Resources.Msg_ConfigurationModule_ViewModel_ConfigrationTopologyControl_AssignDeviceNames_Msg;
        // Names are sent only after the user confirms.
        if (MessageBoxService.ShowQuestion(caption, message) == MessageBoxResult.Yes)
        {
            SetConfigurationOfAllDevices();
        }
    }

    /// <summary>
    /// Assign devicenames from configured devices
    /// </summary>
    private void SetConfigurationOfAllDevices()
    {
        //Send device name to real device
        if (OnlineTopology == null) return;

        // For each online vertex with a configured partner, the live device is looked up again by
        // its chassis ID; vertices without a partner or a live device are skipped.
        foreach (var keyValuePair in OnlineTopology.CreatedDevices)
        {
            var dd = keyValuePair.Value.DeviceData;
            if (dd.ConfiguredDevice == null) continue;

            var device = OnlineTopology.Topology.GetDeviceByMac(dd.Device.ChassisId);
            if (device is null) continue;

            // Devices with several interfaces get one request per interface whose Identifier has a
            // counterpart in the configured device, and unmatched interfaces are skipped. A
            // single-interface device gets one request built from the configured device itself.
            if (device.Interfaces.Count > 1)
            {
                foreach (var pnInterface in device.Interfaces)
                {
                    var pnConfig = dd.ConfiguredDevice.Interfaces.FirstOrDefault(p => p.Identifier == pnInterface.Identifier);
                    if (pnConfig == null) continue;
                    var parameters = CreateRequestParameters(device, pnInterface, pnConfig);
                    dcpSetManager.SetNetworkParameters(parameters);
                }
                continue;
            }

            var firstPnInterface = device.Interfaces.FirstOrDefault();
            var firstRequestParameters = CreateRequestParameters(device, firstPnInterface, dd.ConfiguredDevice);
            dcpSetManager.SetNetworkParameters(firstRequestParameters);
        }
    }

    private void SetDeviceName(IDevice device, IDevice configuredDevice)
    {
        // Same per-device logic as the loop in SetConfigurationOfAllDevices, for one online device
        // and its configured partner.
        if (device.Interfaces.Count > 1)
        {
            foreach (var pnInterface in device.Interfaces)
            {
                var pnConfig = configuredDevice.Interfaces.FirstOrDefault(p => p.Identifier == pnInterface.Identifier);
                if (pnConfig == null) continue;
                var parameters = CreateRequestParameters(device, pnInterface, pnConfig);
                dcpSetManager.SetNetworkParameters(parameters);
            }
        }
        else
        {
            var pnInterface = device.Interfaces.FirstOrDefault();
            var parameters = CreateRequestParameters(device, pnInterface, configuredDevice);
            dcpSetManager.SetNetworkParameters(parameters);
        }
    }

    private DcpSetRequestParameters CreateRequestParameters(IPnInterfaceBase oldPnConfig, IPnInterfaceBase oldConfigInterface, IPnInterfaceBase newPnConfig)
    {
        // The current interface's IP address, network mask and gateway are written into the
        // configured object, so the request keeps the live addressing and takes everything else
        // from the configured object, which itself is changed by this. The change is requested as
        // permanent.
        newPnConfig.IpAddress = oldConfigInterface.IpAddress;
        newPnConfig.NetworkMask = oldConfigInterface.NetworkMask;
        newPnConfig.GatewayIp = oldConfigInterface.GatewayIp;
        return new DcpSetRequestParameters(
            new DeviceConfiguration(oldPnConfig, newPnConfig, string.Empty, Velteza.Network.Communication.PacketCommunication.Builders.BuilderDhcpIdentType.NameOfStationByMacUid)
            {
                SelectedInterface = oldConfigInterface,
                IsChangePermanent = true,
                CurrentTopology = new Topology()
            });
    }

    /// <summary>
    /// Reset Configuration
    /// </summary>
    /// <param name="parameter"></param>
    private void ResetConfiguration(object parameter)
    {
        var caption = Resources.Msg_ConfigurationModule_ViewModels_ConfigurationTopologyControl_RemoveAllMatchingsTitle;
        var message = Resources.Msg_ConfigurationModule_ViewModels_ConfigurationTopologyControl_RemoveAllMatchingsMsg;
        // All pairings are removed only after confirmation.
        if (MessageBoxService.ShowQuestion(caption, message) == MessageBoxResult.Yes)
        {
            ResetConfigurationState();
        }
    }

    private void ResetConfigurationState()
    {
        // ConfiguredVertices is cleared here; the vertex states below are reset only when both
        // topologies are loaded.
        ConfiguredVertices.Clear();

        ResetRealTopologyState();
        ResetConfigurationTopologyState();
        EventAggregator.GetEvent<SetConfigurationPossibleEvent>().Publish(false);
        EventAggregator.GetEvent<ResetConfigurationPossibleEvent>().Publish(false);
    }

    private void ResetRealTopologyState()
    {
        //Clear all topologies directly
        if (OnlineTopology != null && ConfigurationTopology != null && OnlineTopology.Graph != null)
        {
            foreach (var vertex in OnlineTopology.Graph.Vertices)
            {
                // Each online vertex returns to NotExist with no configured device.
                vertex.DeviceData.ConfigurationState = DeviceConfigState.NotExist;
                vertex.DeviceData.ConfiguredDevice = null;
            }
        }
    }

    private void ResetConfigurationTopologyState()
    {
        //Clear all topologies directly
        if (ConfigurationTopology != null && OnlineTopology != null && ConfigurationTopology.Graph != null)
        {
            foreach (var vertex in ConfigurationTopology.Graph.Vertices)
            {
                // Each configured vertex returns to Assigned before the label cross-checks below.
                vertex.DeviceData.ConfigurationState = DeviceConfigState.Assigned;
                vertex.DeviceData.ConfiguredDevice = null;
            }

            //case configuration topology loaded before online topology
            //all not assigned gets free
            foreach (var possibleKey in OnlineTopology.PossibleMatches)
            {
                // Online vertices whose label has no entry in the configuration's PossibleMatches
                // become NotAssigned. Example: online labels A and B with configuration label A
                // only leaves every B vertex NotAssigned.
                if (!ConfigurationTopology.PossibleMatches.TryGetValue(possibleKey.Key, out possibleMatchesList))
                {
                    foreach (var onlineVertice in possibleKey.Value)
                    {
                        onlineVertice.DeviceData.ConfigurationState = DeviceConfigState.NotAssigned;
                        onlineVertice.DeviceData.ConfiguredDevice = null;
                    }
                }
            }

            //case online topology loaded befor configuration topology
            //all not assigned gets free
            foreach (var possibleKey in ConfigurationTopology.PossibleMatches)
            {
                // Configured vertices whose label has no online entry become Missing.
                if (!OnlineTopology.PossibleMatches.TryGetValue(possibleKey.Key, out possibleMatchesList))
                {
                    foreach (var onlineVertice in possibleKey.Value)
                    {
                        onlineVertice.DeviceData.ConfigurationState = DeviceConfigState.Missing;
                        onlineVertice.DeviceData.ConfiguredDevice = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Find all existing possible matches
    /// </summary>
    public void FindMatches()
    {
        // Refreshes only the MatchesAvailable flag on every configured vertex; the returned lists
        // are discarded.
        if (ConfigurationTopology == null) return;

        foreach (var configuredVertex in ConfigurationTopology.CreatedDevices)
        {
            FindPossibleMatches(configuredVertex.Value);
        }
    }

    /// <summary>
    /// matching configured vertexes with vertexes
    /// </summary>
    /// <param name="selectedVertex">current selected device</param>

    /// <returns>list of possibles matches</returns>
    private ObservableCollection<DorroroVertex> FindPossibleMatches(DorroroVertex selectedVertex)
    {
        var result = new ObservableCollection<DorroroVertex>();
        var orderedResult = new ObservableCollection<DorroroVertex>();
        //Search on every entry, in online topology, if there is a possible match
        if (OnlineTopology != null && selectedVertex != null && selectedVertex.DeviceData.Device.DeviceID != 2147483646)
        {
            // Cleared first so a vertex that lost its matches no longer shows any.
            selectedVertex.DeviceData.MatchesAvailable = false;
            var selectedDeviceId = selectedVertex.Label;
            // Candidates are the online vertices stored under the selected vertex's label in
            // PossibleMatches.
            var onlineVertices = OnlineTopology.PossibleMatches
                .Where(p => p.Key.Equals(selectedDeviceId))
                .Select(p => p.Value).FirstOrDefault();

            if (onlineVertices != null)
            {
                // Iterating an array copy keeps the loop independent of later changes to the
                // candidate list; candidates whose real position was not detected are left out
                // before ordering.
                foreach (var onlineVertex in onlineVertices.ToArray())
                {
                    if (!onlineVertex.DeviceData.Device.RunState.HasFlag(DeviceTopologyState.RealPositionNotDetected))
                    {
                        result.Add(onlineVertex);
                    }
                }
                
                // Ordering is left to the comparison helper; the first entry becomes the default
                // match in FindMatches.
                orderedResult = AdvancedComparisonHelper.OrderPossibleMatches(selectedVertex, result);
            }

            if (orderedResult.Any())
            {
                selectedVertex.DeviceData.MatchesAvailable = true;
            }
        }

        return orderedResult;
    }

    private void FindMatches(DorroroVertex selectedVertex)
    {
        // Each lookup starts from index 0 with reset parameters. Example: three matches highlight
        // the first and enable browsing; one match highlights it without browsing; none shows an
        // empty highlighted graph.
        MatchesAvailable = false;
        MatchesParameters.Reset();
        MatchesIndex = 0;
        PossibleMatches = FindPossibleMatches(selectedVertex);
        if (PossibleMatches.Count == 0)
        {
            HighlightedGraph = new DorroroGraph(true);
        }

        if (PossibleMatches.Count > 0)
        {
            MatchSelect(PossibleMatches[0]);
        }

        if (PossibleMatches.Count > 1)
        {
            MatchesAvailable = true;
        }

        // This can only be true for a non-null vertex, because FindPossibleMatches returns an
        // empty list for null.
        if (PossibleMatches.Any())
        {
            selectedVertex.DeviceData.MatchesAvailable = true;
        }
    }

    private void FindConfigurationMatches()
    {
        if (HighlightedGraph is null) return;
        
        // A copy of the vertices is iterated; this path only ever sets the flag to true, never
        // clears it.
        foreach (var value in HighlightedGraph.Vertices.ToList())
        {
            FindConfigurationMatches(value);
        }
    }

    private void UpdatePositions()
    {
        // Both topologies recompute positions whenever a highlighted graph with vertices is set.
        if (OnlineTopology != null)
        {
            OnlineTopology.UpdatePositions();
        }
        if (ConfigurationTopology != null)
        {
            ConfigurationTopology.UpdatePositions();
        }
    }

    private void FindConfigurationMatches(DorroroVertex selectedVertex)
    {
        if (ConfigurationTopology != null)
        {
            var selectedDeviceId = selectedVertex.Label;
            // The flag is set when the configuration has any vertex under the same label.
            if (ConfigurationTopology.PossibleMatches.TryGetValue(selectedDeviceId, out possibleMatchesList))
            {
                selectedVertex.DeviceData.MatchesAvailable = true;
            }
        }
    }

    private void HighlightArDomain(HighlightArDomainEventArgs args)
    {
        // AR domains are highlighted and hidden in the configuration topology only.
        if (ConfigurationTopology != null)
        {
            HighlightArDomain(args, ConfigurationTopology.CreatedDevices);
        }
    }

    private void HideArDomain()
    {
        if (ConfigurationTopology != null)
        {
            HideArDomain(ConfigurationTopology.CreatedDevices, ContextMenuType.Configuration);
        }
    }

    #endregion


    #region Comparison

    private void UpdateComparison()
    {
        // Runs only with both topologies loaded; the result comes back through
        // SetComparisonTopologyCallback, which stores it as ComparisonTopology.
        if (OnlineTopology != null && ConfigurationTopology != null)
        {
            // Since the comparison operation is slow and connection positions are not ready reference the originally loaded connections as this isn't subject to change.
            // They are named originally connections because they are the ideal topology and not all of them are expected to exist in the actual topology
            AdvancedComparisonHelper.CreateTopologyWithChanges(
                OnlineTopology.PossibleMatches, OnlineTopology.OriginalConnections, ConfigurationTopology.PossibleMatches, ConfigurationTopology.OriginalConnections, IsStep7Comparison);
        }
    }

    public void MatchSelect(DorroroVertex vertex)
    {
        //Trigger 
        highlightedVertex = null;
        OnPropertyChanged(nameof(HighlightedVertex));
        HighlightedVertex = vertex;
    }

    private void ResetDeviceConfiguration(IDevice device)
    {
        // OnlineTopology must be loaded even for a device of the configured topology. An online
        // device is reset as target and a configured one as source; the device is looked up in
        // both maps.
        if (device != null && OnlineTopology != null)
        {
            if (OnlineTopology != null && OnlineTopology.CreatedDevices.TryGetValue(device, out var onlineDorroroVertex))
            {
                ResetDeviceConfiguration(null, onlineDorroroVertex);
            }

            if (ConfigurationTopology != null &&
                ConfigurationTopology.CreatedDevices.TryGetValue(device, out var configDorroroVertex))
            {
                ResetDeviceConfiguration(configDorroroVertex, null);
            }
        }
    }

    private void SetDeviceConfiguration(IDevice device)
    {
        // An online device gets the settings of its configured partner, or a warning when it has
        // none. A configured device is followed to its online partner, whose own partner supplies
        // the settings; that path shows no warning.
        if (device != null && OnlineTopology != null)
        {
            if (OnlineTopology.CreatedDevices.TryGetValue(device, out var dorroroVertex))
            {
                if (dorroroVertex.DeviceData.ConfiguredDevice != null)
                {
                    var configuredDevice = dorroroVertex.DeviceData.ConfiguredDevice;
                    SetDeviceName(device, configuredDevice);
                }
                else
                {
                    var caption = Resources.Msg_ConfigurationModule_ViewModels_ConfigurationTopologyControl_MissingConfigTitle;
                    var message = Resources.Msg_ConfigurationModule_ViewModels_ConfigurationTopologyControl_MissingConfigMsg;
                    MessageBoxService.ShowWarning(caption, message);
                }
            }
            else
            {
                //Configuration Topology
                if (ConfigurationTopology.CreatedDevices.TryGetValue(device, out dorroroVertex))
                {
                    var toDevice = dorroroVertex.DeviceData.ConfiguredDevice;
                    if (toDevice != null)
                    {
                        if (OnlineTopology.CreatedDevices.TryGetValue(toDevice, out dorroroVertex))
                        {
                            if (dorroroVertex.DeviceData.ConfiguredDevice != null)
                            {
                                var configuredDevice = dorroroVertex.DeviceData.ConfiguredDevice;
                                SetDeviceName(toDevice, configuredDevice);
                            }
                        }
                    }
                }
            }
        }
    }

    private void OrderedResetAll(List<IPnInterfaceBase> resetDevices)
    {
        // Reset ordering is delegated for the online topology only.
        if (OnlineTopology != null)
        {
            OrderedResetAll(resetDevices, OnlineTopology);
        }
    }

    public void AssignNamesAutomaticaly(object parameter)
    {
        if (ConfigurationTopology != null && OnlineTopology != null)
        {
            // The flag tells the callback to create pairings from this run. Unlike
            // UpdateComparison, this run compares CreatedConnections instead of
            // OriginalConnections.
            isAutomaticDeviceNameAssignment = true;
            AdvancedComparisonHelper.CreateTopologyWithChanges(OnlineTopology.PossibleMatches, OnlineTopology.CreatedConnections,
                ConfigurationTopology.PossibleMatches, ConfigurationTopology.CreatedConnections, IsStep7Comparison);
        }
    }

    private void SetComparisonTopologyCallback(TopologyViewModel comparisonTopology)
    {
        // Each InModel vertex whose model device accepts DCP changes and does not have DeviceID
        // 2147483646 is paired, comparison vertex as source and model vertex as target, through
        // the same validation as a drop, so a label mismatch still warns and skips that pair.
        if (isAutomaticDeviceNameAssignment)
        {
            var isReset = false;
            foreach (var entry in comparisonTopology.CreatedDevices)
            {
                var dorroroVertex = entry.Value;
                if (dorroroVertex.DeviceData.ComparisonState == ComparisonDeviceEnum.InModel &&
                    dorroroVertex.ModelVertex.DeviceData.Device.IsDcpEditable &&
                    dorroroVertex.ModelVertex.DeviceData.Device.DeviceID != 2147483646)
                {
                    isReset = true;
                    SetConfiguredDeviceToRealDevice(dorroroVertex.ComparisonVertex, dorroroVertex.ModelVertex);
                }
            }

            // Setting becomes possible only when at least one pairing was attempted here; the flag
            // is cleared so later comparisons only update the view.
            EventAggregator.GetEvent<SetConfigurationPossibleEvent>().Publish(isReset);
            isAutomaticDeviceNameAssignment = false;
        }

        // Every callback, automatic or not, replaces ComparisonTopology.
        ComparisonTopology = comparisonTopology;
    }

    private void MatchSelection()
    {
        // An out-of-range index gives a null SelectedItem, and nothing happens.
        if (SelectedItem != null)
        {
            MatchSelect(SelectedItem);
        }
    }

    private void IncreaseMatchesIndex()
    {
        // No bounds check here; the index may run past either end of PossibleMatches.
        MatchesIndex++;
    }

    private void DecreaseMatchesIndex()
    {
        MatchesIndex--;
    }

    #endregion


    public override void UnselectAll()
    {
        // Clears highlighting and selection; both highlight setters pass null on to
        // HighlightDeviceInDeviceList.
        HighlightedVertexControl = null;
        HighlightedVertex = null;
        ConfiguredHighlightedVertex = null;
        SelectedVertices.Clear();
    }
}
