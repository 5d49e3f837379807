/*
 * Hosts the I/O check device info screen: it exposes the event logger's events as a newest-first
 * collection view, owns the diagnostics view model, and registers the protocol, parameter,
 * diagnostics and toolbar views with their regions. Menu and toolbar actions arrive as event
 * aggregator events and are routed to the protocol view model or to the event export. The protocol
 * view model is created on first navigation and recreated whenever the data manager reports its
 * modules loaded. The data manager subscription is also made on that first navigation, so property
 * changes before it are not seen.
 */
using ModulesInterop;
using Prism.Events;
using Prism.Regions;
using Dorroro.Common.Interfaces;
using Dorroro.EventLogging;
using Dorroro.EventLogging.Events;
using EventBase = Dorroro.EventLogging.Events.EventBase;
using Dorroro.Gui.Common.Events.IOCheck;
using Dorroro.IoCheckerApplication;
using Dorroro.IoCheckerControls.Properties;
using Dorroro.IoCheckerControls.Views;
using Velteza.Common.ViewModels;
using Velteza.Services.IO;
using Velteza.UI.Common.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace Dorroro.IoCheckerControls.ViewModels
{
    /// <summary>
    /// Provides a filterable view of the events collection in the Event logger
    /// </summary>
    public class IoCheckDeviceInfoViewModel : ViewModelBase, INavigationAware
    {
        #region Fields

        IEventLogger eventLogger;
        IAlarmLogger alarmLogger;

        ICollectionView alarms;
        ICollectionView events;
        readonly IEventAggregator eventAggregator;
        ProtocolModuleViewModel protocolVm;
        readonly IMessageBoxService messageBoxService;

        Dictionary<string, ProtocolModuleViewModel> protocols;
        IIoCheckDataManager dataManager;
        /// <summary>
        /// Dispatcher of the constructing thread; data manager notifications are marshalled onto it
        /// synchronously.
        /// </summary>
        readonly Dispatcher dispatcher;
        readonly IRegionManager regionManager;
        bool isAlarmChecked;
        IIoCheckerStateManager stateManager;
        /// <summary>
        /// Set on the first navigation so later navigations to this reused instance neither rebuild
        /// ProtocolVm nor subscribe again.
        /// </summary>
        bool isLoaded;
        ITopologyImportManager topologyImportManager;

        DiagnosticsViewModel diagnosticsVm;
        IIoTestModuleSettings moduleSettings;


        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the IoCheckDeviceInfoViewModel class.
        /// </summary>
        public IoCheckDeviceInfoViewModel(IIoCheckDataManager dataManager, IRegionManager regionManager, IEventAggregator eventAggregator, IEventLogger eventLogger, IAlarmLogger alarmLogger, IMessageBoxService messageBoxService, IIoCheckerStateManager stateManager, IIoTestModuleSettings moduleSettings, ITopologyImportManager topologyImportManager)
        {
            dispatcher = Dispatcher.CurrentDispatcher;

            StateManager = stateManager;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            EventLogger = eventLogger;
            AlarmLogger = alarmLogger;
            this.messageBoxService = messageBoxService;
            DataManager = dataManager;
            this.moduleSettings = moduleSettings;
            isLoaded = false;
            this.topologyImportManager = topologyImportManager;

            // Runs last because it reads the event logger, data manager, alarm logger, module
            // settings, aggregator and region manager assigned above.
            Initialize();
        }


        #endregion

        #region Bindable Properties

        /// <summary>
        /// Gets or sets the state manager.
        /// </summary>
        public IIoCheckerStateManager StateManager
        {
            get
            {
                return stateManager;
            }
            set
            {
                stateManager = value;
                OnPropertyChanged("StateManager");
            }
        }

        /// <summary>
        /// Gets or sets the data manager.
        /// </summary>
        public IIoCheckDataManager DataManager
        {
            get
            {
                return dataManager;
            }
            set
            {
                dataManager = value;
                OnPropertyChanged("DataManager");
            }
        }

        /// <summary>
        /// Gets or sets the event logger.
        /// </summary>
        public IEventLogger EventLogger
        {
            get
            {
                return eventLogger;
            }
            set
            {
                eventLogger = value;
                OnPropertyChanged("EventLogger");
            }
        }

        /// <summary>
        /// Gets or sets the events filter view.
        /// </summary>
        public ICollectionView Events
        {
            get
            {
                return events;
            }
            set
            {
                events = value;
                OnPropertyChanged("Events");
            }
        }
        /// <summary>
        /// Gets or sets the alarm logger.
        /// </summary>
        public IAlarmLogger AlarmLogger
        {
            get
            {
                return alarmLogger;
            }
            set
            {
                alarmLogger = value;
                OnPropertyChanged("AlarmLogger");
            }
        }

        /// <summary>
        /// Gets or sets the alarms filter view.
        /// </summary>
        public ICollectionView Alarms
        {
            get
            {
                return alarms;
            }
            set
            {
                alarms = value;
                OnPropertyChanged("Alarms");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is alarm checked.
        /// </summary>
        public bool IsAlarmChecked
        {
            get
            {
                return isAlarmChecked;
            }
            set
            {
                isAlarmChecked = value;
                OnPropertyChanged("IsAlarmChecked");
            }
        }

        /// <summary>
        /// Gets or sets the protocol vm.
        /// </summary>
        public ProtocolModuleViewModel ProtocolVm
        {
            get
            {
                return protocolVm;
            }
            set
            {
                protocolVm = value;
                OnPropertyChanged("ProtocolVm");
            }
        }

        /// <summary>
        /// Gets or sets the diagnostics vm.
        /// </summary>
        public DiagnosticsViewModel DiagnosticsVm
        {
            get
            {
                return diagnosticsVm;
            }
            set
            {
                diagnosticsVm = value;
                OnPropertyChanged("DiagnosticsVm");
            }
        }


        #endregion

        #region Intialialization 
        /// <summary>
        /// Accepts every event; it is the predicate re-evaluated whenever Events.Refresh runs.
        /// </summary>
        bool EventFilter(object item)
        {
            return true;
        }

        void Initialize()
        {
            protocols = new Dictionary<string, ProtocolModuleViewModel>();

            // GetDefaultView returns the view shared by every binding to the same collection, so
            // the filter and sort set here apply to all of them.
            Events = CollectionViewSource.GetDefaultView(EventLogger.Events);
            Events.Filter = EventFilter;
            // Newest events first; ExportEvents writes them in this order too.
            Events.SortDescriptions.Add(new SortDescription("TimeStamp", ListSortDirection.Descending));

            // Built once per instance with the same data manager, alarm logger and module settings
            // this view model holds.
            DiagnosticsVm = new DiagnosticsViewModel(dataManager, alarmLogger, moduleSettings);

            //Handle menu and toolbar events
            eventAggregator.GetEvent<SaveProtocolEvent>().Subscribe(SaveProtocol);
            // Prism calls these on the publisher's thread by default; the protocol handlers do
            // nothing until ProtocolVm exists.
            eventAggregator.GetEvent<LoadProtocolEvent>().Subscribe(LoadProtocol);
            eventAggregator.GetEvent<ClearProtocolEvent>().Subscribe(ClearProtocol);
            eventAggregator.GetEvent<LoadTagsEvent>().Subscribe(LoadTags);
            eventAggregator.GetEvent<ExportEventsEvent>().Subscribe(ExportEvents);

            //Register the view types to their regions
            regionManager.RegisterViewWithRegion("ProtocolRegion", typeof(ProtocolControl));
            // Each registration pairs a region name with a view type; Prism creates the view when
            // that region appears.
            regionManager.RegisterViewWithRegion("ParametersRegion", typeof(ParameterControl));
            regionManager.RegisterViewWithRegion("DiagnosticsRegion", typeof(DiagnosticsControl));
            regionManager.RegisterViewWithRegion("ProtocolToolbarRegion", typeof(ProtocolToolbar));
            regionManager.RegisterViewWithRegion("EventsToolbarRegion", typeof(EventsToolbar));
            regionManager.RegisterViewWithRegion("AlarmsToolbarRegion", typeof(AlarmsToolbar));
            regionManager.RegisterViewWithRegion("ParametersToolbarRegion", typeof(ParametersToolbar));
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// Raised on the data manager's thread; each handled property is marshalled onto the
        /// captured dispatcher and the caller waits for it.
        /// </summary>
        void DataManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AreModulesLoaded")
            {
                dispatcher.Invoke((Action)(() =>
                 {
                     // Checked again inside the dispatched work, so a flag that went back to false
                     // by then rebuilds nothing.
                     if (DataManager.AreModulesLoaded)
                     {
                         SetModules();
                     }
                 }));
            }

            if (e.PropertyName == "IsModuleSelected")
            {
                // Both selection properties only refresh the events view so its filter and sort
                // are applied again.
                dispatcher.Invoke((Action)(UpdateSelection));
            }

            if (e.PropertyName == "SelectedModule")
            {
                dispatcher.Invoke((Action)(UpdateSelection));
            }
        }

        /// <summary>
        /// The collection view will not reset the current item when the item becomes unavailable because of filtering.
        /// Need to explicitly update it.
        /// </summary>
        void UpdateSelection()
        {
            Events.Refresh();
        }

        #endregion

        #region Commands to UserControl - View
        void SaveProtocol(object parameter)
        {
            string destFile = parameter as string;
            // Ignored when the parameter is not a string or ProtocolVm does not yet exist; the
            // same guard applies to loading protocols and tags.
            if (destFile != null && protocolVm != null)
            {
                ProtocolVm.ExportAll(destFile);
            }
        }

        void LoadProtocol(object parameter)
        {
            string destFile = parameter as string;
            if (destFile != null && protocolVm != null)
            {
                ProtocolVm.ImportAll(destFile);
            }
        }

        void LoadTags(object parameter)
        {
            string destFile = parameter as string;
            if (destFile != null && protocolVm != null)
            {
                ProtocolVm.LoadTags(destFile);
            }
        }

        void ClearProtocol(bool changeProtocol)
        {
            // Resets every channel only when the published flag is true and a protocol view model
            // exists.
            if (changeProtocol && protocolVm != null)
            {
                foreach (var channelViewModel in protocolVm.ChannelGroups.Channels)
                {
                    channelViewModel.Reset();
                }
            }
        }

        #endregion


        #region modules interaction

        void SetModules()
        {

            // Without both modules and a device the existing ProtocolVm, if any, stays; otherwise
            // a fresh one replaces it and is filled with the current modules.
            if (DataManager.Modules != null && DataManager.Device != null)
            {
                ProtocolVm = new ProtocolModuleViewModel(DataManager, messageBoxService, eventAggregator, stateManager, topologyImportManager);
                ProtocolVm.Refresh(DataManager.Modules);
            }
        }
        #endregion

        #region Export events  

        void ExportEvents(string fullpath)
        {
            try
            {
                // Exports the view's items, so the filter and newest-first order apply; the cast
                // throws if an item is not an EventBase, and the catch handles that like any other
                // failure.
                eventLogger.ExportAll(fullpath, Events.Cast<EventBase>().ToList());
            }
            catch (Exception ex)
            {
                // Deletes the file at the chosen path so a failed export leaves no partial output,
                // then shows the exception message.
                FileService.DeleteIfExists(fullpath);
                messageBoxService.ShowError(Resources.Msg_IoCheckerControls_ViewModels_EventsToolbar_ExportFailedTitle, ex.Message);
            }
        }
        #endregion
        #region INavigationAware

        bool INavigationAware.IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for navigation to its view instead of
            // creating a new one.
            return true;
        }

        void INavigationAware.OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
        void INavigationAware.OnNavigatedTo(NavigationContext navigationContext)
        {
            // Only the first navigation builds ProtocolVm and subscribes; SetModules here covers
            // modules loaded before the subscription existed.
            if (!isLoaded)
            {
                SetModules();
                isLoaded = true;
                WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler((INotifyPropertyChanged)DataManager, "PropertyChanged", DataManager_PropertyChanged);
            }
        }
        #endregion
    }

}
