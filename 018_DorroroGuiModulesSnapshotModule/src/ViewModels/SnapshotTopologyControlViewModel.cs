/*
 * Shows one loaded network snapshot as a topology graph and drives the highlighting, root
 * selection, AR-domain display and port selection within it. A Topology arriving through
 * ShowSnapshotTopologyEvent is wrapped in a new TopologyViewModel held in SnapshotTopology. Most
 * other events are handled only while SubscribeSnapshotEvents(true) is in effect, and each handler
 * works on SnapshotTopology.CreatedDevices or CreatedConnections. Handlers that need
 * SnapshotTopology do nothing while it is null. A private busy flag, set through IsTopologyBusy,
 * stops IsTopologyAvailable from changing while a load is under way.
 */
using System.Linq;
using Prism.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Core.CommunicationManager;
using Dorroro.Domain;
using Dorroro.Gui.Common.DeviceContextMenu;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.TopologyControl;
using Dorroro.TopologyControl.CustomGraph;
using Dorroro.TopologyControl.ViewModels;
using Enums = Dorroro.TopologyControl.Enums;
using Velteza.Common.Interfaces;
using Velteza.UI.Common.Services;

namespace Dorroro.Gui.Modules.SnapshotModule.ViewModels
{
    public class SnapshotTopologyControlViewModel : TopologyControlViewModel
    {
        #region Private fields

        private TopologyViewModel snapshotTopology;
        private DorroroVertex highlightedVertex;
        private DorroroVertex snapshotRootVertex;
        private DorroroEdge highlightedEdge;
        private bool isTopologyAvailable;
        private bool isTopologyWaiting;
        /// <summary>
        /// While true, writes to IsTopologyAvailable are ignored, so neither that property nor
        /// IsTopologyWaiting changes.
        /// </summary>
        private bool isTopologyBusy;

        #endregion

        #region Constructors and Initalization

        public SnapshotTopologyControlViewModel(
                IEventAggregator eventAggregator,
                IMessageBoxService messageBoxService,
                IOptionsManagerV2 optionsManager,
                IDialogService dialogService,
                ICommunicationManager communicationManager,
                INetworkCoreManager networkCoreManager,
                IArDomainManager arDomainManager
            )
            : base(eventAggregator, messageBoxService, optionsManager, dialogService, communicationManager, networkCoreManager, arDomainManager)
        {
            Initialize();
        }

        #endregion

        #region Public properties

        public TopologyViewModel SnapshotTopology
        {
            get { return this.snapshotTopology; }
            set
            {
                this.snapshotTopology = value;

                OnPropertyChanged("SnapshotTopology");
            }
        }

        public DorroroVertex SnapshotRootVertex
        {
            get { return this.snapshotRootVertex; }
            set
            {
                this.snapshotRootVertex = value;
                OnPropertyChanged("SnapshotRootVertex");
            }
        }

        public DorroroVertex HighlightedVertex
        {
            get { return this.highlightedVertex; }
            set
            {
                this.highlightedVertex = value;

                // The device list is updated with the new vertex, which may be null, before the
                // change notification is raised.
                this.HighlightDeviceInDeviceList(this.highlightedVertex);

                // Publish event to subscribers.
                OnPropertyChanged("HighlightedVertex");
            }
        }

        public DorroroEdge HighlightedEdge
        {
            get { return this.highlightedEdge; }
            set
            {
                this.highlightedEdge = value;
                OnPropertyChanged("HighlightedEdge");
            }
        }

        public bool IsTopologyAvailable
        {
            get { return this.isTopologyAvailable; }
            set
            {
                //does not reset to available when operation is still ongoing
                if (!this.isTopologyBusy)
                {
                    this.isTopologyAvailable = value;
                    // Whenever a write goes through, waiting is set to the inverse of
                    // availability.
                    this.IsTopologyWaiting = !this.isTopologyAvailable;

                    OnPropertyChanged("IsTopologyAvailable");
                }
            }
        }

        public bool IsTopologyWaiting
        {
            get { return this.isTopologyWaiting; }
            set
            {
                this.isTopologyWaiting = value;
                OnPropertyChanged("IsTopologyWaiting");
            }
        }

        #endregion

        #region Public methods
        private void Initialize()
        {
            ActiveView = Enums.ViewEnum.MonitoringView;
            IsMapControlEnabled = true;

            // These three subscriptions are not undone in SubscribeSnapshotEvents(false).
            // ShowSearchResultsEvent is subscribed here and again when
            // SubscribeSnapshotEvents(true) runs.
            EventAggregator.GetEvent<SubscribeSnapshotEvent>().Subscribe(SubscribeSnapshotEvents);
            EventAggregator.GetEvent<ShowSearchResultsEvent>().Subscribe(HighlightSearchResults);
            EventAggregator.GetEvent<ShowSnapshotTopologyEvent>().Subscribe(LoadSnapshotTopology);
        }

        public void SubscribeSnapshotEvents(bool subscribe)
        {
            if (subscribe)
            {
                EventAggregator.GetEvent<HighlightDeviceInTopologyEvent>().Subscribe(HighlightVertex);
                EventAggregator.GetEvent<ShowSearchResultsEvent>().Subscribe(HighlightSearchResults);
                EventAggregator.GetEvent<PrintTopologyEvent>().Subscribe(PrintElement);
                EventAggregator.GetEvent<RelayoutTopologyEvent>().Subscribe(Relayout);
                EventAggregator.GetEvent<SetRootDeviceEvent>().Subscribe(SetRootVertex);
                EventAggregator.GetEvent<HighlightArDomainEvent>().Subscribe(HighlightArDomain);
                EventAggregator.GetEvent<HideArDomainEvent>().Subscribe(HideArDomain);
                EventAggregator.GetEvent<HighlightPortInTopologyEvent>().Subscribe(HighlightPort);

                // On re-subscribing, the existing highlight is applied again without moving the
                // view to it. A vertex without DeviceData is cleared instead.
                if (HighlightedVertex != null && HighlightedVertex.DeviceData != null)
                {
                    HighlightVertex(HighlightedVertex.DeviceData.Device, false);
                }
                else
                {
                    HighlightedVertex = null;
                }
            }
            else
            {
                EventAggregator.GetEvent<HighlightDeviceInTopologyEvent>().Unsubscribe(HighlightVertex);
                EventAggregator.GetEvent<ShowSearchResultsEvent>().Unsubscribe(HighlightSearchResults);
                EventAggregator.GetEvent<PrintTopologyEvent>().Unsubscribe(PrintElement);
                EventAggregator.GetEvent<RelayoutTopologyEvent>().Unsubscribe(Relayout);
                EventAggregator.GetEvent<SetRootDeviceEvent>().Unsubscribe(SetRootVertex);
                EventAggregator.GetEvent<HighlightArDomainEvent>().Unsubscribe(HighlightArDomain);
                EventAggregator.GetEvent<HideArDomainEvent>().Unsubscribe(HideArDomain);
                EventAggregator.GetEvent<HighlightPortInTopologyEvent>().Unsubscribe(HighlightPort);
            }
        }

        /// <summary>
        /// The busy flag is cleared first so the IsTopologyAvailable setter is not blocked, and it
        /// is stored only afterwards. For example, IsTopologyBusy(true) sets available to false,
        /// waiting to true and busy to true. A later IsTopologyAvailable = true is then ignored
        /// until IsTopologyBusy(false) runs.
        /// </summary>
        public void IsTopologyBusy(bool isBusy)
        {
            this.isTopologyBusy = false;
            this.IsTopologyAvailable = !isBusy;
            this.isTopologyBusy = isBusy;
        }

        public void LoadSnapshotTopology(Topology topology)
        {
            // Zoom is reset and the view is marked busy. The busy state is not released in this
            // method.
            Zoom = 0.1;
            IsTopologyBusy(true);
            if (SnapshotTopology != null)
            {
                // The old graph is cleared before it is replaced. A null topology gives an empty
                // TopologyViewModel rather than leaving SnapshotTopology null.
                SnapshotTopology.ClearGraph();
            }

            if (topology != null)
            {
                SnapshotTopology = new TopologyViewModel(topology,
                    false, false, false, OptionsManager, true, true);
            }
            else
            {
                SnapshotTopology = new TopologyViewModel();
            }

            // With more than 100 devices (101 or more), details are reduced. The flag is only
            // switched on here, so a later smaller topology leaves it as it was.
            if (SnapshotTopology.CreatedDevices.Count > 100)
            {
                ReduceDetails = true;
            }

            ZoomMode = WPFExtensions.Controls.ZoomControlModes.Original;
        }


        private void HighlightVertex(IDevice device)
        {
            HighlightVertex(device, true);
        }

        private void SetRootVertex(IDevice device)
        {
            if (device != null && SnapshotTopology != null)
            {
                // Clearing to null first means observers see a change even when the same vertex is
                // chosen again.
                SnapshotRootVertex = null;
                SnapshotRootVertex = HighlightVertex(device, SnapshotTopology.CreatedDevices);
            }
        }

        private void HighlightVertex(IDevice device, bool translate)
        {
            if (device != null)
            {
                if (SnapshotTopology != null)
                {
                    // Translation to the object is enabled only while the highlight is assigned,
                    // and then switched off again.
                    IsTranslateToObjectEnabled = translate;

                    HighlightedVertex = null;
                    HighlightedVertex = HighlightVertex(device, SnapshotTopology.CreatedDevices);

                    IsTranslateToObjectEnabled = false;
                }
            }
            else
            {
                // A null device clears every selection instead of highlighting anything.
                UnselectAll();
            }
        }

        private void HighlightArDomain(HighlightArDomainEventArgs args)
        {
            if (SnapshotTopology != null)
            {
                HighlightArDomain(args, SnapshotTopology.CreatedDevices);
            }
        }

        private void HideArDomain()
        {
            if (SnapshotTopology != null)
            {
                HideArDomain(SnapshotTopology.CreatedDevices, ContextMenuType.Snapshot);
            }
        }

        private void HighlightSearchResults(ShowSearchResultsEventArgs args)
        {
            if (SnapshotTopology != null)
            {
                // The base overload marks the matches and returns a single result, which is passed
                // on to the one-argument HighlightVertex.
                var foundVertex = HighlightSearchResults(args.SearchResults, SnapshotTopology.CreatedDevices);

                HighlightVertex(foundVertex);
            }
        }

        public void HighlightPort(IPort port)
        {
            if (port != null && SnapshotTopology != null)
            {
                // A connection matches when either its source or its target port is the same port
                // object. Only the first match becomes the highlighted edge.
                var edges = SnapshotTopology.CreatedConnections.Where(p => port == p.SourcePort.Port ||
                                                                           port == p.TargetPort.Port).ToList();

                if (edges.Any())
                {
                    var edge = edges.First();
                    System.Console.WriteLine(@"Select connection");
                    HighlightedEdge = edge;
                }
            }
        }

        public override void UnselectAll()
        {
            // Setting HighlightedVertex to null also clears the highlight in the device list
            // through its setter.
            HighlightedVertexControl = null;
            HighlightedVertex = null;

            HighlightedEdge = null;

            SelectedVertices.Clear();
        }
        #endregion
    }
}
