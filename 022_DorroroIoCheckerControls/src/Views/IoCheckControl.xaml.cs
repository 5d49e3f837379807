using System.Windows.Controls;
using Dorroro.IoCheckerControls.ViewModels;

namespace Dorroro.IoCheckerControls.Views
{
    /// <summary>
    /// The IO check of a device: the device with its modules beside the protocol, parameters and diagnostics.
    /// </summary>
    public partial class IoCheckControl : UserControl
    {
        public IoCheckControl(IoCheckViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
