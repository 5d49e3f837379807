using System.Windows.Controls;
using Dorroro.IoCheckerControls.ViewModels;

namespace Dorroro.IoCheckerControls.Views
{
    /// <summary>
    /// Protocol, parameters, diagnostics, events and alarms of the device under IO check, each with its toolbar.
    /// </summary>
    public partial class IoCheckDeviceInfoControl : UserControl
    {
        public IoCheckDeviceInfoControl(IoCheckDeviceInfoViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
