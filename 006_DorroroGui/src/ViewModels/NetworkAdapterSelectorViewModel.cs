/*
 * Drives the view where the user picks a network adapter. It lists the adapters held by the
 * adapters manager and applies a pick through SetNetworkAdapterCommand. While a new adapter comes
 * up, it disables selection and shows a wait cursor until the scanner reports that adapter
 * initialized. Picking a new adapter that has a network selects it in the manager, clears the
 * online topology, publishes a save request and, when the scanner can start, a change event;
 * picking the default placeholder clears the selection instead. Event subscriptions and handlers
 * are attached in OnNavigatedTo and removed in OnNavigatedFrom, so they are live only while this
 * view is shown.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Dorroro.Common;
using Dorroro.Domain;
using Dorroro.Gui.Common;
using Dorroro.Gui.Common.Controls;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Common.Services;
using Velteza.UI.Common.Services;
using Dorroro.Gui.Properties;
using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Events;
using Velteza.Services.Interfaces;

namespace Dorroro.Gui.ViewModels
{
    public class NetworkAdapterSelectorViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// Exposed through AdaptersManager; the constructor assigns it through that property, which
        /// also raises a change notification.
        /// </summary>
        private INetworkAdaptersManager adaptersManager;

        /// <summary>
        /// Adapter shown as selected in the view; it is copied from the manager on navigation and
        /// set directly only when the placeholder is picked, so it can differ from the manager's
        /// own selection.
        /// </summary>
        private INetworkAdapter selectedAdapter;
        private IRegionNavigationService navigationService;
        private readonly INetworkScannerManager scannerManager;
        private readonly ITopologyManager topologyManager;
        private readonly IRegionManager regionManager;
        private readonly IEventAggregator eventAggregator;
        private readonly IMessageBoxService messageBoxService;
        /// <summary>
        /// UI dispatcher captured from the constructing thread; UpdateCursor posts onto it so
        /// cursor and binding updates run there whatever thread raised the status event.
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher dispatcher;
        private bool isSelectionEnabled;
        /// <summary>
        /// Set when this view model hands a new adapter to the manager and cleared once the scanner
        /// reports it initialized; status events that arrive while it is false change nothing.
        /// </summary>
        private bool adapterChanged;
        private readonly IOptionsManagerV2 optionsManager;
        /// <summary>
        /// Placeholder adapter compared by reference in SetNetworkAdapter; picking it means running
        /// without an adapter.
        /// </summary>
        private INetworkAdapter defaultAdapter;
        private bool isNoAdapterSelected;

        public NetworkAdapterSelectorViewModel(INetworkAdaptersManager adaptersManager, INetworkScannerManager scannerManager, ITopologyManager topologyManager, IRegionManager regionManager, IEventAggregator eventAggregator, IMessageBoxService messageBoxService, IOptionsManagerV2 optionsManager)
        {
            dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            AdaptersManager = adaptersManager;
            this.scannerManager = scannerManager;
            this.topologyManager = topologyManager;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            this.messageBoxService = messageBoxService;          
            IsSelectionEnabled = true;
            this.optionsManager = optionsManager;
            // A fresh instance, so only this exact object matches the reference comparison in
            // SetNetworkAdapter.
            DefaultAdapter = new NetworkAdapter();
            // Starts in the no-adapter state when the manager has nothing selected yet.
            if (this.adaptersManager.SelectedAdapter == null)
            {
                IsNoAdapterSelected = true;
            }
        }

        /// <summary>
        /// Handles the cursor and selection behaviour after changing the network adapter.
        /// </summary>
        private void ScannerManager_AdapterStatusChanged(object sender, AdapterStatusChangeEventArgs e)
        {
            UpdateCursor(e.IsInitialized);
        }

        private void AdaptersManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes on the manager are ignored; only a new adapter list re-raises
            // NetworkAdapters so bindings re-read the sorted sequence.
            if (e.PropertyName.Equals("AvailableAdapters"))
            {
                OnPropertyChanged("NetworkAdapters");
            }
        }

        public IEnumerable<INetworkAdapter> NetworkAdapters
        {
            get
            {
                // Sorted by connection name; availability only breaks ties, putting an available
                // adapter before an unavailable one with the same name. The query is rebuilt on
                // each read.
                return adaptersManager.AvailableAdapters.OrderBy(p => p.ConnectionName).
                    ThenByDescending(p => p.IsNetworkAvailable);
            }
        }

        public INetworkAdapter SelectedAdapter
        {
            get { return selectedAdapter; }
            set
            {
                selectedAdapter = value;
                OnPropertyChanged("SelectedAdapter");
            }
        }

        public INetworkAdapter DefaultAdapter
        {
            get { return defaultAdapter; }
            set
            {
                defaultAdapter = value;
                OnPropertyChanged("DefaultAdapter");
            }
        }

        public bool IsNoAdapterSelected
        {
            get { return isNoAdapterSelected; }
            set
            {
                isNoAdapterSelected = value;
                OnPropertyChanged("IsNoAdapterSelected");
            }
        }

        public INetworkAdaptersManager AdaptersManager
        {
            get { return adaptersManager; }
            set
            {
                adaptersManager = value;
                OnPropertyChanged("AdaptersManager");
            }
        }

        /// <summary>
        /// Represents the enabled or disabled state of the <see cref="NetworkAdapterSelectorView"/>.
        /// </summary>
        public bool IsSelectionEnabled
        {
            get { return isSelectionEnabled; }
            set
            {
                isSelectionEnabled = value;
                OnPropertyChanged("IsSelectionEnabled");
            }
        }

        private RelayCommand setNetworkAdapterCommand;
        public ICommand SetNetworkAdapterCommand
        {
            get
            {
                if (setNetworkAdapterCommand == null)
                {
                    // Created on first read and reused afterwards.
                    setNetworkAdapterCommand = new RelayCommand(SetNetworkAdapter);
                }
                return setNetworkAdapterCommand;
            }
        }

        public void UpdateCursor(bool isInitialized)
        {
            // Queued asynchronously, so adapterChanged is read when the action runs on the UI
            // thread, not when the status event fired.
            dispatcher.BeginInvoke(new Action(() =>
            {
                if (adapterChanged)
                {
                    if (isInitialized)
                    {
                        IsSelectionEnabled = true;
                        Mouse.OverrideCursor = null;
                        adapterChanged = false;
                    }
                    else
                    {
                        // Not yet initialized: selection stays locked and the flag stays set, so a
                        // later initialized status unlocks it and restores the cursor.
                        IsSelectionEnabled = false;
                        Mouse.OverrideCursor = Cursors.Wait;
                    }
                }
            }));
        }

        private void SetNetworkAdapter(object parameter)
        {
            // A parameter that is not an adapter, including null, makes the command do nothing.
            INetworkAdapter adapter = parameter as INetworkAdapter;
            
            if (adapter != null)
            {
                // Reference comparison against the placeholder created in the constructor.
                if (DefaultAdapter != adapter)
                {
                    // An adapter without an available network is ignored: no selection change and
                    // no event.
                    if (adapter.IsNetworkAvailable)
                    {
                        IsNoAdapterSelected = false;
                        // Re-picking the adapter the manager already holds skips the reselection
                        // work and only publishes SetNetworkAdapterEvent below.
                        if (AdaptersManager.SelectedAdapter != adapter)
                        {
                            adapterChanged = true;
                            adaptersManager.SelectAdapter(adapter);
                            // Topology gathered on the previous adapter is emptied when one
                            // exists.
                            if (topologyManager.OnlineTopology != null)
                            {
                                topologyManager.OnlineTopology.Clear();
                            }
                            eventAggregator.GetEvent<SaveEvent>().Publish(null);
                            // Defaults to automatic scanning when the option cannot be read; the
                            // published flag is the inverse, so an option value of true publishes
                            // false and a failed read publishes true.
                            bool manualScanner = false;
                            var productResult = optionsManager.GetOptionValue<bool>("ManualNetworkScanner");
                            if (productResult.IsSuccess)
                            {
                                manualScanner = productResult.Value;
                            }
                            // When the scanner cannot start, no change event is sent, although the
                            // manager has already switched adapters.
                            if (scannerManager.IsStartPossible)
                                eventAggregator.GetEvent<NetworkAdapterChangedEvent>().Publish(!manualScanner);
                        }
                        // Published for every available, non-placeholder pick, whether or not the
                        // adapter changed.
                        eventAggregator.GetEvent<SetNetworkAdapterEvent>().Publish(true);
                    }
                }
                // Selecting the default adapter clears the selection, so the application
                // continues without a NIC.
                else
                {
                    // The manager's selection is cleared rather than set to the placeholder, so
                    // its SelectedAdapter is null afterwards.
                    this.SelectedAdapter = adapter;
                    this.IsNoAdapterSelected = true;
                    adaptersManager.SelectAdapter(null);                   
                }
            }
        }

        private void RefreshList(object param)
        {
            adaptersManager.RefreshAdaptersList();
            OnPropertyChanged("NetworkAdapters");
        }

        #region INavigationAware
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Each unsubscribe and detach here mirrors a subscribe in OnNavigatedTo; the toolbar
            // toggles are switched off and the settings navigation state is reset.
            eventAggregator.GetEvent<RefreshEvent>().Unsubscribe(RefreshList);
            eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleSelection", false));
            eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleSettingsButton", false));
            eventAggregator.GetEvent<RequestHelpEvent>().Unsubscribe(ShowHelp);
            eventAggregator.GetEvent<SaveEvent>().Unsubscribe(SaveOptions);
            eventAggregator.GetEvent<ClearSettingsNavigationStateEvent>().Publish(null);
            scannerManager.AdapterStatusChanged -= ScannerManager_AdapterStatusChanged;
            adaptersManager.PropertyChanged -= AdaptersManager_PropertyChanged;

        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            navigationService = navigationContext.NavigationService;
            eventAggregator.GetEvent<RefreshEvent>().Subscribe(RefreshList);
            // Syncs the view's selection with the manager each time the view is shown.
            SelectedAdapter = AdaptersManager.SelectedAdapter;
            regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, "BasicToolbarView");
            eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleSelection", true));
            eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleSettingsButton", true));
            eventAggregator.GetEvent<RequestHelpEvent>().Subscribe(ShowHelp);
            eventAggregator.GetEvent<SaveEvent>().Subscribe(SaveOptions);
            // Handlers are attached on every visit and removed in OnNavigatedFrom, so a visit
            // holds a single attachment as long as the two calls alternate.
            scannerManager.AdapterStatusChanged += ScannerManager_AdapterStatusChanged;
            adaptersManager.PropertyChanged += AdaptersManager_PropertyChanged;
            // Shows this view's help page at once, without waiting for a RequestHelpEvent.
            ShowHelp(null);
            CheckAdapters();
        }

        private void CheckAdapters()
        {
            // An empty adapter list only shows an error; the view still opens.
            if (!adaptersManager.AvailableAdapters.Any())
            {
                messageBoxService.ShowError(Resources.Msg_DorroroGui_NetworkAdapterSelectorView_MissingNetworkAdapterTitle, Resources.Msg_DorroroGui_NetworkAdapterSelectorView_MissingNetworkAdapterMessage);
            }
        }

        /// <summary>
        /// Handling SaveEvent only removes the help subscription, so RequestHelpEvent is no longer
        /// answered here until the next OnNavigatedTo.
        /// </summary>
        private void SaveOptions(object parameter)
        {
            eventAggregator.GetEvent<RequestHelpEvent>().Unsubscribe(ShowHelp);
        }

        /// <summary>
        /// Publishes an event with the help information which will be displayed in the help panel.
        /// </summary>
        private void ShowHelp(object param)
        {
            // Publishes the same fixed page on every call; param is not used.
            eventAggregator.GetEvent<NavigateHelpEvent>().Publish(new NavigateHelpEventArgs(@"CoreModules\Help\ohNetworkAdapterSelection.html"));

        }
        #endregion
    }
}
