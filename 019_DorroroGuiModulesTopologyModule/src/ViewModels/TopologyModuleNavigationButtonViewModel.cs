/*
 * Backs a navigation bar button that switches the application to network analysis. Running the
 * command records a usage statistic, captures the currently selected device, and publishes the
 * request to navigate to network analysis. The events that highlight that device in the topology
 * and in the device list are only queued on the dispatcher, so they are published after this
 * method has returned. The navigation callbacks do nothing, and the instance accepts every
 * navigation request as its target.
 */
using System;
using Prism.Events;
using Prism.Regions;
using Dorroro.Common.Interfaces;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.Events.DeviceList;
using Dorroro.Domain;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using System.Windows.Input;
using System.Windows.Threading;
using Dorroro.Common.Events.Navigation;

namespace Dorroro.Gui.Modules.TopologyModule.ViewModels;
public class TopologyModuleNavigationButtonViewModel : ViewModelBase, INavigationAware
{
    #region Fields

    private IRegionManager regionManager;
    private IStatisticsManager statisticsManager;
    private IEventAggregator eventAggregator;
    private ISelectedDeviceHelper selectedDeviceHelper;

    #endregion

    #region Commands

    private ICommand showTopologyModuleView;

    #endregion


    #region Constructors

    public TopologyModuleNavigationButtonViewModel(IRegionManager regionManager, IStatisticsManager statisticsManager, IEventAggregator eventAggregator, ISelectedDeviceHelper selectedDeviceHelper)
    {
        this.statisticsManager = statisticsManager;
        this.regionManager = regionManager;
        this.eventAggregator = eventAggregator;
        this.selectedDeviceHelper = selectedDeviceHelper;
    }

    #endregion

    #region Commands

    public ICommand ShowTopologyModuleView
    {
        get
        {
            // Creates the command on first read and caches it, so repeated binding reads get the
            // same instance; the command parameter is ignored.
            showTopologyModuleView = showTopologyModuleView ?? new RelayCommand(p => ShowTopologyModule());
            return showTopologyModuleView;
        }
    }

    #endregion

    #region Methods

    private void ShowTopologyModule()
    {
        this.statisticsManager.IncrementStatisticsRecord("MainNavigationBar_NetworkAnalysis");
        // Reads the selection before queuing, so both highlight events carry the device that was
        // selected at click time even if the selection changes before the queued work runs.
        IDevice selectedDevice = this.selectedDeviceHelper.SelectedDevice;
        // BeginInvoke only queues the delegate on the current thread's dispatcher, so the
        // navigation publish below goes out first; at Loaded priority the highlights also wait
        // behind pending higher-priority work such as data binding and rendering.
        Dispatcher.CurrentDispatcher.BeginInvoke((Delegate)(Action)(() =>
        {
            this.eventAggregator.GetEvent<HighlightDeviceInTopologyEvent>().Publish(selectedDevice);
            this.eventAggregator.GetEvent<HighlightDeviceInDeviceListEvent>().Publish(selectedDevice);
        }), DispatcherPriority.Loaded, Array.Empty<object>());
        this.eventAggregator.GetEvent<NavigateToNetworkAnalysisEvent>().Publish(true);
    }

    #endregion

    #region INavigationAware

    /// <summary>
    /// Always true, so the region manager reuses this instance for any navigation to its view
    /// instead of creating a new one.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
    }

    #endregion

}
