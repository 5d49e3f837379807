using System.Windows.Controls;
using Dorroro.IoCheckerControls.ViewModels;

namespace Dorroro.IoCheckerControls.Views
{
    /// <summary>
    /// Pairs the modules of a loaded parameter file with the modules of the device.
    /// </summary>
    public partial class ParameterAssignmentControl : UserControl
    {
        public ParameterAssignmentControl(ParameterAssignmentViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
