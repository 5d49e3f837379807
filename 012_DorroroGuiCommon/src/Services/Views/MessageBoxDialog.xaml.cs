/*
 * Code-behind for the message box window. When its DataContext becomes a MessageBoxViewModel, it
 * subscribes to that view model's result event. Setting DialogResult from that event closes a
 * window shown with ShowDialog. It also lets the window be dragged with the left mouse button and
 * briefly toggles Topmost once it has loaded.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Dorroro.Gui.Common.Controls;
using Dorroro.Gui.Common.Services.Events;
using Dorroro.Gui.Common.Services.ViewModels;

namespace Dorroro.Gui.Common.Services.Views
{
    public partial class MessageBoxDialog : ResizableDialog
    {
        #region >> Constructors

        public MessageBoxDialog()
        {
            this.InitializeComponent();
            this.DataContextChanged += this.MessageBoxDataContextChanged;
        }

        #endregion

        #region >> Events

        private void MessageBoxDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext that is not a MessageBoxViewModel is ignored, and no subscription is
            // made.
            var eViewModel = e.NewValue as MessageBoxViewModel;
            if (eViewModel != null)
            {
                eViewModel.MessageBoxResultEvent += this.MessageBoxResultEvent;
            }
        }

        private void MessageBoxResultEvent(object sender, DialogResultEventArgs e)
        {
            // Always receives true from the view model, so the window closes with DialogResult
            // true, whichever button was pressed.
            this.DialogResult = e.DialogResult;
        }

        private void MessageBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                try
                {
                    // DragMove needs the left button to still be down. The catch keeps a button
                    // released before this call from breaking the handler.
                    this.DragMove();
                }
                catch (InvalidOperationException)
                {
                    /* do not handle it, it is rare case, caused by heavy load*/
                }
            }
        }

        private void ResizableDialog_Loaded(object sender, RoutedEventArgs e)
        {
            //1) attempt to bring window on top without always on top
            this.Topmost = true;
            this.Topmost = false;
        }


        #endregion
    }
}
