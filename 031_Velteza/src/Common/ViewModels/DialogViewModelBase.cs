using System;

namespace Velteza.Common.ViewModels
{
    /// <summary>
    /// A view model of a dialog window that asks its window to close.
    /// </summary>
    public abstract class DialogViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Raised when the dialog should close.
        /// </summary>
        public event EventHandler<EventArgs> CloseWindow;

        /// <summary>
        /// Asks the window to close.
        /// </summary>
        protected void OnCloseWindow()
        {
            CloseWindow?.Invoke(this, EventArgs.Empty);
        }
    }
}
