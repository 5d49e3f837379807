namespace Dorroro.Gui.Views
{
    using System.Windows.Controls;

    using Dorroro.Gui.ViewModels;

    using Prism.Regions;

    /// <summary>
    /// Class Home navigation button. This class cannot be inherited.
    /// </summary>
    [ViewSortHint("01")]
    public partial class HomeNavigationButton : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeNavigationButton"/> class.
        /// </summary>
        /// <param name="viewModel"> The view model. </param>
        public HomeNavigationButton(HomeNavigationButtonViewModel viewModel)
        {
            // ViewSortHint "01" sets where this button sits among the views in its region; the
            // name ToggleHome is used by the main window view model.
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
