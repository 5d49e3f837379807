using System.Windows;
using Velteza.UI.Common.Services.ViewModels;

namespace Velteza.UI.Common.Services
{
    /// <summary>
    /// Short notices that appear over the main window and vanish by themselves.
    /// </summary>
    public interface IPopupService
    {
        /// <summary>
        /// Shows <paramref name="message"/> at the top right of the main window, <paramref name="margin"/> from its edges.
        /// </summary>
        void ShowPopup(PopupSeverity severity, string message, Thickness margin);
    }
}
