/*
 * The view model is assigned to DataContext before InitializeComponent, so the XAML bindings
 * resolve against it as they load.
 */
using System.Windows.Controls;
using Dorroro.Gui.Common.WpfControls.ViewModels;

namespace Dorroro.Gui.Common.WpfControls.Views
{
    /// <summary>
    /// Interaction logic for SearchBoxControl.xaml
    /// </summary>
    public partial class SearchBoxControl : UserControl
    {
        public SearchBoxControl(SearchBoxControlViewModel searchBoxControlViewModel)
        {
            DataContext = searchBoxControlViewModel;
            InitializeComponent();
        }
    }
}
