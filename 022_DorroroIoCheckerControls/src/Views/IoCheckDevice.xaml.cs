using System.Windows.Controls;
using Dorroro.IoCheckerControls.ViewModels;

namespace Dorroro.IoCheckerControls.Views
{
    /// <summary>
    /// The device under IO check: the views of its modules side by side, as the device view modules create them.
    /// </summary>
    public partial class IoCheckDevice : UserControl
    {
        public IoCheckDevice(DeviceViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
