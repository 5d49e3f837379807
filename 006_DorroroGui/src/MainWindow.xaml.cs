namespace Dorroro.Gui
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interop;

    using Dorroro.Gui.Common.Events;

    using Prism.Events;

    using Velteza.UI.Common.Controls.CustomChromeWindow;
    using Velteza.UI.Common.Interfaces;

    /// <summary>
    /// Interaction logic for MainWindow.
    /// </summary>
    public partial class MainWindow : CustomChromeWindow, IShell
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public MainWindow(MainWindowViewModel viewModel, IEventAggregator eventAggregator)
        {
            // InitializeComponent must run first so the named elements from the markup, such as
            // HelpStart, exist before any handler can touch them.
            this.InitializeComponent();

            this.DataContext = viewModel;
            this.Closing += this.MainWindow_Closing;
            this.PreviewKeyDown += this.MainWindow_PreviewKeyDown;

            // The window closes itself when CloseDorroroEvent is published, so Closing still fires
            // and the view model's Shutdown still runs on this path.
            eventAggregator.GetEvent<CloseDorroroEvent>().Subscribe(this.CloseDorroro);
        }

        #region Event Handling

        /// <summary>
        /// The window handle exists only from this point on, so the message hook cannot be attached
        /// in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var source = PresentationSource.FromVisual(this) as HwndSource;
            source?.AddHook(this.WndProc);
        }

        /// <summary>
        /// Returns zero and never sets handled, so every message, including WmShowMe, still reaches
        /// the default window processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // This is the reaction to "MakeWindowTopMost" - referenced in the SingleInstanceApplicationWrapper.cs
            if (msg == SingleInstanceNativeMethods.WmShowMe)
            {
                this.MakeWindowTopmost();
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Handles the PreviewKeyDown event of the MainWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        public void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keys are only handled while the data context is the main view model; otherwise they
            // pass through untouched.
            if (this.DataContext is MainWindowViewModel vm)
            {
                if (e.Key == Key.F1)
                {
                    // Marking the key handled stops F1, F4 and F5 from also reaching the focused
                    // child control.
                    vm.HelpCommand.Execute(null);
                    e.Handled = true;
                }

                if (e.Key == Key.F4)
                {
                    vm.RelayoutCommand.Execute(null);
                    e.Handled = true;
                }

                if (e.Key == Key.F5)
                {
                    vm.RefreshCommand.Execute(null);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Handles the Closing event of the MainWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Runs on every close path, so grid settings, options and the scanner are saved or
            // stopped before the window goes away.
            if (this.DataContext is MainWindowViewModel vm)
            {
                vm.Shutdown();
            }
        }

        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.MakeWindowTopmost();
            // The help pane starts collapsed in markup and is only shown once the window has
            // loaded.
            this.HelpStart.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Makes the window topmost.
        /// This ensures that it gets to the front, so the user sees it.
        /// </summary>
        private void MakeWindowTopmost()
        {
            // if the window is hidden, make sure it's shown
            if (!this.IsVisible)
            {
                this.Show();
            }

            // if the window is minimized, make sure it's restored
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Normal;
            }

            // Finally, even if there is already a visible instance running, bring it to the front
            this.Activate();
            // Setting Topmost on and straight off again raises the window above others without
            // leaving it pinned on top.
            this.Topmost = true;
            this.Topmost = false;
            this.Focus();
        }

        private void CloseDorroro(object parameter)
        {
            this.Close();
        }

        private void MainWindow_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking anywhere in the window moves keyboard focus to it, so the F1, F4 and F5
            // shortcuts work after the click.
            Keyboard.Focus(this);

            // bring to front, when we click on the window
            this.Activate();
            this.Topmost = true;
            this.Topmost = false;
            this.Focus();
        }
    }
}
