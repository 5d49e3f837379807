/*
 * Toolbar code-behind that builds its XAML content and makes the given toolbar view model the
 * DataContext for its bindings.
 */
using System.Windows.Controls;
using Dorroro.IoCheckerControls.ViewModels;

namespace Dorroro.IoCheckerControls.Views
{
    /// <summary>
    /// Interaction logic for ParametersToolbar.xaml
    /// </summary>
    public partial class ParametersToolbar : UserControl
    {
        public ParametersToolbar(ParametersToolbarViewModel parametersToolbarViewModel)
        {
            InitializeComponent();
            DataContext = parametersToolbarViewModel;
        }
    }
}
