/*
 * Holds the state of a comparison between two topology snapshots: the two selected snapshots, the
 * one currently shown, their localized headers, the selected devices and the view models that list
 * each snapshot's devices. Setting a snapshot property rebuilds its header and raises change
 * notifications so bound views refresh. ChangeSnapshot decides which of the two snapshots becomes
 * the active one. Subscribe must run before LoadSelectedTopology, Unsubscribe or RemoveSnapshot,
 * because it creates the device list view models those methods use without null checks.
 * LoadSelectedTopology then fills both lists and publishes a refresh event.
 */
using Prism.Events;
using Prism.Ioc;
using Dorroro.Common.Snapshots;
using Dorroro.Domain;
using Dorroro.Domain.Api.Comparison;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.WpfControls.ViewModels;
using Dorroro.Gui.Modules.ComparisonModule.ViewModels;
using Dorroro.TopologyControl;
using Dorroro.TopologyControl.Comparison;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Localization;

namespace Dorroro.Gui.Modules.ComparisonModule.DataManagement
{
    public class ComparisonDataManager : ViewModelBase, IComparisonDataManager
    {
        #region Fields

        private readonly IContainerProvider container;
        /// <summary>
        /// Mirrors either firstTopology or secondTopology, chosen by ChangeSnapshot from the
        /// current ViewDetails.
        /// </summary>
        private OfflineSnapshot activeTopology;
        private OfflineSnapshot firstTopology;
        private OfflineSnapshot secondTopology;
        private ViewDetails viewDetails;
        private ComparisonConfiguration comparisonConfiguration;
        private IDevice firstDevice;
        private IDevice secondDevice;
        private DeviceListViewModel firstDeviceListVm;
        private DeviceListViewModel secondDeviceListVm;
        private ComparisonFileListViewModel modelFileListVm;
        private TranslationData activeTopologyHeader;
        private TranslationData firstTopologyHeader;
        private TranslationData secondTopologyHeader;
        private readonly IEventAggregator eventAggregator;

        #endregion

        #region Constructors

        public ComparisonDataManager(IEventAggregator eventAggregator, IContainerProvider container)
        {
            // Starts on the first snapshot, so the first LoadSelectedTopology shows FirstTopology
            // until ChangeSnapshot picks another view.
            this.ViewDetails = ViewDetails.FirstTopology;
            this.eventAggregator = eventAggregator;
            this.container = container;

            this.ComparisonConfiguration = new ComparisonConfiguration();
        }

        #endregion

        #region Properties

        public ComparisonFileListViewModel ModelFileListVm
        {
            get => this.modelFileListVm;
            set
            {
                this.modelFileListVm = value;
                this.OnPropertyChanged("ModelFileListVm");
            }
        }

        public DeviceListViewModel FirstDeviceListVm
        {
            get => this.firstDeviceListVm;
            set
            {
                this.firstDeviceListVm = value;
                this.OnPropertyChanged("FirstDeviceListVm");
            }
        }

        public DeviceListViewModel SecondDeviceListVm
        {
            get => this.secondDeviceListVm;
            set
            {
                this.secondDeviceListVm = value;
                this.OnPropertyChanged("SecondDeviceListVm");
            }
        }

        public ComparisonConfiguration ComparisonConfiguration
        {
            get => this.comparisonConfiguration;
            set
            {
                this.comparisonConfiguration = value;
                this.OnPropertyChanged("ComparisonConfiguration");
            }
        }

        /// <summary>
        /// True only when a first snapshot exists and it is not removable; with no first snapshot
        /// the result is false. SecondTopology is not consulted here.
        /// </summary>
        public bool IsOnlineSelected
        {
            get
            {
                bool onlineSelected = false;

                if (this.FirstTopology != null)
                {
                    onlineSelected = !this.FirstTopology.IsRemovable;
                }

                return onlineSelected;
            }
        }

        public OfflineSnapshot ActiveTopology
        {
            get => this.activeTopology;
            set
            {
                this.activeTopology = value;
                // The header is rebuilt on every assignment and cleared for a null snapshot, so it
                // never shows a stale file name. The active snapshot uses the overview message
                // key, while the two slots use the details key.
                this.ActiveTopologyHeader = this.ActiveTopology != null ? new TranslationData("Msg_ComparisonModule_Workspace_OverviewHeader", this.ActiveTopology.FileName) : null;
                this.OnPropertyChanged("ActiveTopology");
            }
        }

        public TranslationData ActiveTopologyHeader
        {
            get => this.activeTopologyHeader;
            set
            {
                this.activeTopologyHeader = value;
                this.OnPropertyChanged("ActiveTopologyHeader");
            }
        }

        public OfflineSnapshot FirstTopology
        {
            get => this.firstTopology;
            set
            {
                this.firstTopology = value;
                this.FirstTopologyHeader = this.FirstTopology != null ? new TranslationData("Msg_ComparisonModule_Workspace_DetailsHeader", this.FirstTopology.FileName) : null;
                this.OnPropertyChanged("FirstTopology");
                // IsOnlineSelected is derived from FirstTopology, so its notification is raised
                // here for bindings to re-read it.
                this.OnPropertyChanged("IsOnlineSelected");
            }
        }

        public TranslationData FirstTopologyHeader
        {
            get => this.firstTopologyHeader;
            set
            {
                this.firstTopologyHeader = value;
                this.OnPropertyChanged("FirstTopologyHeader");
            }
        }

        public OfflineSnapshot SecondTopology
        {
            get => this.secondTopology;
            set
            {
                this.secondTopology = value;
                // Same pattern as FirstTopology: a null snapshot clears the header.
                this.SecondTopologyHeader = this.SecondTopology != null ? new TranslationData("Msg_ComparisonModule_Workspace_DetailsHeader", this.SecondTopology.FileName) : null;
                this.OnPropertyChanged("SecondTopology");
                this.OnPropertyChanged("IsOnlineSelected");
            }
        }

        public TranslationData SecondTopologyHeader
        {
            get => this.secondTopologyHeader;
            set
            {
                this.secondTopologyHeader = value;
                this.OnPropertyChanged("SecondTopologyHeader");
            }
        }

        public ViewDetails ViewDetails
        {
            get => this.viewDetails;
            set
            {
                this.viewDetails = value;
                this.OnPropertyChanged("ViewDetails");
            }
        }

        public IDevice FirstDevice
        {
            get => this.firstDevice;
            set
            {
                this.firstDevice = value;
                this.OnPropertyChanged("FirstDevice");
            }
        }

        public IDevice SecondDevice
        {
            get => this.secondDevice;
            set
            {
                this.secondDevice = value;
                this.OnPropertyChanged("SecondDevice");
            }
        }

        #endregion

        #region IComparisonDataManager

        /// <summary>
        /// Any value other than ViewDetails.FirstTopology selects the second snapshot. For example,
        /// passing SecondTopology sets ActiveTopology to SecondTopology, which in turn rebuilds
        /// ActiveTopologyHeader.
        /// </summary>
        public void ChangeSnapshot(ViewDetails viewDetailsArgs)
        {
            // ViewDetails is assigned first because the selection below reads the property, not
            // the argument.
            this.ViewDetails = viewDetailsArgs;

            this.ActiveTopology = this.ViewDetails == ViewDetails.FirstTopology ? this.FirstTopology : this.SecondTopology;
        }

        public void Subscribe()
        {
            // Each list view model is resolved only when none exists yet, so repeated Subscribe
            // and Unsubscribe cycles reuse the same instances and keep their contents.
            this.FirstDeviceListVm = this.FirstDeviceListVm ?? this.container.Resolve<DeviceListViewModel>();
            this.SecondDeviceListVm = this.SecondDeviceListVm ?? this.container.Resolve<DeviceListViewModel>();
            this.ModelFileListVm = this.ModelFileListVm ?? this.container.Resolve<ComparisonFileListViewModel>();

            // Only the two device lists hook events; the file list view model has no subscription
            // step here.
            this.FirstDeviceListVm.SubscribeEvents();
            this.SecondDeviceListVm.SubscribeEvents();
        }

        /// <summary>
        /// Assumes Subscribe has already run; otherwise both list view models are still null.
        /// </summary>
        public void Unsubscribe()
        {
            this.FirstDeviceListVm.UnsubscribeEvents();
            this.SecondDeviceListVm.UnsubscribeEvents();
        }

        public void LoadSelectedTopology()
        {
            // Re-applies the current view so ActiveTopology and its header reflect any snapshots
            // assigned since the last call.
            this.ChangeSnapshot(this.ViewDetails);

            if (this.FirstTopology != null)
            {
                this.FirstDeviceListVm.SetDeviceList(this.FirstTopology.Topology.DeviceCollection);
                // Read-only is set only when a snapshot is loaded. The null branch clears the list
                // but leaves IsReadOnly as it was.
                this.FirstDeviceListVm.IsReadOnly = true;
            }
            else
            {
                this.FirstDeviceListVm.SetDeviceList(null);
            }

            if (this.SecondTopology != null)
            {
                this.SecondDeviceListVm.SetDeviceList(this.SecondTopology.Topology.DeviceCollection);
                this.SecondDeviceListVm.IsReadOnly = true;
            }
            else
            {
                this.SecondDeviceListVm.SetDeviceList(null);
            }

            // Published after both lists are updated, with a null payload, so listeners see the
            // new device collections.
            this.eventAggregator.GetEvent<RefreshTopologyComparisonEvent>().Publish(null);
        }

        /// <summary>
        /// Compares with == against each slot, so one snapshot held in both slots clears both
        /// lists. Only the lists are emptied; FirstTopology, SecondTopology and ActiveTopology keep
        /// their values.
        /// </summary>
        public void RemoveSnapshot(OfflineSnapshot snapshot)
        {
            if (this.FirstTopology == snapshot)
            {
                this.FirstDeviceListVm.SetDeviceList(null);
            }

            if (this.SecondTopology == snapshot)
            {
                this.SecondDeviceListVm.SetDeviceList(null);
            }
        }

        #endregion
    }
}
