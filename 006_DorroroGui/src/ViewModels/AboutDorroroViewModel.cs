/*
 * Backs the start/about page: it reads the version and build from the executing assembly's file
 * version and exposes them with change notification. It reconfigures the main window through event
 * aggregator events whenever Prism navigates to or away from it. OnNavigatedTo subscribes to help
 * requests, switches the main screen on and the top toolbar off, sets title and icon, and fills
 * the toolbar and indicator regions. OnNavigatedFrom undoes the subscription and the two screen
 * flags, so the pair must stay symmetric. The bug report command only publishes an event; another
 * subscriber opens the window.
 */
namespace Dorroro.Gui.ViewModels
{
  using System.Diagnostics;
  using System.Reflection;
  using System.Windows.Input;
  using Common.Events;
  using Dorroro.Gui.Common.Regions;
  using Prism.Events;
  using Prism.Regions;
  using Velteza.Common;
  using Velteza.UI.Common.Commands;
  using Velteza.UI.Common.Events;
  using Velteza.UI.Common.ViewModels;

  /// <summary>
  /// Represents the viewmodel for the Siemens DORRORO start page.
  /// </summary>
  public class AboutDorroroViewModel : ViewModelBase, INavigationAware
  {
    #region Fields

    private readonly IRegionManager regionManager;
    private readonly IEventAggregator eventAggregator;
    private string changeLog;
    private string version;
    private string build;
    private bool isBuildVisible;
    private RelayCommand bugreportCommand;

    #endregion

    #region Ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="AboutDorroroViewModel"/> class.
    /// </summary>
    /// <param name="eventAggregator">
    /// The event aggregator.
    /// </param>
    /// <param name="regionManager">
    /// The region manager.
    /// </param>
    public AboutDorroroViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
    {
      this.regionManager = regionManager;

      this.eventAggregator = eventAggregator;

      var fileInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
      var lastIndexOf = fileInfo.FileVersion.LastIndexOf('.');
      this.Version = fileInfo.FileVersion.Substring(0, lastIndexOf);
      this.Build = fileInfo.FileVersion.Substring(lastIndexOf + 1);
      this.IsBuildVisible = true;
    }

    #endregion

    #region Props

    /// <summary>
    /// Gets or sets the release notes.
    /// </summary>
    public string ChangeLog
    {
      get
      {
        return this.changeLog;
      }

      set
      {
        this.changeLog = value;
        this.OnPropertyChanged("ChangeLog");
      }
    }

    /// <summary>
    /// Gets or sets the Dorroro version.
    /// </summary>
    public string Version
    {
      get
      {
        return this.version;
      }

      set
      {
        this.version = value;
        this.OnPropertyChanged("Version");
      }
    }

    /// <summary>
    /// Gets or sets the Dorroro build.
    /// </summary>
    public string Build
    {
      get
      {
        return this.build;
      }

      set
      {
        this.build = value;
        this.OnPropertyChanged("Build");
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the build info is visible or not.
    /// </summary>
    public bool IsBuildVisible
    {
      get
      {
        return this.isBuildVisible;
      }

      set
      {
        this.isBuildVisible = value;
        this.OnPropertyChanged("IsBuildVisible");
      }
    }

    /// <summary>
    /// Gets the bugreport relay command.
    /// </summary>
    public ICommand BugreportCommand
    {
      get
      {
        // Created lazily on first read, then the same instance is returned to every binding.
        return this.bugreportCommand ??
               (this.bugreportCommand = new RelayCommand(a => this.ShowBugreportWindow()));
      }
    }

    #endregion

    #region methods

    private void ShowBugreportWindow()
    {
      this.eventAggregator.GetEvent<ShowBugreportWindowEvent>().Publish(null);
    }

    #endregion

    #region Public methods

    /// <inheritdoc />
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
      // Returning true tells Prism to reuse this existing instance for any navigation to this view
      // instead of creating a new one.
      return true;
    }

    /// <inheritdoc />
    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
      // Unsubscribes the same method group that OnNavigatedTo subscribed, so help requests stop
      // reaching this page once another workspace is shown.
      this.eventAggregator.GetEvent<RequestHelpEvent>().Unsubscribe(this.ShowHelp);

      // Reverses the flags that OnNavigatedTo published, restoring the normal main screen and the
      // top toolbar.
      this.eventAggregator.GetEvent<ChangeMainScreenEvent>().Publish(false);
      this.eventAggregator.GetEvent<ChangeTopToolbarEvent>().Publish(true);
    }

    /// <inheritdoc />
    public void OnNavigatedTo(NavigationContext navigationContext)
    {
      // The toolbar region is switched before the events fire, so the basic toolbar is in place
      // while the shell changes screen mode.
      this.regionManager.RequestNavigate("ToolbarRegion", "BasicToolbarView");

      this.eventAggregator.GetEvent<RequestHelpEvent>().Subscribe(this.ShowHelp);

      this.eventAggregator.GetEvent<ChangeMainScreenEvent>().Publish(true);
      this.eventAggregator.GetEvent<ChangeTopToolbarEvent>().Publish(false);
      this.eventAggregator.GetEvent<ChangeTitleEvent>().Publish("DORRORO - Siemens");
      this.eventAggregator.GetEvent<ChangeIconEvent>().Publish("pack://application:,,,/Dorroro;component/Img/dorroro.ico");
      this.regionManager.RequestNavigate(MainWindowRegions.IndicatorRegion, "ConnectionIndicatorView");
      // Publishes the overview help page right away, without waiting for a help request.
      this.ShowHelp(null);
    }

    private void ShowHelp(object param)
    {
      this.eventAggregator.GetEvent<NavigateHelpEvent>().Publish(new NavigateHelpEventArgs("CoreModules\\Help\\ohOverview.html"));
    }

    #endregion
  }
}
