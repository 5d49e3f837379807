namespace Dorroro.Gui.ViewModels
{
  using System.Windows.Input;
  using Dorroro.Gui.Common.Regions;
  using Prism.Events;
  using Prism.Regions;
  using Velteza.Common;
  using Velteza.UI.Common.Commands;
  using Velteza.UI.Common.ViewModels;

  /// <summary>
  /// Represents the viewmodel for the home button in the navigation bar button.
  /// </summary>
  public class HomeNavigationButtonViewModel : ViewModelBase, INavigationAware
  {
    #region Fields

    private readonly IRegionManager regionManager;
    private readonly IEventAggregator eventAggregator;

    #endregion

    #region Ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="HomeNavigationButtonViewModel"/> class.
    /// </summary>
    /// <param name="regionManager">
    /// The region manager.
    /// </param>
    /// <param name="eventAggregator">
    /// The event aggregator.
    /// </param>
    public HomeNavigationButtonViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
    {
      this.regionManager = regionManager;
      this.eventAggregator = eventAggregator;
      this.Initialize();
    }

    #endregion

    #region Commands

    /// <summary>
    /// Gets or sets the home command.
    /// </summary>
    public ICommand ShowHomeCommand { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Initialize the view model.
    /// </summary>
    private void Initialize()
    {
      this.ShowHomeCommand = new RelayCommand(p => this.ShowHome());
    }

    /// <summary>
    /// Shows the Dorroro home screen (about screen) and the basic toolbar.
    /// </summary>
    private void ShowHome()
    {
      // Home means the about workspace, with the basic toolbar in the top toolbar region.
      this.regionManager.RequestNavigate(MainWindowRegions.WorkspaceRegion, "AboutDorroroWorkspace");
      this.regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, "BasicToolbarView");
    }

    #endregion

    #region Public methods

    /// <inheritdoc />
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
      return true;
    }

    /// <inheritdoc />
    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    /// <inheritdoc />
    public void OnNavigatedTo(NavigationContext navigationContext)
    {
    }

    #endregion
  }
}
