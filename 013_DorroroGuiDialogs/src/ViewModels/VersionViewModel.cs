using System.Windows.Input;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;

namespace Dorroro.Gui.Dialogs.ViewModels
{
    /// <summary>
    /// View model of the version window; its close command asks the window to close.
    /// </summary>
    public class VersionViewModel : DialogViewModelBase
    {
        private ICommand closeCommand;

        public ICommand CloseCommand => closeCommand ?? (closeCommand = new RelayCommand(p => OnCloseWindow()));
    }
}
