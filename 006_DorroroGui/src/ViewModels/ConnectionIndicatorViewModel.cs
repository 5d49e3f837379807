namespace Dorroro.Gui.ViewModels
{
  using System;
  using System.Windows.Input;
  using Common.Events;
  using Dorroro.Common.Interfaces;
  using Common.Services;
  using Velteza.UI.Common.Services;
  using Dorroro.Domain;
  using Prism.Events;
  using Prism.Regions;
  using Velteza.Common;
  using Velteza.Scanner.Common.Interfaces;
  using Velteza.Scanner.Domain.Interfaces;
  using Velteza.Services.Interfaces;
  using Velteza.UI.Common.Commands;
  using Velteza.UI.Common.ViewModels;

  /// <summary>
  /// Represents the viewmodel for the connection indicator.
  /// </summary>
  public class ConnectionIndicatorViewModel : ViewModelBase
  {
    #region Fields

    private readonly INetworkScannerManager networkScanner;
    private readonly IRegionManager regionManager;
    private readonly IOptionsManagerV2 optionsManager;
    private readonly IMessageBoxService messageBoxService;

    private RelayCommand startScannerCommand;
    private RelayCommand stopScannerCommand;
    private IEventAggregator eventAggregator;

    #endregion

    #region Ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="ConnectionIndicatorViewModel"/> class.
    /// </summary>
    /// <param name="networkScanner">
    /// The Dorroro network scanner.
    /// </param>
    /// <param name="networkAdapters">
    /// The network adapter manager.
    /// </param>
    /// <param name="regionManager">
    /// The region manager.
    /// </param>
    /// <param name="eventAggregator">
    /// The event aggregator.
    /// </param>
    /// <param name="optionsManager">
    /// The optionsManager.
    /// </param>
    /// <param name="messageBoxService">
    /// The message box service.
    /// </param>
    public ConnectionIndicatorViewModel(
      INetworkScannerManager networkScanner,
      INetworkAdaptersManager networkAdapters,
      IRegionManager regionManager,
      IEventAggregator eventAggregator,
      IOptionsManagerV2 optionsManager,
      IMessageBoxService messageBoxService)
    {
      this.eventAggregator = eventAggregator;
      this.messageBoxService = messageBoxService;
      this.optionsManager = optionsManager;

      this.networkScanner = networkScanner;
      // Subscribed before Init and Start so that status changes raised during startup already
      // refresh the indicator.
      this.networkScanner.StatusChanged += this.NetworkScanner_StatusChanged;
      this.regionManager = regionManager;

      var manualNetworkScanner = false;
      // A failed read of the option is treated as "not manual", and false is written back so the
      // option exists afterwards.
      var manualNetworkScannerResult = optionsManager.GetOptionValue<bool>("ManualNetworkScanner");
      if (manualNetworkScannerResult.IsFailure)
      {
        optionsManager.SetOptionValue("ManualNetworkScanner", false);
      }
      else
      {
        manualNetworkScanner = manualNetworkScannerResult.Value;
      }

      // The scanner is shared, so only the first indicator instance initializes it; later
      // instances only attach to status changes.
      if (!networkScanner.IsInitialized)
      {
        networkScanner.Init();
        if (!manualNetworkScanner)
        {
          // Auto-start needs both automatic mode and a selected adapter; otherwise the scanner
          // stays initialized but stopped until the user starts it.
          if (networkAdapters.IsAdapterSelected)
          {
            networkScanner.Start();
          }
        }
      }
    }

    #endregion

    #region Props

    /// <summary>
    /// Gets a value indicating whether the Dorroro API is connected.
    /// </summary>
    public bool IsConnected => this.networkScanner.IsRunning;

    /// <summary>
    /// Gets a value indicating whether the Dorroro API is stopped.
    /// </summary>
    public bool IsStopped => !this.networkScanner.IsRunning;

    /// <summary>
    /// Gets the current status of the Dorroro API.
    /// </summary>
    public DorroroState Status => this.networkScanner.ScannerStatus;

    /// <summary>
    /// Gets the relay command to start the network scanner.
    /// </summary>
    public ICommand StartScannerCommand
    {
      get
      {
        return this.startScannerCommand ?? (this.startScannerCommand = new RelayCommand(a => this.StartScanner()));
      }
    }

    /// <summary>
    /// Gets the relay command to stop the network scanner.
    /// </summary>
    public ICommand StopScannerCommand
    {
      get
      {
        return this.stopScannerCommand ?? (this.stopScannerCommand = new RelayCommand(a => this.StopScanner()));
      }
    }

    #endregion

    #region methods

    private void NetworkScanner_StatusChanged(object sender, EventArgs e)
    {
      // All three properties derive from scanner state, so each status change must raise all of
      // them or the indicator shows stale values.
      this.OnPropertyChanged("Status");
      this.OnPropertyChanged("IsConnected");
      this.OnPropertyChanged("IsStopped");
    }

    private void StartScanner()
    {
      // Starting goes through RefreshEvent instead of calling Start directly, so whoever handles
      // the refresh does the start.
      this.eventAggregator.GetEvent<RefreshEvent>().Publish(true);
    }

    private void StopScanner()
    {
      // Stopping uses SoftStop on the scanner directly, unlike starting.
      this.networkScanner.SoftStop();
    }

    #endregion
  }
}
