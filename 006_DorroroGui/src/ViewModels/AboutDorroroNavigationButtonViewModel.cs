namespace Dorroro.Gui.ViewModels
{
  using System.Windows.Input;
  using Prism.Regions;
  using Velteza.Common;
  using Velteza.UI.Common.Commands;
  using Velteza.UI.Common.ViewModels;

  /// <summary>
  /// Represents the viewmodel for the about button in the navigation bar button.
  /// </summary>
  public class AboutDorroroNavigationButtonViewModel : ViewModelBase, INavigationAware
  {
    #region Fields

    private readonly IRegionManager regionManager;

    #endregion

    #region Ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="AboutDorroroNavigationButtonViewModel"/> class.
    /// </summary>
    /// <param name="regionManager">
    /// The region manager.
    /// </param>
    public AboutDorroroNavigationButtonViewModel(IRegionManager regionManager)
    {
      this.regionManager = regionManager;

      this.Initialize();
    }

    #endregion

    #region Commands

    /// <summary>
    /// Gets or sets the show about information command.
    /// </summary>
    public ICommand ShowAboutDorroroCommand { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Initialize the view model.
    /// </summary>
    private void Initialize()
    {
      // The command is created once in the constructor, so the setter is the only way to replace
      // it.
      this.ShowAboutDorroroCommand = new RelayCommand(p => this.ShowAboutDorroro());
    }

    private void ShowAboutDorroro()
    {
      this.regionManager.RequestNavigate("WorkspaceRegion", "AboutDorroroWorkspace");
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
