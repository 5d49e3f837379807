/*
 * Code-behind for the adapter selector view: it loads the XAML, then binds the injected
 * NetworkAdapterSelectorViewModel as the data context for every binding.
 */
namespace Dorroro.Gui.Views
{
  using System.Windows.Controls;
  using Dorroro.Gui.ViewModels;

  /// <summary>
  /// Interaction logic for NetworkAdapterSelectorView.xaml
  /// </summary>
  public partial class NetworkAdapterSelectorView : UserControl
  {
    public NetworkAdapterSelectorView(NetworkAdapterSelectorViewModel viewModel)
    {
      this.InitializeComponent();
      this.DataContext = viewModel;
    }
  }
}
