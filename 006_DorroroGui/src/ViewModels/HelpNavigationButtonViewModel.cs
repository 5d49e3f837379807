namespace Dorroro.Gui.ViewModels
{
  using System.Windows.Input;
  using Dorroro.Gui.Common.Events;
  using Prism.Events;
  using Prism.Regions;
  using Velteza.Common;
  using Velteza.UI.Common.Commands;
  using Velteza.UI.Common.Events;
  using Velteza.UI.Common.ViewModels;

  /// <summary>
  /// Represents the viewmodel for the help button in the navigation bar button.
  /// </summary>
  public class HelpNavigationButtonViewModel : ViewModelBase, INavigationAware
  {
    #region Fields

    private IEventAggregator eventAggregator;

    private ICommand showHelpCommand;

    private ICommand sendBugReportCommand;

    private ICommand showVersionCommand;
    #endregion

    #region Ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="HelpNavigationButtonViewModel"/> class.
    /// </summary>
    /// <param name="eventAggregator">
    /// The event aggregator.
    /// </param>
    public HelpNavigationButtonViewModel(IEventAggregator eventAggregator)
    {
      this.eventAggregator = eventAggregator;
    }

    #endregion

    #region Commands

    /// <summary>
    /// Gets the show help command.
    /// </summary>
    public ICommand ShowHelpCommand
    {
      get
      {
        return this.showHelpCommand ?? (this.showHelpCommand = new RelayCommand(p => this.ShowHelp()));
      }
    }

    /// <summary>
    /// Gets the send bugreport command.
    /// </summary>
    public ICommand SendBugReportCommand
    {
      get
      {
        return this.sendBugReportCommand ?? (this.sendBugReportCommand = new RelayCommand(p => this.SendBugReport()));
      }
    }

    /// <summary>
    /// Gets the show version command.
    /// </summary>
    public ICommand ShowVersionCommand
    {
      get
      {
        return this.showVersionCommand ?? (this.showVersionCommand = new RelayCommand(p => this.ShowVersion()));
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Shows the help.
    /// </summary>
    private void ShowHelp()
    {
      // Help, bug report and version are only published as events, so this view model holds no UI
      // state of its own.
      this.eventAggregator.GetEvent<ToggleHelpEvent>().Publish(null);
    }

    /// <summary>
    /// Sends a bug report.
    /// </summary>
    private void SendBugReport()
    {
      this.eventAggregator.GetEvent<ShowBugreportWindowEvent>().Publish(null);
    }

    private void ShowVersion()
    {
      this.eventAggregator.GetEvent<ShowVersionEvent>().Publish(null);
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
