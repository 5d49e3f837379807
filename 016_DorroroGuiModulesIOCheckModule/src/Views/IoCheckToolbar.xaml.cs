/*
 * Code-behind for the IO check toolbar. It builds its XAML and binds it to the injected toolbar
 * view model.
 */
using System.Windows.Controls;
using Dorroro.Gui.Modules.IOCheckModule.ViewModels;

namespace Dorroro.Gui.Modules.IOCheckModule.Views
{
    public partial class IoCheckToolbar : UserControl
    {
        public IoCheckToolbar(IoCheckToolbarViewModel IoCheckToolbarViewModel)
        {
            this.InitializeComponent();
            this.DataContext = IoCheckToolbarViewModel;
        }
    }
}
