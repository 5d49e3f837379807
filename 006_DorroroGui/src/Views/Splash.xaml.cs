/*
 * Splash window code-behind; it sets the injected view model as data context before loading the
 * XAML.
 */
namespace Dorroro.Gui.Views
{
  using System.Windows;
  using Dorroro.Gui.ViewModels;

  /// <summary>
  /// Interaction logic for Splash.xaml
  /// </summary>
  public partial class Splash : Window
  {
    public Splash(SplashViewModel viewModel)
    {
      this.DataContext = viewModel;
      this.InitializeComponent();
    }
  }
}
