/*
 * A search box view that takes its injected view model as DataContext before its XAML content is
 * created.
 */
using System.Windows.Controls;
using Dorroro.Gui.Common.WpfControls.ViewModels;

namespace Dorroro.Gui.Common.WpfControls.Views
{
    public partial class SearchBoxControl : UserControl 
    {
        public SearchBoxControl(SearchBoxControlViewModel searchBoxControlViewModel)
        {
            this.DataContext = searchBoxControlViewModel;
            this.InitializeComponent();
        }
    }
}
