/*
 * Code-behind for the adapter selector toolbar; it only loads the XAML, and sets no data context
 * here.
 */
namespace Dorroro.Gui.Views
{
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for NetworkAdapterSelectorToolbarView.xaml
  /// </summary>
  public partial class NetworkAdapterSelectorToolbarView : UserControl
  {
    public NetworkAdapterSelectorToolbarView()
    {
      this.InitializeComponent();
    }
  }
}
