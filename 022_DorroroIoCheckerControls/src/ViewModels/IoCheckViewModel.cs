/*
 * A view model for the I/O check screen that hands layout sizes, network address strings, commands
 * and manager objects to WPF bindings, with every setter raising a change notification. When the
 * state manager reports a "State" change, the handler moves onto the dispatcher and
 * SetIOCheckState navigates Prism regions to the views for the new state. OnNavigatedTo and
 * OnNavigatedFrom work as a pair. Arriving disables continuous device-detail reading, applies the
 * current state, marks the navigation toggle on and subscribes to shutdown. Leaving undoes each of
 * these and also stops the check and disposes it asynchronously.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Dorroro.Domain;
using Dorroro.EventLogging;
using Dorroro.Gui.Common.Controls;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Regions;
using Dorroro.IoCheckerApplication;
using Velteza.Common.ViewModels;
using Velteza.Gsdml.Domain.Model;
using Velteza.Gsdml.ValueItemRanges;
using Velteza.UI.Common.Commands;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

using System.Reflection;
using ModulesInterop;

namespace Dorroro.IoCheckerControls.ViewModels
{
    public class IoCheckViewModel : ViewModelBase, INavigationAware
    {
        IIoCheckerStateManager stateManager;
        bool isStopEnabled;
        bool isStartEnabled;
        bool changeView;
        bool isZoomModuleVisible;
        string adapterMacAddress;
        string controllerIpAddress;
        string controllerMask;
        IEventLogger eventLogger;

        RelayPrmCommand<object> startCommand;
        RelayPrmCommand<object> stopCommand;
        RelayCommand exitCommand;
        RelayPrmCommand<object> saveCommand;
        RelayPrmCommand<object> loadCommand;

        private IAlarmLogger alarmLogger;

        private readonly IEventAggregator eventAggregator;
        private readonly IRegionManager regionManager;
        /// <summary>
        /// SetIOCheckState is run through this dispatcher so that region navigation and the bound
        /// properties it touches change on the dispatcher's thread.
        /// </summary>
        private readonly Dispatcher dispatcher;
        IIoCheckDataManager dataManager;

        private bool isRightSplitterEnabled;
        private GridLength parameterListWidth;
        private GridLength contentWidth;
        private double mainGridWidth;
        private double mainGridHeight;

        public bool IsRightSplitterEnabled
        {
            get { return isRightSplitterEnabled; }
            set
            {
                isRightSplitterEnabled = value;
                OnPropertyChanged("IsRightSplitterEnabled");
            }
        }

        public double MainGridWidth
        {
            get { return mainGridWidth; }
            set
            {
                mainGridWidth = value;
                OnPropertyChanged("MainGridWidth");
            }
        }

        public double MainGridHeight
        {
            get { return mainGridHeight; }
            set
            {
                mainGridHeight = value;
                OnPropertyChanged("MainGridHeight");
            }
        }

        public GridLength ParameterListWidth
        {
            get
            {
                return parameterListWidth;
            }
            set
            {
                // Only pixel widths are clamped. Star and Auto lengths pass through unchanged,
                // because MainGridWidth cannot bound them.
                if (value.GridUnitType == GridUnitType.Pixel)
                {
                    // The parameter list must leave room for the 5 pixel margins on each side. For
                    // example, with MainGridWidth 800, a request for 900 is clamped to 790. If
                    // MainGridWidth is still 0 before the first layout pass, the limit becomes
                    // -10 and the width is held at 0.
                    var maxWidthWithoutSplitter = MainGridWidth - 10; //5 left & 5 right
                    // The outer Math.Max keeps the width at zero or more, since a GridLength
                    // cannot be negative.
                    parameterListWidth = new GridLength(Math.Max(0, Math.Min(value.Value, maxWidthWithoutSplitter)), GridUnitType.Pixel);
                }
                else
                {
                    parameterListWidth = value;
                }
                OnPropertyChanged("ParameterListWidth");
            }
        }

        public GridLength ContentWidth
        {
            get
            {
                return contentWidth;
            }
            set
            {
                contentWidth = value;
                OnPropertyChanged("ContentWidth");
            }
        }

        IIoCheckManager ioCheckManager;

        public IIoCheckManager IoCheckManager
        {
            get { return ioCheckManager; }
            set
            {
                ioCheckManager = value;
                OnPropertyChanged("IoCheckManager");
            }
        }

        public IAlarmLogger AlarmLogger
        {
            get { return alarmLogger; }
            set
            {
                alarmLogger = value;
                OnPropertyChanged("AlarmLogger");
            }
        }

        public IEventLogger EventLogger
        {
            get { return eventLogger; }
            set
            {
                eventLogger = value;
                OnPropertyChanged("EventLogger");
            }
        }

        public IIoCheckerStateManager StateManager
        {
            get { return stateManager; }
            set
            {
                stateManager = value;
                OnPropertyChanged("StateManager");
            }
        }

        public IIoCheckDataManager DataManager
        {
            get { return dataManager; }
            set
            {
                dataManager = value;
                OnPropertyChanged("DataManager");
            }
        }

        public bool IsStopEnabled
        {
            get { return isStopEnabled; }
            set
            {
                isStopEnabled = value;
                OnPropertyChanged("IsStopEnabled");
            }
        }

        public bool IsStartEnabled
        {
            get { return isStartEnabled; }
            set
            {
                isStartEnabled = value;
                OnPropertyChanged("IsStartEnabled");
            }
        }

        public bool ChangeView
        {
            get { return changeView; }
            set
            {
                changeView = value;
                OnPropertyChanged("ChangeView");
            }
        }

        public string AdapterMacAddress
        {
            get
            {
                return adapterMacAddress;
            }
            set
            {
                adapterMacAddress = value;
                OnPropertyChanged("AdapterMacAddress");
            }
        }

        public string ControllerIpAddress
        {
            get
            {
                return controllerIpAddress;
            }
            set
            {
                controllerIpAddress = value;
                OnPropertyChanged("ControllerIpAddress");
            }
        }

        public string ControllerMask
        {
            get
            {
                return controllerMask;
            }
            set
            {
                controllerMask = value;
                OnPropertyChanged("ControllerMask");
            }
        }

        public bool IsZoomModuleVisible
        {
            get { return isZoomModuleVisible; }
            set
            {
                isZoomModuleVisible = value;
                OnPropertyChanged("IsZoomModuleVisible");
            }
        }

        bool isBottomSideVisible;

        public bool IsBottomSideVisible
        {
            get { return isBottomSideVisible; }
            set
            {
                isBottomSideVisible = value;
                // Any assignment, true or false, resets ZoomModuleHeight to Auto. A caller that
                // wants another height must set it after this property.
                ZoomModuleHeight = GridLength.Auto;
                OnPropertyChanged("IsBottomSideVisible");
            }
        }

        GridLength zoomSplitterHeight;
        GridLength zoomModuleHeight;

        public GridLength ZoomSplitterHeight
        {
            get { return zoomSplitterHeight; }
            set
            {
                zoomSplitterHeight = value;
                OnPropertyChanged("ZoomSplitterHeight");
            }
        }

        public GridLength ZoomModuleHeight
        {
            get { return zoomModuleHeight; }
            set
            {
                zoomModuleHeight = value;
                OnPropertyChanged("ZoomModuleHeight");
            }
        }

        public RelayPrmCommand<object> StartCommand
        {
            get { return startCommand; }
            set
            {
                startCommand = value;
                OnPropertyChanged("StartCommand");
            }
        }

        public RelayPrmCommand<object> StopCommand
        {
            get { return stopCommand; }
            set
            {
                stopCommand = value;
                OnPropertyChanged("StopCommand");
            }
        }

        public RelayCommand ExitCommand
        {
            get { return exitCommand; }
            set
            {
                exitCommand = value;
                OnPropertyChanged("ExitCommand");
            }
        }

        public RelayPrmCommand<object> SaveCommand
        {
            get { return saveCommand; }
            set
            {
                saveCommand = value;
                OnPropertyChanged("SaveCommand");
            }
        }

        public RelayPrmCommand<object> LoadCommand
        {
            get { return loadCommand; }
            set
            {
                loadCommand = value;
                OnPropertyChanged("LoadCommand");
            }
        }

        void StateManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes to other properties of the state manager are ignored. Dispatcher.Invoke is
            // synchronous, so the raising thread waits until the new state has been applied.
            if (e.PropertyName == "State")
            {
                dispatcher.Invoke(new Action(SetIOCheckState));
            }
        }

        /// <summary>
        /// This starts as default(IOCheckState). If the first observed state equals that default,
        /// the first SetIOCheckState call navigates nothing.
        /// </summary>
        IOCheckState lastState;

        private void SetIOCheckState()
        {
            // A repeated notification for the same state does nothing. OnNavigatedTo therefore
            // re-navigates regions only when the state changed since the last call.
            if (lastState != StateManager.State)
            {
                lastState = StateManager.State;

                if (lastState == IOCheckState.DeviceSelection)
                {
                    IoCheckManager.SubscribeEvents(false);
                    regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, "IoCheckLeftToolbar");
                    regionManager.RequestNavigate("IOCheckRegion", "DeviceSelectionList");
                }
                else if (lastState == IOCheckState.Init)
                {
                    // Entering Init stops any running check before the device and info views are
                    // shown.
                    IoCheckManager.StopIoCheck(null);

                    regionManager.RequestNavigate("IoCheckDeviceRegion", "IoCheckDevice");
                    regionManager.RequestNavigate("IoCheckInfoRegion", "IoCheckDeviceInfoControl");
                }
                else if (lastState == IOCheckState.ParameterAssignment)
                {
                    regionManager.RequestNavigate("IoCheckDeviceRegion", "ParameterAssignmentControl");
                }
                else if (lastState == IOCheckState.Error)
                {
                    // For Error only the info region is refreshed, and the device region keeps
                    // whatever view it had. States not listed here still update lastState but
                    // trigger no navigation.
                    regionManager.RequestNavigate("IoCheckInfoRegion", "IoCheckDeviceInfoControl");
                }
            }
        }

        private void ShowZoomModule(bool isVisible)
        {
            IsZoomModuleVisible = isVisible;
            // The order matters here: this setter forces ZoomModuleHeight to Auto, so the hidden
            // branch below must set the zero height after it, or the module keeps its Auto height.
            IsBottomSideVisible = isVisible;

            if (IsZoomModuleVisible)
            {
                // When visible, the splitter gets a 10 pixel row and the module sizes to its
                // content. When hidden, both rows collapse to zero.
                ZoomSplitterHeight = new GridLength(10);
                ZoomModuleHeight = GridLength.Auto;
            }
            else
            {
                ZoomSplitterHeight = new GridLength(0);
                ZoomModuleHeight = new GridLength(0);
            }
        }

        /// <summary>
        /// This is the ShutdownEvent handler registered in OnNavigatedTo, and its argument is
        /// ignored. It stops the check and then disposes it synchronously, unlike the asynchronous
        /// dispose in OnNavigatedFrom.
        /// </summary>
        private void ShutdownIoTest(object obj)
        {
            IoCheckManager.StopIoCheck(null);
            IoCheckManager.DisposeIoCheck();
        }

        /// <summary>
        /// Returning true makes Prism reuse this existing instance for every navigation request to
        /// this view instead of creating a new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Publishing false releases the disable that OnNavigatedTo published as true.
            eventAggregator.GetEvent<DeviceDetailsContinuousReadingDisableEvent>().Publish(false);

            IoCheckManager.StopIoCheck(null);
            IoCheckManager.DisposeIoCheckAsync();

            eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleIoCheckControl", false));
            // Unsubscribing stops a later shutdown from stopping and disposing a check that this
            // view already released.
            eventAggregator.GetEvent<ShutdownEvent>().Unsubscribe(ShutdownIoTest);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Reading is disabled before SetIOCheckState runs, so region views opened for the
            // current state start without continuous reading.
            eventAggregator.GetEvent<DeviceDetailsContinuousReadingDisableEvent>().Publish(true);

            SetIOCheckState();
            regionManager.RequestNavigate(MainWindowRegions.NavigationToolbarRegion, "IoCheckToolbar");
            eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleIoCheckControl", true));
            eventAggregator.GetEvent<ShutdownEvent>().Subscribe(ShutdownIoTest);
        }

        /// <summary>
        /// The parameter is ignored. This disposes without calling StopIoCheck first, unlike
        /// ShutdownIoTest.
        /// </summary>
        private void DisposeIoCheck(object p)
        {
            IoCheckManager.DisposeIoCheck();
        }
    }
}
