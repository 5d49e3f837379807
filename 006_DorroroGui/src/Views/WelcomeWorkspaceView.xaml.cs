/*
 * Code-behind for the welcome workspace: it loads the XAML and then uses the injected
 * WelcomeWorkspaceViewModel as the data context.
 */
namespace Dorroro.Gui.Views
{
  using System.Windows.Controls;
  using Dorroro.Gui.ViewModels;

  /// <summary>
  /// Interaction logic for WelcomeWorkspaceView.xaml
  /// </summary>
  public partial class WelcomeWorkspaceView : UserControl
  {
    public WelcomeWorkspaceView(WelcomeWorkspaceViewModel viewModel)
    {
      this.InitializeComponent();
      this.DataContext = viewModel;
    }
  }
}
