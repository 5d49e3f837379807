/*
 * Hosts a zoom view model in a dialog, closes itself when the view model raises CloseWindow, and
 * clears all zooms whenever it closes. A left press on the parameter list followed by a move
 * starts a drag in the view model. For the length of that drag, window-level move and button-up
 * handlers are attached, so the view model repositions whichever list item the pointer is over.
 * The drag stops on release or when the pointer leaves the window. Pressing on the zoom area moves
 * the window with DragMove, and buttons close or minimize it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dorroro.Gui.Common.Controls;
using Dorroro.Utilities;

namespace ModulesInterop.ModuleTemplates.ModuleZoomContainer
{
    public partial class ZoomContainerWindow : ResizableDialog
    {
        /// <summary>
        /// Set by a left press on the parameter list and cleared on release; it gates the start of
        /// a drag and both paths that end one.
        /// </summary>
        private bool isMousePressed;
        private ZoomContainerViewModel viewModel;
        /// <summary>
        /// Model of the list item the pointer last entered, kept so MouseLeave can clear its drag
        /// highlight even after the view model's reference is reset.
        /// </summary>
        private ZoomContainerModel module;
        public ZoomContainerWindow(ZoomContainerViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            this.viewModel = viewModel;
            Loaded += ZoomContainerWindow_Loaded;
            Closing += ZoomContainerWindow_Closing;
        }

        private void ZoomContainerWindow_Closing(object sender, CancelEventArgs e)
        {
            // Runs on every close, including one requested by the view model through CloseWindow.
            viewModel.RemoveAllZooms();
        }

        private void ZoomContainerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            viewModel.CloseWindow += ZoomContainerWindow_CloseWindow;
        }

        private void ZoomContainerWindow_CloseWindow(object sender, EventArgs e)
        {
            Close();
        }

        private void Parameters_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isMousePressed = true;
        }

        private void Parameters_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isMousePressed = false;
        }

        private void Parameters_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if(isMousePressed)
            {
                (sender as ListBox).ReleaseMouseCapture();
                // The IsDragging check keeps further moves from attaching the handlers again; they
                // are detached in Grid_PreviewMouseLeftButtonUp or ZoomWindow_MouseLeave.
                if(viewModel != null && !viewModel.IsDragging)
                {
                    this.PreviewMouseLeftButtonUp += Grid_PreviewMouseLeftButtonUp;
                    this.MouseMove += Grid_PreviewMouseMove;
                    viewModel.StartDragging();
                }
            }
        }

        private void Grid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if(viewModel != null && viewModel.IsDragging)
            {
                // Position changes only while the pointer is over a list item, as recorded by
                // ModulesItem_MouseEnter.
                if (viewModel.MouseOverZoomModule != null)
                {
                    viewModel.ChangePosition();
                }
            }
        }

        private void Grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only a press that started on the parameter list ends a drag here, and the handlers
            // detach themselves so the next drag starts clean.
            if(isMousePressed)
            {
                if(viewModel != null)
                {
                    viewModel.StopDragging();
                }
                this.PreviewMouseLeftButtonUp -= Grid_PreviewMouseLeftButtonUp;
                this.MouseMove -= Grid_PreviewMouseMove;
                isMousePressed = false;
            }
        }

        private void ModulesItem_MouseEnter(object sender, MouseEventArgs e)
        {
            ListBoxItem listBoxItem = sender as ListBoxItem;
            if (listBoxItem != null)
            {
                module = listBoxItem.DataContext as ZoomContainerModel;
                // The module field is updated on every enter, but the highlight and the view
                // model's target are set only during a drag.
                if(module != null && viewModel.IsDragging)
                {
                    viewModel.MouseOverZoomModule = module;
                    viewModel.MouseOverZoomModule.IsMouseOverDragging = true;
                }
            }
            
        }

        private void ModulesItem_MouseLeave(object sender, MouseEventArgs e)
        {
            // Outside a drag nothing is cleared, since nothing was highlighted.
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
            // Leaving the window mid-press ends the drag the same way a release does, so the
            // window-level handlers do not stay attached.
            if (isMousePressed)
            {
                if (viewModel != null)
                {
                    viewModel.StopDragging();
                }
                this.PreviewMouseLeftButtonUp -= Grid_PreviewMouseLeftButtonUp;
                this.MouseMove -= Grid_PreviewMouseMove;
                isMousePressed = false;
            }
        }

        private void Zoom_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if(e.ChangedButton == MouseButton.Left)
            {
                try
                {
                    DragMove();
                }
                catch (InvalidOperationException)
                {
                    // Ignore this exception. Normally it should not get thrown. This offers a solution on WPF drag and drop problems, when 
                    // drag operation is happening and then you want to move window.
                }
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
    }
}
