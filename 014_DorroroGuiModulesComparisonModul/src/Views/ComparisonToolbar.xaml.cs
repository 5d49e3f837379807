/*
 * Toolbar view that receives its view model through the constructor and binds to it by setting it
 * as the data context.
 */
using System.Windows.Controls;

using Dorroro.Gui.Modules.ComparisonModule.ViewModels;

namespace Dorroro.Gui.Modules.ComparisonModule.Views
{
    /// <summary>
    /// Interaction logic for ComparisonToolbar.xaml
    /// </summary>
    public partial class ComparisonToolbar : UserControl
    {
        public ComparisonToolbar(ComparisonToolbarViewModel comparisonToolbarViewModel)
        {
            this.InitializeComponent();
            this.DataContext = comparisonToolbarViewModel;
        }
    }
}
