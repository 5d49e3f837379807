using System.Windows.Controls;
using Dorroro.Gui.Modules.IOCheckModule.ViewModels;

namespace Dorroro.Gui.Modules.IOCheckModule.Views
{
    /// <summary>
    /// Interaction logic for IoCheckConnectionIndicatorView.xaml
    /// </summary>
    public partial class IoCheckConnectionIndicatorView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the IoCheckConnectionIndicatorView class.
        /// </summary>
        public IoCheckConnectionIndicatorView(IoCheckConnectionIndicatorViewModel viewModel)
        {
            // The view model comes from the container, so the container must be able to build
            // IoCheckConnectionIndicatorViewModel.
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
