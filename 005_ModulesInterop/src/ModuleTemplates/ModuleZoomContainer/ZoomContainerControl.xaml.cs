/*
 * Code-behind that turns a left press followed by a move over the parameters list into a drag that
 * reorders entries of the zoom view model. A press sets a flag. The first move while pressed
 * releases the list's mouse capture, attaches control-level release and move handlers, and asks
 * the view model to start dragging. Entering an item during the drag records its model as the drop
 * target, and later moves call ChangePosition. Releasing the button or leaving the zoom window
 * stops the drag, detaches the handlers and clears the flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ModulesInterop.ModuleTemplates.ModuleZoomContainer
{
    /// <summary>
    /// Interaction logic for ZoomContainerControl.xaml
    /// </summary>
    public partial class ZoomContainerControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Set by a left press on the parameters list and cleared on release or when the zoom
        /// window is left; a drag can start only while it is true.
        /// </summary>
        private bool isMousePressed;
        /// <summary>
        /// Read from DataContext once, at Loaded; it stays null if the DataContext is another type,
        /// and the null checks below then skip the view-model calls.
        /// </summary>
        private ZoomContainerViewModel viewModel;
        /// <summary>
        /// Model of the item last entered, kept so MouseLeave can clear the highlight flag set on
        /// it.
        /// </summary>
        private ZoomContainerModel module;
        #endregion

        public ZoomContainerControl()
        {
            InitializeComponent();
            // The view model is taken at Loaded, not here; a DataContext assigned after Loaded is
            // never picked up.
            Loaded += ZoomContainerControl_Loaded;
        }

        private void ZoomContainerControl_Loaded(object sender, RoutedEventArgs e)
        {
            viewModel = DataContext as ZoomContainerViewModel;
        }

        private void Parameters_PreviewMouseLeftButtonDown(
                         object sender, MouseButtonEventArgs e)
        {
            isMousePressed = true;
        }

        private void Parameters_PreviewMouseLeftButtonUp(
                         object sender, MouseButtonEventArgs e)
        {
            isMousePressed = false;
        }

        private void Parameters_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Releasing the list's capture lets mouse events reach the items under the pointer, so
            // the item MouseEnter handlers can pick a drop target.
            if (isMousePressed)
            {
                (sender as ListBox).ReleaseMouseCapture();
                if (viewModel != null && !viewModel.IsDragging)
                {
                    // These control-level handlers exist only for the length of a drag; both exit
                    // paths below detach them again.
                    PreviewMouseLeftButtonUp += Grid_PreviewMouseLeftButtonUp;
                    MouseMove += Grid_PreviewMouseMove;

                    viewModel.StartDragging();
                }
            }
        }

        void Grid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A move reorders only when an item was entered; ChangePosition then clears
            // MouseOverZoomModule, so each item entry causes at most one move.
            if (viewModel != null && viewModel.IsDragging && viewModel.MouseOverZoomModule != null)
            {
                viewModel.ChangePosition();
            }
        }

        void Grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ignores releases that were not preceded by a press on the parameters list.
            if (isMousePressed)
            {
                if (viewModel != null)
                {
                    viewModel.StopDragging();
                }

                PreviewMouseLeftButtonUp -= Grid_PreviewMouseLeftButtonUp;
                MouseMove -= Grid_PreviewMouseMove;
                isMousePressed = false;
            }
        }

        private void ModulesItem_MouseEnter(object sender, MouseEventArgs e)
        {
            var lbItem = sender as ListBoxItem;
            if (lbItem != null)
            {
                module = lbItem.DataContext as ZoomContainerModel;

                // Outside a drag, entering an item records it in the field but does not mark it as
                // a target.
                if (module != null && viewModel.IsDragging)
                {
                    viewModel.MouseOverZoomModule = module;
                    viewModel.MouseOverZoomModule.IsMouseOverDragging = true;
                }
            }
        }

        private void ModulesItem_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clears both the item's flag and the target, so moves after leaving an item don't
            // reorder toward it.
            if (viewModel.IsDragging)
            {
                if (module != null)
                {
                    module.IsMouseOverDragging = false;
                }
                viewModel.MouseOverZoomModule = null;
            }
        }

        private void ZoomWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the zoom window with the button held ends the drag the same way a release
            // does, since the release may happen outside the window.
            if (isMousePressed)
            {
                if (viewModel != null)
                {
                    viewModel.StopDragging();
                }

                PreviewMouseLeftButtonUp -= Grid_PreviewMouseLeftButtonUp;
                MouseMove -= Grid_PreviewMouseMove;
                isMousePressed = false;
            }
        }
    }
}
